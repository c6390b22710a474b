/*
 * Opens the parameter editor through its plugin class on an interface connected over TCP to a
 * simulated device. Tests then run the editor's handlers, many of them private and reached by
 * reflection through Field and Call, and read the results back from sim.Device. xUnit builds a new
 * instance for every test, so each one gets its own simulator, interface and editor. The
 * constructor deletes the saved desktop file first, so no views left over from an earlier test
 * reopen. Dialogs are answered by UI-thread timers that close modal forms while a handler blocks.
 * WaitFor pumps the message loop and fails the test on timeout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TALTEDEX.Interface;
using TALTEDEX.Interface.Forms;
using TALTEDEX.PlugIn;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;
using ZedGraph;

namespace TALTEDEX.Parametereditor.Tests
{
    /// <summary>
    /// The editor opened through its plugin class as the Lab opens it, on an interface that found the device
    /// stand-in over TCP. Parameter 101 (group 3) is an uint8 with limits 0..200, 312 the device clock.
    /// </summary>
    public class EditorJobTests : IDisposable
    {
        readonly DeviceSim.Sim sim = new DeviceSim.Sim();
        readonly TALTEDEXParaInterface pi = new TALTEDEXParaInterface();
        readonly PlugInParametereditor plugin = new PlugInParametereditor();
        readonly Parametereditor editor;
        readonly Device dev;

        public EditorJobTests()
        {
            // Without this, the layout saved when an earlier test closed the plugin would reopen
            // group views, and tests that expect no open views would fail.
            File.Delete(Path.Combine(Path.GetDirectoryName(Application.LocalUserAppDataPath), "default.desktop"));
            dev = Connect(sim);
            plugin.Initialize(pi, (s, e) => { }, new AvailablePlugins());
            editor = Field<Parametereditor>(plugin, "editor");
            // The tree must show exactly the one connected device before any test starts.
            WaitFor(() => Tree.Nodes.Count == 1);
        }

        public void Dispose()
        {
            // Closing the plugin before the interface and simulator go away is also what saves the
            // layout the next constructor deletes.
            plugin.CloseRequest();
            pi.ShutDown();
            sim.Stop();
        }

        Device Connect(DeviceSim.Sim s)
        {
            List<Device> known = pi.Devices.Values.ToList();
            // Known devices are recorded first so the newly found one can be picked out below;
            // Single throws unless the search added exactly one device.
            pi.EthernetLookForDevices(IPAddress.Loopback, (ushort)s.StartTcp(0), "SIM1", 2000);
            Device d = pi.Devices.Values.Single(x => !known.Contains(x));
            // Once isInitialized is true, short-circuiting stops further calls; until then
            // DeviceInitialize is retried on every poll.
            WaitFor(() => d.isInitialized || d.DeviceInitialize(false, pi.Licenses));
            return d;
        }

        /// <summary>
        /// Read from the private field on every access; after the plugin is initialized again,
        /// these still read the first editor, so that test reads the new editor itself.
        /// </summary>
        TreeView Tree { get { return Field<TreeView>(editor, "TreeViewMain"); } }

        List<DockParaListView> ListViews { get { return Field<List<DockParaListView>>(editor, "ListViews"); } }

        DockParaListView OpenGroupOf(ushort paraId)
        {
            // Fails the test if the group cannot be opened; Single then also fails if more than
            // one view holds the parameter.
            Assert.True(editor.OpenParameterGroup(dev, paraId));
            return ListViews.Single(v => v.Group.Parameters.ContainsKey(paraId));
        }

        static T Field<T>(object o, string name)
        {
            // Searches only the fields declared on the runtime type, not private fields of its
            // base classes; a wrong name gives a NullReferenceException.
            return (T)o.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static object Call(object o, string name, params object[] args)
        {
            // Throws AmbiguousMatchException for an overloaded name, and exceptions thrown by the
            // target arrive wrapped in TargetInvocationException.
            return o.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        /// <summary>
        /// Polls every 20 ms until done() is true or the deadline passes, then asserts, so a
        /// timeout fails the test instead of returning false.
        /// </summary>
        static void WaitFor(Func<bool> done, int ms = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(done());
        }

        /// <summary>
        /// Returns null when the parameter is not listed, which keeps a WaitFor on the text
        /// polling.
        /// </summary>
        static string ValueCell(ParameterListView view, ushort paraId)
        {
            foreach (ListViewItem item in view.Items)
            {
                ParameterListView.ParameterListViewItemInfo info = (ParameterListView.ParameterListViewItemInfo)item.Tag;
                if (info.Parameter.ParameterID == paraId)
                    return item.SubItems.Cast<ListViewItem.ListViewSubItem>().First(s => ((ParameterListView.ListViewItemInfo)s.Tag).SubItemType == ParameterListView.ListViewItemInfo.SubItemInfo.Value).Text;
            }
            return null;
        }

        /// <summary>
        /// Opens the inline editor on the row of paraId, types text and presses Return, as the user does.
        /// </summary>
        void EditValue(ParameterListView view, ushort paraId, string text)
        {
            view.SelectParameter(paraId);
            Call(editor, "ParameterListView_CreateCustomEditControl", view);
            // The inline editor is taken to be the last child control, which holds only if it was
            // added after every other one.
            Control edit = view.Controls.Cast<Control>().Last();
            edit.Text = text;
            Call(editor, "ParameterListView_CustomControl_KeyDown", edit, new KeyEventArgs(Keys.Return));
        }

        /// <summary>
        /// Runs a command of the editor and presses OK on each message box it shows, as a user does; returns their texts.
        /// </summary>
        List<string> ConfirmingMessages(string handler)
        {
            List<string> texts = new List<string>();
            // Handlers act on the selected tree node, so the device's root node is selected first.
            Tree.SelectedNode = Tree.Nodes[0];
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // The list is copied because setting DialogResult closes the box and changes
                    // OpenForms while it is being enumerated; each box's texts are taken before it
                    // closes.
                    foreach (InfoBox box in Application.OpenForms.OfType<InfoBox>().Where(f => f.Modal).ToList())
                    {
                        texts.Add(string.Join(" ", AllTexts(box)));
                        box.DialogResult = DialogResult.OK;
                    }
                };
                timer.Start();
                // The call blocks while its message boxes are open; the timer, which runs on this
                // same thread, closes them.
                Call(editor, handler, null, EventArgs.Empty);
            }
            return texts;
        }

        static IEnumerable<string> AllTexts(Control c)
        {
            // Depth-first: the control's own text first, then those of its children in order.
            return new[] { c.Text }.Concat(c.Controls.Cast<Control>().SelectMany(AllTexts));
        }

        [Fact]
        public void TreeShowsTheDeviceWithItsGroups()
        {
            TreeNode root = Tree.Nodes[0];
            Assert.Equal(dev.Description, root.Text);
            Assert.Contains(root.Nodes.Cast<TreeNode>(), n => n.Text == dev.GetGroupByID(3).Name);
        }

        [Fact]
        public void ShowParaIdOpensTheGroupWithLiveValues()
        {
            plugin.ShowParaID(101, dev);
            DockParaListView view = ListViews.Single();
            Assert.Equal(101, view.ListViewParameter.SelectedParameter.ParameterID);
            sim.Device.Set(101, 0, "9");
            // The cell must follow a change made on the device side, so the editor keeps reading
            // live values.
            WaitFor(() => ValueCell(view.ListViewParameter, 101) == "9");
        }

        [Fact]
        public void InlineEditorWritesAValueAndRefusesOneAboveItsMaximum()
        {
            DockParaListView view = OpenGroupOf(101);
            EditValue(view.ListViewParameter, 101, "42");
            Assert.Equal(42, sim.Device.Get(101).Raw[0]);
            EditValue(view.ListViewParameter, 101, "201");
            // 201 is refused and the value stays at 42.
            Assert.Equal(42, sim.Device.Get(101).Raw[0]);
        }

        [Fact]
        public void InlineEditorLeftByFocusElsewhereGoesAwayAndWritesNothing()
        {
            DockParaListView view = OpenGroupOf(101);
            // The invalid text leaves the inline editor open, so the same control is edited again
            // below.
            EditValue(view.ListViewParameter, 101, "abc");
            Control edit = view.ListViewParameter.Controls.Cast<Control>().Last();
            edit.Text = "3";
            Tree.Focus();
            WaitFor(() => view.ListViewParameter.Controls.Count == 0);
            // Leaving by focus writes nothing; 101 still holds 7, the value it had before the
            // edit.
            Assert.Equal(7, sim.Device.Get(101).Raw[0]);
        }

        [Fact]
        public void InlineEditorWritesTheDeviceTextOfTheChosenSubstitutionText()
        {
            ParameterWertersatzttexte texts = new ParameterWertersatzttexte { ParaId = 101 };
            texts.Wertersatztexte.Add(new Wertersatztext("0", "Off"));
            texts.Wertersatztexte.Add(new Wertersatztext("5", "Half"));
            dev.SubstitutionalTexts.SubstitutionalTexts.Add(texts);
            // The added texts must be taken up through ReInitialize before the editor opens, so a
            // ComboBox is created instead of a text box.
            Wertersatztexte.ReInitialize(dev.SubstitutionalTexts);
            DockParaListView view = OpenGroupOf(101);
            view.ListViewParameter.SelectParameter(101);
            Call(editor, "ParameterListView_CreateCustomEditControl", view.ListViewParameter);
            ComboBox combo = view.ListViewParameter.Controls.OfType<ComboBox>().Single();
            combo.SelectedIndex = combo.Items.Cast<Wertersatztext>().ToList().FindIndex(t => t.ErsatzText == "Half");
            Call(editor, "ParameterListView_CustomControl_KeyDown", combo, new KeyEventArgs(Keys.Return));
            // Choosing "Half" writes its device text "5", not the displayed text.
            Assert.Equal(5, sim.Device.Get(101).Raw[0]);
        }

        [Fact]
        public void SetToMaxMinAndDefaultFromTheContextMenu()
        {
            DockParaListView view = OpenGroupOf(101);
            view.ListViewParameter.SelectParameter(101);
            Call(editor, "ParameterListView_MouseRightClickValue", view.ListViewParameter, EventArgs.Empty);
            // The menu is only needed so its items are in place; it is closed, and the items are
            // then clicked directly.
            Field<ContextMenuStrip>(editor, "contextMenuStripPara").Close();
            Field<ToolStripMenuItem>(editor, "maxValueToolStripMenuItem").PerformClick();
            Assert.Equal(200, sim.Device.Get(101).Raw[0]);
            Field<ToolStripMenuItem>(editor, "defaultValueToolStripMenuItem").PerformClick();
            Assert.Equal(0, sim.Device.Get(101).Raw[0]);
        }

        [Fact]
        public void SaveToMemoryStoresTheChangedValues()
        {
            EditValue(OpenGroupOf(101).ListViewParameter, 101, "42");
            // Parameter 85 reads 1 after an unsaved edit and 0 after the save, matching the status
            // text below.
            Assert.Equal(1, sim.Device.Get(85).Raw[0]);
            Assert.Contains(ConfirmingMessages("toolStripButton_MemCmd_Click"), t => t.Contains("Settings saved"));
            Assert.Equal(0, sim.Device.Get(85).Raw[0]);
            Assert.Equal("Parameters not modified", Field<ToolStripStatusLabel>(editor, "toolStripLabelFlashModifiedText").Text);
        }

        [Fact]
        public void FactoryResetRestoresTheDefaults()
        {
            sim.Device.Set(101, 0, "42");
            Assert.Contains(ConfirmingMessages("toolStripButton_ResetFlash_Click"), t => t.Contains("All settings have been restored"));
            Assert.Equal(0, sim.Device.Get(101).Raw[0]);
        }

        [Fact]
        public void ResetCommandRestartsTheDevice()
        {
            Assert.Contains(ConfirmingMessages("toolStripButton_ResetDevice_Click"), t => t.Contains("Device restarting"));
        }

        [Fact]
        public void LoadFromFileIsRefusedWhileRunningAndBelowUserAccess()
        {
            // The first refusal names the running mode. After parameter 1038 is set to 0 the
            // access level reads 0, and the refusal names the viewer level.
            Assert.Contains(ConfirmingMessages("loadFromFileCompleteToolStripMenuItem_Click"), t => t.Contains("running mode"));
            sim.Device.Set(1038, 0, "0");
            Assert.Equal(0, dev.Access_Level);
            Assert.Contains(ConfirmingMessages("loadFromFileCompleteToolStripMenuItem_Click"), t => t.Contains("Viewer Access-Level"));
        }

        [Fact]
        public void DoubleClickOnTheIdExpandsTheSubIds()
        {
            DockParaListView view = OpenGroupOf(110);
            view.ListViewParameter.SelectParameter(110);
            ListViewItem row = view.ListViewParameter.SelectedItems[0];
            Call(editor, "ParameterListView_MouseDoubleClickParaID", view.ListViewParameter,
                new ParameterListView.ParameterListViewItemClickEventArgs((ParameterListView.ListViewItemInfo)row.Tag, row));
            Assert.True(view.ListViewParameter.ParameterExpanded(dev.Parameters[110]));
            // Once expanded, parameter 110 fills 100 rows, one per sub-ID.
            Assert.Equal(100, view.ListViewParameter.Items.Cast<ListViewItem>().Count(i => ((ParameterListView.ParameterListViewItemInfo)i.Tag).Parameter.ParameterID == 110));
        }

        [Fact]
        public void DeviceSavedToBpfOpensAgainAsAFileDevice()
        {
            sim.Device.Set(101, 0, "77");
            string file = Path.Combine(Path.GetTempPath(), "pe-test.bpf");
            // Values are read from the device into dev first; without this the file would keep
            // older values instead of 77.
            Call(editor, "UpdateAllParameterValues", dev);
            dev.WriteToFile(file, null);
            Device fileDev = Device.ReadFromFile(file, pi);
            Assert.Equal("77", fileDev.Parameters[101].Value(0));
            File.Delete(file);
        }

        [Fact]
        public void CopyToAnotherDeviceWritesItsParameters()
        {
            DeviceSim.Sim sim2 = new DeviceSim.Sim();
            try
            {
                Device dev2 = Connect(sim2);
                sim.Device.Set(101, 0, "123");
                // Refreshes the cached value so the copy sends 123 and not an older value.
                dev.ReadFromDevice(101);
                Tree.SelectedNode = Tree.Nodes.Cast<TreeNode>().First(n => n.Tag != null && ((TreeNodeInfo)n.Tag).Device == dev);
                // The target device is carried in the menu item's Tag, as the handler expects.
                ToolStripMenuItem item = new ToolStripMenuItem { Tag = dev2 };
                Call(editor, "WriteToDevice_Click", item, EventArgs.Empty);
                Assert.Equal(123, sim2.Device.Get(101).Raw[0]);
            }
            finally
            {
                sim2.Stop();
            }
        }

        [Fact]
        public void GraphSamplesAParameterOverTimeAndExportsCsv()
        {
            DockParaListView view = OpenGroupOf(312);
            view.ListViewParameter.SelectParameter(312);
            Call(editor, "ParameterListView_MouseRightClickValue", view.ListViewParameter, EventArgs.Empty);
            Field<ContextMenuStrip>(editor, "contextMenuStripPara").Close();
            Call(editor, "AddToGraphToolStripMenuItem_Click", Field<ToolStripMenuItem>(editor, "newWindowToolStripMenuItem"), EventArgs.Empty);
            Oscilloscope scope = Field<List<Oscilloscope>>(editor, "GraphViews").Single();
            Call(editor, "LoadValuesForGraph");
            // Parameter 312 is the device clock, so a pause over a second between the two loads
            // makes the last sample larger than the first.
            Thread.Sleep(1100);
            Call(editor, "LoadValuesForGraph");
            ParameterPointPairList series = Field<List<ParameterPointPairList>>(editor, "GraphParaList").Single();
            Assert.True(series.PointPairList.Count >= 3);
            Assert.True(series.PointPairList.Last().Y > series.PointPairList.First().Y);
            scope.UpdateGraph(Field<List<ParameterPointPairList>>(editor, "GraphParaList"));
            StringWriter csv = new StringWriter();
            Call(scope, "WriteCsvDataToStream", csv);
            string[] lines = csv.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.StartsWith("Datum;Uhrzeit;", lines[0]);
            Assert.True(lines.Length >= 3);

            // Also on the right axis, redrawn twice: one right axis. Rows over a year's end come out in time order.
            scope.SelectParameter(series.Parameter, series.SubID, true);
            ParameterPointPairList days = new ParameterPointPairList(series.Parameter, series.SubID, new PointPairList(), System.Drawing.Color.Red);
            days.PointPairList.Add(new XDate(2023, 12, 31, 23, 0, 0), 1);
            days.PointPairList.Add(new XDate(2024, 1, 1, 1, 0, 0), 2);
            scope.UpdateGraph(new List<ParameterPointPairList> { days });
            scope.UpdateGraph(new List<ParameterPointPairList> { days });
            Assert.Single(Field<ZedGraphControl>(scope, "Graph").GraphPane.Y2AxisList);
            csv = new StringWriter();
            Call(scope, "WriteCsvDataToStream", csv);
            lines = csv.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            // Rows are dated with ToShortDateString in the current culture, and the earlier day
            // must come first.
            Assert.StartsWith(new DateTime(2023, 12, 31).ToShortDateString() + ";", lines[1]);
            Assert.StartsWith(new DateTime(2024, 1, 1).ToShortDateString() + ";", lines[2]);
        }

        [Fact]
        public void CustomViewSavedToAFileLoadsBack()
        {
            DockParaListView view = (DockParaListView)Call(editor, "create_customView");
            view.ListViewParameter.ParameterAnzeigen(dev.Parameters[101]);
            view.ListViewParameter.ParameterAnzeigen(dev.Parameters[312]);
            string file = Path.Combine(Path.GetTempPath(), "pe-test.CustomView");
            view.SaveToFile(file);
            // The array is cast to object so Invoke passes it as one argument rather than
            // spreading it as the params array.
            DockParaListView loaded = (DockParaListView)Call(editor, "CreateCustomViewFromString", (object)File.ReadAllText(file).Split(','));
            Assert.Equal(view.Text, loaded.Text);
            // Sorted before comparing, so the order in the file does not matter.
            Assert.Equal(new ushort[] { 101, 312 }, loaded.ListViewParameter.Parameters.Select(p => p.ParameterID).OrderBy(i => i));
            File.Delete(file);
        }

        [Fact]
        public void DesktopLayoutSavedAndRestored()
        {
            // Save Current Desktop with no device selected shows its dialog, here cancelled.
            Assert.Null(typeof(Parametereditor).GetProperty("SelectedDevice", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor));
            using (System.Windows.Forms.Timer cancel = new System.Windows.Forms.Timer { Interval = 100 })
            {
                // The dialog opened by the save command is cancelled by this timer while the
                // handler blocks.
                cancel.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.DialogResult = DialogResult.Cancel);
                cancel.Start();
                Call(editor, "saveCurrentDesktopToolStripMenuItem_Click", null, EventArgs.Empty);
            }
            OpenGroupOf(101);
            DockPanel panel = Field<DockPanel>(editor, "DockPanelMain");
            string file = Path.Combine(Path.GetTempPath(), "pe-test.desktop");
            panel.SaveAsXml(file);
            Call(editor, "DockPanelMainCloseAll");
            Assert.Empty(ListViews);
            // deserialize_dock rebuilds each view from its saved string; the group view must come
            // back with group 3.
            panel.LoadFromXml(file, new DeserializeDockContent(s => (IDockContent)Call(editor, "deserialize_dock", s)));
            Assert.Equal(3, ListViews.Single().Group.GroupID);
            File.Delete(file);
        }

        [Fact]
        public void ClosingTellsTheLabAndTheNextStartRestoresTheLayout()
        {
            OpenGroupOf(101);
            bool closed = false;
            // The event counts only if its sender is the plugin itself.
            plugin.PlugInClosed += (s, e) => closed = s == plugin;
            plugin.CloseRequest();
            Assert.True(closed);
            // The new initialization builds a new editor, which reopens the layout saved by
            // CloseRequest.
            plugin.Initialize(pi, (s, e) => { }, new AvailablePlugins());
            Parametereditor reopened = Field<Parametereditor>(plugin, "editor");
            Assert.Equal(3, Field<List<DockParaListView>>(reopened, "ListViews").Single().Group.GroupID);
        }

        [Fact]
        public void BackListOffersEveryEarlierParameterAndOpensTheOldest()
        {
            editor.Nav.Add(dev.Parameters[312]);
            editor.Nav.Add(dev.Parameters[86]);
            editor.Nav.Add(dev.Parameters[101]);
            Call(editor, "toolStripButtonBack_DropDownOpening", null, EventArgs.Empty);
            ToolStripSplitButton back = Field<ToolStripSplitButton>(editor, "toolStripButtonBack");
            // The current entry, 101, is left out, so two earlier entries are listed; the first
            // leads to the oldest, 312, whose group is 5.
            Assert.Equal(2, back.DropDownItems.Count);
            back.DropDownItems[0].PerformClick();
            Assert.Equal(5, ListViews.Single().Group.GroupID);
        }

        [Fact]
        public void ParameterSetIsNoLongerReadOnceAnotherDeviceIsSelected()
        {
            DeviceSim.Sim sim2 = new DeviceSim.Sim();
            try
            {
                Device dev2 = Connect(sim2);
                WaitFor(() => Tree.Nodes.Count == 2);
                TreeNode root = Tree.Nodes.Cast<TreeNode>().First(n => ((TreeNodeInfo)n.Tag).Device == dev);
                // Selecting the device, then one of its groups, then the other device must leave
                // no pending read of parameter 86 in the interface's private TransferParameters
                // list.
                Tree.SelectedNode = root;
                Tree.SelectedNode = root.Nodes[0];
                Tree.SelectedNode = Tree.Nodes.Cast<TreeNode>().First(n => ((TreeNodeInfo)n.Tag).Device == dev2);
                System.Collections.IList transfers = Field<System.Collections.IList>(pi, "TransferParameters");
                Assert.DoesNotContain(transfers.Cast<object>(), t => Field<Parameter>(t, "Parameter") == dev.Parameters[86]);
            }
            finally
            {
                sim2.Stop();
            }
        }

        [Fact]
        public void HelpPageIsReadBesideTheProgramAndInEnglishForOtherLanguages()
        {
            string help = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help");
            Directory.CreateDirectory(Path.Combine(help, "en"));
            File.WriteAllText(Path.Combine(help, "en", "Parameter.html"), "<h1>{Header}</h1>{Description}");
            string cwd = Environment.CurrentDirectory;
            try
            {
                // The working directory is elsewhere, as after a file dialog; without WebView2 the page then fails
                // at the browser, not at the file.
                Environment.CurrentDirectory = Path.GetTempPath();
                // The private field p selects parameter 101 as the one whose page is shown.
                typeof(ParaDescription).GetField("p", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editor.ParameterDescription, dev.Parameters[101]);
                foreach (string language in new[] { "en", "fr" })
                {
                    Task shown = (Task)Call(editor.ParameterDescription, "ShowDescription", language);
                    WaitFor(() => shown.IsCompleted);
                    // "fr" has no page of its own here, so it must fall back to the English one
                    // without an I/O error.
                    Assert.False(shown.Exception != null && shown.Exception.InnerException is IOException, language + ": " + shown.Exception);
                }
            }
            finally
            {
                // The working directory and the help folder are restored and removed even when an
                // assertion fails.
                Environment.CurrentDirectory = cwd;
                Directory.Delete(help, true);
            }
        }

        [Fact]
        public void UnknownParameterIdOpensNothing()
        {
            Assert.False(editor.OpenParameterGroup(dev, 9999));
            Assert.Empty(ListViews);
        }

        [Fact]
        public void PartialLoadTakesTheGroupsBelowTheSelectedOne()
        {
            List<Group> groups = new List<Group> { new Group(dev, 5, "a") { ParentGroupID = 3 }, new Group(dev, 3, "b") { ParentGroupID = 1 } };
            // True for 3 with 1, the parent given for group 3; false for 7 and for 0 with 0.
            Assert.True((bool)Call(editor, "IsParentGroupSelected", groups, (ushort)3, (ushort)1));
            Assert.False((bool)Call(editor, "IsParentGroupSelected", groups, (ushort)3, (ushort)7));
            Assert.False((bool)Call(editor, "IsParentGroupSelected", groups, (ushort)0, (ushort)0));
        }

        [Fact]
        public void CyclicLogWritesTheOpenGroupViews()
        {
            DockParaListView view = OpenGroupOf(101);
            string title = view.Text;
            Parametereditor.replaceInvalidFilenameChars(ref title);
            string file = Path.Combine(Field<string>(editor, "cyclic_save_data_path"), "Paradata-" + title + ".csv");
            // Deleted first so the line count reflects only the two ticks below: a header plus one
            // row per tick.
            File.Delete(file);
            Call(editor, "cyclic_save_Tick", null, EventArgs.Empty);
            Call(editor, "cyclic_save_Tick", null, EventArgs.Empty);
            string[] lines = File.ReadAllLines(file);
            Assert.StartsWith("Time; ", lines[0]);
            Assert.Contains("TestUInt8", lines[0]);
            Assert.Equal(3, lines.Length);
        }

        [Fact]
        public void ConsoleLinesGoToTheEventsList()
        {
            Console.WriteLine("event from a test");
            ListView events = Field<ListView>(editor, "ListViewEvents");
            // The editor shows console output in its events list; the newest item's second column
            // holds the line.
            Assert.Equal("event from a test", events.Items[events.Items.Count - 1].SubItems[1].Text);
        }

        [Fact]
        public void ColumnChoiceIsSavedAndAppliedToOpenViews()
        {
            DockParaListView view = OpenGroupOf(101);
            // The setting is shared by every test in the process, so the second click in finally
            // puts it back.
            bool before = Properties.Settings.Default.ViewDescription;
            ToolStripMenuItem item = Field<ToolStripMenuItem>(editor, "view_descriptionToolStripMenuItem");
            try
            {
                item.PerformClick();
                Assert.Equal(!before, Properties.Settings.Default.ViewDescription);
                // The toggle must reach views that are already open, not only the saved setting.
                Assert.Equal(!before, view.ListViewParameter.ShowDescription);
            }
            finally
            {
                item.PerformClick();
            }
        }
    }
}
