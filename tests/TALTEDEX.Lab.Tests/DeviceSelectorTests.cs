/*
 * Drives the UDP and serial device selector dialogs through their own buttons and controls,
 * reaching private members by name with LabTests.Field, and then checks the StringCollections in
 * the settings object passed by ref.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using TALTEDEX.Interface.Forms;
using Xunit;
using static TALTEDEX.Lab.Tests.LabTests;

namespace TALTEDEX.Lab.Tests
{
    /// <summary>
    /// The device selectors the Lab's searches start from: the stored list comes back sorted with its
    /// ticks, Add stores the default address, Remove drops the ticked entries, OK hands the ticked
    /// devices back.
    /// </summary>
    public class DeviceSelectorTests
    {
        static StringCollection List(params string[] entries)
        {
            StringCollection list = new StringCollection();
            list.AddRange(entries);
            return list;
        }

        /// <summary>
        /// PerformClick raises Click only on a button that can be selected, so each test shows its
        /// dialog first.
        /// </summary>
        static void Click(Form form, string button) => Field<Button>(form, button).PerformClick();

        [Fact]
        public void IpSelectorKeepsListTicksAndDefaultAddress()
        {
            DeviceIpAdrBoxSettings settings = new DeviceIpAdrBoxSettings
            {
                defaultIP1 = 127, defaultIP4 = 1, defaultPort = 47300,
                ips = List("127.0.0.1:47300:Sim:False:0", "10.0.0.2:5:Old:False:0"),
                selectedips = List("127.0.0.1:47300:Sim:False:0")
            };
            using (DeviceIpAdrBox_UDP box = new DeviceIpAdrBox_UDP(ref settings, "UDP"))
            {
                box.Show();
                Field<TextBox>(box, "textBoxName").Text = "New";
                Click(box, "button_add");
                Assert.Equal(new[] { "10.0.0.2:5:Old:False:0", "127.0.0.1:47300:Sim:False:0", "127.0.0.1:47300:New:False:0" }, settings.ips.Cast<string>());

                // button_none clears the tick Sim got from selectedips, so only index 0, the Old
                // entry, is ticked and deleted.
                Click(box, "button_none");
                Field<CheckedListBox>(box, "checkedListBox1").SetItemChecked(0, true);
                Click(box, "button_delete");
                Assert.Equal(new[] { "127.0.0.1:47300:Sim:False:0", "127.0.0.1:47300:New:False:0" }, settings.ips.Cast<string>());

                Field<NumericUpDown>(box, "IP4").Value = 7;
                Click(box, "buttonOK");
                Assert.Equal(DialogResult.OK, box.DialogResult);
                ip_Device device = (ip_Device)box.ip_adressen.Cast<object>().Single();
                Assert.Equal("127.0.0.1", device.IpAdr.ToString());
                Assert.Equal(47300, device.port);
                Assert.Equal(7, box.settings.defaultIP4);
            }
        }

        [Fact]
        public void SerialSelectorHandsBackTickedAddresses()
        {
            DeviceSerialAdrBoxSettings settings = new DeviceSerialAdrBoxSettings
            {
                Addresses = List("200:B", "3:A"),
                selectedAddresses = List("200:B"),
                selectedSerialPorts = List("/tmp/tty0"),
                baudrate = 115200
            };
            using (DeviceIpAdrBox_Serial box = new DeviceIpAdrBox_Serial(ref settings, "Serial"))
            {
                box.Show();
                Click(box, "buttonOK");
                // The addresses come back in numeric order of the part before the colon, 3 before
                // 200, which string order would reverse.
                Assert.Equal(new[] { "3:A", "200:B" }, settings.Addresses.Cast<string>());
                Assert.Equal(200, ((Serial_Device)box.selected_devices.Cast<object>().Single()).Address);
            }
        }
    }
}
