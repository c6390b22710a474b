/*
 * Drives the parameter editor's windows against a simulated device. Each test builds a new
 * instance: the constructor starts the simulator's TCP server on a free port, finds exactly one
 * device, initializes it and reads every value, and Dispose shuts the interface down before the
 * simulator. The tests work the forms through their controls, found by name with Find, or through
 * private members reached by reflection. Work that finishes on the UI thread is awaited with
 * WaitFor, which pumps the message loop while it polls.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using DeviceSim;
using TALTEDEX.Interface;
using TALTEDEX.Parametereditor;
using TALTEDEX.Parametereditor.Forms;
using TALTEDEX.PlugIn;
using Xunit;

namespace TALTEDEX.Parametereditor.Tests
{
    /// <summary>
    /// The editor's other windows, each doing its job on a device of the stand-in found over TCP.
    /// </summary>
    public class WindowsTests : IDisposable
    {
        readonly Sim sim = new Sim();
        readonly TALTEDEXParaInterface pi = new TALTEDEXParaInterface();
        readonly Device dev;

        public WindowsTests()
        {
            // Port 0 lets the simulator pick a free port, and StartTcp returns it. The search must
            // report exactly one device within 1000 ms, otherwise the fixture fails before any
            // test runs.
            Assert.Equal(1, pi.EthernetLookForDevices(IPAddress.Loopback, (ushort)sim.StartTcp(0), null, 1000));
            dev = pi.Devices.Values.Single();
            // Initialization comes before the bulk read because the parameter list the read walks
            // comes from initialization. Every test then relies on the device's values already
            // being read.
            dev.DeviceInitialize(false, pi.Licenses);
            dev.ReadAllParameterValues(false);
        }

        public void Dispose()
        {
            pi.ShutDown();
            sim.Stop();
        }

        static T Find<T>(Control form, string name) where T : Control
        {
            // Searches child controls recursively; Single throws if the name matches no control or
            // more than one, so a renamed control fails the test here.
            return (T)form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void ScriptWritesAndReadsParameters()
        {
            scripting script = new scripting(pi);

            // Three script lines: a write with a trailing comment, a read of sub-value 1 of P111,
            // and a parameter the device lacks. The third line must yield an error line rather
            // than stop the run.
            string output = script.Run(dev, "P101 = 42 // write\r\nP111[1]\r\nP9999");

            Assert.Equal("P101 = 42\r\nP111[1] = world\r\nline 3: parameter P9999 does not exist\r\n", output.Replace(Environment.NewLine, "\r\n"));
            // The write must reach the simulator itself, so its raw first byte is checked rather
            // than the editor's copy.
            Assert.Equal("42", sim.Device.Get(101).Raw[0].ToString());
        }

        [Fact]
        public void MemoryDumpShowsTheAddressRange()
        {
            // TCP reads no memory; the stand-in's UDP server does.
            UdpServer udp = new UdpServer(sim.Device, 0, 0);
            sim.Track(udp);
            // A second device, reached over UDP, now sits in pi.Devices beside the TCP one, which
            // is why the next line picks it by connection type.
            Assert.Equal(1, pi.UDPLookForDevices(IPAddress.Loopback, (ushort)udp.Port, 500, 3, false, UDPParaInterface.UDP_Parameterinterface_Version_actual));
            Device udpDevice = pi.Devices.Values.Single(d => d.ConnectionType == Device.CommInterfaceType.ComInterfaceUDP);
            DockMemoryDump view = new DockMemoryDump(udpDevice, pi);
            view.Show();
            Find<TextBox>(view, "textBoxAddress").Text = "0x20000120";
            // 22 bytes from 0x20000120 give one full row of 16 and a second row of 6, starting at
            // 0x20000130.
            Find<TextBox>(view, "textBoxLength").Text = "22";

            Find<Button>(view, "buttonRead").PerformClick();

            TextBox dump = Find<TextBox>(view, "textBoxDump");
            // The read completes asynchronously; polling for the first row's address ensures the
            // dump has been written before the full text is compared.
            Assert.True(WaitFor(() => dump.Text.StartsWith("20000120")), dump.Text);
            Assert.Equal("20000120  50 75 6D 70 20 70 72 65 73 73 75 72 65 20 74 6F  Pump pressure to\r\n" +
                         "20000130  6F 20 68 69 67 68" + new string(' ', 30) + "  o high\r\n", dump.Text.Replace(Environment.NewLine, "\r\n"));
        }

        [Fact]
        public void CompareListsTheParametersThatDifferFromTheFile()
        {
            string file = Path.GetTempFileName() + ".bpf";
            // The file is saved before the change below, so it still holds P102's earlier value,
            // -1234.
            dev.WriteToFile(file, null);
            // Only P102 is changed on the device after the save, so it should be the only
            // difference apart from the filtered rows.
            dev.Parameters[102].WriteToDevice("-99", 0);
            ParaCompare compare = new ParaCompare(dev);

            compare.Load_Device_from_File(file, pi);
            compare.window_update();

            string[] rows = Find<ListView>(compare, "listViewCompare").Items.Cast<ListViewItem>()
                .Select(row => string.Join(";", row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)))
                .Where(row => !row.StartsWith("0312") && !row.StartsWith("0085")).ToArray(); // the device clock runs on, P85 marks the unsaved write
            // Each row is id;name;device value;file value, with the id zero-padded to four digits.
            Assert.Equal(new[] { "0102;TestInt16;-99;-1234" }, rows);
            File.Delete(file);
        }

        [Fact]
        public void EditedSubstitutionalTextShowsInTheValue()
        {
            EditSubstitutionalTexts edit = new EditSubstitutionalTexts();
            // The dialog edits the device's own substitution table, so the check below reads
            // through that same table.
            edit.wet = dev.SubstitutionalTexts;
            edit.Show();
            // Maps value 7 of P101 to the text "Seven"; the assertion only passes if the
            // simulator's P101 holds 7.
            Find<DataGridView>(edit, "dataGridViewTexts").Rows.Add("101", "7", "Seven");

            Find<Button>(edit, "buttonOK").PerformClick();

            Assert.Equal(DialogResult.OK, edit.DialogResult);
            // The dialog's OK alone does not change what Value() returns; the table has to be
            // re-initialized first.
            Wertersatztexte.ReInitialize(edit.wet);
            Assert.Equal("Seven", dev.Parameters[101].Value());
        }

        [Fact]
        public void ElementsAreAddedToAndRemovedFromACustomView()
        {
            ParameterListView list = new ParameterListView(false);
            AddCustomViewElement edit = new AddCustomViewElement(null, pi, list, false);
            edit.Show();
            ListBox deviceList = Find<ListBox>(edit, "listBoxDevice");
            // Selecting the Parameter object itself works because the device list holds Parameter
            // items.
            deviceList.SelectedItem = dev.Parameters[103];

            Find<Button>(edit, "buttonAdd").PerformClick();
            Assert.Equal(new[] { dev.Parameters[103] }, list.Parameters);
            // The view list holds the one element just added, so index 0 selects it for removal.
            Find<ListBox>(edit, "listBoxView").SelectedIndex = 0;
            Find<Button>(edit, "buttonRemove").PerformClick();

            Assert.Empty(list.Parameters);
        }

        [Fact]
        public void LinkerFileRowsSharingAnAreaAllShowItsValueAndLeaveParameterSelection()
        {
            ParameterListView list = new ParameterListView(false) { ShowValue = true };
            Form form = new Form();
            form.Controls.Add(list);
            form.Show();
            // A normal parameter row is added first so that selecting it afterwards shows that the
            // linker rows do not disturb parameter selection.
            list.ParameterAnzeigen(dev.Parameters[101]);
            MemoryArea area = new MemoryArea(0x20000120, 2, dev);
            // Both linker parameters share one MemoryArea, so a single update of that area must
            // refresh both rows.
            list.LinkerFileParameterAnzeigen(new LinkerFileParameter { Name = "a", MemArea = area });
            list.LinkerFileParameterAnzeigen(new LinkerFileParameter { Name = "b", MemArea = area });
            area.Data = new byte[] { 0x12, 0x34 };

            // Called directly, as the area's update event would call it, after the data is set.
            list.LinkerFileParameterAktualisieren(area, EventArgs.Empty);
            list.SelectParameter(101);

            // Only linker rows are checked, picked out by their Tag type; sub-item 1 holds the
            // shown value.
            Assert.Equal(new[] { "12-34", "12-34" }, list.Items.Cast<ListViewItem>()
                .Where(i => i.Tag is ParameterListView.LinkerFileParameterListViewItemInfo).Select(i => i.SubItems[1].Text));
            Assert.Equal(101, list.SelectedParameter.ParameterID);
            form.Close();
        }

        /// <summary>
        /// A plugin's dock window that shows the last value of P103 it was handed.
        /// </summary>
        class ValueWindow : Dock_template
        {
            public string Shown;
            /// <summary>
            /// Registering P103 in used_Parameters is what makes the editor hand this window that
            /// parameter's updates through Daten_aktualisieren.
            /// </summary>
            public ValueWindow(ushort id, Device dev, Parameter p) : base(id, dev) { used_Parameters[p.ParameterID] = p; }
            public override void Daten_aktualisieren(ParameterEventArg pe) { Shown = pe.Parameter.Value(); }
        }

        [Fact]
        public void DockNodeOpensItsTemplateWindowWhichGetsItsParametersValues()
        {
            // Deletes any saved desktop layout so the editor starts from its default docking
            // rather than restoring windows from an earlier run.
            File.Delete(Path.Combine(Path.GetDirectoryName(Application.LocalUserAppDataPath), "default.desktop"));
            // The factory builds a ValueWindow for id 7, and delegateDoesSupportDevice returns
            // true for every device, so the node appears under any device.
            DockFenster_info info = new DockFenster_info { id = 7, name = "Voltage", tooltip = "P103",
                del = (id, d) => new ValueWindow(id, d, d.Parameters[103]), delegateDoesSupportDevice = d => true };
            Parametereditor editor = new Parametereditor((s, e) => { }, new List<DockFenster_info> { info });
            editor.Init(pi);
            editor.Show();
            // TreeViewMain is private, so it is read by reflection; the test breaks if that field
            // is renamed.
            TreeView tree = (TreeView)typeof(Parametereditor).GetField("TreeViewMain", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
            // Waits for one device node that has child nodes, which are filled in after Show.
            Assert.True(WaitFor(() => tree.Nodes.Count == 1 && tree.Nodes[0].Nodes.Count > 0));
            tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Voltage");

            // The private double-click handler is invoked directly with a left double-click on the
            // selected node; a real mouse event is not needed.
            typeof(Parametereditor).GetMethod("TreeViewMain_NodeMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(editor, new object[] { tree, new TreeNodeMouseClickEventArgs(tree.SelectedNode, MouseButtons.Left, 2, 0, 0) });
            // Sets P103's raw value in the simulator after the window has opened, so its update
            // must arrive through the editor's polling.
            sim.Device.Set(103, 0, "1234");

            ValueWindow window = Application.OpenForms.OfType<ValueWindow>().Single();
            Assert.Equal("Voltage", window.TabText);
            // Raw 1234 must show as "123.4 V", the parameter's scaled and unit-formatted value.
            Assert.True(WaitFor(() => window.Shown == "123.4 V"), window.Shown);
            // Id 8 has no DockFenster_info registered, so the selection method must fall back to a
            // window of type Dock_unbekannt.
            Dock_template unknown = (Dock_template)typeof(Parametereditor).GetMethod("Dock_fenster_auswaehlen", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(editor, new object[] { (ushort)8, dev });
            Assert.Equal("Dock_unbekannt", unknown.GetType().Name);
            editor.Close();
        }

        static bool WaitFor(Func<bool> condition)
        {
            // Checks at most 100 times, 50 ms apart (about 5 s). DoEvents lets UI-thread work such
            // as async results and timers run in between.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            // A final check so that the result reflects the state after the last wait.
            return condition();
        }
    }
}
