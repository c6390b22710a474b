namespace TALTEDEX.Parametereditor
{
    using System.Windows.Forms;
    using WeifenLuo.WinFormsUI.Docking;

    partial class Parametereditor
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Parametereditor));
            this.contextMenuStripPara = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ScopeStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.setValueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.minValueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.maxValueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.defaultValueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.StatusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripLabelSelectedDevice = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelParameterset = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripLabelFlashModifiedText = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelAccsess = new System.Windows.Forms.ToolStripStatusLabel();
            this.MenuStrip = new System.Windows.Forms.MenuStrip();
            this.dateiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem_exit = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.view_nameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.view_descriptionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.view_valueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.view_dataTypeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.view_deviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.saveCurrentDesktopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.restoreDesktopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeAllPanelsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.showSystemParametersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.writeEnableProtectedParametersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.extendedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editSubstitutionalTextsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importSubstitutionalTextFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.customViewToolStripMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.customViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CustomViewLoad = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.newMemoryDumpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.view_mnemonikToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.ToolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonBack = new System.Windows.Forms.ToolStripSplitButton();
            this.toolStripButtonForward = new System.Windows.Forms.ToolStripSplitButton();
            this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
            this.ToolStripButton_Open = new System.Windows.Forms.ToolStripButton();
            this.ToolStripButton_CopyFileToDevice = new System.Windows.Forms.ToolStripButton();
            this.ToolStripButton_Save = new System.Windows.Forms.ToolStripButton();
            this.ToolStripButton_SaveAll = new System.Windows.Forms.ToolStripButton();
            this.script_button = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_MemCmd = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_ResetFlash = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_ResetDevice = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.ToolStripButton_Remove = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripTextBoxParaId = new System.Windows.Forms.ToolStripTextBox();
            this.toolTipPara = new System.Windows.Forms.ToolTip(this.components);
            this.contextMenuStripParameter = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addParameterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripDockTab = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemEditTab = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemRenameTab = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveCustomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.contextMenuStripGroup = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.loadFromFileCompleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadFromFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.writeToFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToFilePartialToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.compareWithFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.writeToDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newOfflineDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.disconnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SplitContainerMain = new System.Windows.Forms.SplitContainer();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.TreeViewMain = new System.Windows.Forms.TreeView();
            this.tabControlMain = new System.Windows.Forms.TabControl();
            this.tabPageEvents = new System.Windows.Forms.TabPage();
            this.ListViewEvents = new System.Windows.Forms.ListView();
            this.columnHeaderTime = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeaderMessage = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.tabPageHelp = new System.Windows.Forms.TabPage();
            this.webView2Control = new Microsoft.Web.WebView2.WinForms.WebView2();
            this.DockPanelMain = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            this.contextMenuStripPara.SuspendLayout();
            this.StatusStrip.SuspendLayout();
            this.MenuStrip.SuspendLayout();
            this.ToolStrip.SuspendLayout();
            this.contextMenuStripParameter.SuspendLayout();
            this.contextMenuStripDockTab.SuspendLayout();
            this.contextMenuStripGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SplitContainerMain)).BeginInit();
            this.SplitContainerMain.Panel1.SuspendLayout();
            this.SplitContainerMain.Panel2.SuspendLayout();
            this.SplitContainerMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tabControlMain.SuspendLayout();
            this.tabPageEvents.SuspendLayout();
            this.tabPageHelp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.webView2Control)).BeginInit();
            this.SuspendLayout();
            // 
            // contextMenuStripPara
            // 
            this.contextMenuStripPara.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStripPara.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ScopeStripMenuItem,
            this.setValueToolStripMenuItem});
            this.contextMenuStripPara.Name = "contextMenuStripPara";
            this.contextMenuStripPara.Size = new System.Drawing.Size(126, 56);
            // 
            // ScopeStripMenuItem
            // 
            this.ScopeStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newWindowToolStripMenuItem,
            this.toolStripSeparator3});
            this.ScopeStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("ScopeStripMenuItem.Image")));
            this.ScopeStripMenuItem.Name = "ScopeStripMenuItem";
            this.ScopeStripMenuItem.Size = new System.Drawing.Size(125, 26);
            this.ScopeStripMenuItem.Text = "Graph";
            // 
            // newWindowToolStripMenuItem
            // 
            this.newWindowToolStripMenuItem.Name = "newWindowToolStripMenuItem";
            this.newWindowToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.newWindowToolStripMenuItem.Text = "New Window";
            this.newWindowToolStripMenuItem.Click += new System.EventHandler(this.AddToGraphToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(142, 6);
            // 
            // setValueToolStripMenuItem
            // 
            this.setValueToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.minValueToolStripMenuItem,
            this.maxValueToolStripMenuItem,
            this.defaultValueToolStripMenuItem});
            this.setValueToolStripMenuItem.Name = "setValueToolStripMenuItem";
            this.setValueToolStripMenuItem.Size = new System.Drawing.Size(125, 26);
            this.setValueToolStripMenuItem.Text = "Set value";
            // 
            // minValueToolStripMenuItem
            // 
            this.minValueToolStripMenuItem.Name = "minValueToolStripMenuItem";
            this.minValueToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            this.minValueToolStripMenuItem.Text = "Min value";
            this.minValueToolStripMenuItem.Click += new System.EventHandler(this.minValueToolStripMenuItem_Click);
            // 
            // maxValueToolStripMenuItem
            // 
            this.maxValueToolStripMenuItem.Name = "maxValueToolStripMenuItem";
            this.maxValueToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            this.maxValueToolStripMenuItem.Text = "Max value";
            this.maxValueToolStripMenuItem.Click += new System.EventHandler(this.maxValueToolStripMenuItem_Click);
            // 
            // defaultValueToolStripMenuItem
            // 
            this.defaultValueToolStripMenuItem.Name = "defaultValueToolStripMenuItem";
            this.defaultValueToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            this.defaultValueToolStripMenuItem.Text = "Default value";
            this.defaultValueToolStripMenuItem.Click += new System.EventHandler(this.defaultValueToolStripMenuItem_Click);
            // 
            // StatusStrip
            // 
            this.StatusStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabelSelectedDevice,
            this.toolStripStatusLabelParameterset,
            this.toolStripLabelFlashModifiedText,
            this.toolStripStatusLabelAccsess});
            this.StatusStrip.Location = new System.Drawing.Point(0, 974);
            this.StatusStrip.Name = "StatusStrip";
            this.StatusStrip.Padding = new System.Windows.Forms.Padding(2, 0, 28, 0);
            this.StatusStrip.Size = new System.Drawing.Size(1872, 22);
            this.StatusStrip.TabIndex = 2;
            this.StatusStrip.Text = "statusStrip1";
            // 
            // toolStripLabelSelectedDevice
            // 
            this.toolStripLabelSelectedDevice.Name = "toolStripLabelSelectedDevice";
            this.toolStripLabelSelectedDevice.Size = new System.Drawing.Size(1715, 17);
            this.toolStripLabelSelectedDevice.Spring = true;
            this.toolStripLabelSelectedDevice.Text = "No Device Selected";
            this.toolStripLabelSelectedDevice.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // toolStripStatusLabelParameterset
            // 
            this.toolStripStatusLabelParameterset.Margin = new System.Windows.Forms.Padding(0, 3, 10, 2);
            this.toolStripStatusLabelParameterset.Name = "toolStripStatusLabelParameterset";
            this.toolStripStatusLabelParameterset.Size = new System.Drawing.Size(75, 17);
            this.toolStripStatusLabelParameterset.Text = "Paramerset 0";
            this.toolStripStatusLabelParameterset.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toolStripStatusLabelParameterset.Visible = false;
            // 
            // toolStripLabelFlashModifiedText
            // 
            this.toolStripLabelFlashModifiedText.Margin = new System.Windows.Forms.Padding(0, 3, 10, 2);
            this.toolStripLabelFlashModifiedText.Name = "toolStripLabelFlashModifiedText";
            this.toolStripLabelFlashModifiedText.Size = new System.Drawing.Size(138, 17);
            this.toolStripLabelFlashModifiedText.Text = "Parameters not modified";
            this.toolStripLabelFlashModifiedText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toolStripLabelFlashModifiedText.Visible = false;
            // 
            // toolStripStatusLabelAccsess
            // 
            this.toolStripStatusLabelAccsess.Name = "toolStripStatusLabelAccsess";
            this.toolStripStatusLabelAccsess.Size = new System.Drawing.Size(127, 17);
            this.toolStripStatusLabelAccsess.Text = "Unknown Access Level";
            this.toolStripStatusLabelAccsess.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // MenuStrip
            // 
            this.MenuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.MenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dateiToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.extendedToolStripMenuItem,
            this.customViewToolStripMenu,
            this.helpToolStripMenuItem});
            this.MenuStrip.Location = new System.Drawing.Point(0, 0);
            this.MenuStrip.MdiWindowListItem = this.viewToolStripMenuItem;
            this.MenuStrip.Name = "MenuStrip";
            this.MenuStrip.Padding = new System.Windows.Forms.Padding(8, 4, 0, 4);
            this.MenuStrip.Size = new System.Drawing.Size(1872, 27);
            this.MenuStrip.TabIndex = 3;
            this.MenuStrip.Text = "menuStripMain";
            // 
            // dateiToolStripMenuItem
            // 
            this.dateiToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.saveAllToolStripMenuItem,
            this.exportToolStripMenuItem,
            this.closeFileToolStripMenuItem,
            this.toolStripSeparator6,
            this.toolStripMenuItem_exit});
            this.dateiToolStripMenuItem.Name = "dateiToolStripMenuItem";
            this.dateiToolStripMenuItem.Size = new System.Drawing.Size(37, 19);
            this.dateiToolStripMenuItem.Text = "&File";
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.openToolStripMenuItem.Text = "&Open";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.toolStripButton_Open_Click);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Enabled = false;
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.saveToolStripMenuItem.Text = "&Save";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.toolStripButton_Save_Click);
            // 
            // saveAllToolStripMenuItem
            // 
            this.saveAllToolStripMenuItem.Enabled = false;
            this.saveAllToolStripMenuItem.Name = "saveAllToolStripMenuItem";
            this.saveAllToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.saveAllToolStripMenuItem.Text = "Save &All";
            this.saveAllToolStripMenuItem.Click += new System.EventHandler(this.saveAllToolStripMenuItem_Click);
            // 
            // exportToolStripMenuItem
            // 
            this.exportToolStripMenuItem.Enabled = false;
            this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            this.exportToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.exportToolStripMenuItem.Text = "&Export";
            this.exportToolStripMenuItem.Click += new System.EventHandler(this.exportToolStripMenuItem_Click);
            // 
            // closeFileToolStripMenuItem
            // 
            this.closeFileToolStripMenuItem.Enabled = false;
            this.closeFileToolStripMenuItem.Name = "closeFileToolStripMenuItem";
            this.closeFileToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.closeFileToolStripMenuItem.Text = "Close File";
            this.closeFileToolStripMenuItem.Click += new System.EventHandler(this.closeFileToolStripMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(121, 6);
            // 
            // toolStripMenuItem_exit
            // 
            this.toolStripMenuItem_exit.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_exit.Image")));
            this.toolStripMenuItem_exit.Name = "toolStripMenuItem_exit";
            this.toolStripMenuItem_exit.Size = new System.Drawing.Size(124, 22);
            this.toolStripMenuItem_exit.Text = "&Exit";
            this.toolStripMenuItem_exit.Click += new System.EventHandler(this.toolStripMenuItem_exit_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.view_nameToolStripMenuItem,
            this.view_descriptionToolStripMenuItem,
            this.view_valueToolStripMenuItem,
            this.view_dataTypeToolStripMenuItem,
            this.view_deviceToolStripMenuItem,
            this.toolStripSeparator10,
            this.saveCurrentDesktopToolStripMenuItem,
            this.restoreDesktopToolStripMenuItem,
            this.closeAllPanelsToolStripMenuItem,
            this.toolStripSeparator5,
            this.showSystemParametersToolStripMenuItem,
            this.writeEnableProtectedParametersToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 19);
            this.viewToolStripMenuItem.Text = "&View";
            // 
            // view_nameToolStripMenuItem
            // 
            this.view_nameToolStripMenuItem.CheckOnClick = true;
            this.view_nameToolStripMenuItem.Name = "view_nameToolStripMenuItem";
            this.view_nameToolStripMenuItem.Size = new System.Drawing.Size(256, 22);
            this.view_nameToolStripMenuItem.Text = "Name";
            // 
            // view_descriptionToolStripMenuItem
            // 
            this.view_descriptionToolStripMenuItem.CheckOnClick = true;
            this.view_descriptionToolStripMenuItem.Name = "view_descriptionToolStripMenuItem";
            this.view_descriptionToolStripMenuItem.Size = new System.Drawing.Size(256, 22);
            this.view_descriptionToolStripMenuItem.Text = "Description";
            // 
            // view_valueToolStripMenuItem
            // 
            this.view_valueToolStripMenuItem.CheckOnClick = true;
            this.view_valueToolStripMenuItem.Name = "view_valueToolStripMenuItem";
            this.view_valueToolStripMenuItem.Size = new System.Drawing.Size(256, 22);
            this.view_valueToolStripMenuItem.Text = "Value";
            // 
            // view_dataTypeToolStripMenuItem
            // 
            this.view_dataTypeToolStripMenuItem.CheckOnClick = true;
            this.view_dataTypeToolStripMenuItem.Name = "view_dataTypeToolStripMenuItem";
            this.view_dataTypeToolStripMenuItem.Size = new System.Drawing.Size(256, 22);
            this.view_dataTypeToolStripMenuItem.Text = "Data type";
            // 
            // view_deviceToolStripMenuItem
            // 
            this.view_deviceToolStripMenuItem.CheckOnClick = true;
            this.view_deviceToolStripMenuItem.Name = "view_deviceToolStripMenuItem";
            this.view_deviceToolStripMenuItem.Size = new System.Drawing.Size(256, 22);
            this.view_deviceToolStripMenuItem.Text = "Device";
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            this.toolStripSeparator10.Size = new System.Drawing.Size(253, 6);
            // 
            // saveCurrentDesktopToolStripMenuItem
            // 
            this.saveCurrentDesktopToolStripMenuItem.Name = "saveCurrentDesktopToolStripMenuItem";
            this.saveCurrentDesktopToolStripMenuItem.Size = new System.Drawing.Size(256, 22);
            this.saveCurrentDesktopToolStripMenuItem.Text = "Save Current Desktop";
            this.saveCurrentDesktopToolStripMenuItem.Click += new System.EventHandler(this.saveCurrentDesktopToolStripMenuItem_Click);
            // 
            // restoreDesktopToolStripMenuItem
            // 
            this.restoreDesktopToolStripMenuItem.Name = "restoreDesktopToolStripMenuItem";
            this.restoreDesktopToolStripMenuItem.Size = new System.Drawing.Size(256, 22);
            this.restoreDesktopToolStripMenuItem.Text = "Restore Desktop";
            this.restoreDesktopToolStripMenuItem.Click += new System.EventHandler(this.restoreDesktopToolStripMenuItem_Click);
            // 
            // closeAllPanelsToolStripMenuItem
            // 
            this.closeAllPanelsToolStripMenuItem.Name = "closeAllPanelsToolStripMenuItem";
            this.closeAllPanelsToolStripMenuItem.Size = new System.Drawing.Size(256, 22);
            this.closeAllPanelsToolStripMenuItem.Text = "Close All Panels";
            this.closeAllPanelsToolStripMenuItem.Click += new System.EventHandler(this.closeAllPanelsToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(253, 6);
            // 
            // showSystemParametersToolStripMenuItem
            // 
            this.showSystemParametersToolStripMenuItem.CheckOnClick = true;
            this.showSystemParametersToolStripMenuItem.Enabled = false;
            this.showSystemParametersToolStripMenuItem.Name = "showSystemParametersToolStripMenuItem";
            this.showSystemParametersToolStripMenuItem.Size = new System.Drawing.Size(256, 22);
            this.showSystemParametersToolStripMenuItem.Text = "Show System Parameters";
            this.showSystemParametersToolStripMenuItem.Click += new System.EventHandler(this.showSystemParametersToolStripMenuItem_Click);
            // 
            // writeEnableProtectedParametersToolStripMenuItem
            // 
            this.writeEnableProtectedParametersToolStripMenuItem.CheckOnClick = true;
            this.writeEnableProtectedParametersToolStripMenuItem.Enabled = false;
            this.writeEnableProtectedParametersToolStripMenuItem.Name = "writeEnableProtectedParametersToolStripMenuItem";
            this.writeEnableProtectedParametersToolStripMenuItem.Size = new System.Drawing.Size(256, 22);
            this.writeEnableProtectedParametersToolStripMenuItem.Text = "Write Enable Protected Parameters";
            this.writeEnableProtectedParametersToolStripMenuItem.Click += new System.EventHandler(this.writeEnableProtectedParametersToolStripMenuItem_Click);
            // 
            // extendedToolStripMenuItem
            // 
            this.extendedToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editSubstitutionalTextsToolStripMenuItem,
            this.importSubstitutionalTextFileToolStripMenuItem});
            this.extendedToolStripMenuItem.Name = "extendedToolStripMenuItem";
            this.extendedToolStripMenuItem.Size = new System.Drawing.Size(121, 19);
            this.extendedToolStripMenuItem.Text = "&Substitutional Texts";
            // 
            // editSubstitutionalTextsToolStripMenuItem
            // 
            this.editSubstitutionalTextsToolStripMenuItem.Name = "editSubstitutionalTextsToolStripMenuItem";
            this.editSubstitutionalTextsToolStripMenuItem.Size = new System.Drawing.Size(231, 22);
            this.editSubstitutionalTextsToolStripMenuItem.Text = "&Edit Substitutional Texts";
            this.editSubstitutionalTextsToolStripMenuItem.Click += new System.EventHandler(this.editSubstitutionalTextsToolStripMenuItem_Click);
            // 
            // importSubstitutionalTextFileToolStripMenuItem
            // 
            this.importSubstitutionalTextFileToolStripMenuItem.Name = "importSubstitutionalTextFileToolStripMenuItem";
            this.importSubstitutionalTextFileToolStripMenuItem.Size = new System.Drawing.Size(231, 22);
            this.importSubstitutionalTextFileToolStripMenuItem.Text = "&Import Substitutional Text File";
            this.importSubstitutionalTextFileToolStripMenuItem.Click += new System.EventHandler(this.importSubstitutionalTextFileToolStripMenuItem_Click);
            // 
            // customViewToolStripMenu
            // 
            this.customViewToolStripMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.customViewToolStripMenuItem,
            this.CustomViewLoad,
            this.toolStripSeparator12,
            this.newMemoryDumpToolStripMenuItem});
            this.customViewToolStripMenu.Name = "customViewToolStripMenu";
            this.customViewToolStripMenu.Size = new System.Drawing.Size(91, 19);
            this.customViewToolStripMenu.Text = "Custom-View";
            // 
            // customViewToolStripMenuItem
            // 
            this.customViewToolStripMenuItem.Name = "customViewToolStripMenuItem";
            this.customViewToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.customViewToolStripMenuItem.Text = "New Custom View";
            this.customViewToolStripMenuItem.Click += new System.EventHandler(this.customViewToolStripMenuItem_Click);
            // 
            // CustomViewLoad
            // 
            this.CustomViewLoad.Name = "CustomViewLoad";
            this.CustomViewLoad.Size = new System.Drawing.Size(182, 22);
            this.CustomViewLoad.Text = "Load Custom View";
            this.CustomViewLoad.Click += new System.EventHandler(this.CustomViewLoad_Click);
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            this.toolStripSeparator12.Size = new System.Drawing.Size(179, 6);
            // 
            // newMemoryDumpToolStripMenuItem
            // 
            this.newMemoryDumpToolStripMenuItem.Enabled = false;
            this.newMemoryDumpToolStripMenuItem.Name = "newMemoryDumpToolStripMenuItem";
            this.newMemoryDumpToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.newMemoryDumpToolStripMenuItem.Text = "New Memory Dump";
            this.newMemoryDumpToolStripMenuItem.Click += new System.EventHandler(this.newMemoryDumpToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 19);
            this.helpToolStripMenuItem.Text = "Help";
            this.helpToolStripMenuItem.Click += new System.EventHandler(this.helpToolStripMenuItem_Click);
            // 
            // view_mnemonikToolStripMenuItem
            // 
            this.view_mnemonikToolStripMenuItem.CheckOnClick = true;
            this.view_mnemonikToolStripMenuItem.Name = "view_mnemonikToolStripMenuItem";
            this.view_mnemonikToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this.view_mnemonikToolStripMenuItem.Text = "Mnemonik";
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(184, 6);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(187, 22);
            this.toolStripMenuItem1.Text = "&Save custom view";
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(187, 22);
            this.toolStripMenuItem2.Text = "&Open custom view";
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(187, 22);
            this.toolStripMenuItem3.Text = "&Remove custom view";
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(184, 6);
            // 
            // ToolStrip
            // 
            this.ToolStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.ToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonBack,
            this.toolStripButtonForward,
            this.toolStripSeparator15,
            this.ToolStripButton_Open,
            this.ToolStripButton_CopyFileToDevice,
            this.ToolStripButton_Save,
            this.ToolStripButton_SaveAll,
            this.script_button,
            this.toolStripSeparator1,
            this.toolStripButton_MemCmd,
            this.toolStripButton_ResetFlash,
            this.toolStripButton_ResetDevice,
            this.toolStripSeparator4,
            this.ToolStripButton_Remove,
            this.toolStripSeparator14,
            this.toolStripTextBoxParaId});
            this.ToolStrip.Location = new System.Drawing.Point(0, 27);
            this.ToolStrip.Name = "ToolStrip";
            this.ToolStrip.Padding = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.ToolStrip.Size = new System.Drawing.Size(1872, 27);
            this.ToolStrip.TabIndex = 4;
            this.ToolStrip.Text = "toolStripMain";
            // 
            // toolStripButtonBack
            // 
            this.toolStripButtonBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonBack.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonBack.Image")));
            this.toolStripButtonBack.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonBack.Name = "toolStripButtonBack";
            this.toolStripButtonBack.Size = new System.Drawing.Size(36, 24);
            this.toolStripButtonBack.Text = "Back";
            this.toolStripButtonBack.ToolTipText = "Back to last Selected Parameter";
            this.toolStripButtonBack.ButtonClick += new System.EventHandler(this.toolStripButtonBack_Click);
            this.toolStripButtonBack.DropDownOpening += new System.EventHandler(this.toolStripButtonBack_DropDownOpening);
            // 
            // toolStripButtonForward
            // 
            this.toolStripButtonForward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonForward.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonForward.Image")));
            this.toolStripButtonForward.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonForward.Name = "toolStripButtonForward";
            this.toolStripButtonForward.Size = new System.Drawing.Size(36, 24);
            this.toolStripButtonForward.Text = "Forward";
            this.toolStripButtonForward.ToolTipText = "Forward to Selected Parameter";
            this.toolStripButtonForward.ButtonClick += new System.EventHandler(this.toolStripButtonForward_Click);
            this.toolStripButtonForward.DropDownOpening += new System.EventHandler(this.toolStripButtonForward_DropDownOpening);
            // 
            // toolStripSeparator15
            // 
            this.toolStripSeparator15.Name = "toolStripSeparator15";
            this.toolStripSeparator15.Size = new System.Drawing.Size(6, 27);
            // 
            // ToolStripButton_Open
            // 
            this.ToolStripButton_Open.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButton_Open.Image = ((System.Drawing.Image)(resources.GetObject("ToolStripButton_Open.Image")));
            this.ToolStripButton_Open.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButton_Open.Name = "ToolStripButton_Open";
            this.ToolStripButton_Open.Size = new System.Drawing.Size(24, 24);
            this.ToolStripButton_Open.Text = "Open parameter file";
            this.ToolStripButton_Open.Click += new System.EventHandler(this.toolStripButton_Open_Click);
            // 
            // ToolStripButton_CopyFileToDevice
            // 
            this.ToolStripButton_CopyFileToDevice.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButton_CopyFileToDevice.Image = ((System.Drawing.Image)(resources.GetObject("ToolStripButton_CopyFileToDevice.Image")));
            this.ToolStripButton_CopyFileToDevice.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButton_CopyFileToDevice.Name = "ToolStripButton_CopyFileToDevice";
            this.ToolStripButton_CopyFileToDevice.Size = new System.Drawing.Size(24, 24);
            this.ToolStripButton_CopyFileToDevice.Text = "Copy parameter file to device";
            this.ToolStripButton_CopyFileToDevice.Click += new System.EventHandler(this.ToolStripButton_CopyFileToDevice_Click);
            // 
            // ToolStripButton_Save
            // 
            this.ToolStripButton_Save.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButton_Save.Image = ((System.Drawing.Image)(resources.GetObject("ToolStripButton_Save.Image")));
            this.ToolStripButton_Save.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButton_Save.Name = "ToolStripButton_Save";
            this.ToolStripButton_Save.Size = new System.Drawing.Size(24, 24);
            this.ToolStripButton_Save.Text = "Save parameter file";
            this.ToolStripButton_Save.Click += new System.EventHandler(this.toolStripButton_Save_Click);
            // 
            // ToolStripButton_SaveAll
            // 
            this.ToolStripButton_SaveAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButton_SaveAll.Image = ((System.Drawing.Image)(resources.GetObject("ToolStripButton_SaveAll.Image")));
            this.ToolStripButton_SaveAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButton_SaveAll.Name = "ToolStripButton_SaveAll";
            this.ToolStripButton_SaveAll.Size = new System.Drawing.Size(24, 24);
            this.ToolStripButton_SaveAll.Text = "Save all Devices";
            this.ToolStripButton_SaveAll.Click += new System.EventHandler(this.ToolStripButton_SaveAll_Click);
            // 
            // script_button
            // 
            this.script_button.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.script_button.Image = ((System.Drawing.Image)(resources.GetObject("script_button.Image")));
            this.script_button.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.script_button.Name = "script_button";
            this.script_button.Size = new System.Drawing.Size(24, 24);
            this.script_button.Text = "script_button";
            this.script_button.ToolTipText = "Open Script-Window";
            this.script_button.Click += new System.EventHandler(this.script_button_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 27);
            // 
            // toolStripButton_MemCmd
            // 
            this.toolStripButton_MemCmd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_MemCmd.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_MemCmd.Image")));
            this.toolStripButton_MemCmd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_MemCmd.Name = "toolStripButton_MemCmd";
            this.toolStripButton_MemCmd.Size = new System.Drawing.Size(24, 24);
            this.toolStripButton_MemCmd.Text = "Save settings to non volatile memory";
            this.toolStripButton_MemCmd.Click += new System.EventHandler(this.toolStripButton_MemCmd_Click);
            // 
            // toolStripButton_ResetFlash
            // 
            this.toolStripButton_ResetFlash.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_ResetFlash.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_ResetFlash.Image")));
            this.toolStripButton_ResetFlash.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_ResetFlash.Name = "toolStripButton_ResetFlash";
            this.toolStripButton_ResetFlash.Size = new System.Drawing.Size(24, 24);
            this.toolStripButton_ResetFlash.Text = "Restore factory settings";
            this.toolStripButton_ResetFlash.Click += new System.EventHandler(this.toolStripButton_ResetFlash_Click);
            // 
            // toolStripButton_ResetDevice
            // 
            this.toolStripButton_ResetDevice.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_ResetDevice.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_ResetDevice.Image")));
            this.toolStripButton_ResetDevice.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_ResetDevice.Name = "toolStripButton_ResetDevice";
            this.toolStripButton_ResetDevice.Size = new System.Drawing.Size(24, 24);
            this.toolStripButton_ResetDevice.Text = "Reset Device";
            this.toolStripButton_ResetDevice.Click += new System.EventHandler(this.toolStripButton_ResetDevice_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 27);
            // 
            // ToolStripButton_Remove
            // 
            this.ToolStripButton_Remove.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButton_Remove.Image = ((System.Drawing.Image)(resources.GetObject("ToolStripButton_Remove.Image")));
            this.ToolStripButton_Remove.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButton_Remove.Name = "ToolStripButton_Remove";
            this.ToolStripButton_Remove.Size = new System.Drawing.Size(24, 24);
            this.ToolStripButton_Remove.Text = "Drop offline parameter files";
            this.ToolStripButton_Remove.ToolTipText = "Remove all offline Devices";
            this.ToolStripButton_Remove.Click += new System.EventHandler(this.toolStripButton_Remove_Click);
            // 
            // toolStripSeparator14
            // 
            this.toolStripSeparator14.Name = "toolStripSeparator14";
            this.toolStripSeparator14.Size = new System.Drawing.Size(6, 27);
            // 
            // toolStripTextBoxParaId
            // 
            this.toolStripTextBoxParaId.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.toolStripTextBoxParaId.Name = "toolStripTextBoxParaId";
            this.toolStripTextBoxParaId.Size = new System.Drawing.Size(88, 27);
            this.toolStripTextBoxParaId.Text = "Para ID";
            this.toolStripTextBoxParaId.ToolTipText = "Search a Paramter ID";
            this.toolStripTextBoxParaId.Enter += new System.EventHandler(this.toolStripTextBoxParaId_Enter);
            this.toolStripTextBoxParaId.Leave += new System.EventHandler(this.toolStripTextBoxParaId_Leave);
            this.toolStripTextBoxParaId.KeyDown += new System.Windows.Forms.KeyEventHandler(this.toolStripTextBoxParaId_KeyDown);
            this.toolStripTextBoxParaId.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.toolStripTextBoxParaId_KeyPress);
            // 
            // contextMenuStripParameter
            // 
            this.contextMenuStripParameter.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStripParameter.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addParameterToolStripMenuItem});
            this.contextMenuStripParameter.Name = "contextMenuStripGroupTree";
            this.contextMenuStripParameter.Size = new System.Drawing.Size(68, 26);
            // 
            // addParameterToolStripMenuItem
            // 
            this.addParameterToolStripMenuItem.Name = "addParameterToolStripMenuItem";
            this.addParameterToolStripMenuItem.Size = new System.Drawing.Size(67, 22);
            // 
            // contextMenuStripDockTab
            // 
            this.contextMenuStripDockTab.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStripDockTab.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemEditTab,
            this.toolStripMenuItemRenameTab,
            this.closeToolStripMenuItem,
            this.saveCustomToolStripMenuItem});
            this.contextMenuStripDockTab.Name = "contextMenuStripDevice";
            this.contextMenuStripDockTab.Size = new System.Drawing.Size(146, 92);
            // 
            // toolStripMenuItemEditTab
            // 
            this.toolStripMenuItemEditTab.Name = "toolStripMenuItemEditTab";
            this.toolStripMenuItemEditTab.Size = new System.Drawing.Size(145, 22);
            this.toolStripMenuItemEditTab.Text = "Edit Elements";
            this.toolStripMenuItemEditTab.Click += new System.EventHandler(this.EditItemsCustomToolStripMenuItem_Click);
            // 
            // toolStripMenuItemRenameTab
            // 
            this.toolStripMenuItemRenameTab.Name = "toolStripMenuItemRenameTab";
            this.toolStripMenuItemRenameTab.Size = new System.Drawing.Size(145, 22);
            this.toolStripMenuItemRenameTab.Text = "Rename";
            this.toolStripMenuItemRenameTab.Click += new System.EventHandler(this.toolStripMenuItemRenameTab_Click);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.closeToolStripMenuItem.Text = "Close";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
            // 
            // saveCustomToolStripMenuItem
            // 
            this.saveCustomToolStripMenuItem.Name = "saveCustomToolStripMenuItem";
            this.saveCustomToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.saveCustomToolStripMenuItem.Text = "Save";
            this.saveCustomToolStripMenuItem.Click += new System.EventHandler(this.saveCustomToolStripMenuItem_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(145, 6);
            // 
            // contextMenuStripGroup
            // 
            this.contextMenuStripGroup.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStripGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loadFromFileCompleteToolStripMenuItem,
            this.loadFromFileToolStripMenuItem,
            this.writeToFileToolStripMenuItem,
            this.saveToFilePartialToolStripMenuItem,
            this.compareWithFileToolStripMenuItem,
            this.writeToDeviceToolStripMenuItem,
            this.disconnectToolStripMenuItem});
            this.contextMenuStripGroup.Name = "contextMenuStripGroup";
            this.contextMenuStripGroup.Size = new System.Drawing.Size(202, 158);
            // 
            // loadFromFileCompleteToolStripMenuItem
            // 
            this.loadFromFileCompleteToolStripMenuItem.Name = "loadFromFileCompleteToolStripMenuItem";
            this.loadFromFileCompleteToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.loadFromFileCompleteToolStripMenuItem.Text = "Load from file complete";
            this.loadFromFileCompleteToolStripMenuItem.Click += new System.EventHandler(this.loadFromFileCompleteToolStripMenuItem_Click);
            // 
            // loadFromFileToolStripMenuItem
            // 
            this.loadFromFileToolStripMenuItem.Name = "loadFromFileToolStripMenuItem";
            this.loadFromFileToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.loadFromFileToolStripMenuItem.Text = "Load from file partial";
            this.loadFromFileToolStripMenuItem.Click += new System.EventHandler(this.loadFromFilePartialToolStripMenuItem_Click);
            // 
            // writeToFileToolStripMenuItem
            // 
            this.writeToFileToolStripMenuItem.Name = "writeToFileToolStripMenuItem";
            this.writeToFileToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.writeToFileToolStripMenuItem.Text = "Save to file complete";
            this.writeToFileToolStripMenuItem.Click += new System.EventHandler(this.toolStripButton_Save_Click);
            // 
            // saveToFilePartialToolStripMenuItem
            // 
            this.saveToFilePartialToolStripMenuItem.Name = "saveToFilePartialToolStripMenuItem";
            this.saveToFilePartialToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.saveToFilePartialToolStripMenuItem.Text = "Save to file partial";
            this.saveToFilePartialToolStripMenuItem.Click += new System.EventHandler(this.saveToFilePartialToolStripMenuItem_Click);
            // 
            // compareWithFileToolStripMenuItem
            // 
            this.compareWithFileToolStripMenuItem.Name = "compareWithFileToolStripMenuItem";
            this.compareWithFileToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.compareWithFileToolStripMenuItem.Text = "Compare with file";
            this.compareWithFileToolStripMenuItem.Click += new System.EventHandler(this.compareWithFileToolStripMenuItem_Click);
            // 
            // writeToDeviceToolStripMenuItem
            // 
            this.writeToDeviceToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newOfflineDeviceToolStripMenuItem,
            this.toolStripSeparator11});
            this.writeToDeviceToolStripMenuItem.Name = "writeToDeviceToolStripMenuItem";
            this.writeToDeviceToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.writeToDeviceToolStripMenuItem.Text = "Copy to other device";
            // 
            // newOfflineDeviceToolStripMenuItem
            // 
            this.newOfflineDeviceToolStripMenuItem.Name = "newOfflineDeviceToolStripMenuItem";
            this.newOfflineDeviceToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.newOfflineDeviceToolStripMenuItem.Text = "New offline Device";
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            this.toolStripSeparator11.Size = new System.Drawing.Size(170, 6);
            // 
            // disconnectToolStripMenuItem
            // 
            this.disconnectToolStripMenuItem.Name = "disconnectToolStripMenuItem";
            this.disconnectToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.disconnectToolStripMenuItem.Text = "Disconnect Device";
            this.disconnectToolStripMenuItem.Click += new System.EventHandler(this.disconnectToolStripMenuItem_Click);
            // 
            // SplitContainerMain
            // 
            this.SplitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SplitContainerMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.SplitContainerMain.Location = new System.Drawing.Point(0, 54);
            this.SplitContainerMain.Margin = new System.Windows.Forms.Padding(6);
            this.SplitContainerMain.Name = "SplitContainerMain";
            // 
            // SplitContainerMain.Panel1
            // 
            this.SplitContainerMain.Panel1.Controls.Add(this.splitContainer1);
            // 
            // SplitContainerMain.Panel2
            // 
            this.SplitContainerMain.Panel2.Controls.Add(this.DockPanelMain);
            this.SplitContainerMain.Panel2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SplitContainerMain.Size = new System.Drawing.Size(1872, 920);
            this.SplitContainerMain.SplitterDistance = global::TALTEDEX.Parametereditor.Properties.Settings.Default.paraSplitterdistance1;
            this.SplitContainerMain.SplitterWidth = 8;
            this.SplitContainerMain.TabIndex = 5;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(6);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.TreeViewMain);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tabControlMain);
            this.splitContainer1.Panel2MinSize = 150;
            this.splitContainer1.Size = new System.Drawing.Size(309, 920);
            this.splitContainer1.SplitterDistance = global::TALTEDEX.Parametereditor.Properties.Settings.Default.ParaSplitterDistance2;
            this.splitContainer1.SplitterWidth = 8;
            this.splitContainer1.TabIndex = 1;
            // 
            // TreeViewMain
            // 
            this.TreeViewMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TreeViewMain.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TreeViewMain.FullRowSelect = true;
            this.TreeViewMain.HideSelection = false;
            this.TreeViewMain.ItemHeight = 22;
            this.TreeViewMain.Location = new System.Drawing.Point(0, 0);
            this.TreeViewMain.Margin = new System.Windows.Forms.Padding(6);
            this.TreeViewMain.Name = "TreeViewMain";
            this.TreeViewMain.Size = new System.Drawing.Size(309, 797);
            this.TreeViewMain.TabIndex = 0;
            // 
            // tabControlMain
            // 
            this.tabControlMain.Controls.Add(this.tabPageEvents);
            this.tabControlMain.Controls.Add(this.tabPageHelp);
            this.tabControlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlMain.Location = new System.Drawing.Point(0, 0);
            this.tabControlMain.Margin = new System.Windows.Forms.Padding(4);
            this.tabControlMain.Name = "tabControlMain";
            this.tabControlMain.SelectedIndex = 0;
            this.tabControlMain.Size = new System.Drawing.Size(309, 115);
            this.tabControlMain.TabIndex = 1;
            // 
            // tabPageEvents
            // 
            this.tabPageEvents.Controls.Add(this.ListViewEvents);
            this.tabPageEvents.Location = new System.Drawing.Point(4, 34);
            this.tabPageEvents.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageEvents.Name = "tabPageEvents";
            this.tabPageEvents.Padding = new System.Windows.Forms.Padding(4);
            this.tabPageEvents.Size = new System.Drawing.Size(301, 77);
            this.tabPageEvents.TabIndex = 0;
            this.tabPageEvents.Text = "Events";
            this.tabPageEvents.UseVisualStyleBackColor = true;
            // 
            // ListViewEvents
            // 
            this.ListViewEvents.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderTime,
            this.columnHeaderMessage});
            this.ListViewEvents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ListViewEvents.HideSelection = false;
            this.ListViewEvents.Location = new System.Drawing.Point(4, 4);
            this.ListViewEvents.Margin = new System.Windows.Forms.Padding(6);
            this.ListViewEvents.Name = "ListViewEvents";
            this.ListViewEvents.Size = new System.Drawing.Size(293, 69);
            this.ListViewEvents.TabIndex = 1;
            this.ListViewEvents.UseCompatibleStateImageBehavior = false;
            this.ListViewEvents.View = System.Windows.Forms.View.Details;
            // 
            // columnHeaderTime
            // 
            this.columnHeaderTime.Text = "Time";
            // 
            // columnHeaderMessage
            // 
            this.columnHeaderMessage.Text = "Message";
            this.columnHeaderMessage.Width = 250;
            // 
            // tabPageHelp
            // 
            this.tabPageHelp.Controls.Add(this.webView2Control);
            this.tabPageHelp.Location = new System.Drawing.Point(4, 34);
            this.tabPageHelp.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageHelp.Name = "tabPageHelp";
            this.tabPageHelp.Padding = new System.Windows.Forms.Padding(4);
            this.tabPageHelp.Size = new System.Drawing.Size(610, 183);
            this.tabPageHelp.TabIndex = 1;
            this.tabPageHelp.Text = "Help";
            this.tabPageHelp.UseVisualStyleBackColor = true;
            // 
            // webView2Control
            // 
            this.webView2Control.AllowExternalDrop = false;
            this.webView2Control.CreationProperties = null;
            this.webView2Control.DefaultBackgroundColor = System.Drawing.Color.Transparent;
            this.webView2Control.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webView2Control.Location = new System.Drawing.Point(4, 4);
            this.webView2Control.Margin = new System.Windows.Forms.Padding(0);
            this.webView2Control.Name = "webView2Control";
            this.webView2Control.Size = new System.Drawing.Size(602, 175);
            this.webView2Control.Source = new System.Uri("about:blank", System.UriKind.Absolute);
            this.webView2Control.TabIndex = 8;
            this.webView2Control.ZoomFactor = 1D;
            this.webView2Control.CoreWebView2InitializationCompleted += new System.EventHandler<Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs>(this.webView2Control_CoreWebView2InitializationCompleted);
            // 
            // DockPanelMain
            // 
            this.DockPanelMain.AllowDrop = true;
            this.DockPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DockPanelMain.Location = new System.Drawing.Point(0, 0);
            this.DockPanelMain.Margin = new System.Windows.Forms.Padding(6);
            this.DockPanelMain.Name = "DockPanelMain";
            this.DockPanelMain.Size = new System.Drawing.Size(1555, 920);
            this.DockPanelMain.TabIndex = 7;
            // 
            // Parametereditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1872, 996);
            this.Controls.Add(this.SplitContainerMain);
            this.Controls.Add(this.ToolStrip);
            this.Controls.Add(this.StatusStrip);
            this.Controls.Add(this.MenuStrip);
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.MenuStrip;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.Name = "Parametereditor";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Parametereditor";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Parametereditor_HelpRequested);
            this.contextMenuStripPara.ResumeLayout(false);
            this.StatusStrip.ResumeLayout(false);
            this.StatusStrip.PerformLayout();
            this.MenuStrip.ResumeLayout(false);
            this.MenuStrip.PerformLayout();
            this.ToolStrip.ResumeLayout(false);
            this.ToolStrip.PerformLayout();
            this.contextMenuStripParameter.ResumeLayout(false);
            this.contextMenuStripDockTab.ResumeLayout(false);
            this.contextMenuStripGroup.ResumeLayout(false);
            this.SplitContainerMain.Panel1.ResumeLayout(false);
            this.SplitContainerMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.SplitContainerMain)).EndInit();
            this.SplitContainerMain.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tabControlMain.ResumeLayout(false);
            this.tabPageEvents.ResumeLayout(false);
            this.tabPageHelp.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.webView2Control)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private ContextMenuStrip contextMenuStripPara;
        private TreeView TreeViewMain;
        private StatusStrip StatusStrip;
        private MenuStrip MenuStrip;
        private ToolStripMenuItem dateiToolStripMenuItem;
        private ToolStrip ToolStrip;
        private SplitContainer SplitContainerMain;
        private ToolStripButton ToolStripButton_Open;
        private ToolStripButton ToolStripButton_Save;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton ToolStripButton_Remove;
        private ToolStripMenuItem ScopeStripMenuItem;
        private ToolStripMenuItem newWindowToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolTip toolTipPara;
        private ToolStripMenuItem exportToolStripMenuItem;
        private ContextMenuStrip contextMenuStripParameter;
        private ToolStripMenuItem addParameterToolStripMenuItem;
        private ContextMenuStrip contextMenuStripDockTab;
        private ToolStripMenuItem toolStripMenuItemEditTab;
        private ToolStripMenuItem toolStripMenuItemRenameTab;
        private ContextMenuStrip contextMenuStripGroup;
        private ToolStripButton toolStripButton_MemCmd;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton toolStripButton_ResetFlash;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem view_nameToolStripMenuItem;
        private ToolStripMenuItem view_descriptionToolStripMenuItem;
        private ToolStripMenuItem view_valueToolStripMenuItem;
        private ToolStripMenuItem view_dataTypeToolStripMenuItem;
        private ToolStripMenuItem view_mnemonikToolStripMenuItem;
        private ToolStripMenuItem extendedToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem toolStripMenuItem_exit;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem setValueToolStripMenuItem;
        private ToolStripMenuItem minValueToolStripMenuItem;
        private ToolStripMenuItem maxValueToolStripMenuItem;
        private ToolStripMenuItem defaultValueToolStripMenuItem;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem toolStripMenuItem2;
        private ToolStripMenuItem toolStripMenuItem3;
        private DockPanel DockPanelMain;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripMenuItem closeToolStripMenuItem;
        private ToolStripMenuItem saveCustomToolStripMenuItem;
        private SplitContainer splitContainer1;
        public TabControl tabControlMain;
        private TabPage tabPageEvents;
        private ListView ListViewEvents;
        private System.Windows.Forms.ColumnHeader columnHeaderTime;
        private System.Windows.Forms.ColumnHeader columnHeaderMessage;
        public TabPage tabPageHelp;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripButton ToolStripButton_CopyFileToDevice;
        private ToolStripMenuItem loadFromFileToolStripMenuItem;
        private ToolStripMenuItem writeToFileToolStripMenuItem;
        private ToolStripMenuItem writeToDeviceToolStripMenuItem;
        private ToolStripMenuItem disconnectToolStripMenuItem;
        private ToolStripMenuItem newOfflineDeviceToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator11;
        private ToolStripMenuItem restoreDesktopToolStripMenuItem;
        private ToolStripMenuItem editSubstitutionalTextsToolStripMenuItem;
        private ToolStripMenuItem importSubstitutionalTextFileToolStripMenuItem;
        private ToolStripButton toolStripButton_ResetDevice;
        private ToolStripButton ToolStripButton_SaveAll;
        private ToolStripButton script_button;
        private ToolStripMenuItem compareWithFileToolStripMenuItem;
        private ToolStripMenuItem saveToFilePartialToolStripMenuItem;
        private ToolStripMenuItem loadFromFileCompleteToolStripMenuItem;
        private ToolStripMenuItem saveCurrentDesktopToolStripMenuItem;
        private ToolStripMenuItem customViewToolStripMenu;
        private ToolStripMenuItem customViewToolStripMenuItem;
        private ToolStripMenuItem saveAllToolStripMenuItem;
        private ToolStripMenuItem closeFileToolStripMenuItem;
        private ToolStripMenuItem view_deviceToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem showSystemParametersToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator12;
        private ToolStripMenuItem CustomViewLoad;
        private ToolStripMenuItem closeAllPanelsToolStripMenuItem;
        private ToolStripMenuItem newMemoryDumpToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem writeEnableProtectedParametersToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator14;
        private ToolStripTextBox toolStripTextBoxParaId;
        private ToolStripSplitButton toolStripButtonBack;
        private ToolStripSplitButton toolStripButtonForward;
        private ToolStripSeparator toolStripSeparator15;
        private ToolStripStatusLabel toolStripLabelSelectedDevice;
        private ToolStripStatusLabel toolStripStatusLabelAccsess;
        private ToolStripStatusLabel toolStripStatusLabelParameterset;
        private ToolStripStatusLabel toolStripLabelFlashModifiedText;
        public Microsoft.Web.WebView2.WinForms.WebView2 webView2Control;
    }
}
