/*
 * Main window that shows the devices of a TALTEDEXParaInterface as a tree of device nodes,
 * parameter groups and plugin windows, and opens group lists, custom views, memory dumps, graphs
 * and plugin windows as dock contents. The constructor builds the window, and Init must follow
 * before any device work, because most handlers use the interface that Init stores. Device events
 * from the interface rebuild the tree. Parameter-read notifications are posted to the UI thread
 * and pushed into every open list and plugin window. Open views add their parameters to the
 * interface's transfer list and remove them when they close. Two one-second timers drive graph
 * sampling on a BackgroundWorker and the appending of current list values to per-day CSV files,
 * and window bounds, splitter distances and the dock layout are saved on closing and restored at
 * start.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using WeifenLuo.WinFormsUI.Docking;
using TALTEDEX.Parametereditor.Forms;
using TALTEDEX.PlugIn;
using TALTEDEX.Interface;
using TALTEDEX.Interface.Forms;
using ZedGraph;
using Microsoft.Web.WebView2.Core;

namespace TALTEDEX.Parametereditor
{
    public partial class Parametereditor : Form
    {
        #region Konstruktoren


        /// <summary>
        /// Builds the window without a parameter interface: the view lists start empty, saved
        /// bounds are reused only if they still touch a screen, tree and menu handlers are wired,
        /// and the graph-sampling and cyclic-save timers are started. Until Init runs, both timer
        /// handlers find empty lists and do nothing: the cyclic save walks no views, and the
        /// sampling loop walks an empty GraphParaList.
        /// </summary>
        public Parametereditor(EventHandler LabNotifocationHandler, List<DockFenster_info> Docklist)
        {
            // Every following line uses designer-created controls, so this call has to come first.
            InitializeComponent();
            // Mono has no WebView2 runtime: the control would end the program at its first paint, so it stays hidden
            // and the other tabs keep working.
            if (Type.GetType("Mono.Runtime") != null)
                webView2Control.Visible = false;
            // The handler passed in is raised directly by the open handler for .bpf files, with no
            // null check, so callers must supply one.
            LabNotification = LabNotifocationHandler;
            ListViews = new List<DockParaListView>();
            CustomViews = new List<CustomView>();
            GraphViews = new List<Oscilloscope>();
            // The caller's list of plugin window templates is kept as given. It decides which
            // extra nodes each device gets in the tree and which Dock_template a double-click
            // creates.
            DockWindowsList = Docklist;
            DockWindowsActive = new List<Dock_template>();

            // Window position and size
            if (Properties.Settings.Default.WindowPosition != Rectangle.Empty && IsVisibleOnAnyScreen(Properties.Settings.Default.WindowPosition))
            {
                // Saved bounds are used only when the rectangle is non-empty and overlaps at least
                // one screen's working area. For example, a rectangle saved on a monitor that is
                // no longer attached fails IsVisibleOnAnyScreen and falls to the else branch.
                this.StartPosition = FormStartPosition.Manual;
                this.DesktopBounds = Properties.Settings.Default.WindowPosition;
                WindowState = Properties.Settings.Default.WindowState;
            }
            else
            {
                // Windows chooses the position. A saved size is still kept, so only the stored
                // location is dropped.
                this.StartPosition = FormStartPosition.WindowsDefaultLocation;
                this.WindowState = FormWindowState.Normal;
                if (Properties.Settings.Default.WindowPosition != Rectangle.Empty)
                    this.Size = Properties.Settings.Default.WindowPosition.Size;
            }
            // The flag is set only after the bounds above are applied. TrackWindowState ignores
            // the OnMove and OnResize calls that those assignments trigger, so restoring the
            // bounds cannot overwrite the setting it was read from.
            windowInitialized = true;

            SplitContainerMain.SuspendLayout();
            SplitContainerMain.Dock = DockStyle.Fill;

            SplitContainerMain.ResumeLayout(false);
            // Docking init
            DockPanelMain.DocumentStyle = DocumentStyle.DockingWindow;
            // The theme is assigned before any content is shown in the dock panel.
            DockPanelMain.Theme = new VS2005Theme();
            // ConsoleOut writes into the Events list on the lower tab page.
            ConsoleOut = new ListViewTextWriter(ListViewEvents, true);
            Console.WriteLine("Parametereditor started");

            // The File menu items reuse the toolbar images, so menu and toolbar show the same
            // resource.
            openToolStripMenuItem.Image = ToolStripButton_Open.Image;
            saveToolStripMenuItem.Image = ToolStripButton_Save.Image;

            // The order of this list fixes the ImageIndex values used by the tree: 0 is the
            // open-file image for device and plugin-window nodes, 1 is the gear for group nodes
            // and 2 is the scope image. InitListViewParameter builds the same order for every list
            // view.
            ImageList imageList1 = new ImageList();
            imageList1.Images.Add(ToolStripButton_Open.Image);
            imageList1.Images.Add(Properties.Resources.Icon_Zahnrad);
            imageList1.Images.Add(Properties.Resources.Scope);
            TreeViewMain.ImageList = imageList1;
            TreeViewMain.Dock = DockStyle.Fill;
            // A right click selects the node, a double click opens a group or plugin window,
            // BeforeSelect tracks the selected device and group, and drag-over and drop copy list
            // rows onto offline devices.
            TreeViewMain.NodeMouseClick += new TreeNodeMouseClickEventHandler(TreeViewMain_NodeMouseClick);
            TreeViewMain.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(TreeViewMain_NodeMouseDoubleClick);
            TreeViewMain.BeforeSelect += new TreeViewCancelEventHandler(TreeViewMain_BeforeSelect);
            TreeViewMain.ShowNodeToolTips = true;
            TreeViewMain.DragOver += new DragEventHandler(TreeViewMain_DragOver);
            TreeViewMain.DragDrop += new DragEventHandler(TreeViewMain_DragDrop);
            TreeViewMain.AllowDrop = true;
            // Labels stay read-only here. The two label-edit handlers only allow renaming of root
            // device nodes, which sets the device's UserName.
            TreeViewMain.LabelEdit = false;
            TreeViewMain.AfterLabelEdit += new NodeLabelEditEventHandler(TreeViewMain_AfterLabelEdit);
            TreeViewMain.BeforeLabelEdit += new NodeLabelEditEventHandler(TreeViewMain_BeforeLabelEdit);

            foreach (DockParaListView view in ListViews)
            {
                InitListViewParameter(view.ListViewParameter, false);
            }

            // The check marks mirror the saved column settings. InitListViewParameter reads the
            // same settings for every new view, so the menu and the column layout of new views
            // agree.
            customViewToolStripMenuItem.Checked = Properties.Settings.Default.ViewCustomList;
            view_nameToolStripMenuItem.Checked = Properties.Settings.Default.ViewName;
            view_valueToolStripMenuItem.Checked = Properties.Settings.Default.ViewValue;
            view_descriptionToolStripMenuItem.Checked = Properties.Settings.Default.ViewDescription;
            view_dataTypeToolStripMenuItem.Checked = Properties.Settings.Default.ViewDataType;
            view_mnemonikToolStripMenuItem.Checked = Properties.Settings.Default.ViewMnemonik;
            view_deviceToolStripMenuItem.Checked = Properties.Settings.Default.ViewDevice;
            showSystemParametersToolStripMenuItem.Checked = Properties.Settings.Default.showSystemParameters;

            // All six column items share one handler, which tells them apart by comparing the
            // sender with each menu item.
            view_nameToolStripMenuItem.Click += new EventHandler(ViewShowHeader_ToolStripMenuItem_Click);
            view_descriptionToolStripMenuItem.Click += new EventHandler(ViewShowHeader_ToolStripMenuItem_Click);
            view_valueToolStripMenuItem.Click += new EventHandler(ViewShowHeader_ToolStripMenuItem_Click);
            view_dataTypeToolStripMenuItem.Click += new EventHandler(ViewShowHeader_ToolStripMenuItem_Click);
            view_mnemonikToolStripMenuItem.Click += new EventHandler(ViewShowHeader_ToolStripMenuItem_Click);
            view_deviceToolStripMenuItem.Click += new EventHandler(ViewShowHeader_ToolStripMenuItem_Click);


            toolTipPara.ToolTipIcon = ToolTipIcon.Info;
            toolTipPara.IsBalloon = true;
            // Closing stores window and splitter settings and the dock layout, unhooks the
            // interface events and takes the shown parameters off the transfer list.
            FormClosing += new FormClosingEventHandler(Parametereditor_FormClosing);

            DoubleBuffered = true;
            // Nav holds the back and forward history used by the two split buttons and their
            // drop-down lists.
            Nav = new Navigation();

            // Both context menus build part of their items afresh each time they open: the graph
            // list from GraphViews and the copy-to-device list from the connected devices.
            contextMenuStripPara.Opening += new CancelEventHandler(GraphWindowMenuStripPara_Opening);
            contextMenuStripGroup.Opening += new CancelEventHandler(contextMenuStripGroup_Opening);
            // Holds one point series per graphed parameter and sub-ID. ScopeAddParameter fills it,
            // the worker thread appends samples to it, and RunWorkerCompleted hands it to every
            // graph.
            GraphParaList = new List<ParameterPointPairList>();
            InitLoadValuesBackgroundWorker();

            // This Windows Forms timer fires every 1000 ms on the UI thread. LoadTick_Tick starts
            // the worker only when it is idle, and SampleDivider thins the samples further.
            LoadTick = new Timer();
            LoadTick.Interval = 1000;
            LoadTick.Tick += new EventHandler(LoadTick_Tick);
            LoadTick.Start();
            // A fresh ToolTip is created again each time a typed value is rejected, so the balloon
            // always carries the current parameter's title.
            ToolTipError = new ToolTip();
            ListViewEvents.SizeChanged += new System.EventHandler(this.ListViewEvents_SizeChanged);
            // Starts the one-second CSV logging timer and creates the folder for the current day's
            // log files.
            parameter_save_cyclic_init();

            // Set again after the bounds were changed above. The designer assigned the same saved
            // value while the form still had its designer size.
            splitContainer1.SplitterDistance = Properties.Settings.Default.ParaSplitterDistance2;
            logger.Info("Parametereditor started");
        }

        #endregion

        #region Declarations

        /// <summary>
        /// One logger for the class, named after the declaring type.
        /// </summary>
        public static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// These delegate types let handlers re-enter themselves on the UI thread through Invoke or
        /// BeginInvoke when an event arrives on another thread.
        /// </summary>
        private delegate void EventHandlerInvokeDelegate(Object sender, EventArgs arg);
        private delegate void InvokeObjectDelegate(Object x);
        private delegate void InvokeDelegate();
        private delegate void ParaInterface_DeviceFound_Delegate(Object sender, EventArgs arg);
        private delegate void ParaInterface_DeviceLost_Delegate(Object sender, EventArgs arg);
        private delegate void ParaInterface_DeviceReconnect_Delegate(Object sender, EventArgs arg);

        /// <summary>
        /// Assigned only in Init and null before it. The SelectedDevice setter, the closing handler
        /// and most menu handlers use it without a check.
        /// </summary>
        private TALTEDEXParaInterface ParaInterface;
        /// <summary>
        /// ListViews holds the group lists opened from the tree. CustomViews holds user-built list
        /// views and memory dumps, which are never in ListViews. GraphViews holds the open
        /// oscilloscopes, and its Count gives new graph names.
        /// </summary>
        private List<DockParaListView> ListViews;
        private List<CustomView> CustomViews;
        private List<Oscilloscope> GraphViews;
        /// <summary>
        /// DockWindowsList is the shared template list from the constructor. DockWindowsActive
        /// holds the plugin windows open now, so a double-click can activate an existing one
        /// instead of opening a second.
        /// </summary>
        List<DockFenster_info> DockWindowsList;
        List<Dock_template> DockWindowsActive;
        /// <summary>
        /// A one-shot timer used by Init to start the first full read of all devices from the
        /// message loop.
        /// </summary>
        Timer InitialParameterLoadTimer;

        private bool windowInitialized;

        public Navigation Nav;

        //Selected Values
        private Device _SelectedDevice;
        /// <summary>
        /// Gets or sets the selected device.
        /// </summary>
        /// <value>
        /// The selected device.
        /// </value>
        protected Device SelectedDevice
        {
            // Returns the stored field only; all side effects are in the setter.
            get
            {
                return _SelectedDevice;
            }
            // Before switching, the old device's parameter 86, the parameter set shown in the
            // status bar, is taken off the transfer list and its change event is unhooked.
            // UpdateToolStripLabelSelectedDeviceText adds both again for the new device, so only
            // the selected device's parameter set is polled and updates the label. Callers skip
            // the assignment when the device is unchanged, because each assignment repeats this
            // round trip.
            set
            {
                //ActualParameterset value changed
                if (SelectedDevice != null && SelectedDevice.ParameterExists((ushort)86))
                {
                    // The removal uses SelectedDevice before the field is replaced, so it always
                    // acts on the previous device.
                    ParaInterface.TransferListRemoveParameter(SelectedDevice.Parameters[(ushort)86]);
                    SelectedDevice.Parameters[(ushort)86].ParameterValueChanged -= new EventHandler(Parametereditor_ActualParametersetValueChanged);
                }

                _SelectedDevice = value;

                // With no device, every file and memory-dump action that needs one is disabled and
                // the label shows the default text.
                if (_SelectedDevice == null)
                {
                    toolStripLabelSelectedDevice.Text = "No Device Selected";

                    closeFileToolStripMenuItem.Enabled = false;
                    saveAllToolStripMenuItem.Enabled = false;
                    saveToolStripMenuItem.Enabled = false;
                    exportToolStripMenuItem.Enabled = false;
                    newMemoryDumpToolStripMenuItem.Enabled = false;
                }
                else
                {
                    // Fills the device, access-level and parameter-set labels, and refreshes the
                    // unsaved-changes label.
                    UpdateToolStripLabelSelectedDeviceText();

                    // Close File applies only to devices loaded from an XML file.
                    if (_SelectedDevice.ConnectionType == Device.CommInterfaceType.ComInterfaceXmlFile)
                        closeFileToolStripMenuItem.Enabled = true;
                    else
                        closeFileToolStripMenuItem.Enabled = false;
                    saveAllToolStripMenuItem.Enabled = true;
                    saveToolStripMenuItem.Enabled = true;
                    exportToolStripMenuItem.Enabled = true;

                    // The memory-dump item is enabled only at access level 4 when the device
                    // reports that a dump is possible. This branch never disables it.
                    if (_SelectedDevice.Access_Level == 4 &&_SelectedDevice.MemoryDumpPossible())
                        newMemoryDumpToolStripMenuItem.Enabled = true;

                    UpdateModifiedIcon();
                }
            }
        }

        /// <summary>
        /// The selected Group.
        /// </summary>
        /// <value>
        /// The selected Group.
        /// </value>
        private Group SelectedGroup;

        /// <summary>
        /// The selected Parameter.
        /// </summary>
        /// <value>
        /// The selected Parameter.
        /// </value>
        private Parameter SelectedParameter;

        /// <summary>
        /// The selected sub ID.
        /// </summary>
        /// <value>
        /// The selected sub ID.
        /// </value>
        private UInt16 SelectedSubID;

        //Control Fields
        private ToolTip ToolTipError;

        /// <summary>
        /// textwriter for events
        /// </summary>
        private ListViewTextWriter ConsoleOut;

        /// <summary>
        /// form scripting_
        /// </summary>
        private TALTEDEX.Parametereditor.Forms.scripting form_scripting;

        /// <summary>
        /// The parameter description
        /// </summary>
        public ParaDescription ParameterDescription;

        /// <summary>
        /// The graph parameter list.
        /// </summary>
        List<ParameterPointPairList> GraphParaList;

        Timer LoadTick;
        BackgroundWorker LoadValuesBackgroundWorker;
        /// <summary>
        /// Counts timer ticks between samples. With SampleDivider at 3, ticks 1 and 2 return early
        /// and tick 3 samples and resets the count to 0. At its starting value of 0 every tick
        /// samples.
        /// </summary>
        private int div_counter;
        private int SampleDivider;

        /// <summary>
        /// parameter  store timer
        /// </summary>
        private System.Windows.Forms.Timer cyclic_save_timer;
        /// <summary>
        /// path for cyclic saving
        /// </summary>
        private string cyclic_save_data_path;

        /// <summary>
        /// [Taltedex Event] invoked when an notfication needs to send for labview
        /// </summary>
        public event EventHandler LabNotification;
        #endregion

        #region Allgemeine Methoden

        /// <summary>
        /// Returns true as soon as any screen's working area overlaps the rectangle. A window with
        /// a single pixel on a screen counts as visible.
        /// </summary>
        private bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.WorkingArea.IntersectsWith(rect))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.Resize" /> event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.EventArgs" /> that contains the event data.</param>
        protected override void OnResize(EventArgs e)
        {
            // The base call raises the Resize event before the bounds are recorded.
            base.OnResize(e);
            //avoid overwriting settings while init...
            TrackWindowState();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.Move" /> event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.EventArgs" /> that contains the event data.</param>
        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);
            // Moves change DesktopBounds too, so they are tracked the same way as resizes.
            TrackWindowState();
        }

        /// <summary>
        /// Records bounds only in the normal state, because maximized or minimized bounds would
        /// restore badly. After a maximized session the last normal rectangle stays stored, and the
        /// closing handler saves Maximized separately as WindowState.
        /// </summary>
        private void TrackWindowState()
        {
            // Ignores all calls made while the constructor is still applying the saved bounds.
            if (!windowInitialized)
                return;
            // Only record the window setting in normal state.
            if (this.WindowState == FormWindowState.Normal)
                Properties.Settings.Default.WindowPosition = this.DesktopBounds;
        }

        /// <summary>
        /// Splits the width, less 15 pixels, between the Time and Message columns at 10 to 90. For
        /// example, a 415-pixel list gives w = 400, so Time is 40 pixels wide and Message is 360.
        /// </summary>
        private void ListViewEvents_SizeChanged(object sender, EventArgs e)
        {
            int w = ListViewEvents.Width - 15;
            ListViewEvents.Columns[0].Width = (w * 10) / 100;
            ListViewEvents.Columns[1].Width = (w * 90) / 100;
        }



        /// <summary>
        /// Connects the form to the parameter interface and must be called once, after the
        /// constructor. It hooks the read and device events, starts the delayed first read, creates
        /// the scripting window and restores the last default desktop. ParameterDescription is
        /// created last, so description double-clicks only work once Init has returned.
        /// </summary>
        public void Init(TALTEDEXParaInterface ParaI)
        {
            ParaInterface = ParaI;
            // Each read completion from the interface ends up in Parametereditor_ParameterGelesen
            // on the UI thread, which pushes the value into every open view.
            ParaInterface.ParameterReadDone += ParaInterface_ParameterGelesen;

            ParaInterface.DeviceFound += ParaInterface_DeviceFound;
            ParaInterface.DeviceLost += ParaInterface_DeviceLost;
            ParaInterface.DeviceReconnect += ParaInterface_DeviceReconnect;
            ParaInterface.OfflineDevicesRemoved += ParaInterface_OfflineRemoved;
            // The 100 ms one-shot delay makes the first full read run from the message loop after
            // Init has returned, instead of inside it.
            InitialParameterLoadTimer = new Timer();
            InitialParameterLoadTimer.Interval = 100;
            InitialParameterLoadTimer.Tick += InitialParameterLoadTimer_Tick;
            InitialParameterLoadTimer.Start();

            // The scripting window is created once here. The script button only shows it or brings
            // it to the front.
            form_scripting = new TALTEDEX.Parametereditor.Forms.scripting(ParaInterface);

            try
            {
                // LocalUserAppDataPath ends in a per-version folder, so "\..\" places
                // default.desktop in the product folder above it. The same file is written by the
                // closing handler.
                if (File.Exists(Application.LocalUserAppDataPath + "\\..\\default.desktop"))
                {
                    DockPanelMain.SuspendLayout();
                    // deserialize_dock rebuilds each stored content from its persist string.
                    // Entries whose device is not yet among ParaInterface.Devices get null from
                    // it. ParaInterface_DeviceFound loads the file again once a device appears and
                    // the panel is still empty.
                    DockPanelMain.LoadFromXml(Application.LocalUserAppDataPath + "\\..\\default.desktop", new DeserializeDockContent(deserialize_dock));
                    DockPanelMain.ResumeLayout();
                }
            }
            catch (Exception ex)
            {
                // A broken layout file is logged and startup continues with an empty dock panel.
                logger.Error("Error loading stored default desktop", ex);
            }
            // ParaDescription receives this form; the description double-click uses it to show a
            // parameter's help page.
            ParameterDescription = new ParaDescription(ParaInterface, this);
        }

        /// <summary>
        /// Stops itself first, so it fires only once. For every device already connected at Init it
        /// reads all values, adds the device's tree node and enables Show System Parameters from
        /// access level 4 and Write Enable from level 3. An InvalidOperationException ends the loop
        /// for the remaining devices and is ignored.
        /// </summary>
        private void InitialParameterLoadTimer_Tick(object sender, EventArgs e)
        {
            InitialParameterLoadTimer.Stop();
            try
            {
                foreach (Device dev in ParaInterface.Devices.Values)
                {
                    dev.ReadAllParameterValues(true);
                    Console.WriteLine("All Parameters of {0} updated", dev);
                    DeviceGruppenAnzeigen(dev);

                    //WorkaroundShowButton
                    if (dev.Access_Level >= 4)
                        showSystemParametersToolStripMenuItem.Enabled = true;
                    if (dev.Access_Level >= 3)
                        writeEnableProtectedParametersToolStripMenuItem.Enabled = true;
                }
            }
            catch (InvalidOperationException)//ushort gesucht der nicht vorhanden ist
            {
            }
        }

        /// <summary>
        /// Prepares a parameter list for use in this window. It sets an image list in the tree's
        /// order, hooks the mouse and key events to this form's handlers and applies the saved
        /// column settings. Custom views always show the device column, because they can mix
        /// parameters from several devices.
        /// </summary>
        private void InitListViewParameter(ParameterListView view, bool IsCustomView)
        {
            ImageList imageList1 = new ImageList();
            imageList1.Images.Add(ToolStripButton_Open.Image);
            imageList1.Images.Add(Properties.Resources.Icon_Zahnrad);
            imageList1.Images.Add(Properties.Resources.Scope);
            view.SmallImageList = imageList1;
            view.LargeImageList = imageList1;
            view.RecalculateHeaderWidth();
            view.MouseDoubleClickParaID += new EventHandler(ParameterListView_MouseDoubleClickParaID);
            view.MouseDoubleClickValue += new EventHandler(ParameterListView_MouseDoubleClickValue);
            view.MouseRightClickValue += new EventHandler(ParameterListView_MouseRightClickValue);
            view.MouseDoubleClickDescription += new EventHandler(ParameterListView_MouseDoubleClickDescription);
            view.MouseRightClickParaID += ListViewParameter_MouseRightClickParaID;
            view.MouseDownName += ListViewParameter_MouseDownName;
            view.KeyDown += ListViewParameter_KeyDown;
            // The parameter ID column is always shown, since no View menu item switches it.
            view.ShowParaID = true;
            view.ShowName = Properties.Settings.Default.ViewName;
            view.ShowValue = Properties.Settings.Default.ViewValue;
            view.ShowDescription = Properties.Settings.Default.ViewDescription;
            view.ShowDataType = Properties.Settings.Default.ViewDataType;
            if (IsCustomView)
                view.ShowDevice = true;
            else
                view.ShowDevice = Properties.Settings.Default.ViewDevice;
        }

        #endregion

        #region Events

        /// <summary>
        /// A minimized state is saved as Normal, so the next start does not open minimized. Then
        /// splitter distances and the dock layout are stored, the interface events are unhooked,
        /// and the rows of every group view and custom list view are taken off the transfer list.
        /// </summary>
        private void Parametereditor_FormClosing(Object sender, FormClosingEventArgs e)
        {
            FormWindowState ws = this.WindowState;
            // Don't record the window setting when it's minimized.
            if (ws == FormWindowState.Normal || ws == FormWindowState.Maximized)
                Properties.Settings.Default.WindowState = this.WindowState;
            else
                Properties.Settings.Default.WindowState = FormWindowState.Normal;

            // Both splitter distances are saved here and read back by the designer code and the
            // constructor on the next start.
            Properties.Settings.Default.paraSplitterdistance1 = SplitContainerMain.SplitterDistance;
            Properties.Settings.Default.ParaSplitterDistance2 = splitContainer1.SplitterDistance;
            Properties.Settings.Default.Save();

            // The layout goes to the same shared default.desktop that Init and
            // ParaInterface_DeviceFound load.
            DockPanelMain.SaveAsXml(Application.LocalUserAppDataPath + "\\..\\default.desktop");

            // Unhooking stops the interface from calling into this form once it is closed.
            ParaInterface.ParameterReadDone -= ParaInterface_ParameterGelesen;

            ParaInterface.DeviceFound -= ParaInterface_DeviceFound;
            ParaInterface.DeviceLost -= ParaInterface_DeviceLost;
            ParaInterface.DeviceReconnect -= ParaInterface_DeviceReconnect;
            ParaInterface.OfflineDevicesRemoved -= ParaInterface_OfflineRemoved;

            // remove views from readlist
            foreach (DockParaListView dpv in ListViews)
            {
                // Only rows with sub-ID 0 are removed: they stand for the whole parameter, which
                // AddGroupToListView registered once. Expanded sub-ID rows share that
                // registration.
                foreach (System.Windows.Forms.ListViewItem item in dpv.ListViewParameter.Items)
                {
                    //remove group parameters from readlist
                    ParameterListView.ParameterListViewItemInfo info = (ParameterListView.ParameterListViewItemInfo)item.Tag;
                    if (info.ParameterSubID == 0)
                        ParaInterface.TransferListRemoveParameter(info.Parameter);
                }
            }

            foreach (CustomView view in CustomViews)
            {
                // GetType() is compared exactly, so memory dumps in CustomViews are passed over
                // and only plain DockParaListView instances are cleaned.
                if (view.GetType() == typeof(DockParaListView))
                {
                    foreach (System.Windows.Forms.ListViewItem item in ((DockParaListView)view).ListViewParameter.Items)
                    {
                        if (item.Tag.GetType() == typeof(ParameterListView.ParameterListViewItemInfo))
                        {
                            ParameterListView.ParameterListViewItemInfo info = (ParameterListView.ParameterListViewItemInfo)item.Tag;
                            if (info.ParameterSubID == 0)
                                ParaInterface.TransferListRemoveParameter(info.Parameter);
                        }
                        else if (item.Tag.GetType() == typeof(ParameterListView.LinkerFileParameterListViewItemInfo))
                        {
                            ParameterListView.LinkerFileParameterListViewItemInfo info = (ParameterListView.LinkerFileParameterListViewItemInfo)item.Tag;
                            // Linker-file rows registered a memory area instead of a parameter, so
                            // the memory area is released.
                            ParaInterface.TransferListRemoveMemoryArea(info.Parameter.MemArea);
                        }
                    }
                }
            }

            // Only asks the worker to stop if it was created with cancellation enabled.
            if (LoadValuesBackgroundWorker.WorkerSupportsCancellation)
            {
                LoadValuesBackgroundWorker.CancelAsync();
            }
        }

        /// <summary>
        /// A double-click on the ID cell toggles two kinds of expansion. A parameter with more than
        /// one sub-ID expands or collapses its sub-ID rows, but only from its top row (sub-ID 0,
        /// group 0). A parameter with substitution groups expands or collapses the group rows under
        /// the clicked sub-ID. If both apply, both are toggled. BeginUpdate and EndUpdate make the
        /// list repaint once.
        /// </summary>
        void ParameterListView_MouseDoubleClickParaID(object sender, EventArgs e)
        {
            ParameterListView view = (ParameterListView)sender;
            view.BeginUpdate();
            ParameterListView.ParameterListViewItemClickEventArgs ev = (ParameterListView.ParameterListViewItemClickEventArgs)e;
            if (ev.Info.GetType() == typeof(ParameterListView.ParameterListViewItemInfo))
            {
                ParameterListView.ParameterListViewItemInfo info = (ParameterListView.ParameterListViewItemInfo)ev.Info;

                if (info.Parameter.SubIDCount > 1 && info.ParameterSubID == 0 && info.Group == 0)
                {
                    if (view.ParameterExpanded(info.Parameter))
                        view.CollapseParameter(info.Parameter);
                    else
                        view.ExpandParameter(info.Parameter);
                }

                if (info.Parameter.HasSubstitutionalGroups && info.Group == 0)
                {
                    if (view.SubstitutionGroupExpanded(info.Parameter, info.ParameterSubID))
                        view.CollapseSubstitutionGroup(info.Parameter, info.ParameterSubID);
                    else
                        view.ExpandSubstitutionGroup(info.Parameter, info.ParameterSubID);
                }
            }
            view.EndUpdate();
        }

        /// <summary>
        /// Shows the help page of the parameter in the Help tab.
        /// </summary>
        void ParameterListView_MouseDoubleClickDescription(object sender, EventArgs e)
        {
            // Only ordinary parameter rows have a help page. Linker-file rows are ignored.
            ParameterListView.ParameterListViewItemClickEventArgs ev = (ParameterListView.ParameterListViewItemClickEventArgs)e;
            if (ev.Info.GetType() == typeof(ParameterListView.ParameterListViewItemInfo))
                ParameterDescription.Show(((ParameterListView.ParameterListViewItemInfo)ev.Info).Parameter);
        }

        /// <summary>
        /// A double-click on the value cell opens the same inline editor as the Return key.
        /// </summary>
        void ParameterListView_MouseDoubleClickValue(object sender, EventArgs e)
        {
            ParameterListView view = (ParameterListView)sender;
            ParameterListView.ParameterListViewItemClickEventArgs ev = (ParameterListView.ParameterListViewItemClickEventArgs)e;
            ParameterListView_CreateCustomEditControl(view);
        }

        /// <summary>
        /// Focus leaving the editor discards the typed text, because only Return in
        /// ParameterListView_CustomControl_KeyDown writes. The handler unhooks itself before
        /// removing the editor, so the control cannot run it again.
        /// </summary>
        void ParameterListView_CustomControl_Leave(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            ToolTipError.Hide(control);
            ToolTipError.RemoveAll();
            control.Leave -= ParameterListView_CustomControl_Leave;
            ((ParameterListView)control.Parent).RemoveCustomControl();
        }

        /// <summary>
        /// On Return, writes the editor's text to the device and then shows the value formatted
        /// locally, without waiting for a read-back. Substitution-group rows (Group != 0) write the
        /// whole value rebuilt by ValueUpdateSubstitutionGroup with the zero-based group index
        /// Group - 1. All other rows write the text for their sub-ID directly. A rejected value
        /// leaves the editor open under a balloon with the error message, so the user can correct
        /// it.
        /// </summary>
        void ParameterListView_CustomControl_KeyDown(object sender, KeyEventArgs e)
        {
            Control control = (Control)sender;
            ParameterListView view = (ParameterListView)control.Parent;
            if (e.KeyData == Keys.Return)
            {
                // Only ordinary parameter rows are editable. Other tag types ignore Return.
                if (view.SubItemWithCustomControl.Tag.GetType() == typeof(ParameterListView.ParameterListViewItemInfo))
                {
                    ListViewItem.ListViewSubItem subitem = view.SubItemWithCustomControl;
                    ParameterListView.ParameterListViewItemInfo info = (ParameterListView.ParameterListViewItemInfo)subitem.Tag;

                    string selectedValue = control.Text;
                    try
                    {
                        // The old value is read before the write, only for the log line below.
                        string oldValue = info.Parameter.Value(info.ParameterSubID, (ushort)0);
                        //in case we have a substitutional text, take the device text
                        if (sender is ComboBox)
                        {
                            ComboBox cb = (ComboBox)sender;
                            // A combo box whose text was typed has no SelectedItem, and then the
                            // raw text is written as typed.
                            if (cb.SelectedItem != null)
                                selectedValue = ((Wertersatztext)cb.SelectedItem).DeviceText;
                        }
                        //SubValues
                        if (info.Group != 0)
                            info.Parameter.WriteToDevice(info.Parameter.ValueUpdateSubstitutionGroup(info.ParameterSubID, (UInt16)(info.Group - 1), selectedValue), info.ParameterSubID);
                        else
                            info.Parameter.WriteToDevice(selectedValue, info.ParameterSubID);

                        // Moving focus back to the list raises Leave on the editor, which removes
                        // it through ParameterListView_CustomControl_Leave.
                        view.Focus();
                        string[] values = { selectedValue };
                        // The written text goes through the same conversion as a write and is
                        // rendered with the parameter's unit. This way the cell shows what was
                        // sent even before the next read arrives.
                        object[] rawvalues = info.Parameter.FormatValueForWrite(values);
                        string formattedValue = info.Parameter.ValueFormat((UInt16)0, info.Parameter.Unit, true, rawvalues);
                        subitem.Text = formattedValue;
                        view.Invalidate(subitem.Bounds);
                        // Placeholders {3} and {4} are ordered so the message reads "from old to
                        // new".
                        logger.InfoFormat("Change Parameter: [{0}][{1}]{2}: changed from {4} to {3}", info.Parameter.ParameterID, info.ParameterSubID, info.Parameter.Name, formattedValue, oldValue);
                        Console.WriteLine("[{0}][{1}]{2}: changed from {4} to {3}", info.Parameter.ParameterID, info.ParameterSubID, info.Parameter.Name, formattedValue, oldValue);
                        // Writes can set the device's unsaved-changes flags, so the status label
                        // is read again.
                        UpdateModifiedIcon();
                    }
                    catch (Exception exThrowable)
                    {
                        logger.Error("Wert wurde nicht akzeptiert", exThrowable);
                        try
                        {
                            if (sender != null)
                            {
                                // The previous error tooltip is disposed and a new one built, so
                                // an old balloon cannot linger and the title names the parameter
                                // just edited.
                                ToolTipError.Dispose();

                                //init new tooltip
                                ToolTipError = new ToolTip();
                                ToolTipError.ToolTipTitle = info.Parameter.Name;
                                ToolTipError.UseAnimation = true;
                                ToolTipError.ShowAlways = true;
                                ToolTipError.IsBalloon = true;
                                // The offset of -75 pixels places the balloon above the editor, so
                                // the edited value stays visible.
                                ToolTipError.Show("Invalid value\n" + exThrowable.Message, control, 0, -75);
                            }
                            logger.Error("Parametereditor Invalid value entered", exThrowable);
                        }
                        catch
                        { }
                    }
                }
            }
        }

        /// <summary>
        /// A right-click on a value cell opens the Set value and Graph menu, but never for offline
        /// devices. The min, max and default entries show the values in brackets, or "-" when one
        /// is missing, for example "Max value (-)". Set value is disabled for write-protected
        /// parameters and for parameters that need special write enabling while that option is off.
        /// Graph is disabled for Linker parameters. The parameter and sub-ID are stored for the
        /// menu handlers that run later.
        /// </summary>
        void ParameterListView_MouseRightClickValue(object sender, EventArgs e)
        {
            ParameterListView view = (ParameterListView)sender;
            if (view.SelectedParameter != null && view.SelectedParameter.Device.ConnectionType != Device.CommInterfaceType.ComInterfaceOffline)//abgenommene Parameter dürfen nicht gesetzt werden
            {
                string minValue = view.SelectedParameter.MinValue != null ? view.SelectedParameter.MinValueStr : "-";
                string maxValue = view.SelectedParameter.MaxValue != null ? view.SelectedParameter.MaxValueStr : "-";
                string defaultValue = view.SelectedParameter.DefaultValue != null ? view.SelectedParameter.DefaultValueStr : "-";

                minValueToolStripMenuItem.Text = "Min value (" + minValue + ")";

                maxValueToolStripMenuItem.Text = "Max value (" + maxValue + ")";

                defaultValueToolStripMenuItem.Text = "Default value (" + defaultValue + ")";

                if (view.SelectedParameter.WriteProtected)
                    setValueToolStripMenuItem.Enabled = false;
                else if (!writeEnableProtectedParametersToolStripMenuItem.Checked && view.SelectedParameter.FlagSpecialWriteEnableNeccessary)
                    setValueToolStripMenuItem.Enabled = false;
                else
                    setValueToolStripMenuItem.Enabled = true;

                if (view.SelectedParameter.DataType == Parameter.DataTypes.Linker)
                    ScopeStripMenuItem.Enabled = false;
                else
                    ScopeStripMenuItem.Enabled = true;

                // The min, max, default and graph handlers work from these two fields, not from
                // the list's current selection.
                SelectedParameter = view.SelectedParameter;
                SelectedSubID = view.SelectedParameterSubId;

                contextMenuStripPara.Show(MousePosition);
            }
        }

        /// <summary>
        /// Pressing on the name cell starts a drag of the whole ListViewItem. Custom views and
        /// offline device nodes in the tree accept it.
        /// </summary>
        void ListViewParameter_MouseDownName(object sender, EventArgs e)
        {
            ParameterListView.ParameterListViewItemClickEventArgs ev = (ParameterListView.ParameterListViewItemClickEventArgs)e;
            ParameterListView view = (ParameterListView)sender;
            view.DoDragDrop(ev.Item, DragDropEffects.All);
        }

        void ListViewParameter_MouseRightClickParaID(object sender, EventArgs e)
        {
        }

        void ListViewParameter_CustomControl_Leave(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            ((ParameterListView)control).RemoveCustomControl();
        }

        /// <summary>
        /// Key handling for a list: Return opens the inline editor, Left and Right collapse or
        /// expand the selected parameter's sub-ID rows, Escape drops an open editor and Ctrl+C
        /// copies the selected sub-ID's value. KeyData is compared exactly, so a key with other
        /// modifiers, such as Shift+Return, does nothing.
        /// </summary>
        void ListViewParameter_KeyDown(object sender, KeyEventArgs e)
        {
            ParameterListView view = (ParameterListView)sender;
            if (view.SelectedParameter == null)
                return;
            if (e.KeyData == Keys.Return)
            {
                ParameterListView_CreateCustomEditControl(view);
            }
            if (e.KeyData == Keys.Left)
            {
                view.CollapseParameter(view.SelectedParameter);
            }
            if (e.KeyData == Keys.Right)
            {
                view.ExpandParameter(view.SelectedParameter);
            }
            if (e.KeyData == Keys.Escape)
            {
                view.RemoveCustomControl();
            }
            if (e.KeyData == (Keys.C | Keys.Control))
                Clipboard.SetText(view.SelectedParameter.Values[view.SelectedParameterSubId]);
        }

        /// <summary>
        /// Opens the inline editor for the selected row once all write checks pass. A parameter
        /// with substitution texts gets a combo box of all texts. In a parameter with substitution
        /// groups, the whole value row (group 0) gets a text box, and a group row gets a combo box
        /// of that group's texts or a text box if it has none. Everything else gets a text box. The
        /// editor starts with the raw, unformatted value, so it can be written back as it stands.
        /// </summary>
        private void ParameterListView_CreateCustomEditControl(ParameterListView view)
        {
            if (view.SelectedParameter == null)
                return;
            if (view.SelectedParameter.WriteProtected)
                return;
            // Parameters that need special write enabling stay closed while the View menu option
            // is unchecked.
            if (!writeEnableProtectedParametersToolStripMenuItem.Checked && view.SelectedParameter.FlagSpecialWriteEnableNeccessary)
                return;
            // A parameter with several sub-IDs can be edited only after it is expanded, so the
            // edit always targets one sub-ID row. For example, a collapsed parameter with 3
            // sub-IDs opens no editor.
            if (view.SelectedParameter.SubIDCount > 1 && !view.ParameterExpanded(view.SelectedParameter))
                return;


            Control editControl;
            if (view.SelectedParameter.HasSubstitutionalTexts)
            {
                editControl = new ComboBox();
                // The combo box is laid out right to left.
                editControl.RightToLeft = RightToLeft.Yes;
                ComboBox combo = (ComboBox)editControl;
                combo.Items.AddRange(new List<Object>(view.SelectedParameter.AllSubstitutionalTexts).ToArray());
            }
            else if (view.SelectedParameter.HasSubstitutionalGroups)
            {
                if (view.SelectedSubtitutionGroup == 0)
                {
                    editControl = new TextBox();
                }
                else
                {
                    //selected group has substitutional texts?
                    if (view.SelectedParameter.AllSubstitutionalGroups[view.SelectedSubtitutionGroup - 1].wets.Count > 0)
                    {
                        // SelectedSubtitutionGroup is one-based while AllSubstitutionalGroups is
                        // zero-based. For example, group row 2 reads its texts from index 1.
                        editControl = new ComboBox();
                        editControl.RightToLeft = RightToLeft.Yes;
                        ComboBox combo = editControl as ComboBox;
                        foreach (Wertersatztext we in view.SelectedParameter.AllSubstitutionalGroups[view.SelectedSubtitutionGroup - 1].wets.Values)
                        {
                            combo.Items.Add(we);
                        }
                    }
                    else
                    {
                        editControl = new TextBox();
                    }
                }
            }
            else
                editControl = new TextBox();

            // The editor is placed over the Value cell of the first selected item only.
            foreach (ListViewItem.ListViewSubItem subitem in view.SelectedItems[0].SubItems)
            {
                if (subitem.Tag.GetType() == typeof(ParameterListView.ParameterListViewItemInfo))//substitutionalgroup parameter has wetsubitem without tag
                {
                    ParameterListView.ParameterListViewItemInfo info = (ParameterListView.ParameterListViewItemInfo)subitem.Tag;
                    if (info.SubItemType == ParameterListView.ListViewItemInfo.SubItemInfo.Value)
                    {
                        editControl.Text = view.SelectedParameter.RawValue(info.ParameterSubID, true, view.SelectedSubtitutionGroup);
                        view.SetCustomControl(subitem, editControl);
                    }
                }
            }
            // The handlers are attached after placement, and focus lets typing start at once.
            editControl.KeyDown += new KeyEventHandler(ParameterListView_CustomControl_KeyDown);
            editControl.Leave += new EventHandler(ParameterListView_CustomControl_Leave);
            editControl.Focus();
        }

        /// <summary>
        /// Runs on the UI thread through a blocking Invoke, so the raising thread waits until the
        /// device is in the tree. An uninitialised device is initialised with the interface's
        /// licences first, and if that fails the device gets no tree node. Then all values are
        /// read, the node is added, level-4 devices enable both View options, and the tree is
        /// rebuilt.
        /// </summary>
        void ParaInterface_DeviceFound(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                ParaInterface_DeviceFound_Delegate d = new ParaInterface_DeviceFound_Delegate(ParaInterface_DeviceFound);
                this.Invoke(d, new object[] { sender, e });
            }
            else
            {
                Console.WriteLine("New Device found");
                DeviceEventArg ev = (DeviceEventArg)e;
                if (!ev.Device.isInitialized)
                {
                    if (!ev.Device.DeviceInitialize(true, ParaInterface.Licenses))
                    {
                        Console.WriteLine("Error while initialising device");
                        return;
                    }
                }
                //Parameter lesen
                ev.Device.ReadAllParameterValues(true);
                Console.WriteLine("All Parameters of {0} updated", ev.Device);
                //Gruppenliste im Parametereditor anlegen
                DeviceGruppenAnzeigen(ev.Device);
                // This handler enables both options only from access level 4, while the start-up
                // read in InitialParameterLoadTimer_Tick enables write enabling from level 3.
                if (ev.Device.Access_Level >= 4)
                {
                    showSystemParametersToolStripMenuItem.Enabled = true;
                    writeEnableProtectedParametersToolStripMenuItem.Enabled = true;
                }
                UpdateModifiedIcon();
                // Rebuilds the whole tree from the interface, which also renames the open group
                // views.
                ResetTreeView();
                //Determine if Our composite was added from XmLFile and there is no document window open
                if (DockPanelMain.Panes.Count == 0)
                {
                    //Load composite
                    if (File.Exists(Application.LocalUserAppDataPath + "\\..\\default.desktop"))
                    {
                        // Restores the default layout only while the dock panel is empty. Layouts
                        // stored for a device that was not present at Init then come back once the
                        // device arrives.
                        DockPanelMain.SuspendLayout();
                        DockPanelMain.LoadFromXml(Application.LocalUserAppDataPath + "\\..\\default.desktop", new DeserializeDockContent(deserialize_dock));
                        DockPanelMain.ResumeLayout();
                    }


                }

            }
        }

        /// <summary>
        /// Posted to the UI thread like DeviceFound. A reconnect only refreshes the unsaved-changes
        /// label and the tree; values are not read again here.
        /// </summary>
        void ParaInterface_DeviceReconnect(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                ParaInterface_DeviceReconnect_Delegate d = new ParaInterface_DeviceReconnect_Delegate(ParaInterface_DeviceReconnect);
                this.Invoke(d, new object[] { sender, e });
            }
            else
            {
                Console.WriteLine("Device reconnected");
                DeviceEventArg ev = (DeviceEventArg)e;
                UpdateModifiedIcon();
                ResetTreeView();
            }
        }
        /// <summary>
        /// Rebuilds the tree on the UI thread after a device is lost. Open group views also get
        /// this event directly through their ListViewNameChanged subscription.
        /// </summary>
        void ParaInterface_DeviceLost(object sender, EventArgs e)
        {
            ParaInterface_DeviceLost_Delegate d = new ParaInterface_DeviceLost_Delegate(ParaInterface_DeviceLost);
            if (this.InvokeRequired)
            {
                this.Invoke(d, new object[] { sender, e });
            }
            else
            {
                DeviceEventArg ev = (DeviceEventArg)e;
                ResetTreeView();
            }
        }
        /// <summary>
        /// Closes the group views and memory dumps of offline devices, then rebuilds the tree. The
        /// index moves on only when a view stays open, because Close raises FormClosed and
        /// DockParaListView_FormClosed removes the view from the same list. For example, with
        /// [offline A, online B], i = 0 closes A, B moves to index 0 and is kept, and the loop ends
        /// at i = 1. Close must therefore remove the view, or i would never advance.
        /// </summary>
        void ParaInterface_OfflineRemoved(object sender, EventArgs e)
        {
            int i = 0;
            while (i < this.ListViews.Count)
            {
                DockParaListView view = this.ListViews[i];
                if (view.Device.ConnectionType == Device.CommInterfaceType.ComInterfaceOffline)
                {
                    view.Close();
                }
                else
                {
                    i++;
                }
            }

            i = 0;
            while (i < this.CustomViews.Count)
            {

                if (this.CustomViews[i].GetType() == typeof(DockMemoryDump))
                {
                    DockMemoryDump view = (DockMemoryDump)this.CustomViews[i];
                    if (view.Device.ConnectionType == Device.CommInterfaceType.ComInterfaceOffline)
                    {
                        view.Close();
                    }
                    else
                    {
                        i++;
                    }
                }
                else
                {
                    i++;
                }

            }
            ResetTreeView();
        }

        /// <summary>
        /// Dock_fenster_auswaehlen
        /// new instance of DockfensterInfo
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="dev">The dev.</param>
        /// <returns></returns>
        Dock_template Dock_fenster_auswaehlen(UInt16 id, Device dev)
        {
            // Returns a window from the first template whose id matches. An unknown id gives a
            // Dock_unbekannt for that id and device, so the caller always gets a window to show.
            foreach (DockFenster_info templ in DockWindowsList)
            {
                if (templ.id == id)
                {
                    return templ.del(id, dev);
                }
            }
            return new Dock_unbekannt(id, dev);
        }

        /// <summary>
        /// Activating a plugin window selects its device and clears the group, so LoadFromFile with
        /// partial set then falls back to all parameters of the device.
        /// </summary>
        void DockParaListView_DockfensterTabEnabled(object sender, EventArgs e)
        {
            Dock_template dock = (Dock_template)sender;
            if (dock != null)
            {
                SelectedDevice = dock.device;
                SelectedGroup = null;
            }
        }

        /// <summary>
        /// Takes the window's parameters off the transfer list and forgets the window, so a later
        /// double-click on its node creates a new one.
        /// </summary>
        void DockParaListView_DockfensterTabClosed(Object sender, FormClosedEventArgs e)
        {
            Dock_template dock = (Dock_template)sender;
            if (dock != null)
            {
                foreach (Parameter para in dock.used_Parameters.Values)
                {
                    ParaInterface.TransferListRemoveParameter(para);
                }
                if (DockWindowsActive.Contains(dock))
                    DockWindowsActive.Remove(dock);
            }
        }

        /// <summary>
        /// Trees the view main_ before label edit.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NodeLabelEditEventArgs"/> instance containing the event data.</param>
        void TreeViewMain_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // Only root device nodes may be renamed; edits on group and plugin nodes are
            // cancelled.
            if (e.Node.Parent != null)
                e.CancelEdit = true;
            TreeNodeInfo info = (TreeNodeInfo)e.Node.Tag;
        }

        /// <summary>
        /// Trees the view main_ after label edit.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NodeLabelEditEventArgs"/> instance containing the event data.</param>
        void TreeViewMain_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // A new label becomes the device's UserName, and the edit is cancelled so the node
            // text is not changed in place. The tree is then rebuilt through BeginInvoke, after
            // this event has returned, because ResetTreeView clears the nodes including the one
            // still being edited. The rebuild shows the new name in the tree and in the captions
            // of open group views.
            TreeNodeInfo info = (TreeNodeInfo)e.Node.Tag;
            if (e.Node.Parent == null)
            {
                info.Device.UserName = e.Label;
                e.CancelEdit = true;
                this.BeginInvoke(new InvokeDelegate(ResetTreeView));
            }
            else
                e.CancelEdit = true;
        }

        /// <summary>
        /// Gruppe aus einer Liste, aufgrund einer Id suchen
        /// </summary>
        /// <param name="Liste"></param>
        /// <param name="GruppenId"></param>
        /// <returns></returns>
        private Group GruppeAusListeSuchen(List<Group> Liste, UInt16 GruppenId)
        {
            // Linear search where a later group with the same ID replaces an earlier match.
            // Returns null when no ID matches.
            Group ret = null;
            foreach (Group gr in Liste)
            {
                if (gr.GroupID == GruppenId)
                    ret = gr;
            }
            return ret;
        }

        /// <summary>
        /// <para>Opens the parameter group.</para>
        /// </summary>
        /// <param name="dev">The dev.</param>
        /// <param name="ParaID">The para identifier.</param>
        /// <returns></returns>
        public bool OpenParameterGroup(Device dev, UInt16 ParaID)

        {
            // Opens the group that holds ParaID and selects the parameter, for the ID search box
            // and the history buttons. Returns false only when the device has no such parameter.
            // An open view counts as the group's view when its Group.Details equal those of the
            // parameter's group. Every matching view is activated and the last one gets the
            // selection; with no match a new group view is opened.
            bool found = false;
            DockParaListView dock = null;
            if (!dev.ParameterExists(ParaID))
                return false;
            Group gr = dev.GetGroupByID(dev.Parameters[ParaID].GroupID);
            foreach (DockParaListView view in ListViews)
            {
                if (view.Group.Details == gr.Details)
                {
                    view.Activate();
                    dock = view;
                    found = true;
                }
            }
            if (!found)
            {
                TreeNodeInfo info = new TreeNodeInfo(dev, gr);
                dock = AddGroupToListView(info);
            }
            if (dock != null)
                dock.ListViewParameter.SelectParameter(ParaID);
            return true;
        }

        /// <summary>
        /// Trees the view main_ drag drop.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
        private void TreeViewMain_DragDrop(object sender, DragEventArgs e)
        {
            // Drops a list row onto an offline device node to copy the parameter into that device.
            // The copy replaces any parameter with the same ID and is put into the group with the
            // same ID. If the target lacks that group, the group is copied from the source device
            // together with its chain of parent groups, the parents without parameters, so the
            // tree can nest it. For example, group 12 with parent 5, whose parent is 0, gives a
            // new group 12 holding the parameter and an empty group 5. The tree is then rebuilt.
            if (e.Data.GetDataPresent(typeof(ListViewItem)))
            {
                ListViewItem item = (ListViewItem)e.Data.GetData(typeof(ListViewItem));
                if (item == null)
                    return;
                // The target node is found from the current mouse position turned into tree
                // coordinates.
                TreeNode node = TreeViewMain.HitTest(TreeViewMain.PointToClient(MousePosition)).Node;
                if (node == null)
                    return;
                TreeNodeInfo info = node.Tag as TreeNodeInfo;
                if (item.Tag.GetType() != typeof(ParameterListView.ParameterListViewItemInfo))
                    return;
                ParameterListView.ParameterListViewItemInfo itInfo = (ParameterListView.ParameterListViewItemInfo)item.Tag;

                //Offlinedevice only
                if (info.Device.ConnectionType != Device.CommInterfaceType.ComInterfaceOffline)
                    return;

                Parameter newPara = itInfo.Parameter.CopyParameterToDevice(info.Device);

                // Assigning through the indexer also overwrites an existing parameter with the
                // same ID in the target device.
                info.Device.Parameters[itInfo.Parameter.ParameterID] = newPara;

                //find group
                bool groupfound = false;
                foreach (Group gr in info.Device.Groups)
                {
                    if (gr.GroupID == itInfo.Parameter.GroupID)
                    {
                        groupfound = true;

                        gr.Parameters[newPara.ParameterID] = newPara;
                    }
                }

                if (!groupfound)
                {
                    //search group in source device
                    Group srcGrp = GruppeAusListeSuchen(itInfo.Parameter.Device.Groups, itInfo.Parameter.GroupID);
                    if (srcGrp != null)
                    {
                        //Copy found group to desistation device
                        Group newGroup = new Group(info.Device, srcGrp.GroupID, srcGrp.Name);
                        newGroup.ParentGroupID = srcGrp.ParentGroupID;
                        newGroup.Parameters[newPara.ParameterID] = newPara;
                        info.Device.Groups.Add(newGroup);

                        //Try to copy all parent groups
                        while (srcGrp != null && srcGrp.ParentGroupID != 0)
                        {
                            srcGrp = GruppeAusListeSuchen(itInfo.Parameter.Device.Groups, srcGrp.ParentGroupID);
                            if (srcGrp != null)
                            {
                                Group newGrp = new Group(info.Device, srcGrp.GroupID, srcGrp.Name);
                                newGrp.ParentGroupID = srcGrp.ParentGroupID;
                                info.Device.Groups.Add(newGrp);
                            }
                        }
                    }
                }

                ResetTreeView();

            }
        }

        /// <summary>
        /// While dragging, the node under the cursor is selected as feedback. This raises
        /// BeforeSelect and changes SelectedDevice and SelectedGroup. Only list rows over offline
        /// device nodes show the Move effect.
        /// </summary>
        private void TreeViewMain_DragOver(object sender, DragEventArgs e)
        {
            TreeNode node = TreeViewMain.HitTest(TreeViewMain.PointToClient(MousePosition)).Node;

            if (node != null)
            {
                TreeViewMain.SelectedNode = node;
                if (e.Data.GetDataPresent(typeof(ListViewItem)) && (node.Tag as TreeNodeInfo).Device.ConnectionType == Device.CommInterfaceType.ComInterfaceOffline)
                    e.Effect = DragDropEffects.Move;
                else
                    e.Effect = DragDropEffects.None;
            }
            else
                e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Selection is tracked before the node changes. The early return skips the SelectedDevice
        /// setter when nothing changed, since each assignment reworks the transfer list and the
        /// status labels.
        /// </summary>
        private void TreeViewMain_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            TreeNode node = e.Node;

            if (node != null && node.Tag != null)
            {
                TreeNodeInfo info = (TreeNodeInfo)node.Tag;
                if (SelectedDevice == info.Device && SelectedGroup == info.Group)
                    return;
                SelectedDevice = info.Device;
                SelectedGroup = info.Group;
            }
        }

        /// <summary>
        /// A right click selects the node first, so the group context menu acts on the clicked
        /// device through the selection that BeforeSelect sets.
        /// </summary>
        private void TreeViewMain_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                TreeViewMain.SelectedNode = e.Node;
            }
        }

        /// <summary>
        /// A left double-click opens what the node stands for. A plugin-window node activates its
        /// open window for the same id and device, or creates one, shows it, tracks it and puts its
        /// parameters on the transfer list. A group node activates an open view with the same
        /// Details, or opens a new group view. Root device nodes have neither and open nothing.
        /// </summary>
        private void TreeViewMain_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {

                TreeNode node = TreeViewMain.SelectedNode;

                if (node != null && node.Tag != null)
                {
                    TreeNodeInfo info = (TreeNodeInfo)node.Tag;

                    if (info.isDockWindow())
                    {
                        foreach (Dock_template d in DockWindowsActive)
                        {
                            if (d.id == info.info.id && d.device == info.Device)
                            {
                                d.Activate();
                                return;
                            }
                        }
                        Dock_template dockWindow;
                        dockWindow = Dock_fenster_auswaehlen(info.info.id, info.Device);
                        string name = info.info.name;
                        dockWindow.Name = name;
                        dockWindow.Text = name;
                        dockWindow.TabText = name;
                        dockWindow.Show(DockPanelMain);
                        // Closed takes the window's parameters off the transfer list again. Enter
                        // makes its device the selected one.
                        dockWindow.FormClosed += new FormClosedEventHandler(DockParaListView_DockfensterTabClosed);
                        dockWindow.Enter += new EventHandler(DockParaListView_DockfensterTabEnabled);
                        DockWindowsActive.Add(dockWindow);
                        SelectedDevice = info.Device;
                        SelectedGroup = null;

                        //Autoupdate
                        foreach (Parameter para in dockWindow.used_Parameters.Values)
                        {
                            ParaInterface.TransferListAddParameter(para);
                        }

                    }
                    if (info.Group != null)
                    {
                        foreach (DockParaListView view in ListViews)
                        {
                            if (view.Group.Details == info.Group.Details)
                            {
                                view.Activate();
                                return;
                            }
                        }
                        AddGroupToListView(info);
                    }
                }
            }
        }

        private void contextMenuStripGroup_Opening(object sender, CancelEventArgs e)
        {
            // The designer's items under "Copy to other device" are dropped, and the list is
            // rebuilt from every connected device except the selected one, each item tagged with
            // its device. Offline devices are not in ParaInterface.Devices and are not offered.
            // Without other devices the entry is disabled.
            writeToDeviceToolStripMenuItem.DropDownItems.Clear();
            foreach (Device dev in ParaInterface.Devices.Values)
            {
                if (dev != SelectedDevice)
                {
                    ToolStripMenuItem newDev = new ToolStripMenuItem();
                    newDev.Text = dev.Description;
                    newDev.Tag = dev;
                    newDev.Click += WriteToDevice_Click;
                    writeToDeviceToolStripMenuItem.DropDownItems.Add(newDev);
                }
            }
            if (writeToDeviceToolStripMenuItem.DropDownItems.Count == 0)
                writeToDeviceToolStripMenuItem.Enabled = false;
            else
                writeToDeviceToolStripMenuItem.Enabled = true;

        }

        /// <summary>
        /// Copies raw parameter data from the selected device to the device in the item's Tag, for
        /// every parameter ID both devices have. It skips write-protected targets, targets that
        /// need special write enabling while that option is off, parameters flagged
        /// FlagIsNoFileRead and IDs 1038, 9 and 6. A failed write shows a dialog and the loop goes
        /// on. The count is raised before each attempt, so failed writes are counted too.
        /// </summary>
        void WriteToDevice_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem myItem = sender as ToolStripMenuItem;
            Device dev = (Device)myItem.Tag;
            int nParameter = 0;
            if (myItem != null)
            {
                Dictionary<UInt16, Parameter> allParameterList = new Dictionary<ushort, Parameter>();
                // The parameters are walked from this copied dictionary, not from the device's own
                // collection.
                foreach (UInt16 ParaID in SelectedDevice.Parameters.Keys)
                {
                    allParameterList.Add(ParaID, SelectedDevice.Parameters[ParaID]);
                }
                foreach (Parameter source in allParameterList.Values)
                {
                    Parameter dest;
                    if (dev.Parameters.TryGetValue(source.ParameterID, out dest))
                    {
                        if (!dest.WriteProtected)
                        {
                            if (writeEnableProtectedParametersToolStripMenuItem.Checked || !dest.FlagSpecialWriteEnableNeccessary)
                            {

                                if (!dest.FlagIsNoFileRead && source.ParameterID != 1038 && source.ParameterID != 9 && source.ParameterID != 6)//is RunningText, don't write serial number or firmware
                                {
                                    nParameter++;
                                    try
                                    {
                                        dest.WriteToDeviceRaw(source.Data);
                                    }
                                    catch (Exception ex)
                                    {
                                        logger.Error("Write to Device failed. ParameterID: " + source.ParameterID, ex);
                                        InfoBox.Show(source.Name, "Write Error", ex.Message, "ParameterID:" + source.ParameterID, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Warning);
                                    }
                                }
                            }
                        }
                    }
                }
                Console.WriteLine(nParameter + " Parameters written");
                UpdateModifiedIcon();
            }
        }

        /// <summary>
        /// Returns true when SelectedGroupID is an ancestor of the group whose parent is
        /// ParentGroupID. For example, with group 7 under 3 and 3 under 1, a search for group 1
        /// gives 3 (no match), then looks up group 3, recurses with its parent 1 and returns true.
        /// A parent ID of 0 or one not in the list gives false. Parent links must not form a loop,
        /// or the recursion never ends.
        /// </summary>
        private bool IsParentGroupSelected(List<Group> Groups, UInt16 ParentGroupID, UInt16 SelectedGroupID)
        {
            //No Parent Group
            if (ParentGroupID == 0)
                return false;

            // Parent Group
            if (ParentGroupID == SelectedGroupID)
                return true;

            foreach (Group group in Groups)
            {
                if (group.GroupID == ParentGroupID)
                {
                    return IsParentGroupSelected(Groups, group.ParentGroupID, SelectedGroupID);
                }
            }
            return false;
        }

        /// <summary>
        /// Opens a dock list for one group of one device. Group lists take no dropped parameters.
        /// Each group view follows the selection when it gets focus and renames itself when a
        /// device is lost; DockParaListView_FormClosed unhooks that again. After the rows are
        /// filled, every parameter of the group goes onto the transfer list, so the view keeps
        /// receiving values.
        /// </summary>
        private DockParaListView AddGroupToListView(TreeNodeInfo ni)
        {
            DockParaListView view = new DockParaListView(ParaInterface, this, writeEnableProtectedParametersToolStripMenuItem.Checked);
            view.Group = ni.Group;
            view.Device = ni.Device;
            InitListViewParameter(view.ListViewParameter, false);
            view.ListViewParameter.AcceptParameterDrop = false;
            view.Show(DockPanelMain);
            view.FormClosed += new FormClosedEventHandler(DockParaListView_FormClosed);
            view.Enter += view_Enter;
            // Called once by hand, so the tab caption is set before the first DeviceLost event.
            view.ListViewNameChanged(null, null);
            view.Focus();
            ParaInterface.DeviceLost += view.ListViewNameChanged;
            ListViews.Add(view);

            GruppenParameterAnzeigen(view.ListViewParameter, view.Group);

            foreach (Parameter para in view.Group.Parameters.Values)
            {

                ParaInterface.TransferListAddParameter(para);
            }

            return view;
        }

        /// <summary>
        /// The selection follows the group view the user works in. The early return avoids
        /// repeating the SelectedDevice setter.
        /// </summary>
        private void view_Enter(object sender, EventArgs e)
        {
            DockParaListView dockentry = (DockParaListView)sender;

            if (dockentry.Device == SelectedDevice && dockentry.Group == SelectedGroup)
                return;

            SelectedDevice = dockentry.Device;
            SelectedGroup = dockentry.Group;
        }

        /// <summary>
        /// Shows which memories hold unsaved parameter changes, from parameter 85 read from the
        /// device on each call. Each set bit adds one memory name. For example, 0x0005 gives "Not
        /// stored Parameter changes in: Flash, EEProm". A value of 0 gives "Parameters not
        /// modified". A failed read returns with the label left as it was, and devices without
        /// parameter 85 hide it.
        /// </summary>
        private void UpdateModifiedIcon()
        {
            if (SelectedDevice == null)
            {
                toolStripLabelFlashModifiedText.Visible = false;
                return;
            }
            if (SelectedDevice.ParameterExists((UInt16)85))
            {
                toolStripLabelFlashModifiedText.Visible = true;

                UInt16 changed;
                try
                {
                    changed = SelectedDevice.Parameters[(UInt16)85].ReadFromDevice<UInt16>((UInt16)0);
                }
                catch
                { return; }

                if (changed == 0)
                {
                    toolStripLabelFlashModifiedText.Text = "Parameters not modified";
                }
                else
                {
                    string modifiedString = "Not stored Parameter changes in:";
                    if ((changed & 0x0001) > 0)
                    {
                        modifiedString = modifiedString + " Flash,";
                    }
                    if ((changed & 0x0002) > 0)
                    {
                        modifiedString = modifiedString + " NVRam,";
                    }
                    if ((changed & 0x0004) > 0)
                    {
                        modifiedString = modifiedString + " EEProm,";
                    }
                    if ((changed & 0x0008) > 0)
                    {
                        modifiedString = modifiedString + " Ext. Flash,";
                    }
                    if ((changed & 0x0010) > 0)
                    {
                        modifiedString = modifiedString + " SD-Card-Base,";
                    }
                    if ((changed & 0x0020) > 0)
                    {
                        modifiedString = modifiedString + " Factory-Flash,";
                    }
                    if ((changed & 0x0040) > 0)
                    {
                        modifiedString = modifiedString + " SD-Card,";
                    }
                    if ((changed & 0x0080) > 0)
                    {
                        modifiedString = modifiedString + " Factory-EEProm,";
                    }
                    // Each name is added with a trailing comma, so only the last comma is trimmed.
                    toolStripLabelFlashModifiedText.Text = modifiedString.TrimEnd(new char[] { ',' });
                }
            }
            else
            {
                toolStripLabelFlashModifiedText.Visible = false;
            }
        }

        /// <summary>
        /// Needs a selected device. It shows the device description and the access-level text, with
        /// 0 to 4 named and anything else unknown. If the device has parameter 86, the parameter
        /// set is shown from the first byte of its data, and the parameter goes on the transfer
        /// list with its change event hooked, so the label follows the device. The SelectedDevice
        /// setter removes both before the selection changes.
        /// </summary>
        private void UpdateToolStripLabelSelectedDeviceText()
        {
            toolStripLabelSelectedDevice.Text = SelectedDevice.Description;
            switch (SelectedDevice.Access_Level)
            {
                case 0:
                    toolStripStatusLabelAccsess.Text = "Access Level None";
                    break;
                case 1:
                    toolStripStatusLabelAccsess.Text = "Viewer Access Level";
                    break;
                case 2:
                    toolStripStatusLabelAccsess.Text = "User Access Level";
                    break;
                case 3:
                    toolStripStatusLabelAccsess.Text = "Professional Access Level";
                    break;
                case 4:
                    toolStripStatusLabelAccsess.Text = "Developer Access Level";
                    break;
                default:
                    toolStripStatusLabelAccsess.Text = "Unknown Access Level";
                    break;
            }
            UpdateModifiedIcon();

            if (SelectedDevice.ParameterExists((UInt16)86))
            {
                UpdateToolStripStatusLabelParameterset(SelectedDevice.Parameters[(UInt16)86].Data[0]);

                toolStripStatusLabelParameterset.Visible = true;

                ParaInterface.TransferListAddParameter(SelectedDevice.Parameters[(UInt16)86]);
                SelectedDevice.Parameters[(UInt16)86].ParameterValueChanged += new EventHandler(Parametereditor_ActualParametersetValueChanged);
            }
            else
            {
                toolStripStatusLabelParameterset.Text = "";
                toolStripStatusLabelParameterset.Visible = false;
            }
        }
        /// <summary>
        /// Can be called from any thread: off the UI thread it posts itself with BeginInvoke and
        /// returns at once. A null value is ignored. For example, 2 shows "Paramerset 2".
        /// </summary>
        private void UpdateToolStripStatusLabelParameterset(Object Parameterset)
        {
            if (Parameterset == null)
                return;
            InvokeObjectDelegate d = new InvokeObjectDelegate(UpdateToolStripStatusLabelParameterset);
            if (this.InvokeRequired)
            {
                this.BeginInvoke(d, new object[] { Parameterset });
            }
            else
            {
                toolStripStatusLabelParameterset.Text = "Paramerset " + Parameterset.ToString();
            }

        }

        private void Parametereditor_ActualParametersetValueChanged(object sender, EventArgs e)
        {
            // Change events can come from the reading thread, so the value is passed to the
            // thread-aware label update.
            UpdateToolStripStatusLabelParameterset(((ParameterValueChangedEventArg)e).newParameterValue);
        }
        private Oscilloscope AddGraphToView()
        {
            // The graph is added to GraphViews before it is named, so the first one is "Graph 1".
            // Closing removes it again in OscilloscopeView_FormClosed.
            Oscilloscope view = new Oscilloscope(ParaInterface);
            GraphViews.Add(view);

            view.Name = "Graph " + GraphViews.Count.ToString();
            view.Text = "Graph " + GraphViews.Count.ToString();
            view.TabText = "Graph " + GraphViews.Count.ToString();
            view.FormClosed += new FormClosedEventHandler(OscilloscopeView_FormClosed);


            view.Show(DockPanelMain);

            // Subscribed after Show; a sample-time change from this graph is sent to all graphs.
            view.OscilloscopeSampleTimeChangedEvent += new EventHandler(view_OscilloscopeSampleTimeChangedEvent);
            return view;
        }


        /// <summary>
        /// One sample time is shared by all graphs: a change in any graph is passed to every open
        /// graph and becomes SampleDivider for the sampling loop.
        /// </summary>
        void view_OscilloscopeSampleTimeChangedEvent(object sender, EventArgs e)
        {
            Oscilloscope.SampleTimeEventArgs ev = (Oscilloscope.SampleTimeEventArgs)e;
            foreach (Oscilloscope scope in GraphViews)
            {
                scope.SampleTimeChanged(ev.SampleTime);
            }

            SampleDivider = ev.SampleTime.SampleTime;
        }

        /// <summary>
        /// Takes the closed graph out of GraphViews and removes each shown parameter from the
        /// transfer list with the count the graph reports. For each parameter only the first
        /// matching series leaves GraphParaList; the break is needed because the list cannot change
        /// during its own foreach.
        /// </summary>
        private void OscilloscopeView_FormClosed(Object sender, FormClosedEventArgs e)
        {
            if (GraphViews.Contains(sender as Oscilloscope))
                GraphViews.Remove(sender as Oscilloscope);
            Dictionary<Parameter, int> paras = ((Oscilloscope)sender).GetShownParametersfromScope();
            foreach (KeyValuePair<Parameter, int> para in paras)
            {
                ParaInterface.TransferListRemoveParameter(para.Key, para.Value);
                foreach (ParameterPointPairList series in GraphParaList )
                {
                    if (series.Parameter == para.Key)
                    {
                        GraphParaList.Remove(series);
                        break;
                    }
                }
            }
        }

        private void GraphWindowMenuStripPara_Opening(Object sender, CancelEventArgs e)
        {
            // The designer's "New Window" item is put back first, followed by one item per open
            // graph, tagged with that graph for AddToGraphToolStripMenuItem_Click.
            ScopeStripMenuItem.DropDownItems.Clear();
            ScopeStripMenuItem.DropDownItems.Add(newWindowToolStripMenuItem);
            foreach (Oscilloscope scope in GraphViews)
            {
                ToolStripMenuItem scopeItem = new ToolStripMenuItem();
                scopeItem.Text = scope.Text;
                scopeItem.Tag = scope;
                scopeItem.Click += AddToGraphToolStripMenuItem_Click;
                ScopeStripMenuItem.DropDownItems.Add(scopeItem);
            }
        }

        public void ScopeAddParameter(Oscilloscope scope, Parameter p, UInt16 SubID)
        {
            // The new series is shared: the sampling thread appends to it and UpdateGraph reads
            // it. The parameter goes onto the transfer list only when the graph accepts it.
            ParameterPointPairList paraList = new ParameterPointPairList(p, SubID, new PointPairList(), System.Drawing.Color.Black);
            GraphParaList.Add(paraList);
            if (scope.AddParameterToGraph(p, SubID))
                ParaInterface.TransferListAddParameter(p);
        }

        private void InitLoadValuesBackgroundWorker()
        {
            // Created without cancellation support. LoadTick_Tick starts it each second while it
            // is idle.
            LoadValuesBackgroundWorker = new BackgroundWorker();
            LoadValuesBackgroundWorker.DoWork += new DoWorkEventHandler(LoadValuesBackgroundWorker_Job);
            LoadValuesBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(LoadValuesBackgroundWorker_RunWorkerCompleted);
        }
        /// <summary>
        /// BackgroundWorker raises completion on the thread that created it, the UI thread here, so
        /// the graphs can be redrawn directly. Every graph gets the whole shared series list.
        /// </summary>
        private void LoadValuesBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (GraphParaList != null)
                {
                    foreach (Oscilloscope scope in GraphViews)
                    {
                        scope.UpdateGraph(GraphParaList);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Error occured during loading of graph values");
                logger.Error("An Error occured during loading of graph values completed", ex);
            }
        }
        private void LoadValuesBackgroundWorker_Job(object sender, DoWorkEventArgs e)
        {
            // The work runs on a pool thread. Errors are logged here, so the completion handler
            // still redraws.
            try
            {
                LoadValuesForGraph();
            }
            catch (Exception ex)
            {
                logger.Error("An Error occured during loading of graph values", ex);
            }
        }

        /// <summary>
        /// Loads all parameter values for parameters in the graph
        ///
        /// </summary>
        private void LoadValuesForGraph()
        {
            // Appends one sample per series every SampleDivider ticks. The old value is repeated
            // at the new time before the new reading is added, which draws steps instead of
            // slopes. For example, with a last point (t0, 5) and a new reading of 8, the points
            // (t1, 5) and (t1, 8) are added.
            double xValue = 0;

            // Skips ticks until the count reaches SampleDivider and then resets it, so with a
            // divider of 5 one tick in five samples.
            div_counter++;
            if (div_counter >= SampleDivider)
            {
                div_counter = 0;
            }
            else
                return;

            // A copy is walked, because graphs are added and closed on the UI thread meanwhile.
            foreach (ParameterPointPairList paraList in GraphParaList.ToArray())
            {
                if (paraList.Parameter != null)
                {
                    // XDate turns the current time into a double for the time axis.
                    xValue = new XDate(DateTime.Now);
                    //Wert in die Anzeige kopieren
                    if (paraList.PointPairList.Count > 0)
                    {
                        double yValueLast = paraList.PointPairList[paraList.PointPairList.Count - 1].Y;
                        paraList.PointPairList.Add(xValue, yValueLast);
                    }

                    // Reads the value from the device on this worker thread. RawValue then gives
                    // the unformatted value, which is converted to a double.
                    paraList.Parameter.ReadFromDevice();
                    string data = paraList.Parameter[paraList.SubID];
                    try
                    {
                        double yValue = Convert.ToDouble(paraList.Parameter.RawValue(paraList.SubID, false, (UInt16)0));
                        paraList.PointPairList.Add(xValue, yValue);
                    }
                    catch (InvalidCastException e)
                    {
                        logger.Error("Cannot convert to Double", e);
                    }

                }
            }
        }


        /// <summary>
        /// Ticks that come while a pass is still running are dropped, so slow device reads lower
        /// the sampling rate instead of queueing.
        /// </summary>
        private void LoadTick_Tick(object sender, EventArgs e)
        {
            if (LoadValuesBackgroundWorker.IsBusy)
                return;
            LoadValuesBackgroundWorker.RunWorkerAsync();
        }

        #endregion

        #region Methoden

        /// <summary>
        /// Adds " (n)" until no root node has the name, checking again after each change. For
        /// example, if "Sensor" and "Sensor (1)" already exist, "Sensor" becomes "Sensor (1)", a
        /// second pass finds that taken, and the result is "Sensor (2)".
        /// </summary>
        private string DeviceGenerateIndividualName(string name)
        {
            bool found = false;
            string newName = name;
            int ctr = 0;
            do
            {
                found = false;
                foreach (TreeNode node in TreeViewMain.Nodes)
                {
                    if (node.Text == newName)
                    {
                        ctr++;
                        newName = name + " (" + ctr + ")";
                        found = true;
                    }
                }

            } while (found);
            return newName;
        }

        /// <summary>
        /// Tries to place ThisNode below ParentNode and returns true once it is attached.
        /// Plugin-window nodes and top-level groups (parent ID 0) go straight under the node passed
        /// in, which is the device root on the first call. Other groups go under the node whose
        /// group ID equals their ParentGroupID, found depth-first. It returns false while that
        /// parent is not yet in the tree, so DeviceGruppenAnzeigen tries again later.
        /// </summary>
        private bool AddGroupNode(TreeNode ThisNode, TreeNode ParentNode)
        {

            TreeNodeInfo parentInfo = (TreeNodeInfo)ParentNode.Tag;
            TreeNodeInfo thisInfo = (TreeNodeInfo)ThisNode.Tag;

            if (parentInfo.Device != null)
            {
                if (thisInfo.isDockWindow() || thisInfo.Group.ParentGroupID == 0)
                {
                    ParentNode.Nodes.Add(ThisNode);
                    return true;
                }

                foreach (TreeNode node in ParentNode.Nodes)
                {
                    if (AddGroupNode(ThisNode, node))
                        return true;
                }

            }
            if (parentInfo.Group != null && thisInfo.Group.ParentGroupID == parentInfo.Group.GroupID)
            {
                ParentNode.Nodes.Add(ThisNode);
                return true;
            }
            foreach (TreeNode node in ParentNode.Nodes)
            {
                if (AddGroupNode(ThisNode, node))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Devices the gruppen anzeigen.
        /// </summary>
        /// <param name="dev">The dev.</param>
        public void DeviceGruppenAnzeigen(Device dev)
        {
            string nodeText = dev.Description;
            nodeText = DeviceGenerateIndividualName(nodeText);
            TreeNode node = new TreeNode(nodeText);
            // Both checks add to the same tooltip, so a build that is dirty and untagged shows
            // both sentences.
            if (dev.isDirty)
            {
                node.ForeColor = Color.Red;
                node.ToolTipText = "The Firmware was build with uncommitted changes.\n";
            }
            if (dev.CommitsSinceTag != 0)
            {
                node.ForeColor = Color.Red;
                node.ToolTipText += "The build does not have a version. There are " + dev.CommitsSinceTag.ToString() + " commits since last tag.";
            }

            TreeNodeInfo nodeInfo = new TreeNodeInfo(dev, (Group)null);
            node.Tag = nodeInfo;
            node.ImageIndex = 0;
            node.ContextMenuStrip = contextMenuStripGroup;

            List<TreeNode> search_list = new List<TreeNode>();


            //Add DockFensters
            foreach (DockFenster_info d in DockWindowsList)
            {
                // Each template decides itself, through its delegate, whether it applies to this
                // device.
                if (d.delegateDoesSupportDevice(dev))
                {
                    TreeNode childNode = new TreeNode(d.name);
                    childNode.ToolTipText = d.tooltip;
                    childNode.Tag = new TreeNodeInfo(dev, d);

                    childNode.ImageIndex = 0;
                    childNode.SelectedImageIndex = 0;

                    search_list.Add(childNode);
                }
            }
            foreach (Group gr in dev.Groups)
            {
                //groups that have a parametergroup show only substitutional-groups and system-parameters
                bool found_visible_para = false;
                // A parameter counts as shown if it is visible, or for every parameter while Show
                // System Parameters is checked.
                foreach (Parameter p in gr.Parameters.Values)
                {
                    if (p.visible || showSystemParametersToolStripMenuItem.Checked)
                    {
                        found_visible_para = true;
                        break;
                    }
                }
                //Is there any group with this group as parent group?
                if (!found_visible_para)
                {
                    // A group without shown parameters stays in the tree if another group names it
                    // as parent, so the children can be nested.
                    foreach (Group otherGroup in dev.Groups)
                    {
                        if (otherGroup.ParentGroupID == gr.GroupID)
                        {
                            found_visible_para = true;
                            break;
                        }
                    }
                }

                if (found_visible_para)
                {
                    TreeNode childNode = new TreeNode(gr.Name);
                    childNode.ToolTipText = gr.Details;
                    childNode.Tag = new TreeNodeInfo(dev, gr);

                    childNode.ImageIndex = 1;
                    childNode.SelectedImageIndex = 1;
                    childNode.ContextMenuStrip = contextMenuStripGroup;
                    search_list.Add(childNode);
                }
            }
            // Each pass places the first node whose parent is already in the tree and then
            // restarts the list. For example, with [child, parent], pass 1 fails on the child and
            // places the parent, and pass 2 places the child. Nodes whose parent never appears
            // stay in the list and are dropped after pass 1001.
            int deep_search = 0;
            do
            {
                foreach (TreeNode childNode in search_list)
                {
                    if (AddGroupNode(childNode, node))
                    {
                        // The list is changed while it is being walked, and the break right after
                        // leaves the foreach before its next step.
                        search_list.Remove(childNode);
                        break;
                    }
                }
                deep_search++;
            } while ((deep_search <= 1000) && search_list.Count > 0);


            // insert device in sorting order
            int insert_pos = 0;
            // The position is the number of root nodes that sort before the new text, ignoring
            // case. For example, with "Alpha" and "Gamma", "beta" goes in at index 1.
            foreach (TreeNode rootNode in TreeViewMain.Nodes)
            {
                if (string.Compare(rootNode.Text, node.Text, true) < 0)
                    insert_pos++;
            }

            TreeViewMain.Nodes.Insert(insert_pos, node);

        }


        /// <summary>
        /// Gruppens the parameter anzeigen.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="g">The g.</param>
        public void GruppenParameterAnzeigen(ParameterListView view, Group g)
        {
            // A null group does nothing. Otherwise the group's parameters are copied into an array
            // and shown, with system parameters while that option is checked, then sorted in
            // descending order.
            if (g == null)
                return;

            //Liste der darzustellenden Paras
            Parameter[] ParaList = new Parameter[g.Parameters.Count];
            int i = 0;
            foreach (Parameter para in g.Parameters.Values)
            {
                ParaList[i++] = para;
            }

            view.ParameterListeAnzeigen(ParaList, showSystemParametersToolStripMenuItem.Checked);
            view.Sorting = SortOrder.Descending;
            view.Sort();

        }

        /// <summary>
        /// Resets the TreeView.
        /// </summary>
        private void ResetTreeView()
        {
            // Rebuilds the tree from the connected and the offline devices, which collapses any
            // expanded nodes. Group view captions are renamed to "group on device", using UserName
            // when it is not empty. With no nodes left, the selection is cleared through the
            // setter, which also disables the file actions.
            TreeViewMain.SuspendLayout();
            this.TreeViewMain.Nodes.Clear();
            //Aktualisieren Alle Geräte, die noch angeschlossen sind
            foreach (Device dev in ParaInterface.Devices.Values)
            {
                DeviceGruppenAnzeigen(dev);
            }
            foreach (Device dev in ParaInterface.OfflineDevices.Values)
            {
                DeviceGruppenAnzeigen(dev);
            }

            //Updated name in ListViews
            foreach (DockParaListView d in ListViews)
            {
                string newName = d.Group.Name + " on " + d.Device.Description;
                if (d.Device.UserName != "")
                    newName = d.Group.Name + " on " + d.Device.UserName;
                d.Name = newName;
                d.Text = newName;
                d.TabText = newName;
            }
            TreeViewMain.ResumeLayout();
            if (TreeViewMain.Nodes.Count == 0)
            {
                toolStripLabelSelectedDevice.Text = "No Device Selected";
                SelectedDevice = null;
                SelectedGroup = null;
            }
        }

        /// <summary>
        ///  Reads all parameter values of the device.
        /// </summary>
        /// <param name="dev"></param>
        private void UpdateAllParameterValues(Device dev)
        {
            // Requests a fresh read of every parameter of dev, grouped by each parameter's device.
            // The done handler removes itself, so every call adds exactly one subscription for one
            // completion. The save and export handlers call this before writing.
            Dictionary<Device, List<Parameter>> paraList = new Dictionary<Device, List<Parameter>>();

            foreach (Parameter para in dev.Parameters.Values)
            {
                if (paraList.ContainsKey(para.Device))
                    paraList[para.Device].Add(para);
                else
                {
                    paraList.Add(para.Device, new List<Parameter>());
                    paraList[para.Device].Add(para);
                }
            }
            ParaInterface.ReadParameterListDone += new EventHandler(ReadParameterListDone_Event);
            ParaInterface.ReadParameterList(paraList, true, false, paraList.Count);



        }

        #endregion

        #region Menu StripMain
        /// <summary>
        /// Saves the whole selected device to a .bpf or .xml file, and also serves "Save to file
        /// complete" in the tree menu. The folder setting is used unless it holds the text "NULL",
        /// and the chosen folder is stored for next time. WriteToFile gets null as group, unlike
        /// the partial save.
        /// </summary>
        private void toolStripButton_Save_Click(object sender, EventArgs e)
        {
            //Speicherdialog oeffnen
            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.DefaultExt = "bpf";
            saveFile.Filter = "Binary Parameter File (*.bpf)|*.bpf|Extended Markup Language (*.xml)|*.xml";
            if (Properties.Settings.Default.load_initalDir != "NULL")
                saveFile.InitialDirectory = Properties.Settings.Default.load_initalDir;
            //Parameter aus Device holen und speichern
            if (SelectedDevice != null)
            {
                saveFile.FileName = SelectedDevice.FileNameSuggestion + ".bpf";
                if (saveFile.ShowDialog() == DialogResult.OK)
                {
                    //save directory
                    Properties.Settings.Default.load_initalDir = Path.GetDirectoryName(saveFile.FileName);
                    Properties.Settings.Default.Save();
                    //only save paramters with access level user

                    UpdateAllParameterValues(SelectedDevice);

                    SelectedDevice.WriteToFile(saveFile.FileName, null);
                }
            }
            else
            {
                InfoBox.Show("Save File", "No device selected.", "Cannot save data.", String.Empty, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Warning);
            }
        }

        /// <summary>
        /// Same as the complete save except that WriteToFile gets SelectedGroup. While a plugin
        /// window is active, SelectedGroup is null.
        /// </summary>
        private void saveToFilePartialToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //Speicherdialog oeffnen
            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.DefaultExt = "bpf";
            saveFile.Filter = "Binary Parameter File (*.bpf)|*.bpf|Extended Markup Language (*.xml)|*.xml";
            if (Properties.Settings.Default.load_initalDir != "NULL")
                saveFile.InitialDirectory = Properties.Settings.Default.load_initalDir;
            //Parameter aus Device holen und speichern
            if (SelectedDevice != null)
            {
                saveFile.FileName = SelectedDevice.FileNameSuggestion + ".bpf";
                if (saveFile.ShowDialog() == DialogResult.OK)
                {
                    //save directory
                    Properties.Settings.Default.load_initalDir = Path.GetDirectoryName(saveFile.FileName);
                    Properties.Settings.Default.Save();
                    //only save paramters with access level user

                    UpdateAllParameterValues(SelectedDevice);

                    SelectedDevice.WriteToFile(saveFile.FileName, SelectedGroup);
                }
            }
            else
            {
                InfoBox.Show("Save File", "No device selected.", "Cannot save data.", String.Empty, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Warning);
            }
        }

        /// <summary>
        /// Writes one .bpf file per connected device into the chosen folder, named from
        /// FileNameSuggestion. Files with the same name are overwritten, and offline devices are
        /// not saved.
        /// </summary>
        private void ToolStripButton_SaveAll_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog saveFolder = new FolderBrowserDialog();
            if (saveFolder.ShowDialog() == DialogResult.OK)
            {
                //Alle Geräte abfragen
                foreach (Device dev in ParaInterface.Devices.Values)
                {
                    //Dateinamen speichern
                    string FileName = saveFolder.SelectedPath + "\\" + dev.FileNameSuggestion + ".bpf";
                    //only save paramters with access level user
                    UpdateAllParameterValues(dev);

                    dev.WriteToFile(FileName, null);
                }
            }
        }

        /// <summary>
        /// Exports the selected device as text after asking for fresh values, using the same folder
        /// setting as the binary saves.
        /// </summary>
        private void exportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //Speicherdialog oeffnen
            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.DefaultExt = "txt";
            saveFile.Filter = "Textfile (*.txt)|*.txt";
            if (Properties.Settings.Default.load_initalDir != "NULL")
                saveFile.InitialDirectory = Properties.Settings.Default.load_initalDir;
            //Parameter aus Device holen und speichern
            if (SelectedDevice != null)
            {
                if (saveFile.ShowDialog() == DialogResult.OK)
                {
                    //save directory
                    Properties.Settings.Default.load_initalDir = Path.GetDirectoryName(saveFile.FileName);
                    Properties.Settings.Default.Save();
                    //only save paramters with access level user

                    UpdateAllParameterValues(SelectedDevice);

                    SelectedDevice.ExportToFile(saveFile.FileName);
                }
            }
            else
            {
                InfoBox.Show("Save file", "No device selected.", "Cannot export data.", String.Empty, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Warning);
            }
        }

        /// <summary>
        /// Opens a parameter file. Files ending in exactly ".bpf" or ".BPF" are not read here but
        /// passed on through LabNotification as an Initialize command with the file name. Any other
        /// extension is read as a device. That device is refused at access level 0, or below level
        /// 4, and otherwise added to the offline devices with its tree node.
        /// </summary>
        private void toolStripButton_Open_Click(object sender, EventArgs e)
        {
            //Öffnendialog öffnen
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.Filter = "Binary Parameter File (*.bpf; *.xml)|*.bpf;*.xml";
            if (Directory.Exists(Properties.Settings.Default.parameterfile_initDir))
                openFile.InitialDirectory = Properties.Settings.Default.parameterfile_initDir;
            if (openFile.ShowDialog() == DialogResult.OK)
            {
                //save directory
                Properties.Settings.Default.parameterfile_initDir = Path.GetDirectoryName(openFile.FileName);
                Properties.Settings.Default.Save();
                //Dateinamen holen
                string ext = Path.GetExtension(openFile.FileName);

                if (ext == ".bpf" || ext == ".BPF")
                {

                    
                    LabNotificationEventArgs ev = new LabNotificationEventArgs();
                    ev.command = LabNotificationEventArgs.commands.Initialize;
                    ev.filename = openFile.FileName;
                    LabNotification(this, ev);
                }
                else
                {
                    //Device aus Datei lesen
                    Device dev = Device.ReadFromFile(openFile.FileName, ParaInterface);

                    //Gerät in OfflineDeviceList einfügen und Gruppenliste
                    if (dev != null)
                    {
                        if (dev.Access_Level == 0)
                        {
                            MessageBox.Show("You do not have a valid License for this Device", "License Error");
                            return;
                        }
                        if (dev.Access_Level < 4)
                        {
                            MessageBox.Show("Opening XML-Files is only allowed with developer Access-Level", "License Error");
                            return;
                        }
                        // TryAdd leaves a device already stored under the same ID in place, but
                        // the tree node below is still added.
                        ParaInterface.OfflineDevices.TryAdd(dev.DeviceId, dev);
                        DeviceGruppenAnzeigen(dev);
                    }
                }
            }
        }

        private void closeFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (SelectedDevice != null || SelectedDevice.ConnectionType != Device.CommInterfaceType.ComInterfaceOffline)
            {
                // Runs backwards because Close raises FormClosed, and DockParaListView_FormClosed
                // removes the view from this same list.
                for (int i = ListViews.Count - 1; i >= 0; i--)
                {
                    if (ListViews[i].Device == SelectedDevice)
                    {
                        ListViews[i].Close();
                    }
                }
                for (int i = CustomViews.Count - 1; i >= 0; i--)
                {
                    if (CustomViews[i].Device == SelectedDevice)
                    {
                        CustomViews[i].Close();
                    }
                }
                // The device is dropped after its views are closed, and the selection is cleared
                // so nothing still refers to it.
                ParaInterface.DropDevice(SelectedDevice);
                SelectedDevice = null;
                SelectedGroup = null;
                ResetTreeView();
            }
        }

        /// <summary>
        /// Same as the Save All toolbar button: one .bpf per connected device in the chosen folder.
        /// </summary>
        private void saveAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog saveFolder = new FolderBrowserDialog();
            if (saveFolder.ShowDialog() == DialogResult.OK)
            {
                //Alle Geräte abfragen
                foreach (Device dev in ParaInterface.Devices.Values)
                {
                    //Dateinamen speichern
                    string FileName = saveFolder.SelectedPath + "\\" + dev.FileNameSuggestion + ".bpf";
                    //only save paramters with access level user

                    UpdateAllParameterValues(dev);

                    dev.WriteToFile(FileName, null);
                }
            }
        }

        private void loadFromFileCompleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LoadFromFile(false);
        }

        private void loadFromFilePartialToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LoadFromFile(true);
        }

        /// <summary>
        /// Loads from file.
        /// </summary>
        /// <param name="partial">if set to <c>true</c> only parameter of actual group will be loaded</param>
        internal void LoadFromFile(bool partial)
        {
            int count = 0;
            if (SelectedDevice == null)
            {
                InfoBox.Show("Load from file", "No device selected.", "Cannot load from file.", String.Empty, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Warning);
                return;
            }
            //Store modified not permitted while Device is running
            if (SelectedDevice.ParameterExists((UInt16)1038) && (SelectedDevice.Parameters[(UInt16)1038].ReadFromDevice<Byte>((UInt16)0) != 0))
            {
                InfoBox.Show("Load from file", "This is not permitted", "while Device is in running mode!", String.Empty, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Warning);
                return;
            }
            //Store modified only permitted with User access level
            if (SelectedDevice.Access_Level < 2)
            {
                InfoBox.Show("Load from file", "This is not permitted", "with Viewer Access-Level.", String.Empty, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Warning);
                return;
            }
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.Filter = "Parameter Files (*.bpf)|*.bpf";
            if (Directory.Exists(Properties.Settings.Default.load_initalDir))
                openFile.InitialDirectory = Properties.Settings.Default.load_initalDir;
            if (openFile.ShowDialog() == DialogResult.OK)
            {
                logger.Info("Load from File " + openFile.FileName + " to Device " + SelectedDevice.Name);
                //save directory
                Properties.Settings.Default.load_initalDir = Path.GetDirectoryName(openFile.FileName);
                Properties.Settings.Default.Save();
                //Datei zum Device laden
                Device dev = Device.ReadFromFile(openFile.FileName, ParaInterface);

                Dictionary<UInt16, Parameter> filteredParameterList = new Dictionary<ushort, Parameter>();
                if (partial && SelectedGroup != null)
                {
                    foreach (UInt16 ParaID in SelectedGroup.Parameters.Keys)
                    {
                        filteredParameterList.Add(ParaID, SelectedGroup.Parameters[ParaID]);
                    }
                    foreach (Group group in SelectedDevice.Groups)
                    {
                        if (IsParentGroupSelected(SelectedDevice.Groups, group.ParentGroupID, SelectedGroup.GroupID))
                        {
                            foreach (KeyValuePair<UInt16, Parameter> entry in group.Parameters)
                            {
                                filteredParameterList.Add(entry.Key, entry.Value);
                            }
                        }
                    }
                }
                else
                {
                    foreach (UInt16 ParaID in SelectedDevice.Parameters.Keys)
                    {
                        filteredParameterList.Add(ParaID, SelectedDevice.Parameters[ParaID]);
                    }
                }

                //Write parameters to device
                if (dev != null && SelectedDevice != null)
                {
                    int skippedParas = 0;
                    foreach (Parameter paraSource in dev.Parameters.Values)
                    {
                        Parameter paraDest;
                        // A file parameter is written only if the target has the same ID and its
                        // AccessModes share a bit with 0xAA.
                        if (filteredParameterList.TryGetValue(paraSource.ParameterID, out paraDest) && (((int)paraSource.AccessModes & 0xAA) > 0))
                        {
                            if (writeEnableProtectedParametersToolStripMenuItem.Checked || !paraDest.FlagSpecialWriteEnableNeccessary)
                            {

                                //No Running or runtime text parameters
                                if (paraSource.FlagIsNoFileRead)
                                {
                                    // skippedParas counts only parameters that passed the filters
                                    // above, not those absent from the target.
                                    skippedParas++;
                                    continue;
                                }

                                if (paraSource.ParameterID == 1038 || paraSource.ParameterID == 9 || paraSource.ParameterID == 6)//is RunningText, don't write serial number or firmware
                                    skippedParas++;
                                if (paraSource.ParameterID == 1038 || paraSource.ParameterID == 9 || paraSource.ParameterID == 6)//is RunningText, don't write serial number or firmware
                                    continue;
                                count++;
                                try
                                {
                                    // Raw data is copied as is. A failed write shows a dialog per
                                    // parameter and the loop continues.
                                    paraDest.WriteToDeviceRaw(paraSource.Data);

                                }
                                catch (Exception ex)
                                {
                                    logger.Error("Cannot write to Device ParameterID:" + paraSource.ParameterID, ex);
                                    InfoBox.Show(paraSource.Name, "Write Error", ex.Message, "ParameterID:" + paraSource.ParameterID, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Warning);
                                }
                            }

                        }

                    }
                    Console.WriteLine(count + " Parameters written, " + skippedParas + " skipped");
                    logger.Info(count + " Parameters written, " + skippedParas + " skipped");
                    UpdateModifiedIcon();
                }
            }
        }

        private void toolStripButton_Remove_Click(object sender, EventArgs e)
        {
            // The interface raises OfflineDevicesRemoved, and ParaInterface_OfflineRemoved closes
            // the affected views.
            ParaInterface.RemoveOfflineDevices();
        }

        /// <summary>
        /// Writes "1" to sub-ID 0 of parameter 4 and polls up to 20 times at 100 ms, about 2 s, for
        /// the value to read "0". Only that counts as success, and a timeout is written only to the
        /// events list. The polling runs on the UI thread, so the window does not respond
        /// meanwhile.
        /// </summary>
        private void toolStripButton_MemCmd_Click(object sender, EventArgs e)
        {
            if (SelectedDevice == null)
            {
                InfoBox.Show("Save settings non volatile", "No device has been selected", String.Empty, String.Empty, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Warning);
                return;
            }
            if (SelectedDevice.ConnectionType == Device.CommInterfaceType.ComInterfaceOffline)
            {
                InfoBox.Show("Save settings non volatile", "This feature is not supported", "on offline Devices", String.Empty, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Warning);
                return;
            }
            Parameter p;
            if (SelectedDevice.Parameters.TryGetValue(4, out p))
            {
                Console.WriteLine(SelectedDevice.Name);
                Console.WriteLine("Saving settings non volatile");
                if (p.WriteToDevice("1", 0))
                {
                    for (int i = 0; i < 20; i++)
                    {
                        p.ReadFromDevice();
                        if (p.Values[0] == "0")
                        {
                            InfoBox.Show("Save settings non volatile", "Settings saved", String.Empty, String.Empty, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Information);
                            Console.WriteLine("Settings successfully saved");
                            UpdateModifiedIcon();
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                    Console.WriteLine("Failed to save settings");
                }
            }
            else
            {
                InfoBox.Show("Save settings non volatile", "This feature is not supported", "by the selected Device", String.Empty, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Warning);
            }
        }

        /// <summary>
        /// After confirmation, writes 0x55AA and then 0xAA55 to parameter 4 and polls like the save
        /// command for the value to return to "0". Success asks for a device restart; a timeout
        /// shows a warning.
        /// </summary>
        private void toolStripButton_ResetFlash_Click(object sender, EventArgs e)
        {
            if (SelectedDevice == null)
            {
                InfoBox.Show("Restore factory settings", "No device has been selected", String.Empty, String.Empty, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Warning);
                return;
            }
            if (SelectedDevice.ConnectionType == Device.CommInterfaceType.ComInterfaceOffline)
            {
                InfoBox.Show("Restore factory settings", "This feature is not supported", "on offline devices", String.Empty, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Warning);
                return;
            }
            Parameter p;
            if (SelectedDevice.Parameters.TryGetValue(4, out p))
            {
                DialogResult dr = InfoBox.Show("Restore factory settings", "All current settings will be lost", "Are you sure?", String.Empty,
                   InfoBox.InfoBoxButtons.OKCancel,
                   InfoBox.InfoBoxIcons.Question);
                if (dr == DialogResult.OK)
                {
                    p.WriteToDevice((UInt32)0x55AA, 0);
                    p.WriteToDevice((UInt32)0xAA55, 0);
                    for (int i = 0; i < 20; i++)
                    {
                        p.ReadFromDevice();
                        if (p.Values[0] == "0")
                        {
                            InfoBox.Show("Restore factory settings", "All settings have been restored.", "Please restart the device", String.Empty, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Information);
                            Console.WriteLine("Settings successfully restored");
                            UpdateModifiedIcon();
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                    InfoBox.Show("Restore factory settings", "Failed to restored settings", "", String.Empty, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Warning);
                    Console.WriteLine("Failed to restored settings");
                }
            }
            else
            {
                InfoBox.Show("Restore factory settings", "This feature is not supported", "by the selected device", String.Empty, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Warning);
            }
        }

        private void ToolStripButton_CopyFileToDevice_Click(object sender, EventArgs e)
        {
            // The toolbar button loads a complete file, the same as "Load from file complete".
            LoadFromFile(false);
        }

        private void script_button_Click(object sender, EventArgs e)
        {
            // Reuses the single scripting window made in Init.
            if (form_scripting.Visible)
            {
                form_scripting.BringToFront();
            }
            else
            {
                form_scripting.Show();
            }
        }

        /// <summary>
        /// Stores the clicked column setting and applies it to every group view and custom list
        /// view. The device column stays switched on in custom views. Afterwards the group views
        /// are filled again and the custom views recompute their columns.
        /// </summary>
        private void ViewShowHeader_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (sender.Equals(view_nameToolStripMenuItem))
            {
                Properties.Settings.Default.ViewName = ((ToolStripMenuItem)sender).Checked;
                foreach (DockParaListView view in ListViews)
                {
                    view.ListViewParameter.ShowName = ((ToolStripMenuItem)sender).Checked;
                }
                foreach (CustomView view in CustomViews)
                {
                    if (view.GetType() == typeof(DockParaListView))
                    {
                        ((DockParaListView)view).ListViewParameter.ShowName = ((ToolStripMenuItem)sender).Checked;
                    }
                }
            }
            if (sender.Equals(view_descriptionToolStripMenuItem))
            {
                Properties.Settings.Default.ViewDescription = ((ToolStripMenuItem)sender).Checked;
                foreach (DockParaListView view in ListViews)
                {
                    view.ListViewParameter.ShowDescription = ((ToolStripMenuItem)sender).Checked;
                }
                foreach (CustomView view in CustomViews)
                {
                    if (view.GetType() == typeof(DockParaListView))
                    {
                        ((DockParaListView)view).ListViewParameter.ShowDescription = ((ToolStripMenuItem)sender).Checked;
                    }
                }

            }
            if (sender.Equals(view_valueToolStripMenuItem))
            {
                Properties.Settings.Default.ViewValue = ((ToolStripMenuItem)sender).Checked;
                foreach (DockParaListView view in ListViews)
                {
                    view.ListViewParameter.ShowValue = ((ToolStripMenuItem)sender).Checked;
                }
                foreach (CustomView view in CustomViews)
                {
                    if (view.GetType() == typeof(DockParaListView))
                    {
                        ((DockParaListView)view).ListViewParameter.ShowValue = ((ToolStripMenuItem)sender).Checked;
                    }
                }

            }
            if (sender.Equals(view_dataTypeToolStripMenuItem))
            {
                Properties.Settings.Default.ViewDataType = ((ToolStripMenuItem)sender).Checked;
                foreach (DockParaListView view in ListViews)
                {
                    view.ListViewParameter.ShowDataType = ((ToolStripMenuItem)sender).Checked;
                }
                foreach (CustomView view in CustomViews)
                {
                    if (view.GetType() == typeof(DockParaListView))
                    {
                        ((DockParaListView)view).ListViewParameter.ShowDataType = ((ToolStripMenuItem)sender).Checked;
                    }
                }
            }
            if (sender.Equals(view_deviceToolStripMenuItem))
            {
                Properties.Settings.Default.ViewDevice = ((ToolStripMenuItem)sender).Checked;
                foreach (DockParaListView view in ListViews)
                {
                    view.ListViewParameter.ShowDevice = ((ToolStripMenuItem)sender).Checked;
                }
                foreach (CustomView view in CustomViews)
                {
                    if (view.GetType() == typeof(DockParaListView))
                    {
                        ((DockParaListView)view).ListViewParameter.ShowDevice = true;
                    }
                }
            }
            Properties.Settings.Default.Save();

            foreach (DockParaListView view in ListViews)
            {
                GruppenParameterAnzeigen(view.ListViewParameter, view.Group);
            }
            foreach (CustomView view in CustomViews)
            {
                if (view.GetType() == typeof(DockParaListView))
                {
                    (view as DockParaListView).ListViewParameter.CustomViewUpdateColumns();
                }
            }

        }

        private void toolStripMenuItem_exit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void customViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A new custom view is created, docked and numbered, then registered with its menu
            // entry.
            DockParaListView view = create_customView();
            AddCustomView(view);
            view.BringToFront();
        }

        /// <summary>
        /// Registers a custom view and adds its entry under Custom-View. Memory dumps get a "close"
        /// item, and list views get edit, rename, close and save items, each tagged with the view.
        /// The view's Tag points to the menu entry, so renaming can change the entry's text and
        /// closing can remove it.
        /// </summary>
        private void AddCustomView(CustomView view)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Text = view.Text;
            view.Tag = item;
            item.Tag = view;
            if (view.GetType() == typeof(DockMemoryDump))
            {
                ToolStripMenuItem subItem = new ToolStripMenuItem();
                subItem.Text = "close";
                subItem.Tag = view;
                subItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
                item.DropDownItems.Add(subItem);
            }
            else if (view.GetType() == typeof(DockParaListView))
            {
                ToolStripMenuItem subItem = new ToolStripMenuItem();
                subItem.Text = "Edit Elements";
                subItem.Tag = view;
                subItem.Click += new System.EventHandler(this.EditItemsCustomToolStripMenuItem_Click);
                item.DropDownItems.Add(subItem);

                subItem = new ToolStripMenuItem();
                subItem.Text = "rename";
                subItem.Tag = view;
                subItem.Click += new System.EventHandler(this.toolStripMenuItemRenameTab_Click);
                item.DropDownItems.Add(subItem);

                subItem = new ToolStripMenuItem();
                subItem.Text = "close";
                subItem.Tag = view;
                subItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
                item.DropDownItems.Add(subItem);

                subItem = new ToolStripMenuItem();
                subItem.Text = "save";
                subItem.Tag = view;
                subItem.Click += new System.EventHandler(this.saveCustomToolStripMenuItem_Click);
                item.DropDownItems.Add(subItem);
            }

            CustomViews.Add(view);
            customViewToolStripMenu.DropDownItems.Add(item);



        }

        private DockParaListView create_customView()
        {
            // A Device of null marks the view as a custom view: ListViewUser_DragEnter accepts
            // drops only onto views without a device.
            DockParaListView custView = new DockParaListView(ParaInterface, this, writeEnableProtectedParametersToolStripMenuItem.Checked);
            custView.Device = null;
            custView.Number = NewCustomViewNumber();
            custView.Name = "Custom View " + custView.Number;
            custView.TabText = custView.Name;
            custView.Text = custView.Name;

            custView.ListViewParameter.AcceptParameterDrop = true;
            custView.ListViewParameter.DragEnter += new DragEventHandler(ListViewUser_DragEnter);
            custView.ListViewParameter.DragDrop += new DragEventHandler(ListViewUser_DragDrop);
            custView.FormClosed += new FormClosedEventHandler(DockParaListView_FormClosed);

            custView.Show(DockPanelMain);
            // The tab menu is one shared strip, and its Tag is set to the newest view. Tab menu
            // handlers use this Tag when the clicked item has none.
            custView.TabPageContextMenuStrip = contextMenuStripDockTab;
            custView.TabPageContextMenuStrip.Tag = custView;

            InitListViewParameter(custView.ListViewParameter, true);
            return custView;
        }

        /// <summary>
        /// Returns one above the highest number in use, so gaps are not reused. For example, views
        /// 1 and 4 give 5, and no views give 1.
        /// </summary>
        private int NewCustomViewNumber()
        {
            int ret = 1;
            foreach (CustomView view in CustomViews)
            {
                if (ret <= view.Number)
                    ret = view.Number + 1;
            }
            return ret;
        }


        /// <summary>
        /// A dropped parameter row goes onto the transfer list and is shown in the custom list. The
        /// parameter keeps its own device, so one view can mix devices.
        /// </summary>
        private void ListViewUser_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ListViewItem)))
            {
                ListViewItem item = (ListViewItem)e.Data.GetData(typeof(ListViewItem));
                if (item != null)
                {
                    if (item.Tag.GetType() == typeof(ParameterListView.ParameterListViewItemInfo))
                    {
                        ParameterListView.ParameterListViewItemInfo info = (ParameterListView.ParameterListViewItemInfo)item.Tag;
                        if (info != null)
                        {
                            ParaInterface.TransferListAddParameter(info.Parameter);
                            ParameterListView view = (ParameterListView)sender;
                            if (view != null)
                            {
                                view.ParameterAnzeigen(info.Parameter);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copy is offered only when the list's parent DockParaListView has no device, which marks
        /// a custom view.
        /// </summary>
        private void ListViewUser_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ListViewItem)))
            {
                ListViewItem item = (ListViewItem)e.Data.GetData(typeof(ListViewItem));
                if (((DockParaListView)((ParameterListView)sender).Parent).Device == null)
                    e.Effect = DragDropEffects.Copy;
                else
                    e.Effect = DragDropEffects.None;
            }
            else
                e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// The view comes from the item's Tag, for the Custom-View submenu, or from the Tag of the
        /// menu the item sits in, for the tab menu. The element editor opens non-modal for the
        /// selected device.
        /// </summary>
        private void EditItemsCustomToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripItem it = (ToolStripItem)sender;
            DockParaListView view = null;
            if (it.Tag != null)
            {
                view = (DockParaListView)it.Tag;
            }
            else
            {
                view = (DockParaListView)it.GetCurrentParent().Tag;
            }
            if (view == null)
                return;
            AddCustomViewElement edit = new AddCustomViewElement(this.SelectedDevice, ParaInterface, view.ListViewParameter, showSystemParametersToolStripMenuItem.Checked);
            edit.Show();
        }

        /// <summary>
        /// Builds a small name dialog in code: a 200 by 70 client area, OK at x = 40 and Cancel at
        /// x = 120. Enter and Escape work through AcceptButton and CancelButton. OK renames the
        /// view, its tab and its Custom-View menu entry, which is found through the view's Tag.
        /// </summary>
        private void toolStripMenuItemRenameTab_Click(object sender, EventArgs e)
        {
            ToolStripItem it = (ToolStripItem)sender;
            DockParaListView view = null;
            if (it.Tag != null)
            {
                view = (DockParaListView)it.Tag;
            }
            else
            {
                view = (DockParaListView)it.GetCurrentParent().Tag;
            }
            if (view == null)
                return;

            System.Drawing.Size size = new System.Drawing.Size(200, 70);
            Form inputBox = new Form();

            inputBox.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            inputBox.ClientSize = size;
            inputBox.Text = "Name";
            TextBox textBox = new TextBox();
            textBox.Size = new System.Drawing.Size(size.Width - 10, 23);
            textBox.Location = new System.Drawing.Point(5, 5);
            textBox.Text = view.Name;
            inputBox.Controls.Add(textBox);

            Button okButton = new Button();
            okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            okButton.Name = "okButton";
            okButton.Size = new System.Drawing.Size(75, 23);
            okButton.Text = "&OK";
            okButton.Location = new System.Drawing.Point(size.Width - 80 - 80, 39);
            inputBox.Controls.Add(okButton);

            Button cancelButton = new Button();
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(75, 23);
            cancelButton.Text = "&Cancel";
            cancelButton.Location = new System.Drawing.Point(size.Width - 80, 39);
            inputBox.Controls.Add(cancelButton);

            inputBox.AcceptButton = okButton;
            inputBox.CancelButton = cancelButton;

            if (inputBox.ShowDialog() != DialogResult.OK)
                return;
            view.Name = textBox.Text;
            view.TabText = textBox.Text;
            view.Text = textBox.Text;
            ((ToolStripMenuItem)view.Tag).Text = textBox.Text;
        }

        /// <summary>
        /// Finds the view the same way as the other tab menu handlers and closes it.
        /// DockParaListView_FormClosed then does the cleanup.
        /// </summary>
        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripItem it = (ToolStripItem)sender;
            CustomView view = null;
            if (it.Tag != null)
            {
                view = (CustomView)it.Tag;
            }
            else
            {
                ToolStrip strip = it.GetCurrentParent();
                if (strip.Tag == null)
                    return;
                view = (CustomView)strip.Tag;

            }
            if (view == null)
                return;
            view.Close();
        }

        /// <summary>
        /// Saves a custom list view to a .CustomView file, with its title as the suggested name and
        /// the desktop folder setting shared with the layout dialogs.
        /// </summary>
        private void saveCustomToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripItem it = (ToolStripItem)sender;
            DockParaListView view = null;
            if (it.Tag != null)
            {
                view = (DockParaListView)it.Tag;
            }
            else
            {
                ToolStrip strip = it.GetCurrentParent();
                if (strip.Tag == null)
                    return;
                view = (DockParaListView)strip.Tag;

            }
            if (view == null)
                return;
            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.AddExtension = true;
            saveFile.DefaultExt = "CustomView";
            saveFile.Filter = "Custom View file (*.CustomView)|*.CustomView";
            saveFile.FileName = view.Text + ".CustomView";
            if (Properties.Settings.Default.desktop_initaldir != "NULL")
                saveFile.InitialDirectory = Properties.Settings.Default.desktop_initaldir;
            if (saveFile.ShowDialog() == DialogResult.OK)
            {
                //save directory
                Properties.Settings.Default.desktop_initaldir = Path.GetDirectoryName(saveFile.FileName);
                Properties.Settings.Default.Save();


                view.SaveToFile(saveFile.FileName);
            }
        }



        private void CustomViewLoad_Click(object sender, EventArgs e)
        {
            OpenFileDialog loadFile = new OpenFileDialog();
            loadFile.AddExtension = true;
            loadFile.DefaultExt = "CustomView";
            loadFile.Filter = "Custom View file (*.CustomView)|*.CustomView";
            if (Properties.Settings.Default.desktop_initaldir != "NULL")
                loadFile.InitialDirectory = Properties.Settings.Default.desktop_initaldir;
            if (loadFile.ShowDialog() == DialogResult.OK)
            {
                //save directory
                Properties.Settings.Default.desktop_initaldir = Path.GetDirectoryName(loadFile.FileName);
                Properties.Settings.Default.Save();
                // The file is split on commas, in the layout that CreateCustomViewFromString
                // expects.
                string[] loaded_data = File.ReadAllText(loadFile.FileName).Split(new char[] { ',' });
                DockParaListView view = CreateCustomViewFromString(loaded_data);
                if (view != null)
                    AddCustomView(view);
            }
        }

        /// <summary>
        /// Rebuilds a custom view from comma fields: field 2 is the name, field 3 the item count
        /// and each following field "device;address;parameter ID". Fields 0 and 1 are not read
        /// here. Each item goes to the first connected device whose Name or UserName and address
        /// match and that has the parameter. For example, "x,y,Temps,1,Sensor;addr;1200" gives a
        /// view "Temps" with parameter 1200 of device "Sensor". Fewer than 5 fields give null.
        /// </summary>
        private DockParaListView CreateCustomViewFromString(string[] fields)
        {
            if (fields.Length < 5)
                return null;
            DockParaListView view = create_customView();
            view.Text = fields[2];
            view.Name = fields[2];
            view.TabText = fields[2];
            UInt32 itemCount = Convert.ToUInt32(fields[3]);

            for (UInt32 index = 0; index < itemCount; index++)
            {
                string[] itemFields = fields[4 + index].Split(new char[] { ';' });
                foreach (Device dev in ParaInterface.Devices.Values)
                {

                    if (dev.Name == itemFields[0] || dev.UserName == itemFields[0])
                    {
                        if (dev.Adress == itemFields[1])
                        {

                            UInt16 paraID;
                            if (UInt16.TryParse(itemFields[2], out paraID))
                            {
                                if (dev.ParameterExists(paraID))
                                {
                                    Parameter p = dev.Parameters[paraID];
                                    view.ListViewParameter.ParameterAnzeigen(p);
                                    ParaInterface.TransferListAddParameter(p);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return view;

        }

        /// <summary>
        /// A memory dump of the selected device is created, docked and listed under Custom-View.
        /// </summary>
        private void newMemoryDumpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DockMemoryDump view = createMemoryDump();
            AddCustomView(view);
            view.BringToFront();
        }

        private DockMemoryDump createMemoryDump()
        {
            // Bound to the device selected when the view is created, and numbered in the same
            // series as custom list views.
            DockMemoryDump memView = new DockMemoryDump(SelectedDevice, ParaInterface);
            memView.Number = NewCustomViewNumber();
            memView.Name = "Memory " + memView.Number;
            memView.TabText = memView.Name;
            memView.Text = memView.Name;
            memView.FormClosed += new FormClosedEventHandler(DockParaListView_FormClosed);
            memView.Show(DockPanelMain);
            memView.TabPageContextMenuStrip = contextMenuStripDockTab;
            memView.TabPageContextMenuStrip.Tag = memView;
            return memView;
        }

        /// <summary>
        /// Shared close handler for group views, custom list views and memory dumps. A memory dump
        /// loses its menu entry and leaves CustomViews. A list view leaves ListViews and
        /// CustomViews, its DeviceLost hook and menu entry are removed, and its rows release their
        /// transfer-list entries as in the FormClosing handler.
        /// </summary>
        private void DockParaListView_FormClosed(Object sender, FormClosedEventArgs e)
        {
            if (sender.GetType() == typeof(DockMemoryDump))
            {
                CustomView view = (DockMemoryDump)sender;
                if (view != null)
                {
                    if (CustomViews.Contains(view))
                    {
                        ToolStripMenuItem menuItem = (ToolStripMenuItem)view.Tag;
                        customViewToolStripMenu.DropDownItems.Remove(menuItem);
                        CustomViews.Remove(view);
                    }
                }
            }
            if (sender.GetType() == typeof(DockParaListView))
            {

                DockParaListView view = (DockParaListView)sender;
                if (view != null)
                {
                    if (ListViews.Contains(view))
                    {
                        ListViews.Remove(view);
                    }
                    ParaInterface.DeviceLost -= view.ListViewNameChanged;
                    if (CustomViews.Contains(view))
                    {
                        ToolStripMenuItem menuItem = (ToolStripMenuItem)view.Tag;
                        customViewToolStripMenu.DropDownItems.Remove(menuItem);
                        CustomViews.Remove(view);
                    }
                    foreach (ListViewItem item in view.ListViewParameter.Items)
                    {
                        if (item.Tag.GetType() == typeof(ParameterListView.ParameterListViewItemInfo))
                        {
                            ParameterListView.ParameterListViewItemInfo info = (ParameterListView.ParameterListViewItemInfo)item.Tag;
                            if (info.ParameterSubID == 0)
                                ParaInterface.TransferListRemoveParameter(info.Parameter);
                        }
                        else if (item.Tag.GetType() == typeof(ParameterListView.LinkerFileParameterListViewItemInfo))
                        {
                            ParameterListView.LinkerFileParameterListViewItemInfo info = (ParameterListView.LinkerFileParameterListViewItemInfo)item.Tag;
                            ParaInterface.TransferListRemoveMemoryArea(info.Parameter.MemArea);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread for each read parameter and passes it to every group view, custom
        /// list view and plugin window. An exception ends this update for the remaining views and
        /// is logged.
        /// </summary>
        private void Parametereditor_ParameterGelesen(object sender, EventArgs e)
        {

            try
            {
                
                ParameterEventArg pe = (ParameterEventArg)e;
                foreach (DockParaListView view in ListViews)
                {
                    view.ListViewParameter.ParameterAktualisieren(pe.Parameter);
                }

                foreach (CustomView view in CustomViews)
                {
                    if (view.GetType() == typeof(DockParaListView))
                    {
                        ((DockParaListView)view).ListViewParameter.ParameterAktualisieren(pe.Parameter);
                    }
                }
                foreach (Dock_template templ in DockWindowsActive)
                {
                    templ.Daten_aktualisieren(pe);
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error while updating Parameters", ex);
            }
        }

        /// <summary>
        /// Removes its own subscription, which a new delegate with the same target and method does.
        /// Then it runs the UI-side handler synchronously through Invoke.
        /// </summary>
        private void ReadParameterListDone_Event(Object sender, EventArgs e)
        {
            try
            {
                if (this.IsDisposed)
                    return;
                ParaInterface.ReadParameterListDone -= new EventHandler(ReadParameterListDone_Event);
                EventHandler d = new EventHandler(ParaInterface_ReadParameterListDone);


                this.Invoke(d, new Object[] { sender, e });
            }
            catch (Exception ex)
            {
                logger.Error("Error while ParameterlistDone", ex);
            }
        }

        private void ParaInterface_ReadParameterListDone(Object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Called on the interface's thread. BeginInvoke queues the update for the UI thread
        /// without making the reader wait, and nothing is queued once the form is disposed.
        /// </summary>
        private void ParaInterface_ParameterGelesen(Object sender, EventArgs e)
        {
            try
            {
                EventHandlerInvokeDelegate d = new EventHandlerInvokeDelegate(Parametereditor_ParameterGelesen);
                if (!this.IsDisposed)
                    this.BeginInvoke(d, new Object[] { sender, e });
            }
            catch (Exception ex)
            {
                logger.Error("Error while ParameterGelesen", ex);
            }
        }

        #endregion

        #region Parameter Split Save

        /// <summary>
        /// parameter_save_cyclic_init
        /// 
        /// generate new parameter files for today
        /// </summary>
        private void parameter_save_cyclic_init()

        {

            cyclic_save_timer = new Timer();
            cyclic_save_timer.Interval = 1000;
            cyclic_save_timer.Tick += new EventHandler(cyclic_save_Tick);
            cyclic_save_timer.Start();
            string time_string = DateTime.Today.ToString("yyyy_MM_dd");

            cyclic_save_data_path = Application.LocalUserAppDataPath + "\\..\\..\\Logdata\\" + time_string;

            if (!Directory.Exists(cyclic_save_data_path))
            {
                Directory.CreateDirectory(cyclic_save_data_path);
            }
        }

        /// <summary>
        /// Replaces the invalid filename chars.
        /// </summary>
        /// <param name="input">The input.</param>
        public static void replaceInvalidFilenameChars(ref string input)
        {
            // Replaces each invalid file-name character by an underscore. For example, "Group: A
            // on B/C" becomes "Group_ A on B_C".
            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
            {
                if (input.Contains(c.ToString()))
                {
                    input = input.Replace(c, '_');
                }
            }
        }

        /// <summary>
        /// Cyclic Save Tick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cyclic_save_Tick(Object sender, EventArgs e)
        {

            try
            {
                foreach (DockParaListView view in ListViews)
                {
                    string formtitle = view.Text;
                    Parameter[] paraList = view.ListViewParameter.Parameters;
                    replaceInvalidFilenameChars(ref formtitle);
                    string filename = cyclic_save_data_path + "\\Paradata-" + formtitle + ".csv";
                    bool writeFileheader = true;
                    System.IO.StreamWriter ostream = null;
                    if (File.Exists(filename))
                    {
                        // An existing file keeps its first header, and later lines are only
                        // appended.
                        writeFileheader = false;
                    }

                    ostream = new StreamWriter(filename, true, System.Text.Encoding.UTF8);

                    if (writeFileheader)
                    {
                        cyclic_save_write_fileheaders(paraList, ostream);
                    }

                    ostream.Write(DateTime.Now.ToLongTimeString() + "; ");
                    foreach (Parameter p in paraList)
                    {
                        foreach (string value in p.Values)
                        {
                            ostream.Write(value);
                            ostream.Write("; ");

                        }
                    }
                    ostream.Write(ostream.NewLine);
                    ostream.Close();
                }
            }
            catch (Exception ex)
            {
                logger.Warn("Cannot do cyclic save", ex);
            }
        }

        /// <summary>
        ///  Erzeugung der Headerzeile für cyclic save 
        /// </summary>
        /// <param name="paraList"></param>
        /// <param name="stream"></param>
        private void cyclic_save_write_fileheaders(Parameter[] paraList, System.IO.StreamWriter stream)
        {
            // A parameter with more than one sub-ID gets one column per sub-ID, for example
            // "Temp[0]; Temp[1]; ", matching the values written per parameter in cyclic_save_Tick.
            stream.Write("Time; ");
            foreach (Parameter p in paraList)
            {
                //Multivalueparas
                if (p.SubIDCount > 1)
                {
                    for (int i = 0; i < p.SubIDCount; i++)
                    {
                        stream.Write(p.Name + "[" + i + "]; ");
                    }
                }
                else
                {
                    stream.Write(p.Name + "; ");
                }
            }
            stream.Write(stream.NewLine);
        }
        #endregion

        #region Oscilloscope

        /// <summary>
        /// Parameter for Scope oeffnen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddToGraphToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Oscilloscope scope;
            //No GraphView selected?
            if (sender.Equals(newWindowToolStripMenuItem))
            {
                scope = AddGraphToView();
            }
            else
            {
                scope = (Oscilloscope)((ToolStripMenuItem)sender).Tag;
            }

            Parameter p = SelectedParameter;
            if (p != null)
            {
                ScopeAddParameter(scope, p, SelectedSubID);

                if (!scope.SelectParameter(p, SelectedSubID, false))
                    InfoBox.Show("Parameter add failed", "Parameter already exists in", "selected graph window", String.Empty, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Question);
                scope.Show();
            }
        }

        #endregion

        #region UI-Methods

        /// <summary>
        /// Sets the max value to max value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void maxValueToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Acts on the parameter and sub-ID stored by the last right-click on a value, not on
            // the current selection.
            if (SelectedParameter != null)
            { 
                SelectedParameter.SetToMaxValue(SelectedSubID);
            }
        }

        /// <summary>
        /// Sets the defaultvalue
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void defaultValueToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same stored parameter and sub-ID as the other Set value items.
            if (SelectedParameter != null)
            {
                SelectedParameter.SetToDefaultValue(SelectedSubID);
            }
        }

        /// <summary>
        /// Set parameter to min value of parameter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void minValueToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same stored parameter and sub-ID as the other Set value items.
            if (SelectedParameter != null)
            {
                SelectedParameter.SetToMinValue(SelectedSubID);
            }
        }

        /// <summary>
        /// Opens a non-modal comparison of the selected device with a chosen .bpf or .xml file.
        /// </summary>
        private void compareWithFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.Filter = "Parameter Files (*.bpf; *.xml)|*.bpf;*.xml";
            if (Directory.Exists(Properties.Settings.Default.load_initalDir))
                openFile.InitialDirectory = Properties.Settings.Default.load_initalDir;
            if (openFile.ShowDialog() == DialogResult.OK)
            {
                //save directory
                Properties.Settings.Default.load_initalDir = Path.GetDirectoryName(openFile.FileName);
                Properties.Settings.Default.Save();
                Forms.ParaCompare para_cmp_view = new Forms.ParaCompare(SelectedDevice);
                para_cmp_view.Load_Device_from_File(openFile.FileName, ParaInterface);
                para_cmp_view.window_update();
                para_cmp_view.Show();

            }
        }
        private void disconnectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Needs a selected device. The tree menu that calls it is opened by a right click,
            // which selects the node first.
            SelectedDevice.DeviceDisconnect();
            ParaInterface.DropDevice(SelectedDevice);
        }


        /// <summary>
        /// Rebuilds one dock content from its stored string, split on commas. List-view entries are
        /// chosen by field 1. "G" reopens the group with ID field 2 on the device with Name field 3
        /// and address field 4. "C" builds a custom view from parameter IDs in fields 5 and up, and
        /// "D" uses the CreateCustomViewFromString layout. Oscilloscope entries list one
        /// "name;address;parameter;sub-ID;flag" field per series. Anything unmatched returns null.
        /// </summary>
        private IDockContent deserialize_dock(String str)
        {
            string[] loaded_data = str.Split(new char[] { ',' });
            if (str.Contains(typeof(DockParaListView).ToString()))
            {
                UInt16 groupID;
                if (loaded_data.Length < 5)
                    return null;
                // Only a connected device with the same Name and address and a group with the
                // parsed ID gives a view.
                if (loaded_data[1] == "G")
                {
                    foreach (Device dev in ParaInterface.Devices.Values)
                    {

                        if (dev.Name == loaded_data[3])
                        {
                            if (dev.Adress == loaded_data[4])
                            {
                                if (UInt16.TryParse(loaded_data[2], out groupID))
                                {
                                    foreach (Group gr in dev.Groups)
                                    {
                                        if (gr.GroupID == groupID)
                                        {
                                            TreeNodeInfo ti = new TreeNodeInfo(dev, gr);
                                            return AddGroupToListView(ti);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (loaded_data[1] == "C")
                {
                    if (loaded_data.Length < 6)
                        return null;
                    foreach (Device dev in ParaInterface.Devices.Values)
                    {

                        if (dev.Name == loaded_data[3])
                        {
                            if (dev.Adress == loaded_data[4])
                            {
                                if (UInt16.TryParse(loaded_data[2], out groupID))
                                {
                                    DockParaListView view = create_customView();
                                    // IDs that do not parse, or that the device lacks, are skipped
                                    // without a message.
                                    for (int i = 5; i < loaded_data.Length; i++)
                                    {
                                        UInt16 paraID;
                                        if (UInt16.TryParse(loaded_data[i], out paraID))
                                        {
                                            if (dev.ParameterExists(paraID))
                                            {
                                                Parameter p = dev.Parameters[paraID];
                                                view.ListViewParameter.ParameterAnzeigen(p);
                                            }
                                        }
                                    }
                                    AddCustomView(view);
                                    return view;
                                }
                            }
                        }
                    }
                }
                else if (loaded_data[1] == "D")
                {
                    if (loaded_data.Length < 5)
                        return null;
                    DockParaListView view = CreateCustomViewFromString(loaded_data);
                    AddCustomView(view);
                    return view;
                }
                return null;
            }
            else if (str.Contains(typeof(Oscilloscope).ToString()))
            {
                if (loaded_data.Length < 2)
                    return null;
                Oscilloscope scope = new Oscilloscope(ParaInterface);
                GraphViews.Add(scope);
                // Fields with other than five parts, or with IDs that do not parse, are skipped.
                for (int i = 1; i < loaded_data.Length; i++)
                {
                    string[] paraArray = loaded_data[i].Split(new char[] { ';' });
                    if (paraArray.Length == 5)
                    {
                        UInt16 ParaID;
                        UInt16 SubID;
                        if (UInt16.TryParse(paraArray[2], out ParaID) && UInt16.TryParse(paraArray[3], out SubID))
                        {
                            Parameter para = null;
                            foreach (Device dev in ParaInterface.Devices.Values)
                            {

                                if (dev.Name == paraArray[0])
                                {
                                    if (dev.Adress == paraArray[1])
                                    {
                                        dev.Parameters.TryGetValue(ParaID, out para);
                                    }
                                }
                            }
                            if (para != null)
                            {
                                ScopeAddParameter(scope, para, SubID);
                                // A flag of "R" is passed as true to SelectParameter, anything
                                // else as false.
                                scope.SelectParameter(para, SubID, paraArray[4] == "R" ? true : false);
                            }
                        }
                    }
                }

                // The graph is returned without being shown, and the dock panel places it.
                scope.FormClosed += new FormClosedEventHandler(OscilloscopeView_FormClosed);
                return scope;
            }
            return null;
        }

        /// <summary>
        /// Writes the current dock layout to a chosen .desktop file. Each content supplies its own
        /// persist string, which deserialize_dock reads back. The file name defaults to the
        /// selected device's suggestion.
        /// </summary>
        private void saveCurrentDesktopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.DefaultExt = "desktop";
            saveFile.Filter = "Desktop file (*.desktop)|*.desktop";
            if (SelectedDevice != null)
                saveFile.FileName = SelectedDevice.FileNameSuggestion + ".desktop";
            if (Properties.Settings.Default.desktop_initaldir != "NULL")
                saveFile.InitialDirectory = Properties.Settings.Default.desktop_initaldir;

            if (saveFile.ShowDialog() == DialogResult.OK)
            {
                //save directory
                Properties.Settings.Default.desktop_initaldir = Path.GetDirectoryName(saveFile.FileName);
                Properties.Settings.Default.Save();

                //save Desktop
                DockPanelMain.SaveAsXml(saveFile.FileName);
                Console.WriteLine("Desktop saved to file " + saveFile.FileName);


            }

        }

        /// <summary>
        /// closes all open views
        /// This may only be done via main thread to avoid deadlocks!
        /// </summary>
        private void DockPanelMainCloseAll()
        {
            // Closes the active content of the last pane until no pane is left. An empty pane is
            // removed, which is what ends the loop, so each close has to succeed.
            while (DockPanelMain.Panes.Count > 0)
            {
                DockPanelMain.Panes[DockPanelMain.Panes.Count - 1].CloseActiveContent();
            }
        }

        /// <summary>
        /// Replaces the current layout with one from a file, after a confirmation if any window is
        /// open. Everything is closed first, so each restored view registers its parameters afresh.
        /// A failure is logged and reported in the events list.
        /// </summary>
        private void restoreDesktopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.DefaultExt = "desktop";
            openFile.Filter = "Desktop file (*.desktop)|*.desktop";
            if (Directory.Exists(Properties.Settings.Default.desktop_initaldir))
                openFile.InitialDirectory = Properties.Settings.Default.desktop_initaldir;

            if (openFile.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    //close all windows
                    if (DockPanelMain.Panes.Count > 0)
                    {
                        if (MessageBox.Show("Restore will close actual Windows", "Windows open", MessageBoxButtons.OKCancel) != DialogResult.OK)
                            return;
                    }
                    DockPanelMain.SuspendLayout();
                    DockPanelMainCloseAll();

                    //save directory

                    Properties.Settings.Default.desktop_initaldir = Path.GetDirectoryName(openFile.FileName);
                    Properties.Settings.Default.Save();
                    //load Desktop
                    DockPanelMain.LoadFromXml(openFile.FileName, new DeserializeDockContent(deserialize_dock));
                    DockPanelMain.ResumeLayout();
                    Console.WriteLine("Desktop loaded from file " + openFile.FileName);
                }
                catch (Exception ex)
                {
                    logger.Warn("failed to load Desktop", ex);
                    Console.WriteLine("failed to load Desktop");
                }
            }
        }
        #endregion

        /// <summary>
        /// On OK, the edited texts are saved to file, the shared text table is set up again from
        /// them and the result is assigned back to the selected device.
        /// </summary>
        private void editSubstitutionalTextsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (SelectedDevice != null)
            {
                EditSubstitutionalTexts wetedit = new EditSubstitutionalTexts();

                //coping substitutional info, if user cancels dialog, changes get lost!
                wetedit.wet = SelectedDevice.SubstitutionalTexts;
                if (wetedit.ShowDialog() == DialogResult.OK)
                {
                    wetedit.wet.InDateiSpeichern();
                    Wertersatztexte.ReInitialize(wetedit.wet);
                    SelectedDevice.SubstitutionalTexts = wetedit.wet;
                }
            }
        }

        /// <summary>
        /// Copies the chosen XML files into the substitution-text folder below the program folder,
        /// overwriting files of the same name and skipping a file already in place. Every connected
        /// device then reloads its texts, also when the dialog was cancelled.
        /// </summary>
        private void importSubstitutionalTextFileToolStripMenuItem_Click(object sender, EventArgs e)
        {

            OpenFileDialog openFile = new OpenFileDialog();
            openFile.Filter = "XML file (*.xml)|*.xml";
            openFile.Multiselect = true;
            if (Directory.Exists(Properties.Settings.Default.substitutionalText_InitDir))
                openFile.InitialDirectory = Properties.Settings.Default.substitutionalText_InitDir;
            if (openFile.ShowDialog() == DialogResult.OK)
            {
                //save directory
                Properties.Settings.Default.substitutionalText_InitDir = Path.GetDirectoryName(openFile.FileName);
                Properties.Settings.Default.Save();

                // check if device specific directory exists, create this directory if necessary
                if (!Directory.Exists(Application.StartupPath + "\\" + Wertersatztexte.SubstitutionalTextDirectory))
                {
                    Directory.CreateDirectory(Application.StartupPath + "\\" + Wertersatztexte.SubstitutionalTextDirectory);
                }

                // copy possibly more than one xml file to device specific directory
                for (int i = 0; i < openFile.FileNames.Length; ++i)
                {
                    string dest = Application.StartupPath + "\\" + Wertersatztexte.SubstitutionalTextDirectory + "\\" + openFile.SafeFileNames[i];
                    if (openFile.FileNames[i] != dest)
                        System.IO.File.Copy(openFile.FileNames[i], dest, true);
                }
            }


            //force texts update
            foreach (Device dev in ParaInterface.Devices.Values)
                dev.LoadParameterSubstitutionalTexts();

        }

        /// <summary>
        /// Writes a fixed value to parameter 28 and waits about 5 s, keeping the UI alive with
        /// DoEvents. It then polls up to 20 times at 100 ms for "0". A false return from the write
        /// means the device does not support reset, and any exception is reported as the device
        /// restarting.
        /// </summary>
        private void toolStripButton_ResetDevice_Click(object sender, EventArgs e)
        {
            if (SelectedDevice == null)
            {
                InfoBox.Show("Reset device", "No device has been selected", String.Empty, String.Empty, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Warning);
                return;
            }
            if (SelectedDevice.ConnectionType == Device.CommInterfaceType.ComInterfaceOffline)
            {
                InfoBox.Show("Reset device", "This feature is not supported", "on offline Devices", String.Empty, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Warning);
                return;
            }
            Parameter p;
            if (SelectedDevice.Parameters.TryGetValue(28, out p))
            {
                Console.WriteLine(SelectedDevice.Name);
                Console.WriteLine("Resetting device...");
                try
                {
                    if (p.WriteToDevice("336742804", 0))
                    {
                        for (int i = 0; i < 50; i++)
                        {
                            System.Threading.Thread.Sleep(100);
                            Application.DoEvents();
                        }
                        for (int i = 0; i < 20; i++)
                        {
                            p.ReadFromDevice();
                            if (p.Values[0] == "0")
                            {
                                InfoBox.Show("Reset device", "Device restarting", String.Empty, String.Empty, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Information);
                                Console.WriteLine("Device reset");
                                return;
                            }
                            System.Threading.Thread.Sleep(100);
                        }
                        Console.WriteLine("Failed to reset device");
                    }
                    else
                    {
                        InfoBox.Show("Reset device", "This feature is not supported", "by the selected Device", String.Empty, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Warning);

                    }
                }
                catch
                {
                    InfoBox.Show("Reset device", "Device restarting", String.Empty, String.Empty, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Information);
                    Console.WriteLine("Device reset");
                    logger.Info("Device Reset");
                }
            }
        }
        #region helpsystem
        /// <summary>
        /// The F1 key and the form's help button both open the same help page.
        /// </summary>
        private void Parametereditor_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            TALTEDEX.Interface.OnlineHelp.OpenDocument("Parametereditor.html");
        }

        private void helpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TALTEDEX.Interface.OnlineHelp.OpenDocument("Parametereditor.html");
        }
        #endregion

        /// <summary>
        /// The setting decides which groups appear in the tree, so the tree is rebuilt. Open lists
        /// keep their rows until they are filled again.
        /// </summary>
        private void showSystemParametersToolStripMenuItem_Click(object sender, EventArgs e)
        {

            Properties.Settings.Default.showSystemParameters = showSystemParametersToolStripMenuItem.Checked;
            Properties.Settings.Default.Save();
            this.ResetTreeView();
        }

        /// <summary>
        /// Closes every dock content with layout suspended, so the panel redraws once.
        /// </summary>
        private void closeAllPanelsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DockPanelMain.SuspendLayout();
            DockPanelMainCloseAll();
            DockPanelMain.ResumeLayout();
        }


        /// <summary>
        /// Only open group views are switched. New views get the current state when they are
        /// created, and the edit checks read the menu item directly.
        /// </summary>
        private void writeEnableProtectedParametersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            foreach(DockParaListView view in ListViews)
            {
                view.SetWriteEnableProtectedParameters(writeEnableProtectedParametersToolStripMenuItem.Checked);
            }
        }

        private void toolStripTextBoxParaId_Enter(object sender, EventArgs e)
        {
            // Entering clears the "Para ID" placeholder, so typing starts in an empty box.
            toolStripTextBoxParaId.Clear();
        }

        private void toolStripTextBoxParaId_Leave(object sender, EventArgs e)
        {
            // Leaving runs a search with whatever is in the box, then puts the placeholder back.
            ShowParameterId();
            toolStripTextBoxParaId.Text = "Para ID";
        }

        /// <summary>
        /// Return runs the search and SuppressKeyPress keeps the key from reaching the box. Escape
        /// clears the box.
        /// </summary>
        private void toolStripTextBoxParaId_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                ShowParameterId();
                e.SuppressKeyPress = true;
            }
            if (e.KeyCode == Keys.Escape)
            {
                toolStripTextBoxParaId.Clear();
            }
        }

        /// <summary>
        /// Opens the group of the typed parameter ID on the selected device, with an asterisk sound
        /// when the device lacks it. Empty text, values above 65535 and no selected device all
        /// raise exceptions, which are ignored, so nothing happens.
        /// </summary>
        private void ShowParameterId()
        {
            try
            {
                if (!OpenParameterGroup(SelectedDevice, Convert.ToUInt16(toolStripTextBoxParaId.Text)))
                    System.Media.SystemSounds.Asterisk.Play();
            }
            catch { }
        }

        /// <summary>
        /// Typed characters other than digits and control keys are discarded, so only numbers can
        /// be keyed in.
        /// </summary>
        private void toolStripTextBoxParaId_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsControl(e.KeyChar)
                && !Char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Goes one step back in Nav's history and opens the parameter's group with the parameter
        /// selected.
        /// </summary>
        private void toolStripButtonBack_Click(object sender, EventArgs e)
        {
            Parameter p = Nav.Previous();
            if (p != null)
                OpenParameterGroup(p.Device, p.ParameterID);
        }

        /// <summary>
        /// Goes one step forward in Nav's history and opens the parameter's group with the
        /// parameter selected.
        /// </summary>
        private void toolStripButtonForward_Click(object sender, EventArgs e)
        {
            Parameter p = Nav.Next();
            if (p != null)
                OpenParameterGroup(p.Device, p.ParameterID);
        }

        /// <summary>
        /// The drop-down is filled with Nav's backward items each time it opens. Each item's Tag
        /// holds the history position that toolStripNavButton_Click passes to NavigateTo.
        /// </summary>
        private void toolStripButtonBack_DropDownOpening(object sender, EventArgs e)
        {
            ToolStripMenuItem[] navMenuItems = Nav.BarckwardList;
            toolStripButtonBack.DropDownItems.Clear();

            if (navMenuItems == null)
                return;
            foreach (ToolStripMenuItem it in navMenuItems)
            {
                it.Click += new System.EventHandler(toolStripNavButton_Click);
            }
            toolStripButtonBack.DropDownItems.AddRange(navMenuItems);
        }

        /// <summary>
        /// The same as the back drop-down, filled from the forward list.
        /// </summary>
        private void toolStripButtonForward_DropDownOpening(object sender, EventArgs e)
        {
            ToolStripMenuItem[] navMenuItems = Nav.ForwardList;
            toolStripButtonForward.DropDownItems.Clear();
            if (navMenuItems == null)
                return;
            foreach (ToolStripMenuItem it in navMenuItems)
            {
                it.Click += new System.EventHandler(toolStripNavButton_Click);
            }
            toolStripButtonForward.DropDownItems.AddRange(navMenuItems);
        }
        private void toolStripNavButton_Click(object sender, EventArgs e)
        {
            // The item's Tag must hold the int history position that Nav gave it.
            Parameter p = Nav.NavigateTo((int)((ToolStripMenuItem)sender).Tag);
            if (p != null)
                OpenParameterGroup(p.Device, p.ParameterID);
        }

        private void webView2Control_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            // A failed WebView2 start is thrown from this event handler instead of being shown in
            // the Help tab.
            if (!e.IsSuccess)
            {
                throw e.InitializationException;
            }

            // Disable shortcut keys such as CTRL-F and CTRL-+/-
            webView2Control.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;

            // Disable the context menu such as Back, Forward, View Source, Save As, and Print
            webView2Control.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;

            // Disable the status bar
            webView2Control.CoreWebView2.Settings.IsStatusBarEnabled = false;

            // Disable developer tools (includes keyboard shortcuts and context menu item)
            webView2Control.CoreWebView2.Settings.AreDevToolsEnabled = false;

            // Disable swipe navigation
            webView2Control.CoreWebView2.Settings.IsSwipeNavigationEnabled = false;

        }

    }
}
