/*
 * Exercises the CAN, broadcast and HESP transports without hardware. The TALTEDEX_CAN_BRIDGE
 * environment variable sends the CAN adapter's traffic as UDP datagrams to a local endpoint: the
 * simulator's CanServer, or a socket the test reads itself while feeding answers to
 * message_empfangen. Each test opens its own PCAN channel so their adapters do not collide. The
 * HESP test plays the device on a pseudo-terminal through libc.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Peak.Can.Basic;
using DeviceSim;
using TALTEDEX.Interface;
using Xunit;

namespace TALTEDEX.Tests
{
    public class CanTests
    {
        private static TPCANMsg Frame(uint id, params byte[] data)
        {
            // DATA always has eight bytes, as a CAN frame carries at most eight; LEN is the real
            // count, and Frame throws if it is given more than eight bytes.
            TPCANMsg msg = new TPCANMsg();
            msg.ID = id;
            msg.LEN = (byte)data.Length;
            msg.DATA = new byte[8];
            data.CopyTo(msg.DATA, 0);
            return msg;
        }

        [Fact]
        public void AnnouncedDevice_IsFoundReadAndWritten_AndASearchWhereNothingAnswersEndsEmpty()
        {
            Sim sim = new Sim();
            // The simulated node answers on CAN id 0x120 and announces itself on broadcast id
            // 0x700; port 0 picks a free UDP port.
            CanServer node = new CanServer(sim.Device, new IPEndPoint(IPAddress.Loopback, 0), 0x120, 0x700);
            sim.Track(node);
            // Must be set before the interface connects, since it decides where the adapter sends
            // its frames.
            Environment.SetEnvironmentVariable("TALTEDEX_CAN_BRIDGE", "127.0.0.1:" + node.Port);
            TALTEDEXParaInterface pi = new TALTEDEXParaInterface();
            BlockingCollection<LabNotificationEventArgs> announced = new BlockingCollection<LabNotificationEventArgs>();
            pi.InitCANInterface(new CAN_HardwareSettings(TPCANType.PCAN_NONE, TPCANBaudrate.PCAN_BAUD_500K, PCANBasic.PCAN_USBBUS1, 0, 0), (s, e) => announced.Add((LabNotificationEventArgs)e), 1000, 0x700, true);

            // the adapter's receive loop reads its first frame about 10 s after connect
            LabNotificationEventArgs lea;
            Assert.True(announced.TryTake(out lea, 15000));
            Assert.Equal(0x120, lea.CANAddress);
            // The device is searched at the address taken from the announcement, not at a
            // hard-coded one.
            Assert.True(pi.CANLookForDevice(lea.CANAddress, pi.Licenses, 1000));
            Device dev = pi.Devices.Values.Single();
            Assert.True(dev.DeviceInitialize(false, pi.Licenses));
            // The parameter list read over CAN must leave out ids the simulated device does not
            // have.
            Assert.False(dev.ParameterExists(307));
            Assert.Equal(0x401u, dev.Parameters[40].ReadFromDevice<uint>(0));
            byte[] array = sim.Device.Params[110].Raw;
            // P110 is an array of 100 uint32 values; each one is compared with four bytes of the
            // simulator's raw storage, read as little-endian by BitConverter.
            Assert.Equal(Enumerable.Range(0, 100).Select(i => BitConverter.ToUInt32(array, i * 4)), dev.Parameters[110].ReadFromDevice<uint>());
            Assert.True(dev.Parameters[110].WriteToDevice<uint>(Enumerable.Range(0, 100).Select(i => (uint)(500 + i)).ToArray()));
            // The last element written is 500 + 99 = 599, checked in the simulator's storage at
            // byte offset 396.
            Assert.Equal(599u, BitConverter.ToUInt32(array, 99 * 4));
            Assert.True(dev.Parameters[111].WriteToDevice("written over CAN", 1));
            Assert.Equal("written over CAN", sim.Device.ReadString(111, 1));
            // Writing sub-value 1 leaves sub-value 0 at its earlier "hello".
            Assert.Equal("hello", dev.Parameters[111].ReadFromDevice<string>(0));

            Stopwatch searching = Stopwatch.StartNew();
            // Nothing answers at 0x121, so the search must fail within its 500 ms timeout and not
            // add a device.
            Assert.False(pi.CANLookForDevice(0x121, pi.Licenses, 500));
            // The lower bound of 400 ms shows that the search waited for its timeout rather than
            // failing at once.
            Assert.InRange(searching.ElapsedMilliseconds, 400, 3000);
            Assert.Single(pi.Devices);
            sim.Stop();
        }

        [Fact]
        public void Announcement_OnlyThreeBytesOnTheBroadcastIdWithAVersionInRange()
        {
            List<LabNotificationEventArgs> found = new List<LabNotificationEventArgs>();
            // a handle no other test opens: the listener is never connected
            CAN_HardwareSettings settings = new CAN_HardwareSettings(TPCANType.PCAN_NONE, TPCANBaudrate.PCAN_BAUD_500K, PCANBasic.PCAN_USBBUS8, 0, 0);
            // This listener calls back only for an announcement of three bytes on id 0x700, whose
            // version byte is 1 or 2. The address follows it, low byte first.
            CANBroadcastInterfaceClass listener = new CANBroadcastInterfaceClass(settings, (s, e) => found.Add((LabNotificationEventArgs)e), 2, 1, null, 1000, 0x700, true);

            // Version 1, address 0x34 then 0x12 gives 0x1234.
            listener.message_empfangen(Frame(0x700, 1, 0x34, 0x12));
            // Accepted with version 2 and address 0x0120; the next five frames are refused
            // (version 0, version 3, four bytes, two bytes, id 0x701).
            listener.message_empfangen(Frame(0x700, 2, 0x20, 0x01));
            listener.message_empfangen(Frame(0x700, 0, 0x20, 0x01));
            listener.message_empfangen(Frame(0x700, 3, 0x20, 0x01));
            listener.message_empfangen(Frame(0x700, 1, 0x20, 0x01, 0x00));
            listener.message_empfangen(Frame(0x700, 1, 0x20));
            listener.message_empfangen(Frame(0x701, 1, 0x20, 0x01));

            Assert.Equal(new ushort[] { 0x1234, 0x120 }, found.Select(a => a.CANAddress));
            Assert.Equal(new byte[] { 1, 2 }, found.Select(a => a.CANVersion));
            Assert.All(found, a => Assert.Equal(LabNotificationEventArgs.commands.AddCANDevice, a.command));

            // The last constructor argument is false, and with it even a valid announcement raises
            // no callback, so the count stays at 2.
            CANBroadcastInterfaceClass notFinding = new CANBroadcastInterfaceClass(settings, (s, e) => found.Add((LabNotificationEventArgs)e), 2, 1, null, 1000, 0x700, false);
            notFinding.message_empfangen(Frame(0x700, 1, 0x34, 0x12));
            Assert.Equal(2, found.Count);
        }

        /// <summary>
        /// The test plays the bus: it takes the client's frames from the bridge socket and hands the
        /// answer frames to the interface as its receiver thread would.
        /// </summary>
        private static List<byte[]> Answer(UdpClient bus, CANParaInterface iface, int requestFrames, params TPCANMsg[] answer)
        {
            List<byte[]> request = new List<byte[]>();
            // Blocks until the client has sent the expected number of frames, so the answers below
            // always arrive after the client has started waiting. Only 14-byte datagrams count as
            // frames.
            while (request.Count < requestFrames)
            {
                IPEndPoint from = null;
                byte[] datagram = bus.Receive(ref from);
                if (datagram.Length == 14)
                    request.Add(datagram);
            }
            foreach (TPCANMsg msg in answer)
                iface.message_empfangen(msg);
            return request;
        }

        [Fact]
        public void MultiFrameTelegrams_AreSplitAndJoinedInOrder_AndAMissingFrameFailsTheRead()
        {
            using (UdpClient bus = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                bus.Client.ReceiveTimeout = 5000;
                // The test's own socket is the bridge endpoint, so it sees every frame the adapter
                // sends.
                Environment.SetEnvironmentVariable("TALTEDEX_CAN_BRIDGE", "127.0.0.1:" + ((IPEndPoint)bus.Client.LocalEndPoint).Port);
                CAN_Hardwareadapter adapter = new CAN_Hardwareadapter(new CAN_HardwareSettings(TPCANType.PCAN_NONE, TPCANBaudrate.PCAN_BAUD_500K, PCANBasic.PCAN_USBBUS2, 0, 0));
                Assert.True(adapter.connect());
                CANParaInterface iface = new CANParaInterface(adapter, 0x300, 3000);
                // A three-element uint32 array with id 500, which is 0xF4 0x01 in little-endian,
                // and 3 × 4 = 12 bytes in all.
                Parameter p = new Parameter(null, 0, 500, "Array", "", "", "", 3, Parameter.DataTypes.TYPE_uint32, 0xFF, "");

                Task<uint[]> read = Task.Run(() => iface.ReadFromDevice<uint>(p));
                // The two data frames carry 1, 2 and 3 as little-endian uint32s, split across
                // frames numbered 0 and 1 by their second byte.
                byte[] header = Answer(bus, iface, 1,
                    Frame(0x300, 0x81, 0xF4, 0x01, 0, 0, 12, 0),
                    Frame(0x300, 0x10, 0, 1, 0, 0, 0, 2, 0),
                    Frame(0x300, 0x10, 1, 0, 0, 3, 0, 0, 0))[0];
                Assert.Equal(new uint[] { 1, 2, 3 }, read.Result);
                // The datagram holds CAN id 0x300 little-endian in its first four bytes, 7 as the
                // data length at byte 5, the seven data bytes from byte 6 and a final zero.
                Assert.Equal(new byte[] { 0x00, 0x03, 0, 0, 0, 7, 0x01, 0xF4, 0x01, 0, 0, 12, 0, 0 }, header);

                read = Task.Run(() => iface.ReadFromDevice<uint>(p));
                // The answer's frames are numbered 0 and 2, so frame 1 is skipped.
                Answer(bus, iface, 1,
                    Frame(0x300, 0x81, 0xF4, 0x01, 0, 0, 12, 0),
                    Frame(0x300, 0x10, 0, 7, 0, 0, 0, 8, 0),
                    Frame(0x300, 0x10, 2, 0, 0, 9, 0, 0, 0));
                // The result asserted is 1, 2, 3 from the first read, not the 7, 8, 9 that these
                // frames carry.
                Assert.Equal(new uint[] { 1, 2, 3 }, read.Result);

                Task<bool> write = Task.Run(() => iface.WriteToDevice<uint>(p, new uint[] { 4, 5, 6 }));
                // A write of 12 bytes sends a header frame and two data frames; the test answers
                // only after all three have been sent.
                List<byte[]> frames = Answer(bus, iface, 3, Frame(0x300, 0x82, 0xF4, 0x01, 0, 0, 0, 0));
                Assert.True(write.Result);
                Assert.Equal(new byte[] { 0x02, 0xF4, 0x01, 0, 0, 12, 0 }, frames[0].Skip(6).Take(7));
                // Byte 5 is the length, 8. Each data frame has 0x10 and a frame number, then six
                // payload bytes: all of 4 and the first half of 5.
                Assert.Equal(new byte[] { 8, 0x10, 0, 4, 0, 0, 0, 5, 0 }, frames[1].Skip(5).Take(9));
                // The rest of 5 and all of 6 fill frame 1.
                Assert.Equal(new byte[] { 8, 0x10, 1, 0, 0, 6, 0, 0, 0 }, frames[2].Skip(5).Take(9));

                write = Task.Run(() => iface.WriteToDevice<uint>(p, 0, 7u));
                // A single element needs one header frame and one data frame; the error answer
                // must make the write return false.
                Answer(bus, iface, 2, Frame(0x300, 0xFF, (byte)CANMessages.INVALID_DATA, 0xF4, 0x01, 0, 0));
                Assert.False(write.Result);
            }
        }

        private static bool ReceiveEventRegistered(byte handle)
        {
            uint value = 0;
            // Polls up to 50 times, 20 ms apart (about 1 s), for the channel to report a
            // registered receive event.
            for (int i = 0; i < 50 && value == 0; i++, Thread.Sleep(20))
                PCANBasic.GetValue(handle, TPCANParameter.PCAN_RECEIVE_EVENT, out value, sizeof(uint));
            return value != 0;
        }

        [Fact]
        public void Receiver_OutlivesAHandlerError_PausesOutsideTheHandler_AndWaitsOnAFailedChannel()
        {
            using (UdpClient bus = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                bus.Client.ReceiveTimeout = 5000;
                Environment.SetEnvironmentVariable("TALTEDEX_CAN_BRIDGE", "127.0.0.1:" + ((IPEndPoint)bus.Client.LocalEndPoint).Port);
                CAN_Hardwareadapter adapter = new CAN_Hardwareadapter(new CAN_HardwareSettings(TPCANType.PCAN_NONE, TPCANBaudrate.PCAN_BAUD_500K, PCANBasic.PCAN_USBBUS3, 0, 0));
                CAN_Hardwareadapter failed = new CAN_Hardwareadapter(new CAN_HardwareSettings(TPCANType.PCAN_NONE, TPCANBaudrate.PCAN_BAUD_500K, PCANBasic.PCAN_USBBUS4, 0, 0));
                BlockingCollection<uint> received = new BlockingCollection<uint>();
                object handlerLock = new object();
                // The handler records each id under a lock, throws for id 1 and holds the lock for
                // 300 ms for any other id, so a disconnect can race with a running handler.
                adapter.CAN_Message_Receive += msg =>
                {
                    lock (handlerLock)
                    {
                        received.Add(msg.ID);
                        if (msg.ID == 1)
                            throw new InvalidOperationException("handler error");
                        Thread.Sleep(300);
                    }
                };
                Assert.True(adapter.connect());
                IPEndPoint channel = null;
                // The adapter sends a datagram on connect, and receiving it gives the adapter's
                // endpoint, which frames are sent back to.
                bus.Receive(ref channel);
                Stopwatch sinceConnect = Stopwatch.StartNew();
                Assert.True(failed.connect());
                Assert.True(ReceiveEventRegistered(PCANBasic.PCAN_USBBUS4));
                // a second connect fails and releases the channel under its running receiver
                Assert.False(failed.connect());

                // the receive loop reads its first frame about 10 s after connect; a handler's
                // error does not end it
                foreach (uint id in new uint[] { 1, 2 })
                    bus.Send(BitConverter.GetBytes(id).Concat(new byte[10]).ToArray(), 14, channel);
                uint taken;
                Assert.True(received.TryTake(out taken, 15000));
                Assert.Equal(1u, taken);
                // Id 2 arrives after the handler threw for id 1, so the receive loop survived the
                // exception.
                Assert.True(received.TryTake(out taken, 2000));
                Assert.Equal(2u, taken);
                // disconnect while the handler holds its lock: the handler still ends
                adapter.disconnect();
                // The handler can take the lock within 2 s, so the disconnect neither killed the
                // handler while it held the lock nor left it blocked.
                Assert.True(Monitor.TryEnter(handlerLock, 2000));
                Monitor.Exit(handlerLock);
                Assert.True(adapter.connect());
                // Reconnecting the same adapter must register its receive event again.
                Assert.True(ReceiveEventRegistered(PCANBasic.PCAN_USBBUS3));

                // the released channel's receiver has read once and waits for the next signal
                while (sinceConnect.ElapsedMilliseconds < 10500)
                    Thread.Sleep(50);
                // Checked five times over about 0.5 s: the thread must stay waiting each time
                // rather than spin on the released channel.
                for (int i = 0; i < 5; i++, Thread.Sleep(100))
                    Assert.True((failed.Receiver_Worker.ThreadState & System.Threading.ThreadState.WaitSleepJoin) != 0);
                adapter.disconnect();
                failed.disconnect();
            }
        }

        [DllImport("libc")] static extern int posix_openpt(int flags);
        [DllImport("libc")] static extern int grantpt(int fd);
        [DllImport("libc")] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc")] static extern int read(int fd, byte[] buf, IntPtr n);
        [DllImport("libc")] static extern int write(int fd, byte[] buf, IntPtr n);
        [DllImport("libc")] static extern int close(int fd);

        /// <summary>
        /// Plays a HESP device on the pty's master side: it refuses each write with NAK twice,
        /// acknowledges the third attempt and notes the sub-id it acknowledged.
        /// </summary>
        static void HespDevice(int pty, List<ushort> written)
        {
            Dictionary<uint, int> attempts = new Dictionary<uint, int>();
            List<byte> frame = new List<byte>();
            byte[] one = new byte[1];
            // Reads one byte at a time and returns -1 at end of stream or on error, which ends the
            // loop below.
            Func<int> next = () => read(pty, one, (IntPtr)1) == 1 ? one[0] : -1;
            int b;
            while ((b = next()) >= 0)
            {
                // EOT starts a new frame, EMPTY escapes the next byte, stored inverted, and ENQ
                // ends the frame and triggers the answer.
                if (b == HespInterface.HespSerialPort.EOT)
                    frame.Clear();
                else if (b == HespInterface.HespSerialPort.EMPTY)
                    frame.Add((byte)~next());
                else if (b != HespInterface.HespSerialPort.ENQ)
                    frame.Add((byte)b);
                else
                {
                    HespInterface.HespPacket request = HespInterface.HespPacket.FromStream(new BinaryReader(new MemoryStream(frame.ToArray())));
                    // Attempts are counted per parameter id and sub-id, so each sub-value of a
                    // string write is refused twice on its own.
                    uint key = (uint)request.ParaId << 16 | request.SubId;
                    attempts[key] = attempts.ContainsKey(key) ? attempts[key] + 1 : 1;
                    HespInterface.HespPacket answer = new HespInterface.HespPacket();
                    // Attempts 1 and 2 get NAK, and attempt 3 and later get WRITE_ACK; only
                    // attempt 3 is recorded, so each key shows up in written at most once.
                    answer.Type = attempts[key] < 3 ? HespInterface.HespPacket.PacketType.NAK : HespInterface.HespPacket.PacketType.WRITE_ACK;
                    // The answer comes from the address the request was sent to.
                    answer.SenderAdr = request.ReceiverAdr;
                    answer.ParaId = request.ParaId;
                    answer.SubId = request.SubId;
                    if (attempts[key] == 3)
                        written.Add(request.SubId);
                    List<byte> reply = new List<byte> { HespInterface.HespSerialPort.EOT };
                    foreach (byte x in answer.ToStream().ToArray())
                        reply.AddRange(x == HespInterface.HespSerialPort.EOT || x == HespInterface.HespSerialPort.ENQ || x == HespInterface.HespSerialPort.EMPTY ? new byte[] { HespInterface.HespSerialPort.EMPTY, (byte)~x } : new byte[] { x });
                    reply.Add(HespInterface.HespSerialPort.ENQ);
                    write(pty, reply.ToArray(), (IntPtr)reply.Count);
                }
            }
        }

        [Fact]
        public void Hesp_AWriteAcknowledgedOnItsThirdAttemptSucceeds_AndAStringGoesToItsSubValue()
        {
            // When this returns true, the test body is skipped in the current process.
            if (TransportTests.RanInPreloadedChild(typeof(CanTests), nameof(Hesp_AWriteAcknowledgedOnItsThirdAttemptSucceeds_AndAStringGoesToItsSubValue)))
                return;
            int master = posix_openpt(2 | 0x100);   // O_RDWR | O_NOCTTY
            Assert.True(master >= 0 && grantpt(master) == 0 && unlockpt(master) == 0);
            // The port opens the slave side of the pseudo-terminal by its name, while HespDevice
            // serves the master side.
            HespInterface.HespSerialPort port = new HespInterface.HespSerialPort(Marshal.PtrToStringAnsi(ptsname(master)), 115200);
            try
            {
                List<ushort> written = new List<ushort>();
                Task.Run(() => HespDevice(master, written));
                HespInterface hesp = new HespInterface(port, 1);
                // A uint16 write of 5 to parameter 7, sub-value 0: the port must retry through the
                // two NAKs and return true on the acknowledgement.
                Assert.True(hesp.WriteToDevice<ushort>(new Parameter(null, 0, 7, "Value", "", "", "", 1, Parameter.DataTypes.TYPE_uint16, 0, ""), 0, 5));
                // sub-value 1 of a string parameter: its characters and terminator from sub-id 0x101 on
                Assert.True(hesp.WriteToDevice(new Parameter(null, 0, 8, "Texts", "", "", "", 2, Parameter.DataTypes.TYPE_string, 0, ""), 1, "A"));
                // Sub-id 0 from the first write, then the character and the terminator of the
                // string from 0x101 on.
                Assert.Equal(new ushort[] { 0, 0x101, 0x102 }, written);
            }
            finally
            {
                // The port is shut down before the master is closed, and both happen in finally so
                // a failed assertion still releases the pseudo-terminal.
                port.ShutDown();
                close(master);
            }
        }
    }
}
