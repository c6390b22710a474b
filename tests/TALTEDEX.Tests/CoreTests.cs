/*
 * Covers the core's value conversion, checksums, substitution texts, parameter files, licence
 * checks, parameter copying, CAN device storage and the Wireshark debug listener. Each test builds
 * its device with CoreTestDevice or by hand. Files go to the temp directory with a GUID in the
 * name. The version check is reached by reflection because DeviceSupported is not public, and the
 * listener test talks to the fixed loopback port 19000.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using TALTEDEX.Interface;
using TALTEDEX.Interface.Forms;
using Xunit;

namespace TALTEDEX.Tests
{
    public class CoreTests
    {
        [Fact]
        public void ParameterValueIsFormattedAndParsedForWriteWithinLimits()
        {
            // The cast selects the constructor that takes a TALTEDEXParaInterface for the null
            // argument.
            Device dev = new Device((TALTEDEXParaInterface)null);
            // With the Q15 format the raw 16-bit value is scaled by 32768: raw 16384, the upper
            // limit, displays as 0.5.
            Parameter p = new Parameter(dev, 1, 7, "Gain", "", "{0}", "Q15", 1, Parameter.DataTypes.TYPE_int16, 0x55, "");
            p._MinValue = (short)0;
            p._MaxValue = (short)16384;
            p._Data[0] = (short)16384;

            // Compared with 0.5.ToString() so that the decimal separator follows the current
            // culture.
            Assert.Equal(0.5.ToString(), p.ValueFormat(0, "{0}", false));
            // Text with a comma decimal and a trailing unit is parsed: 0.25 × 32768 gives raw
            // 8192.
            Assert.Equal(8192.0, p.FormatValueForWrite("0,25 V"));
            // 0.75 would be raw 24576, above the 16384 maximum; -0.25 would be -8192, below the 0
            // minimum.
            Assert.Throws<ParameterAboveLimit>(() => p.FormatValueForWrite(0.75));
            Assert.Throws<ParameterBelowLimit>(() => p.FormatValueForWrite(-0.25));
            // Text with no number is refused with the plain Exception type, which Assert.Throws
            // requires exactly.
            Assert.Throws<Exception>(() => p.FormatValueForWrite("abc"));
        }

        [Fact]
        public void CrcClassesGiveTheirCheckValues()
        {
            byte[] check = Encoding.ASCII.GetBytes("123456789");
            // Expected values for the ASCII check string "123456789"; MathCrc16 starts from
            // 0xFFFF, the other CRC calls from 0.
            Assert.Equal(0xCBF43926u, new Crc32().ComputeChecksum(check));
            Assert.Equal(0x5D38, MathCRC16.Calc(0, check, check.Length));
            Assert.Equal(0x37, MathCRC8.Calc(0, check, check.Length));
            Assert.Equal(0xFF49, MathCrc16.Calc(0xFFFF, check, (uint)check.Length));
        }

        [Fact]
        public void SubstitutionalTextReplacesTheDeviceValue()
        {
            Device dev = CoreTestDevice.Create(null, null);
            Parameter p = dev.Parameters[100];
            p.Einheit = "{0}";
            // Raw values 10 and 20 of parameter 100 map to Stop and Run; 30 has no entry and shows
            // through the "{0}" unit as plain 30.
            p._SubstitutionTextString = "10=Stop;20=Run";
            dev.LoadParameterSubstitutionalTexts();

            Assert.Equal("Stop", p.Value(0));
            Assert.Equal("Run", p.Value(1));
            Assert.Equal("30", p.Value(2));

            // A texts file applies to its device up to the device's version, compared as numbers.
            MethodInfo supported = typeof(Wertersatztexte).GetMethod("DeviceSupported", BindingFlags.NonPublic | BindingFlags.Instance);
            Wertersatztexte file = new Wertersatztexte { DeviceName = "Pump", DeviceVersionHigh = 9, DeviceVersionLow = 0 };
            // Read as numbers, 10.0 is above the file's 9.0 and passes, while 4.1 is below it and
            // fails; as strings, "10" would sort before "9".
            dev.Version = "V10.0";
            Assert.True((bool)supported.Invoke(file, new object[] { dev }));
            dev.Version = "V4.1";
            Assert.False((bool)supported.Invoke(file, new object[] { dev }));
        }

        [Theory]
        [InlineData(".bpf")]
        [InlineData(".xml")]
        public void DeviceWrittenToParameterFileIsReadBack(string extension)
        {
            string file = Path.Combine(Path.GetTempPath(), "core_" + Guid.NewGuid().ToString("N") + extension);
            // Whatever the format, name, all three data arrays, the limits and group membership
            // must come back; the extension chooses the format and the connection type reported on
            // reading.
            CoreTestDevice.Create(null, null).WriteToFile(file, null);

            Device back = Device.ReadFromFile(file, new TALTEDEXParaInterface());

            Assert.Equal("Pump", back.Name);
            Assert.Equal(new object[] { 10, 20, 30 }, back.Parameters[100].Data);
            Assert.Equal(0.25f, back.Parameters[101].Data[0]);
            Assert.Equal(new object[] { "eins", "grün" }, back.Parameters[102].Data);
            Assert.Equal(1000, back.Parameters[100]._MaxValue);
            Assert.Equal(extension == ".xml" ? Device.CommInterfaceType.ComInterfaceXmlFile : Device.CommInterfaceType.FILE, back.ConnectionType);
            Assert.Equal(0, back.Access_Level);
            Assert.Contains(back.Groups, g => g.GroupID == 1 && g.Parameters.ContainsKey(102));
        }

        [Fact]
        public void BpfFileEndsWithTheBigEndianCrc32OfItsContent()
        {
            string file = Path.Combine(Path.GetTempPath(), "core_" + Guid.NewGuid().ToString("N") + ".bpf");
            CoreTestDevice.Create(null, null).WriteToFile(file, null);

            byte[] bytes = File.ReadAllBytes(file);
            // The CRC-32 covers every byte except the last four.
            uint crc = new Crc32().ComputeChecksum(bytes.Take(bytes.Length - 4).ToArray());
            // BitConverter gives host byte order, which is little-endian on usual hosts, so the
            // reversed bytes are the big-endian form expected at the file's end.
            Assert.Equal(Enumerable.Reverse(BitConverter.GetBytes(crc)), bytes.Skip(bytes.Length - 4));
        }

        [Fact]
        public void LicenceFileThatFailsItsTestIsRefused()
        {
            string dir = Path.Combine(Path.GetTempPath(), "core_lic_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Code1 12345 must fail the licence test, so ReadLicenseFiles must not keep this file.
            DeviceLicenseCode forged = new DeviceLicenseCode { Username = "someone", AccessLevel = 4, Valid_Until = DateTime.Today.AddYears(1), Code1 = 12345 };
            using (StreamWriter w = new StreamWriter(Path.Combine(dir, "forged.xml")))
                new XmlSerializer(typeof(LicenseCode)).Serialize(w, forged);
            TALTEDEXParaInterface pi = new TALTEDEXParaInterface();

            pi.ReadLicenseFiles(dir, 0);
            Assert.Empty(pi.Licenses.LicenseCodes);

            // A licence that never passed its test gives no access level either.
            pi.Licenses.LicenseCodes.Add(forged);
            Device dev = CoreTestDevice.Create(pi, null);
            // Initialisation still succeeds even with this licence in the list; only the access
            // level stays 0.
            Assert.True(dev.DeviceInitialize(false, pi.Licenses));
            Assert.Equal(0, dev.Access_Level);
        }

        [Fact]
        public void ParameterCopiedToAnotherDeviceKeepsItsLimitsAndSkipsUnreadValues()
        {
            Parameter source = CoreTestDevice.Create(null, null).Parameters[100];
            source._Data[1] = null;
            TestInterface iface = new TestInterface();
            int written = 0;
            iface.ParameterWritten += (s, e) => written++;

            // Element 1 of the source is null, so only elements 0 and 2 reach the generic
            // per-element write counted here; the copy keeps the source's maximum of 1000.
            Parameter copy = source.CopyParameterToDevice(new Device(null, iface, Device.CommInterfaceType.ComInterfaceEthernet));

            Assert.Equal(2, written);
            Assert.Equal(1000, copy._MaxValue);
            // Parameters that belong to no device compare by their own fields.
            Assert.Equal(new Parameter(), new Parameter());
        }

        [Fact]
        public void CanDeviceWhoseNameHoldsAColonIsReadBackFromItsStoredForm()
        {
            // 0x120 is 288 decimal, the first field of the stored form. The name's own colon sits
            // between the ID and the flags and must survive the round trip.
            CAN_Device device = new CAN_Device(new CAN_Device(0x120, "Pump:2", true, 3).speichern());

            Assert.Equal("288:Pump:2:True:3", device.speichern());
            Assert.Equal("Pump:2 0x120", device.ToString());
        }

        [Fact]
        public void FileThatIsNoParameterFileIsNamedInTheMessage()
        {
            string file = Path.Combine(Path.GetTempPath(), "core_" + Guid.NewGuid().ToString("N") + ".bpf");
            File.WriteAllText(file, "no parameters here");

            // The message must name the full path of the refused file.
            Exception ex = Assert.ThrowsAny<Exception>(() => Device.ReadFromFile(file, null));
            Assert.Equal("Generic Data Error: " + file + " is no parameter file", ex.Message);
        }

        [Fact]
        public void WiresharkClientThatDropsAtOnceIsLetGoAndTheNextOneIsServed()
        {
            // Constructing the interface starts its listener on loopback port 19000.
            new WiresharkDebugInterface();
            byte[] header = new byte[24];
            TcpClient first = new TcpClient();
            first.Connect(IPAddress.Loopback, 19000);
            first.ReceiveTimeout = 5000;
            // Every client that is served first receives a 24-byte header.
            Assert.Equal(24, first.GetStream().Read(header, 0, 24));
            // A client that resets its connection waits until the first one leaves.
            using (Socket dropped = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                // Linger on with a zero timeout makes closing send a reset instead of a normal
                // close.
                dropped.LingerState = new LingerOption(true, 0);
                dropped.Connect(IPAddress.Loopback, 19000);
            }
            // The pause lets the listener see the reset before the first client leaves.
            Thread.Sleep(100);
            first.Close();

            // The next client must still get its header, so neither the reset client nor the
            // closed one leaves the listener blocked.
            TcpClient next = new TcpClient();
            next.Connect(IPAddress.Loopback, 19000);
            next.ReceiveTimeout = 5000;
            Assert.Equal(24, next.GetStream().Read(header, 0, 24));
            next.Close();
        }
    }
}
