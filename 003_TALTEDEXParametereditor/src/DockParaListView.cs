using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using TALTEDEX.Interface;

namespace TALTEDEX.Parametereditor
{
    /// <summary>
    /// Docked parameter list. With a Device it shows the parameters of one group of that device; with Device null
    /// it is a custom view whose parameters can come from any device.
    /// </summary>
    class DockParaListView : CustomView
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private delegate void ListViewNameChangedDelegate(object sender, EventArgs e);

        public ParameterListView ListViewParameter;

        /// <summary>
        /// The shown group; null for a custom view.
        /// </summary>
        public Group Group;

        private TALTEDEXParaInterface ParaInterface;
        private Parametereditor Editor;

        public DockParaListView(TALTEDEXParaInterface ParaI, Parametereditor editor, bool writeEnableProtectedParameters)
        {
            ParaInterface = ParaI;
            Editor = editor;
            InitializeComponent();
            ListViewParameter.SetWriteEnableProtectedParameters(writeEnableProtectedParameters);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.ListViewParameter = new TALTEDEX.Parametereditor.ParameterListView(false);
            this.SuspendLayout();
            // 
            // ListViewParameter
            // 
            this.ListViewParameter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ListViewParameter.FullRowSelect = true;
            this.ListViewParameter.HideSelection = false;
            this.ListViewParameter.Location = new System.Drawing.Point(0, 0);
            this.ListViewParameter.MultiSelect = false;
            this.ListViewParameter.Name = "ListViewParameter";
            this.ListViewParameter.Size = new System.Drawing.Size(600, 400);
            this.ListViewParameter.TabIndex = 0;
            this.ListViewParameter.View = System.Windows.Forms.View.Details;
            // 
            // DockParaListView
            // 
            this.ClientSize = new System.Drawing.Size(600, 400);
            this.Controls.Add(this.ListViewParameter);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((((((WeifenLuo.WinFormsUI.Docking.DockAreas.Float | WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft)
            | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight)
            | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop)
            | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom)
            | WeifenLuo.WinFormsUI.Docking.DockAreas.Document)));
            this.Name = "DockParaListView";
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Sets the title to "group on device" (the device's UserName if it has one). Called with nulls when the
        /// view opens, and by the interface's DeviceLost event from its own thread.
        /// </summary>
        public void ListViewNameChanged(object sender, EventArgs e)
        {
            if (IsDisposed || Group == null || Device == null)
                return;
            if (InvokeRequired)
            {
                BeginInvoke(new ListViewNameChangedDelegate(ListViewNameChanged), new object[] { sender, e });
                return;
            }
            string newName = Group.Name + " on " + (Device.UserName != "" ? Device.UserName : Device.Description);
            Name = newName;
            Text = newName;
            TabText = newName;
        }

        public void SetWriteEnableProtectedParameters(bool enable)
        {
            ListViewParameter.SetWriteEnableProtectedParameters(enable);
        }

        /// <summary>
        /// The layout string deserialize_dock reads back: "type,G,groupID,deviceName,address" for a group view,
        /// "type,D,name,count,device;address;paraID,..." for a custom view.
        /// </summary>
        protected override string GetPersistString()
        {
            StringBuilder persist = new StringBuilder(GetType().ToString());
            if (Device != null && Group != null)
            {
                persist.Append(",G," + Group.GroupID + "," + Device.Name + "," + Device.Adress);
                return persist.ToString();
            }
            Parameter[] parameters = ListViewParameter.Parameters;
            persist.Append(",D," + Text + "," + parameters.Length);
            foreach (Parameter p in parameters)
            {
                string devName = p.Device.UserName != "" ? p.Device.UserName : p.Device.Name;
                persist.Append("," + devName + ";" + p.Device.Adress + ";" + p.ParameterID);
            }
            return persist.ToString();
        }

        /// <summary>
        /// Writes the custom view file, the same line that the layout holds for this view.
        /// </summary>
        public void SaveToFile(string file)
        {
            File.WriteAllText(file, GetPersistString());
            logger.Info("Custom view saved to " + file);
            Console.WriteLine("Custom view saved to " + file);
        }
    }
}
