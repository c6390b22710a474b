/*
 * Dialog that edits a stored list of TCP device addresses held in a DeviceIpAdrBoxSettings object.
 * Each stored string becomes an ip_Device for display and goes back through speichern(); a tick is
 * persisted by keeping the same string in a second collection. Rebuilding from settings always
 * shows the list sorted by address and port. Add and Remove write to settings immediately, while
 * the default address fields are stored only on OK, which also returns the ticked devices in
 * ip_adressen.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace TALTEDEX.Interface.Forms
{
    /// <summary>
    /// Lets the user pick TCP devices from a stored address list and writes the list, the ticked
    /// entries and the default address back into the settings object passed in; ip_adressen holds
    /// the ticked devices after OK.
    /// </summary>
    public class DeviceIpAdrBox : Form
    {
        /// <summary>
        /// The caller's object is changed in place, so Add and Remove take effect even if the
        /// dialog is then cancelled.
        /// </summary>
        public DeviceIpAdrBoxSettings settings;
        /// <summary>
        /// Null until OK is pressed; afterwards it holds the ticked ip_Device objects.
        /// </summary>
        public ArrayList ip_adressen;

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
        private Label label6;
        private Button button1;
        private GroupBox groupBox2;
        private CheckBox checkBox1;
        private Button button2;
        private LinkLabel help_linkLabel;
        private NumericUpDown IP1;
        private NumericUpDown IP2;
        private NumericUpDown IP3;
        private NumericUpDown IP4;
        private NumericUpDown Port;

        public DeviceIpAdrBox(DeviceIpAdrBoxSettings _settings, string header)
        {
            InitializeComponent();
            settings = _settings;
            labelHeader.Text = labelHeader.Text + " " + header;
            // NumericUpDown throws ArgumentOutOfRangeException for values outside 0..255 (0..65535
            // for the port), so stored defaults must stay in those ranges.
            IP1.Value = settings.defaultIP1;
            IP2.Value = settings.defaultIP2;
            IP3.Value = settings.defaultIP3;
            IP4.Value = settings.defaultIP4;
            Port.Value = settings.defaultPort;
            refresh_Listbox();
        }

        /// <summary>
        /// The sort key of an entry: the address bytes, then the port.
        /// </summary>
        private static ulong SortKey(ip_Device device)
        {
            byte[] ip = device.IpAdr.GetAddressBytes();
            return ((ulong)ip[0] << 40) | ((ulong)ip[1] << 32) | ((ulong)ip[2] << 24) | ((ulong)ip[3] << 16) | device.port;
        }

        /// <summary>
        /// Rebuilds the list from settings, sorted by address and port; ticks are matched by the
        /// whole stored string.
        /// </summary>
        private void refresh_Listbox()
        {
            checkedListBox1.Items.Clear();
            if (settings.ips != null && settings.ips.Count > 0)
            {
                foreach (string entry in settings.ips)
                {
                    ip_Device device = new ip_Device(entry);
                    // The position is the count of entries with a strictly smaller key, which
                    // keeps the list sorted and puts a new entry before existing entries with an
                    // equal key.
                    int position = 0;
                    foreach (object item in checkedListBox1.Items)
                    {
                        if (SortKey((ip_Device)item) < SortKey(device))
                            position++;
                    }
                    checkedListBox1.Items.Insert(position, device);
                    // Ticked only if selectedips holds the exact stored string.
                    if (settings.selectedips != null && settings.selectedips.Contains(device.speichern()))
                        checkedListBox1.SetItemChecked(position, true);
                }
            }
        }

        /// <summary>
        /// Replaces both stored lists with the list box contents in display order.
        /// </summary>
        private void ListeSpeichern()
        {
            // Both collections are cleared and refilled together while the settings object is
            // locked.
            lock (settings)
            {
                if (settings.ips == null)
                    settings.ips = new StringCollection();
                settings.ips.Clear();
                if (settings.selectedips == null)
                    settings.selectedips = new StringCollection();
                settings.selectedips.Clear();
                for (int i = 0; i < checkedListBox1.Items.Count; i++)
                {
                    settings.ips.Add(((ip_Device)checkedListBox1.Items[i]).speichern());
                    if (checkedListBox1.GetItemChecked(i))
                        settings.selectedips.Add(((ip_Device)checkedListBox1.Items[i]).speichern());
                }
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            settings.defaultIP1 = (int)IP1.Value;
            settings.defaultIP2 = (int)IP2.Value;
            settings.defaultIP3 = (int)IP3.Value;
            settings.defaultIP4 = (int)IP4.Value;
            settings.defaultPort = (int)Port.Value;
            ListeSpeichern();
            // Copied so the result stays usable after the form is closed.
            ip_adressen = new ArrayList(checkedListBox1.CheckedItems);
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void button_none_Click(object sender, EventArgs e)
        {
            // Iterates over a copy because unticking changes CheckedIndices while the loop runs.
            foreach (int index in new ArrayList(checkedListBox1.CheckedIndices))
                checkedListBox1.SetItemChecked(index, false);
        }

        private void button_add_Click(object sender, EventArgs e)
        {
            IPAddress ip = new IPAddress(new byte[] { (byte)IP1.Value, (byte)IP2.Value, (byte)IP3.Value, (byte)IP4.Value });
            // The name is taken from the text box as typed, including an empty one.
            ip_Device device = new ip_Device(ip, (ushort)Port.Value, textBoxName.Text, checkBox1.Checked, 0);
            // Appended at the end, unsorted; the next rebuild puts it in order.
            checkedListBox1.Items.Add(device);
            // Saved immediately, so the new entry stays in settings even if the dialog is
            // cancelled.
            ListeSpeichern();
        }

        /// <summary>
        /// Removes the ticked entries from settings and rebuilds the list.
        /// </summary>
        private void button_delete_Click(object sender, EventArgs e)
        {
            // Only settings change inside the loop, so CheckedIndices can be enumerated directly.
            // Remove deletes only the first matching string, so duplicate entries need several
            // passes.
            foreach (int index in checkedListBox1.CheckedIndices)
            {
                string entry = ((ip_Device)checkedListBox1.Items[index]).speichern();
                if (settings.ips != null)
                    settings.ips.Remove(entry);
                if (settings.selectedips != null)
                    settings.selectedips.Remove(entry);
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

        private void button_Refresh_Click(object sender, EventArgs e)
        {
            // Rebuilding from settings discards ticks that have not been saved yet.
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
            this.label6 = new Label();
            this.button1 = new Button();
            this.groupBox2 = new GroupBox();
            this.checkBox1 = new CheckBox();
            this.button2 = new Button();
            this.help_linkLabel = new LinkLabel();
            this.IP1 = new NumericUpDown();
            this.IP2 = new NumericUpDown();
            this.IP3 = new NumericUpDown();
            this.IP4 = new NumericUpDown();
            this.Port = new NumericUpDown();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.IP1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.IP2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.IP3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.IP4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Port)).BeginInit();
            this.SuspendLayout();
            // 
            // labelText
            // 
            this.labelText.AutoSize = true;
            this.labelText.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelText.Location = new Point(19, 62);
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
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new Size(256, 39);
            this.labelHeader.TabIndex = 0;
            this.labelHeader.Text = "Device Selector";
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new Point(23, 558);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(224, 28);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new Point(271, 558);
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
            this.checkedListBox1.Name = "checkedListBox1";
            this.checkedListBox1.Size = new Size(347, 327);
            this.checkedListBox1.TabIndex = 7;
            // 
            // button_add
            // 
            this.button_add.Location = new Point(365, 20);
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
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new Size(268, 22);
            this.textBoxName.TabIndex = 12;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(7, 27);
            this.label4.Name = "label4";
            this.label4.Size = new Size(49, 17);
            this.label4.TabIndex = 13;
            this.label4.Text = "Name:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(7, 64);
            this.label5.Name = "label5";
            this.label5.Size = new Size(60, 17);
            this.label5.TabIndex = 14;
            this.label5.Text = "IP";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(7, 98);
            this.label6.Name = "label6";
            this.label6.Size = new Size(60, 17);
            this.label6.TabIndex = 15;
            this.label6.Text = "Port";
            // 
            // button1
            // 
            this.button1.Location = new Point(395, 90);
            this.button1.Name = "button1";
            this.button1.Size = new Size(100, 28);
            this.button1.TabIndex = 16;
            this.button1.Text = "&All";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button_all_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.IP1);
            this.groupBox2.Controls.Add(this.IP2);
            this.groupBox2.Controls.Add(this.IP3);
            this.groupBox2.Controls.Add(this.IP4);
            this.groupBox2.Controls.Add(this.Port);
            this.groupBox2.Controls.Add(this.checkBox1);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.button_add);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.textBoxName);
            this.groupBox2.Location = new Point(23, 422);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(472, 129);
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
            // IP1
            // 
            this.IP1.Location = new Point(74, 62);
            this.IP1.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.IP1.Name = "IP1";
            this.IP1.Size = new Size(60, 22);
            this.IP1.TabIndex = 17;
            // 
            // IP2
            // 
            this.IP2.Location = new Point(140, 62);
            this.IP2.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.IP2.Name = "IP2";
            this.IP2.Size = new Size(60, 22);
            this.IP2.TabIndex = 18;
            // 
            // IP3
            // 
            this.IP3.Location = new Point(206, 62);
            this.IP3.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.IP3.Name = "IP3";
            this.IP3.Size = new Size(60, 22);
            this.IP3.TabIndex = 19;
            // 
            // IP4
            // 
            this.IP4.Location = new Point(272, 62);
            this.IP4.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.IP4.Name = "IP4";
            this.IP4.Size = new Size(60, 22);
            this.IP4.TabIndex = 20;
            // 
            // Port
            // 
            this.Port.Location = new Point(74, 96);
            this.Port.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.Port.Name = "Port";
            this.Port.Size = new Size(90, 22);
            this.Port.TabIndex = 21;
            // 
            // DeviceIpAdrBox
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(508, 597);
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
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceIpAdrBox";
            this.Text = "Select Devices";
            this.HelpRequested += new HelpEventHandler(this.ETH_HelpRequested);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.IP1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.IP2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.IP3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.IP4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Port)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    public class DeviceIpAdrBoxSettings
    {
        public int defaultIP1;
        public int defaultIP2;
        public int defaultIP3;
        public int defaultIP4;
        public int defaultPort;
        public StringCollection ips;
        public StringCollection selectedips;
    }
}
