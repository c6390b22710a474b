/*
 * Dialog that lists all devices of the interface by name and returns the chosen one; ShowSelector
 * builds, shows and disposes it.
 */
namespace TALTEDEX.Log
{
    using System;
    using System.Windows.Forms;
    using TALTEDEX.Interface;

    /// <summary>
    /// Lets the user pick one of the interface's devices; ShowSelector returns it, or null when
    /// the dialog is cancelled or nothing is selected.
    /// </summary>
    class DeviceSelector : Form
    {
        public static readonly log4net.ILog logger =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public DeviceSelector(TALTEDEXParaInterface ParaInterface)
        {
            InitializeComponent();
            // One item per device, in the order of the Devices dictionary's values.
            foreach (Device dev in ParaInterface.Devices.Values)
            {
                listBoxDevices.Items.Add(new DeviceItem(dev));
            }
            // Preselects the first device so OK works without a click; with no devices nothing is
            // selected, and OK yields null.
            if (listBoxDevices.Items.Count > 0)
                listBoxDevices.SelectedIndex = 0;
        }

        public static Device ShowSelector(TALTEDEXParaInterface ParaInterface)
        {
            // The selection is read before the using block disposes the form.
            using (var selector = new DeviceSelector(ParaInterface))
            {
                if (selector.ShowDialog() != DialogResult.OK || selector.listBoxDevices.SelectedItem == null)
                    return null;
                return ((DeviceItem)selector.listBoxDevices.SelectedItem).device;
            }
        }

        /// <summary>
        /// A double click on an item accepts like OK; a double click on empty space does nothing.
        /// </summary>
        private void listBoxDevices_DoubleClick(object sender, EventArgs e)
        {
            if (listBoxDevices.SelectedItem != null)
                DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Wraps a device so the list box shows Logfenster.GetName through ToString.
        /// </summary>
        class DeviceItem
        {
            public Device device;

            public DeviceItem(Device dev)
            {
                device = dev;
            }

            public override string ToString()
            {
                return Logfenster.GetName(device);
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// OK and Cancel set the DialogResult and are also bound to Enter and Escape.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBoxDevices = new System.Windows.Forms.ListBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listBoxDevices
            // 
            this.listBoxDevices.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxDevices.Location = new System.Drawing.Point(12, 12);
            this.listBoxDevices.Name = "listBoxDevices";
            this.listBoxDevices.Size = new System.Drawing.Size(260, 160);
            this.listBoxDevices.TabIndex = 0;
            this.listBoxDevices.DoubleClick += new System.EventHandler(this.listBoxDevices_DoubleClick);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(116, 184);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(197, 184);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            // 
            // DeviceSelector
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(284, 219);
            this.Controls.Add(this.listBoxDevices);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceSelector";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Device";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ListBox listBoxDevices;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;

        #endregion
    }
}
