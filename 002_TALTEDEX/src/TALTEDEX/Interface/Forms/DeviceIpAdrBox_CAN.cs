/*
 * A dialog for keeping a list of CAN devices, adding one by name and hexadecimal address, checking
 * some of them and handing the checked ones back to the caller. The list box is filled from the
 * caller's settings object by parsing each stored string with the string constructor of
 * CAN_Device. Changes are written back to the same object as strings produced by speichern. That
 * string round trip, and the shared settings instance, tie the dialog's state to the caller. OK
 * stores the spinner value and the list, then copies the checked devices into selected_devices.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;

namespace TALTEDEX.Interface.Forms
{
    public class DeviceIpAdrBox_CAN : Form
    {
        /// <summary>
        /// Shared with the caller and changed in place. Add and Remove write to it at once, so
        /// those changes stay even if the dialog is then cancelled.
        /// </summary>
        public DeviceCANAdrBoxSettings settings;
        /// <summary>
        /// Set only by OK, so it stays null after Cancel or closing the window.
        /// </summary>
        public ArrayList selected_devices;

        private System.ComponentModel.IContainer components;
        private Label labelText;
        private Label labelHeader;
        private Button buttonCancel;
        private Button buttonOK;
        private CheckedListBox checkedListBox1;
        private Button button_add;
        private Button button_none;
        private Button button_delete;
        private TextBox textBoxName;
        private Label label4;
        private Label label5;
        private Button button1;
        private GroupBox groupBox2;
        private CheckBox checkBox1;
        private Button button2;
        private LinkLabel help_linkLabel;
        private NumericUpDown AddressSelector;

        public DeviceIpAdrBox_CAN(ref DeviceCANAdrBoxSettings _settings, string header)
        {
            InitializeComponent();
            settings = _settings;
            labelHeader.Text = labelHeader.Text + " " + header;
            // The spinner's Maximum is 2047, so a stored default above that makes NumericUpDown
            // throw here.
            AddressSelector.Value = settings.defaultAddress;
            refresh_Listbox();
        }

        private void refresh_Listbox()
        {
            checkedListBox1.Items.Clear();
            if (settings.Addresses != null && settings.Addresses.Count > 0)
            {
                foreach (string entry in settings.Addresses)
                {
                    CAN_Device device = new CAN_Device(entry);
                    // Insertion sort by address: position counts the items with a smaller address.
                    // With 0x010 and 0x030 listed, a new 0x020 goes in at 1; an equal address goes
                    // in front of the existing one.
                    int position = 0;
                    foreach (object item in checkedListBox1.Items)
                    {
                        if (((CAN_Device)item).Address < device.Address)
                            position++;
                    }
                    checkedListBox1.Items.Insert(position, device);
                    // Matching uses the full saved string, so a device whose name or flag differs
                    // is not checked even if its address matches.
                    if (settings.selectedAddresses != null && settings.selectedAddresses.Contains(device.speichern()))
                        checkedListBox1.SetItemChecked(position, true);
                }
            }
        }

        private void ListeSpeichern()
        {
            lock (settings)
            {
                if (settings.Addresses == null)
                    settings.Addresses = new StringCollection();
                settings.Addresses.Clear();
                if (settings.selectedAddresses == null)
                    settings.selectedAddresses = new StringCollection();
                settings.selectedAddresses.Clear();
                // The list's current order becomes the saved order: sorted after a refresh, or
                // appended after Add.
                for (int i = 0; i < checkedListBox1.Items.Count; i++)
                {
                    settings.Addresses.Add(((CAN_Device)checkedListBox1.Items[i]).speichern());
                    if (checkedListBox1.GetItemChecked(i))
                        settings.selectedAddresses.Add(((CAN_Device)checkedListBox1.Items[i]).speichern());
                }
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            // The spinner range 0–2047 always fits in a ushort.
            settings.defaultAddress = Convert.ToUInt16(AddressSelector.Value);
            ListeSpeichern();
            // Copies the checked items into a new list, so the result is independent of the list
            // box once the form is closed.
            selected_devices = new ArrayList(checkedListBox1.CheckedItems);
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void button_none_Click(object sender, EventArgs e)
        {
            // The indices are copied first because unchecking changes CheckedIndices while it is
            // being enumerated.
            foreach (int index in new ArrayList(checkedListBox1.CheckedIndices))
                checkedListBox1.SetItemChecked(index, false);
        }

        private void button_add_Click(object sender, EventArgs e)
        {
            // checkBox1 is disabled by the designer, so encrypted is normally false, and the
            // version is always 0. The item is appended unsorted and saved at once.
            CAN_Device device = new CAN_Device(Convert.ToUInt16(AddressSelector.Value), textBoxName.Text, checkBox1.Checked, 0);
            checkedListBox1.Items.Add(device);
            ListeSpeichern();
        }

        private void button_delete_Click(object sender, EventArgs e)
        {
            // Removes the checked entries from the settings and then rebuilds the list from them.
            // As a result, check changes made since the last save are replaced by the stored
            // selection.
            StringCollection addresses = settings.Addresses;
            StringCollection selected = settings.selectedAddresses;
            foreach (int index in checkedListBox1.CheckedIndices)
            {
                string entry = ((CAN_Device)checkedListBox1.Items[index]).speichern();
                if (addresses != null)
                    addresses.Remove(entry);
                if (selected != null)
                    selected.Remove(entry);
            }
            refresh_Listbox();
        }

        private void ETH_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            OnlineHelp.OpenDocument("LabConnect.html");
        }

        private void help_linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            OnlineHelp.OpenDocument("LabConnect.html");
        }

        private void button_all_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < checkedListBox1.Items.Count; i++)
                checkedListBox1.SetItemChecked(i, true);
        }

        /// <summary>
        /// Discards unsaved check changes, because the checks are restored from selectedAddresses.
        /// </summary>
        private void button_Refresh_Click(object sender, EventArgs e)
        {
            refresh_Listbox();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceIpAdrBox_CAN));
            this.labelText = new Label();
            this.labelHeader = new Label();
            this.buttonCancel = new Button();
            this.buttonOK = new Button();
            this.checkedListBox1 = new CheckedListBox();
            this.button_add = new Button();
            this.button_none = new Button();
            this.button_delete = new Button();
            this.textBoxName = new TextBox();
            this.label4 = new Label();
            this.label5 = new Label();
            this.button1 = new Button();
            this.groupBox2 = new GroupBox();
            this.checkBox1 = new CheckBox();
            this.button2 = new Button();
            this.help_linkLabel = new LinkLabel();
            this.AddressSelector = new NumericUpDown();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.AddressSelector)).BeginInit();
            this.SuspendLayout();
            // 
            // labelText
            // 
            this.labelText.AutoSize = true;
            this.labelText.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelText.Location = new Point(19, 62);
            this.labelText.Margin = new Padding(4, 0, 4, 0);
            this.labelText.Name = "labelText";
            this.labelText.Size = new Size(190, 25);
            this.labelText.TabIndex = 1;
            this.labelText.Text = "Please select device";
            // 
            // labelHeader
            // 
            this.labelHeader.AutoSize = true;
            this.labelHeader.Font = new Font("Microsoft Sans Serif", 20F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelHeader.Location = new Point(16, 11);
            this.labelHeader.Margin = new Padding(4, 0, 4, 0);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new Size(256, 39);
            this.labelHeader.TabIndex = 0;
            this.labelHeader.Text = "Device Selector";
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new Point(23, 528);
            this.buttonCancel.Margin = new Padding(4);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(224, 28);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new Point(271, 528);
            this.buttonOK.Margin = new Padding(4);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(224, 28);
            this.buttonOK.TabIndex = 5;
            this.buttonOK.Text = "&OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // checkedListBox1
            // 
            this.checkedListBox1.CheckOnClick = true;
            this.checkedListBox1.FormattingEnabled = true;
            this.checkedListBox1.Location = new Point(24, 90);
            this.checkedListBox1.Margin = new Padding(4);
            this.checkedListBox1.Name = "checkedListBox1";
            this.checkedListBox1.Size = new Size(347, 327);
            this.checkedListBox1.TabIndex = 7;
            // 
            // button_add
            // 
            this.button_add.Location = new Point(365, 20);
            this.button_add.Margin = new Padding(4);
            this.button_add.Name = "button_add";
            this.button_add.Size = new Size(100, 28);
            this.button_add.TabIndex = 8;
            this.button_add.Text = "A&dd";
            this.button_add.UseVisualStyleBackColor = true;
            this.button_add.Click += new EventHandler(this.button_add_Click);
            // 
            // button_none
            // 
            this.button_none.Location = new Point(395, 129);
            this.button_none.Margin = new Padding(4);
            this.button_none.Name = "button_none";
            this.button_none.Size = new Size(100, 28);
            this.button_none.TabIndex = 9;
            this.button_none.Text = "&None";
            this.button_none.UseVisualStyleBackColor = true;
            this.button_none.Click += new EventHandler(this.button_none_Click);
            // 
            // button_delete
            // 
            this.button_delete.Location = new Point(395, 174);
            this.button_delete.Margin = new Padding(4);
            this.button_delete.Name = "button_delete";
            this.button_delete.Size = new Size(100, 28);
            this.button_delete.TabIndex = 10;
            this.button_delete.Text = "&Remove";
            this.button_delete.UseVisualStyleBackColor = true;
            this.button_delete.Click += new EventHandler(this.button_delete_Click);
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new Point(74, 23);
            this.textBoxName.Margin = new Padding(4);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new Size(268, 22);
            this.textBoxName.TabIndex = 12;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(7, 27);
            this.label4.Margin = new Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new Size(49, 17);
            this.label4.TabIndex = 13;
            this.label4.Text = "Name:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(7, 64);
            this.label5.Margin = new Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new Size(60, 17);
            this.label5.TabIndex = 14;
            this.label5.Text = "Address";
            // 
            // button1
            // 
            this.button1.Location = new Point(395, 90);
            this.button1.Margin = new Padding(4);
            this.button1.Name = "button1";
            this.button1.Size = new Size(100, 28);
            this.button1.TabIndex = 16;
            this.button1.Text = "&All";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button_all_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.AddressSelector);
            this.groupBox2.Controls.Add(this.checkBox1);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.button_add);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.textBoxName);
            this.groupBox2.Location = new Point(23, 422);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(472, 99);
            this.groupBox2.TabIndex = 17;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Manual Add Device Address";
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Enabled = false;
            this.checkBox1.Location = new Point(365, 60);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new Size(94, 21);
            this.checkBox1.TabIndex = 16;
            this.checkBox1.Text = "Encrypted";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            this.button2.Location = new Point(395, 387);
            this.button2.Margin = new Padding(4);
            this.button2.Name = "button2";
            this.button2.Size = new Size(100, 28);
            this.button2.TabIndex = 18;
            this.button2.Text = "Re&fresh";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button_Refresh_Click);
            // 
            // help_linkLabel
            // 
            this.help_linkLabel.AutoSize = true;
            this.help_linkLabel.Location = new Point(466, 9);
            this.help_linkLabel.Name = "help_linkLabel";
            this.help_linkLabel.Size = new Size(37, 17);
            this.help_linkLabel.TabIndex = 19;
            this.help_linkLabel.TabStop = true;
            this.help_linkLabel.Text = "Help";
            this.help_linkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.help_linkLabel_LinkClicked);
            // 
            // AddressSelector
            // 
            this.AddressSelector.Hexadecimal = true;
            this.AddressSelector.Location = new Point(74, 62);
            this.AddressSelector.Maximum = new decimal(new int[] { 2047, 0, 0, 0 });
            this.AddressSelector.Name = "AddressSelector";
            this.AddressSelector.Size = new Size(120, 22);
            this.AddressSelector.TabIndex = 17;
            // 
            // DeviceIpAdrBox_CAN
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(508, 567);
            this.Controls.Add(this.help_linkLabel);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button_delete);
            this.Controls.Add(this.button_none);
            this.Controls.Add(this.checkedListBox1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.labelText);
            this.Controls.Add(this.labelHeader);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceIpAdrBox_CAN";
            this.Text = "Select Devices";
            this.HelpRequested += new HelpEventHandler(this.ETH_HelpRequested);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.AddressSelector)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    public class DeviceCANAdrBoxSettings
    {
        /// <summary>
        /// Seeds the address spinner and is overwritten on OK.
        /// </summary>
        public ushort defaultAddress;
        public StringCollection Addresses;
        public StringCollection selectedAddresses;

        public DeviceCANAdrBoxSettings()
        {
        }
    }

    [Serializable]
    public class CAN_Device
    {
        private ushort _Address;
        private string _name;
        private bool _encrypted;
        private byte _Version;

        public ushort Address
        {
            get { return _Address; }
            set { }
        }

        public bool encrypted
        {
            get { return _encrypted; }
            set { }
        }

        public byte Version
        {
            get { return _Version; }
            set { }
        }

        /// <summary>
        /// Parses the form written by speichern, "address:name:encrypted:version" with a decimal
        /// address, such as "42:Pump:False:0". The name is everything between the first and the
        /// last two fields, so a name containing ':' is kept whole.
        /// </summary>
        public CAN_Device(string str)
        {
            string[] parts = str.Split(':');
            _Address = Convert.ToUInt16(parts[0]);
            // With fewer than three fields the count is negative and string.Join throws, so "42:x"
            // cannot be parsed.
            _name = string.Join(":", parts, 1, parts.Length - 3);
            _encrypted = Convert.ToBoolean(parts[parts.Length - 2]);
            _Version = Convert.ToByte(parts[parts.Length - 1]);
        }

        public CAN_Device(ushort Address, byte version)
        {
            _Address = Address;
            _name = "new Device";
            _encrypted = false;
            _Version = version;
        }

        public CAN_Device(ushort Address, string name, bool encrypt, byte Ver)
        {
            _Address = Address;
            _name = name;
            _encrypted = encrypt;
            _Version = Ver;
        }

        public override string ToString()
        {
            // Shown in the list box, with the address as three hex digits: 42 becomes "Pump
            // 0x02A". The largest spinner value, 2047, is 0x7FF.
            return _name + " 0x" + _Address.ToString("X3");
        }

        public string name
        {
            get { return _name; }
        }

        public string speichern()
        {
            // The address is written in decimal, and bool.ToString gives "True" or "False", which
            // Convert.ToBoolean reads back in the string constructor.
            return _Address.ToString() + ":" + _name + ":" + _encrypted.ToString() + ":" + _Version.ToString();
        }
    }
}
