using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DeviceSim;
using Peak.Can.Basic;
using TALTEDEX.Interface;
using TALTEDEX.PlugIn;
using Xunit;
using static TALTEDEX.Lab.Tests.LabTests;

namespace TALTEDEX.Lab.Tests
{
    /// <summary>
    /// Devices of the stand-in in the Lab: a found device gets a label in the "N Devices" drop-down,
    /// a new "!" line of its message ring (P90/P91) or an alert at the address in P134 shows a
    /// message box, the label goes when the device goes away, and a parameter file opened in a
    /// plugin becomes a file device.
    /// </summary>
    public class LabDeviceTests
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

        /// <summary>Waits as Until does while the calling thread handles its window messages.</summary>
        static void Pump(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Finds the stand-in's device through search, raises an alert on it and returns the text of
        /// the message box that the Lab shows.
        /// </summary>
        static string AlertShown(Lab lab, Func<TALTEDEXParaInterface, int> search, Action raise)
        {
            TALTEDEXParaInterface pi = Field<TALTEDEXParaInterface>(lab, "ParaInterface");
            Assert.Equal(1, search(pi));
            Assert.Single(Field<ToolStripDropDown>(lab, "DevicesDropDown").Items.Cast<ToolStripItem>());
            Assert.Equal("1 Device", Field<ToolStripDropDownButton>(lab, "DevicesDropDownButton").Text);
            raise();
            Form box = WaitForMessageBox();
            Assert.NotNull(box);
            string text = MessageText(box);
            box.Invoke((MethodInvoker)box.Close);
            return text;
        }

        [Fact]
        public void ShowsAMessageRingAlertAndDropsTheLostDevice()
        {
            Sim sim = new Sim();
            int port = sim.StartTcp(0);
            try
            {
                using (Lab lab = new Lab())
                {
                    string text = AlertShown(lab, pi => pi.EthernetLookForDevices(IPAddress.Loopback, (ushort)port, "Sim", 2000), () =>
                    {
                        sim.Device.Get(90).Text[3] = "!Pressure low";
                        sim.Device.Set(91, 0, "4");
                    });
                    Assert.Contains("Pressure low", text);

                    sim.Stop();
                    ToolStripDropDown devices = Field<ToolStripDropDown>(lab, "DevicesDropDown");
                    Until(() => devices.Items.Count == 0);
                    Assert.Equal(0, devices.Items.Count);
                    Field<TALTEDEXParaInterface>(lab, "ParaInterface").ShutDown();
                }
            }
            finally
            {
                sim.Stop();
            }
        }

        [Fact]
        public void ShowsTheAlertAtTheAlertAddress()
        {
            // A device without the message ring, so that the Lab watches its alert address (P134);
            // over UDP, since the Lab reads the alert from device memory.
            string sims = Path.GetDirectoryName(typeof(Sim).Assembly.Location);
            string dir = Path.Combine(Path.GetTempPath(), "labsim" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllLines(Path.Combine(dir, "params.csv"), File.ReadAllLines(Path.Combine(sims, "params.csv")).Where(l => !l.StartsWith("90;") && !l.StartsWith("91;")));
            File.Copy(Path.Combine(sims, "memory.txt"), Path.Combine(dir, "memory.txt"));
            Sim sim = new Sim(dir);
            UdpServer server = new UdpServer(sim.Device, 0, 0);
            sim.Track(server);
            try
            {
                using (Lab lab = new Lab())
                {
                    string text = AlertShown(lab, pi => pi.UDPLookForDevices(IPAddress.Loopback, (ushort)server.Port, 500, 3, false, UDPParaInterface.UDP_Parameterinterface_Version_actual),
                        () => sim.Device.Set(134, 0, "536871168"));
                    Assert.Contains("Pump pressure too high", text);
                    Field<TALTEDEXParaInterface>(lab, "ParaInterface").ShutDown();
                }
            }
            finally
            {
                sim.Stop();
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// With CAN auto-connect the Lab connects a device that announces itself. Switched off while
        /// its parameter list is read, it is connected again when it announces again, and every
        /// label is added on the Lab's thread; back after a loss, it refuses to read its message
        /// index (P91), and after its next loss it is still searched and connected again.
        /// </summary>
        [Fact]
        public void ConnectsAnAnnouncedCanDeviceAgainAfterAFailedConnect()
        {
            Sim sim = new Sim();
            CanServer node = new CanServer(sim.Device, new IPEndPoint(IPAddress.Loopback, 0), 0x120, 0x700);
            IPEndPoint bridge = new IPEndPoint(IPAddress.Loopback, node.Port);
            sim.Track(node);
            Environment.SetEnvironmentVariable("TALTEDEX_CAN_BRIDGE", bridge.ToString());
            ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(Lab).Assembly.GetType("TALTEDEX.Lab.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["CANAutoFind"] = true;
            settings["CANAutoConnect"] = true;
            try
            {
                using (Lab lab = new Lab())
                {
                    // the Lab's window, so that device events come to this thread
                    Assert.NotEqual(IntPtr.Zero, lab.Handle);
                    TALTEDEXParaInterface pi = Field<TALTEDEXParaInterface>(lab, "ParaInterface");
                    List<int> labelThreads = new List<int>();
                    bool refuseAtLabel = false;
                    Field<ToolStripDropDown>(lab, "DevicesDropDown").ItemAdded += (s, e) =>
                    {
                        lock (labelThreads)
                            labelThreads.Add(Thread.CurrentThread.ManagedThreadId);
                        if (refuseAtLabel)
                        {
                            refuseAtLabel = false;
                            lock (sim.Device.Sync)
                                sim.Device.Params.Remove(91);
                        }
                    };
                    pi.InitCANInterface(new CAN_HardwareSettings(TPCANType.PCAN_NONE, TPCANBaudrate.PCAN_BAUD_500K, PCANBasic.PCAN_USBBUS3, 0, 0), Field<EventHandler>(lab, "PlugInNotificationEvent"), 1000, 0x700, true);

                    // found (the receive loop reads its first frame about 10 s after connect); the
                    // Lab's thread reads its list only once the device is switched off
                    Until(() => pi.Devices.Count == 1);
                    node.Dispose();
                    Pump(() => pi.Devices.Count == 0);
                    node = new CanServer(sim.Device, bridge, 0x120, 0x700);
                    sim.Track(node);
                    Pump(() => pi.Devices.Count == 1 && pi.Devices.Values.Single().isInitialized);
                    Assert.True(pi.Devices.Values.Single().isInitialized);
                    lock (labelThreads)
                        Assert.All(labelThreads, t => Assert.Equal(Thread.CurrentThread.ManagedThreadId, t));

                    // lost on a read, back, P91 refused as its label is added
                    node.Dispose();
                    pi.Devices.Values.Single().ReadFromDevice(40);
                    Assert.Empty(pi.Devices);
                    Param p91 = sim.Device.Get(91);
                    refuseAtLabel = true;
                    node = new CanServer(sim.Device, bridge, 0x120, 0x700);
                    sim.Track(node);
                    Pump(() => !refuseAtLabel && pi.Devices.Count == 1);

                    // P91 answers again; lost while the Lab reads P91 in the background, then back
                    lock (sim.Device.Sync)
                        sim.Device.Params[91] = p91;
                    node.Dispose();
                    Pump(() => pi.Devices.Count == 0);
                    node = new CanServer(sim.Device, bridge, 0x120, 0x700);
                    sim.Track(node);
                    Pump(() => pi.Devices.Count == 1);
                    Assert.Single(pi.Devices);
                    pi.ShutDown();
                }
            }
            finally
            {
                settings["CANAutoFind"] = false;
                settings["CANAutoConnect"] = false;
                sim.Stop();
            }
        }

        [Fact]
        public void OpensAParameterFileFromAPluginAsAFileDevice()
        {
            Sim sim = new Sim();
            int port = sim.StartTcp(0);
            string file = Path.Combine(Path.GetTempPath(), "lab" + Guid.NewGuid().ToString("N") + ".bpf");
            try
            {
                using (Lab lab = new Lab())
                {
                    TALTEDEXParaInterface pi = Field<TALTEDEXParaInterface>(lab, "ParaInterface");
                    Assert.Equal(1, pi.EthernetLookForDevices(IPAddress.Loopback, (ushort)port, "Sim", 2000));
                    pi.Devices.Values.Single().WriteToFile(file, null);
                    ToolStripMain(lab).Items.Cast<ToolStripItem>().Last(i => i.Text == "LabTestPlugin").PerformClick();
                    LabTestPlugin plugin = (LabTestPlugin)Field<AvailablePlugins>(lab, "colAvailablePlugins").Find("LabTestPlugin").Instance;

                    plugin.LabNotification(plugin, new LabNotificationEventArgs { command = LabNotificationEventArgs.commands.Initialize, filename = file });
                    Device dev = pi.Devices.Values.Single(d => d.ConnectionType == Device.CommInterfaceType.FILE);
                    Assert.Contains(Field<ToolStripDropDown>(lab, "DevicesDropDown").Items.Cast<ToolStripItem>(), i => i.Tag == dev);
                    Assert.Equal("2 Devices", Field<ToolStripDropDownButton>(lab, "DevicesDropDownButton").Text);
                    pi.ShutDown();
                }
            }
            finally
            {
                sim.Stop();
                File.Delete(file);
            }
        }
    }
}
