using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DeviceSim;
using TALTEDEX.Interface;
using Xunit;
using static TALTEDEX.Lab.Tests.LabTests;

namespace TALTEDEX.Lab.Tests
{
    /// <summary>
    /// A device found over TCP from the stand-in: it gets a label in the "N Devices" drop-down, a
    /// new "!" line of its message ring (P90/P91) or an alert at the address in P134 shows a message
    /// box, and the label goes when the device goes away.
    /// </summary>
    public class LabAlertTests
    {
        /// <summary>The message box the Lab shows on its own thread, found by its caption.</summary>
        static Form WaitForMessageBox()
        {
            for (int i = 0; i < 200; i++)
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text.StartsWith("Message from Device"));
                if (box != null)
                    return box;
                Thread.Sleep(50);
            }
            return null;
        }

        static string MessageText(Form box) =>
            string.Join("|", box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(box)));

        static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ShowsDeviceAlertsAndDropsALostDevice(bool messageRing)
        {
            string dir = Path.GetDirectoryName(typeof(Sim).Assembly.Location);
            if (!messageRing)
            {
                // A device without the message ring: the Lab watches its alert address instead.
                dir = Path.Combine(Path.GetTempPath(), "labsim" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                File.WriteAllLines(Path.Combine(dir, "params.csv"), File.ReadAllLines(Path.Combine(Path.GetDirectoryName(typeof(Sim).Assembly.Location), "params.csv"))
                    .Where(l => !l.StartsWith("90;") && !l.StartsWith("91;")));
                File.Copy(Path.Combine(Path.GetDirectoryName(typeof(Sim).Assembly.Location), "memory.txt"), Path.Combine(dir, "memory.txt"));
            }
            Sim sim = new Sim(dir);
            int port = sim.StartTcp(0);
            try
            {
                using (Lab lab = new Lab())
                {
                    TALTEDEXParaInterface pi = Field<TALTEDEXParaInterface>(lab, "ParaInterface");
                    ToolStripDropDown devices = Field<ToolStripDropDown>(lab, "DevicesDropDown");
                    Assert.Equal(1, pi.EthernetLookForDevices(IPAddress.Loopback, (ushort)port, "Sim", 2000));
                    Assert.Equal(1, devices.Items.Count);
                    Assert.Equal("1 Device", Field<ToolStripDropDownButton>(lab, "DevicesDropDownButton").Text);

                    if (messageRing)
                    {
                        sim.Device.WriteString(90, 3, "!Pressure low");
                        sim.Device.Set(91, 0, "4");
                    }
                    else
                        sim.Device.Set(134, 0, "536871168");
                    Form box = WaitForMessageBox();
                    Assert.NotNull(box);
                    Assert.Contains(messageRing ? "Pressure low" : "Pump pressure too high", MessageText(box));
                    box.Invoke((MethodInvoker)box.Close);

                    sim.Stop();
                    Until(() => devices.Items.Count == 0);
                    Assert.Equal(0, devices.Items.Count);
                    pi.ShutDown();
                }
            }
            finally
            {
                sim.Stop();
            }
        }
    }
}
