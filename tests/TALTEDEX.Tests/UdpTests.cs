/*
 * Tests the UDP parameter interface against two kinds of peer: a loopback socket that answers each
 * request with datagrams a script picks, and the DeviceSim server. ScriptedDevice records every
 * request on a background thread, so a test can count requests and read their retry byte once the
 * interface call returns. Answer and ReadFragment build replies by echoing the request's first
 * byte and bytes 2 to 4, then adding a command, a fragment number and ushort fields. The later
 * tests run search, initialisation, parameter and memory transfer, and announcement through
 * TALTEDEXParaInterface, with cleanup in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DeviceSim;
using TALTEDEX.Interface;
using Xunit;

namespace TALTEDEX.Tests
{
    public class UdpTests
    {
        /// <summary>
        /// A device that answers each request with the datagrams a script gives for it.
        /// </summary>
        class ScriptedDevice : IDisposable
        {
            /// <summary>
            /// Binding to port 0 lets the system pick a free loopback port, which Port reads back.
            /// </summary>
            public UdpClient Socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            /// <summary>
            /// The receive thread adds to this list under a lock on the list itself, so each
            /// entry's position equals the index that was handed to the script.
            /// </summary>
            public List<byte[]> Requests = new List<byte[]>();

            /// <summary>
            /// The script gets the request bytes and that request's zero-based index and returns
            /// the datagrams to send back, in order; an empty array makes the device stay silent.
            /// </summary>
            public ScriptedDevice(Func<byte[], int, byte[][]> script)
            {
                new Thread(() =>
                {
                    try
                    {
                        // The loop ends only when Receive or Send throws, for example after
                        // Dispose closes the socket; the catch swallows that so the background
                        // thread just exits.
                        while (true)
                        {
                            // Receive overwrites remote with the sender's endpoint, and the
                            // answers go back to that endpoint.
                            IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                            byte[] request = Socket.Receive(ref remote);
                            int index;
                            // Reading Count and adding inside one lock keeps each index unique and
                            // equal to the request's position in the list.
                            lock (Requests) { index = Requests.Count; Requests.Add(request); }
                            foreach (byte[] answer in script(request, index))
                                Socket.Send(answer, answer.Length, remote);
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }

            public ushort Port { get { return (ushort)((IPEndPoint)Socket.Client.LocalEndPoint).Port; } }

            public void Dispose() { Socket.Close(); }
        }

        /// <summary>
        /// An answer to request: its version and id word with byte 5 set to the fragment number.
        /// </summary>
        static byte[] Answer(byte[] request, Parameter_TransferObject.PARA_CMD command, byte fragment, params ushort[] fields)
        {
            // Layout: byte 0 echoes request[0], byte 1 is the command, bytes 2 to 4 are copied
            // from the request, byte 5 is the fragment, then each field is written as two
            // little-endian bytes.
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(request[0]);
            w.Write((byte)command);
            // This copies request bytes 2, 3 and 4, so the request must be at least 5 bytes long.
            w.Write(request, 2, 3);
            w.Write(fragment);
            foreach (ushort f in fields) w.Write(f);
            return ms.ToArray();
        }

        /// <summary>
        /// A READ_ANS fragment carrying the uint32 values first..first+count-1 as value = sub-id + 1.
        /// </summary>
        static byte[] ReadFragment(byte[] request, byte fragment, ushort first, ushort count)
        {
            // The fields are 100, first, count and the payload length count * 4, since each uint32
            // takes 4 bytes; for first 2 and count 2 they are 100, 2, 2, 8, followed by the values
            // 3 and 4.
            List<byte> answer = Answer(request, Parameter_TransferObject.PARA_CMD.PARAMETER_READ_ANSWER, fragment, 100, first, count, (ushort)(count * 4)).ToList();
            // Each value is its sub-id plus 1, so sub-id 0 carries 1 and a wrong order shows up in
            // the asserts.
            for (uint i = first; i < first + count; i++) answer.AddRange(BitConverter.GetBytes(i + 1));
            return answer.ToArray();
        }

        static Parameter UInt32Array(ushort count)
        {
            // The 100 is the same value ReadFragment and the error answer write as their first
            // field, and count sets how many uint32 elements the parameter holds.
            return new Parameter(null, 1, 100, "Values", "", "", "", count, Parameter.DataTypes.TYPE_uint32, 0, "");
        }

        [Fact]
        public void FragmentsOutOfOrderAndRepeatedAreJoinedInOrder()
        {
            // Fragments arrive in the order 2, 0, 0, 1 with fragment 0 twice; the asserts need the
            // values in sub-id order and exactly one request, so neither reordering nor a repeat
            // triggers a resend.
            using (ScriptedDevice device = new ScriptedDevice((r, i) => new[] { ReadFragment(r, 2, 4, 2), ReadFragment(r, 0, 0, 2), ReadFragment(r, 0, 0, 2), ReadFragment(r, 1, 2, 2) }))
            {
                UDPParaInterface udp = new UDPParaInterface(IPAddress.Loopback, device.Port, 1000, 1, 1);
                Parameter p = UInt32Array(6);
                udp.ReadFromDevice(p);
                Assert.Equal(new object[] { 1u, 2u, 3u, 4u, 5u, 6u }, p.Data);
                Assert.Single(device.Requests);
                udp.Dispose();
            }
        }

        [Fact]
        public void ResentRequestCarriesRetryCountAndStartsTheAnswerAfresh()
        {
            // The first answer stops after fragment 0; the resend gets the whole answer.
            using (ScriptedDevice device = new ScriptedDevice((r, i) => i == 0 ? new[] { ReadFragment(r, 0, 0, 2) } : new[] { ReadFragment(r, 0, 0, 2), ReadFragment(r, 1, 2, 2) }))
            {
                // Request index 0 gets only fragment 0, which leaves the answer incomplete; the
                // second request gets both fragments, and the result must match that whole answer.
                UDPParaInterface udp = new UDPParaInterface(IPAddress.Loopback, device.Port, 200, 3, 1);
                Parameter p = UInt32Array(4);
                Assert.Equal(new uint[] { 1, 2, 3, 4 }, udp.ReadFromDevice<uint>(p));
                Assert.Equal(2, device.Requests.Count);
                // The first request carries 0 at this position, so the resend is expected to carry
                // 1.
                Assert.Equal(1, device.Requests[1][Parameter_TransferObject.cPositionRetry]);
                // Bytes 2 to 4, which Answer echoes, must match, so the resend keeps the first
                // request's identity.
                Assert.Equal(device.Requests[0].Skip(2).Take(3), device.Requests[1].Skip(2).Take(3));
                udp.Dispose();
            }
        }

        [Fact]
        public void DeviceThatNeverAnswersIsDroppedAfterTheRetries()
        {
            using (ScriptedDevice device = new ScriptedDevice((r, i) => new byte[0][]))
            {
                // With the 2 here, the asserts below expect three requests carrying retry bytes 0,
                // 1 and 2, then one DeviceRemoved event.
                UDPParaInterface udp = new UDPParaInterface(IPAddress.Loopback, device.Port, 50, 2, 1);
                int removed = 0;
                udp.DeviceRemoved += (s, e) => removed++;
                Assert.False(udp.WriteToDevice<uint>(UInt32Array(1), 0, 7u));
                Assert.Equal(1, removed);
                Assert.Equal(new byte[] { 0, 1, 2 }, device.Requests.Select(r => r[Parameter_TransferObject.cPositionRetry]));
                // A dropped device sends nothing more.
                Assert.False(udp.ReadFromDeviceBurst(new List<Parameter> { UInt32Array(1) }));
                // The count stays at 3, so the burst read after removal sends no datagram.
                Assert.Equal(3, device.Requests.Count);
            }
        }

        [Fact]
        public void ErrorAnswerBecomesUDPErrorException()
        {
            // The error answer's fields are 100, 0 and the error code, whose message the exception
            // must carry word for word.
            using (ScriptedDevice device = new ScriptedDevice((r, i) => new[] { Answer(r, Parameter_TransferObject.PARA_CMD.PARAMETER_ERROR, 0, 100, 0, (ushort)UDPErrorException.UDPTransferErrors.PARA_ID_NOT_FOUND) }))
            {
                UDPParaInterface udp = new UDPParaInterface(IPAddress.Loopback, device.Port, 1000, 1, 1);
                UDPErrorException ex = Assert.Throws<UDPErrorException>(() => udp.ReadFromDevice(UInt32Array(1), 0));
                Assert.Equal("UDP Parameterinterface Error: ParameterID not found", ex.Message);
                udp.Dispose();
            }
        }

        [Fact]
        public void SearchWhereNothingAnswersGivesUpAfterTheRetries()
        {
            using (ScriptedDevice device = new ScriptedDevice((r, i) => new byte[0][]))
            {
                TALTEDEXParaInterface pi = new TALTEDEXParaInterface();
                Stopwatch watch = Stopwatch.StartNew();
                // With the 100 and the 2, three silent search rounds run, hence the lower bound of
                // 250 ms and the three requests asserted next.
                Assert.Equal(0, pi.UDPLookForDevices(IPAddress.Loopback, device.Port, 100, 2, false, UDPParaInterface.UDP_Parameterinterface_Version_actual));
                Assert.InRange(watch.ElapsedMilliseconds, 250, 3000);
                Assert.Equal(3, device.Requests.Count);
                Assert.Empty(pi.Devices);
                pi.ShutDown();
            }
        }

        [Fact]
        public void SearchFindsTheStandInWhoseParametersAndMemoryAreReadAndWritten()
        {
            Sim sim = new Sim();
            UdpServer server = new UdpServer(sim.Device, 0, 0);
            sim.Track(server);
            TALTEDEXParaInterface pi = new TALTEDEXParaInterface();
            try
            {
                byte version = UDPParaInterface.UDP_Parameterinterface_Version_actual;
                // The searches differ only in the bool and in their order: true finds 0, the first
                // false finds 1, a repeat finds 0, and Devices ends with exactly one entry.
                Assert.Equal(0, pi.UDPLookForDevices(IPAddress.Loopback, (ushort)server.Port, 500, 3, true, version));
                Assert.Equal(1, pi.UDPLookForDevices(IPAddress.Loopback, (ushort)server.Port, 500, 3, false, version));
                Assert.Equal(0, pi.UDPLookForDevices(IPAddress.Loopback, (ushort)server.Port, 500, 3, false, version));
                Device dev = pi.Devices.Values.Single();
                Assert.True(dev.DeviceInitialize(false, pi.Licenses));

                dev.ReadAllParameterValues(false);
                // The expected values are the ones the DeviceSim model holds for parameters 110
                // and 111.
                Assert.Equal(10u, dev.Parameters[110].Data[9]);
                Assert.Equal("world", dev.Parameters[111].Data[1]);

                Assert.True(dev.Parameters[105].WriteToDevice<uint>(123456u, 0));
                Assert.True(dev.Parameters[111].WriteToDevice("abc", 1));
                // The write must reach the simulator, whose raw bytes are compared with
                // BitConverter's bytes for the same value.
                Assert.Equal(BitConverter.GetBytes(123456u), sim.Device.Get(105).Raw);
                // Reading parameter 111 back checks that the string written to element 1
                // round-trips through the device.
                dev.ReadFromDevice(111);
                Assert.Equal("abc", dev.Parameters[111].Data[1]);

                // The flag is checked right after ReadMemoryFromDevice returns, so ReadCompleted
                // must have been raised before then.
                MemoryArea area = new MemoryArea(DeviceModel.MemoryBase, 3000, dev);
                bool completed = false;
                area.ReadCompleted += (s, e) => completed = true;
                dev.ReadMemoryFromDevice(area);
                Assert.True(completed);
                Assert.Equal(sim.Device.ReadMemory(DeviceModel.MemoryBase, 3000), area.Data);
            }
            finally
            {
                pi.ShutDown();
                sim.Stop();
            }
        }

        [Fact]
        public void AnnouncingDeviceReachesTheNotificationHandler()
        {
            // The probe finds a free loopback port and is closed so that the port can become the
            // listen port.
            UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            ushort listenPort = (ushort)((IPEndPoint)probe.Client.LocalEndPoint).Port;
            probe.Close();
            ushort defaultPort = TALTEDEXParaInterface.UDPListenPort;
            // UDPListenPort is static and is read when the interface is built, so it is set first
            // and restored in finally for the other tests.
            TALTEDEXParaInterface.UDPListenPort = listenPort;
            TALTEDEXParaInterface pi = new TALTEDEXParaInterface();
            Sim sim = new Sim();
            try
            {
                LabNotificationEventArgs received = null;
                ManualResetEvent announced = new ManualResetEvent(false);
                // The handler stores the event args and sets the event; the test waits up to 5000
                // ms for it.
                pi.InitUDPInterface((s, e) => { received = (LabNotificationEventArgs)e; announced.Set(); }, 500, 3);
                // The server is started after the handler is in place and gets listenPort, so its
                // announcement reaches the handler.
                UdpServer server = new UdpServer(sim.Device, 0, listenPort);
                sim.Track(server);
                Assert.True(announced.WaitOne(5000));
                Assert.Equal(LabNotificationEventArgs.commands.AddUDPDevice, received.command);
                Assert.Equal(IPAddress.Loopback, received.device.IpAdr);
                Assert.Equal(server.Port, received.device.port);
                Assert.False(received.device.encrypted);
                Assert.Equal(UDPParaInterface.UDP_Parameterinterface_Version_actual, received.device.Version);
            }
            finally
            {
                TALTEDEXParaInterface.UDPListenPort = defaultPort;
                pi.ShutDown();
                sim.Stop();
            }
        }
    }
}
