/*
 * Runs the serial, TCP and USB device searches of TALTEDEXParaInterface against the DeviceSim Sim,
 * which listens on a TCP port, on a USB bridge port named in TALTEDEX_USB_BRIDGE, or on a pty
 * link. Each search test passes its result to CheckFoundDevice for the same read, write and array
 * checks. It then adds cases for its own transport, such as burst reads, long strings, memory
 * reads, unplugging and timeouts, and always ends with ShutDown and Stop. Serial tests run again
 * in a preloaded child process through RanInPreloadedChild. The last test feeds hand-built frames
 * straight into receive packets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using DeviceSim;
using TALTEDEX.Interface;
using Xunit;

namespace TALTEDEX.Tests
{
    /// <summary>
    /// The TCP, USB and serial searches through TALTEDEXParaInterface against the device stand-in,
    /// and the serial framing rules.
    /// </summary>
    public class TransportTests
    {
        /// <summary>
        /// What every search must give: the device registered (DeviceFound), its parameter list,
        /// a value read, written and read back, a multi-packet array and a string.
        /// </summary>
        static Device CheckFoundDevice(TALTEDEXParaInterface pi, Sim sim, int found)
        {
            // found is the count the search returned, so exactly one device must have answered.
            Assert.Equal(1, found);
            Device dev = Assert.Single(pi.Devices.Values);
            Assert.True(dev.DeviceInitialize(false, pi.Licenses));
            // The device's list holds every sim parameter except IDs 50 to 67.
            Assert.Equal(sim.Device.Params.Keys.Count(id => id < 50 || id > 67), dev.Parameters.Count);
            Assert.Equal("SysMsgIndex", dev.Parameters[91].Name);
            Assert.Equal(3u, dev.Parameters[91].ReadFromDevice<uint>(0));
            // -5000000000 fits only a 64-bit type, so the long read is exercised.
            Assert.Equal(-5000000000L, dev.Parameters[106].ReadFromDevice<long>(0));

            Assert.True(dev.Parameters[104].WriteToDevice<int>(-99, 0));
            Assert.Equal(-99, dev.Parameters[104].ReadFromDevice<int>(0));
            // Element 99 is written alone; reading the whole array back then shows the untouched
            // elements 1, 2, 3 and the new value at index 99.
            Assert.True(dev.Parameters[110].WriteToDevice<uint>(4711u, 99));
            uint[] array = dev.Parameters[110].ReadFromDevice<uint>();
            Assert.Equal(new uint[] { 1, 2, 3 }, array.Take(3));
            Assert.Equal(4711u, array[99]);
            // Writes element 1 of the string array, and the following full read refreshes Values
            // with both elements.
            Assert.True(dev.Parameters[111].WriteToDevice("written", 1));
            dev.ReadFromDevice(111);
            Assert.Equal(new[] { "hello", "written" }, dev.Parameters[111].Values);
            return dev;
        }

        [Fact]
        public void TcpSearchFindsTheDeviceThatReadsAndWrites()
        {
            Sim sim = new Sim();
            TALTEDEXParaInterface pi = new TALTEDEXParaInterface();
            try
            {
                // Port 0 lets the sim choose a free port, which StartTcp returns.
                int port = sim.StartTcp(0);
                Device found = null;
                pi.DeviceFound += (s, e) => found = ((DeviceEventArg)e).Device;
                pi.InitEthernetInterface();

                Device dev = CheckFoundDevice(pi, sim, pi.EthernetLookForDevices(IPAddress.Loopback, (ushort)port, "bench", 1000));
                Assert.Same(dev, found);
                Assert.Equal("bench", dev.UserName);
                // "bench" was passed to the search and is kept as UserName. In the sim's raw
                // bytes, element 99 of the uint array starts at byte 99 × 4 = 396.
                Assert.Equal(4711u, BitConverter.ToUInt32(sim.Device.Params[110].Raw, 99 * 4));

                // All values at once: the TCP burst read.
                dev.ReadAllParameterValues(false);
                Assert.Equal("!Overtemperature on stage 1", dev.Parameters[90].Values[1]);
                Assert.Equal(-2.25, (double)dev.Parameters[109]._Data[0]);
                Assert.Equal(4711u, (uint)dev.Parameters[110]._Data[99]);
            }
            finally
            {
                pi.ShutDown();
                sim.Stop();
            }
        }

        [Fact]
        public void TcpDeviceThatStopsAnsweringOrAnswersLateIsNotTakenAsRead()
        {
            Sim sim = new Sim();
            TALTEDEXParaInterface pi = new TALTEDEXParaInterface();
            try
            {
                int port = sim.StartTcp(0);
                Assert.Equal(1, pi.EthernetLookForDevices(IPAddress.Loopback, (ushort)port, "", 300));
                Device dev = pi.Devices.Values.Single();

                // The device sends one parameter record fewer than its count tells: the list read times out.
                Param gone = sim.Device.Params[100];
                // The sim's parameter table is changed only while holding its Sync lock.
                lock (sim.Device.Sync)
                    sim.Device.Params.Remove(100);
                // Running initialisation on a task caps the wait at 5 s, so a read that never ends
                // fails the test instead of hanging it.
                Task<bool> init = Task.Run(() => dev.DeviceInitialize(false, pi.Licenses));
                Assert.True(init.Wait(5000));
                Assert.False(init.Result);
                lock (sim.Device.Sync)
                    sim.Device.Params[100] = gone;
                Assert.True(dev.DeviceInitialize(false, pi.Licenses));

                // A busy device answers a burst read after its timeout; that answer, with the old run ID,
                // is what the next burst read gets, so that one has read nothing.
                List<Parameter> list = new List<Parameter> { dev.Parameters[104] };
                // Holding Sync keeps the sim from answering until this first burst read has
                // already timed out.
                lock (sim.Device.Sync)
                    Assert.False(dev.PInterfaceHandler.ReadFromDeviceBurst(list));
                // This call receives the late answer with the old run ID and refuses it; only the
                // third call gets a fresh answer, in which parameter 104 is -70000.
                Assert.False(dev.PInterfaceHandler.ReadFromDeviceBurst(list));
                Assert.True(dev.PInterfaceHandler.ReadFromDeviceBurst(list));
                Assert.Equal(-70000, (int)dev.Parameters[104]._Data[0]);
            }
            finally
            {
                pi.ShutDown();
                sim.Stop();
            }
        }

        [Fact]
        public void UsbSearchFindsTheDeviceThatReadsAndWrites()
        {
            Sim sim = new Sim();
            TALTEDEXParaInterface pi = new TALTEDEXParaInterface();
            try
            {
                // The USB search reaches the sim through this bridge address; StartUsb(0) returns
                // the port it chose.
                Environment.SetEnvironmentVariable("TALTEDEX_USB_BRIDGE", "127.0.0.1:" + sim.StartUsb(0));
                // A search with a different ID must find nothing before the matching ID is tried.
                Assert.Equal(0, pi.UsbLookForDevices(0x1cbf, -1, pi.Licenses));
                Device dev = CheckFoundDevice(pi, sim, pi.UsbLookForDevices(0x1cbe, -1, pi.Licenses));

                // A string that takes three 56-byte replies.
                string text = String.Concat(Enumerable.Range(0, 150).Select(i => (char)('a' + i % 26)));
                lock (sim.Device.Sync)
                    sim.Device.Params[111].Text[0] = text;
                dev.ReadFromDevice(111);
                Assert.Equal(text, dev.Parameters[111].Values[0]);

                // Unplugged: the first write fails, and the port can't be opened for the next ones.
                sim.Stop();
                // Once the sim is gone, the string-array write and the generic write must both
                // return false rather than throw.
                Assert.False(dev.PInterfaceHandler.WriteToDevice(dev.Parameters[110], new[] { "1" }));
                Assert.False(dev.PInterfaceHandler.WriteToDevice(dev.Parameters[110], new[] { "1" }));
                Assert.False(dev.Parameters[104].WriteToDevice<int>(5, 0));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TALTEDEX_USB_BRIDGE", null);
                pi.ShutDown();
                sim.Stop();
            }
        }

        [Fact]
        public void SearchesWhereNothingAnswersEndWithoutADevice()
        {
            TALTEDEXParaInterface pi = new TALTEDEXParaInterface();
            // The silent listener accepts connections but never answers. The other port is taken
            // and released at once, so connecting to it is refused.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                int silentPort = ((IPEndPoint)silent.LocalEndpoint).Port;
                TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
                closed.Start();
                int closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
                closed.Stop();
                // The USB bridge also points at the refused port.
                Environment.SetEnvironmentVariable("TALTEDEX_USB_BRIDGE", "127.0.0.1:" + closedPort);
                Stopwatch watch = Stopwatch.StartNew();

                Assert.Equal(0, pi.EthernetLookForDevices(IPAddress.Loopback, (ushort)closedPort, "", 300));
                Assert.Equal(0, pi.EthernetLookForDevices(IPAddress.Loopback, (ushort)silentPort, "", 300));
                Assert.Equal(0, pi.UsbLookForDevices(0x1cbe, -1, pi.Licenses));
                Assert.Empty(pi.Devices);
                // All three failed searches must end within 5 s together, so each one gives up on
                // its own timeout.
                Assert.True(watch.ElapsedMilliseconds < 5000);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TALTEDEX_USB_BRIDGE", null);
                silent.Stop();
                pi.ShutDown();
            }
        }

        /// <summary>
        /// Mono's SerialPort opens a pty only with stubs/ptyshim preloaded (tests/run.sh builds it and
        /// names it in TALTEDEX_PTYSHIM). A serial test in a process without it runs again in a child
        /// mono process with LD_PRELOAD set, and passes when the child passes.
        /// </summary>
        internal static bool RanInPreloadedChild(Type test, string method)
        {
            // Inside the child, LD_PRELOAD already names the shim, so the test body runs in this
            // process.
            if ((Environment.GetEnvironmentVariable("LD_PRELOAD") ?? "").Contains("ptyshim"))
                return false;
            string shim = Environment.GetEnvironmentVariable("TALTEDEX_PTYSHIM");
            Assert.True(File.Exists(shim ?? ""), "TALTEDEX_PTYSHIM must name stubs/ptyshim/libptyshim.so (tests/run.sh builds it)");
            // Starts the current test runner under mono on this assembly, limited to the one test
            // method, with the shim preloaded.
            ProcessStartInfo start = new ProcessStartInfo("mono", String.Format("\"{0}\" \"{1}\" -noshadow -method \"{2}.{3}\"",
                Environment.GetCommandLineArgs()[0], test.Assembly.Location, test.FullName, method));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.EnvironmentVariables["LD_PRELOAD"] = shim;
            using (Process child = Process.Start(start))
            {
                string output = child.StandardOutput.ReadToEnd();
                child.WaitForExit();
                // The child passes only with exit code 0 and the runner's "Total: 1," summary, so
                // a filter that ran no test does not count as a pass.
                Assert.True(child.ExitCode == 0 && output.Contains("Total: 1,"), output);
            }
            // True tells the caller that its body has already run in the child and that it must
            // return.
            return true;
        }

        [Fact]
        public void SerialSearchFindsTheDeviceThatReadsWritesAndReadsMemory()
        {
            if (RanInPreloadedChild(typeof(TransportTests), nameof(SerialSearchFindsTheDeviceThatReadsWritesAndReadsMemory)))
                return;
            Sim sim = new Sim();
            TALTEDEXParaInterface pi = new TALTEDEXParaInterface();
            string link = Path.Combine(Path.GetTempPath(), "taltedex-pty-" + Guid.NewGuid().ToString("N"));
            try
            {
                sim.StartSerial(link, 1);
                // SerialLookForDevice returns a bool, which is turned into the found count that
                // CheckFoundDevice expects.
                Device dev = CheckFoundDevice(pi, sim, pi.SerialLookForDevice(1, 500, 1, link, 9600, Parity.None, pi.Licenses, 115200) ? 1 : 0);
                Assert.Equal("SIM1", dev.Name);

                // A string longer than 127 characters has a two-byte length field in the answer.
                string text = new string('x', 200);
                Assert.True(dev.Parameters[111].WriteToDevice(text, 0));
                dev.ReadFromDevice(111);
                Assert.Equal(text, dev.Parameters[111].Values[0]);

                // 22 bytes is exactly the length of "Pump pressure too high", the text expected at
                // that address.
                MemoryArea area = new MemoryArea(0x20000120, 22, dev);
                bool completed = false;
                // completed becomes true only when the sender is the area itself.
                area.ReadCompleted += (s, e) => completed = s == area;
                dev.ReadMemoryFromDevice(area);
                Assert.True(completed);
                Assert.Equal("Pump pressure too high", System.Text.Encoding.ASCII.GetString(area.Data));
            }
            finally
            {
                pi.ShutDown();
                sim.Stop();
            }
        }

        [Fact]
        public void SerialDeviceErrorAnswerAndSilenceReachTheCaller()
        {
            if (RanInPreloadedChild(typeof(TransportTests), nameof(SerialDeviceErrorAnswerAndSilenceReachTheCaller)))
                return;
            Sim sim = new Sim();
            TALTEDEXParaInterface pi = new TALTEDEXParaInterface();
            string link = Path.Combine(Path.GetTempPath(), "taltedex-pty-" + Guid.NewGuid().ToString("N"));
            try
            {
                sim.StartSerial(link, 1);
                Stopwatch watch = Stopwatch.StartNew();
                Assert.False(pi.SerialLookForDevice(2, 200, 2, link, 115200, Parity.Even, pi.Licenses, 115200));
                Assert.InRange(watch.ElapsedMilliseconds, 600, 3000);   // three attempts of 200 ms
                Assert.Empty(pi.Devices);

                // With these arguments the search succeeds against the same sim.
                Assert.True(pi.SerialLookForDevice(1, 500, 0, link, 115200, Parity.Even, pi.Licenses, 115200));
                Device dev = pi.Devices.Values.Single();
                Parameter unknown = new Parameter(dev, 0, 999, "Unknown", "", "{0}", "", 1, Parameter.DataTypes.TYPE_uint32, 0xFF, "");
                // The unknown ID 999 is answered with an error frame, which arrives as the
                // FromDevice exception carrying the device's text.
                ParaInterfaceException ex = Assert.ThrowsAny<ParaInterfaceException>(() => dev.PInterfaceHandler.ReadFromDevice(unknown, 0));
                Assert.IsType<SerialParaInterfaceException_FromDevice>(ex);
                Assert.Contains("ID not found", ex.Text);

                // A ping that gets no answer times out.
                Assert.Throws<ParaInterfaceTimeoutException>(() =>
                    ((SerialParaInterface)dev.PInterfaceHandler).Hardwareport.TransceivePacket(dev, new SerialPacketPing(3, 115200), false));

                // A device that stops answering is lost in the transfer list's read, goes offline, and is found again once it is back.
                ManualResetEvent lost = new ManualResetEvent(false);
                pi.DeviceLost += (s, e) => lost.Set();
                Assert.True(dev.DeviceInitialize(false, pi.Licenses));
                sim.Stop();
                // The transfer list's background read is what notices the silent device and raises
                // DeviceLost.
                pi.TransferListAddParameter(dev.Parameters[104]);
                Assert.True(lost.WaitOne(10000));
                Assert.Empty(pi.Devices);
                // RemoveOfflineDevices leaves the lost Device object marked with the Offline
                // connection type.
                pi.RemoveOfflineDevices();
                Assert.Equal(Device.CommInterfaceType.Offline, dev.ConnectionType);
                sim.StartSerial(link, 1);
                // Restarting the sim on the same link lets a new search find the device again.
                Assert.True(pi.SerialLookForDevice(1, 500, 0, link, 115200, Parity.Even, pi.Licenses, 115200));
            }
            finally
            {
                pi.ShutDown();
                sim.Stop();
            }
        }

        /// <summary>
        /// A read answer as a device sends it: address, function, length, data, running counter, CRC (big-endian).
        /// </summary>
        static byte[] ReadAnswer(ushort runningCounter, params byte[] data)
        {
            // Address, function and length bytes, then the data, then the running counter in host
            // byte order from BitConverter; the CRC-16 with start value 0 covers all of these.
            byte[] frame = new byte[] { 1, 0x63, (byte)data.Length }.Concat(data).Concat(BitConverter.GetBytes(runningCounter)).ToArray();
            ushort crc = MathCRC16.Calc(0, frame, frame.Length);
            // The high CRC byte goes first, then the low one.
            return frame.Concat(new[] { (byte)(crc >> 8), (byte)crc }).ToArray();
        }

        static void Complete(SerialReceivePacket packet, byte[] frame, ushort expectedCounter)
        {
            // Every byte must be accepted before setComplete checks the CRC and the running
            // counter against the expected value.
            foreach (byte b in frame)
                Assert.True(packet.addChar(b));
            packet.setComplete(expectedCounter);
        }

        [Fact]
        public void SerialAnswersWithWrongCrcOrRunningCounterAreRefused()
        {
            // Four data bytes, so the length byte is 4 and Datalength reads 4.
            byte[] good = ReadAnswer(7, 0x01, 0x04, 0x00, 0x00);
            ReceivePacketReadParaResponse ok = new ReceivePacketReadParaResponse();
            Complete(ok, good, 7);
            Assert.True(ok.isCompleted());
            Assert.Equal(4u, ok.Datalength);

            byte[] corrupted = (byte[])good.Clone();
            // Index 4 is the second data byte, and flipping one bit there must break the CRC.
            corrupted[4] ^= 0x10;
            Assert.Throws<SerialParaInterfaceException_WrongCRC>(() => Complete(new ReceivePacketReadParaResponse(), corrupted, 7));
            // An intact frame checked against counter 8 instead of 7 fails on the running counter.
            Assert.Throws<SerialParaInterfaceException_WrongRunningCounter>(() => Complete(new ReceivePacketReadParaResponse(), good, 8));

            // An answer with function 0x6A, with its CRC appended high byte first, goes through
            // ReceivePacketError and must raise FromDevice with the device's text.
            byte[] error = { 1, 0x6A, 0x17, 7, 0 };
            ushort crc = MathCRC16.Calc(0, error, error.Length);
            ParaInterfaceException ex = Assert.Throws<SerialParaInterfaceException_FromDevice>(() =>
                Complete(new ReceivePacketError(), error.Concat(new[] { (byte)(crc >> 8), (byte)crc }).ToArray(), 7));
            Assert.Contains("access not allowed", ex.Text);
        }
    }
}
