/*
 * Holds a plugin's rules for device licences, kept entirely in WinForms controls. The rules are a
 * vendor restriction and a device-ID restriction, maximum user levels for CPU-ID, password, USB
 * stick and no check, a maximum validity in days, and a licence-generator permission. The
 * constructor creates the controls and fills the four level lists, and
 * License_generation_dialog_out only lays them out on a panel. The read-only properties read the
 * controls live, which is how LicenseInformationDevice picks up the restrictions. serialize writes
 * the values as one flat XML element, and deserialize loads them back into the controls in the
 * same fixed order.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// There are no backing fields: each setting lives only in its control, so the properties,
    /// serialize and deserialize all go through the controls.
    /// </summary>
    public class LicenseInformationPluginLicenseGen : LicenseInformationPlugin
    {
        private System.Windows.Forms.CheckBox checkBox_restrictVendor;
        private System.Windows.Forms.TextBox textBox_restrictVendor;
        private System.Windows.Forms.ComboBox comboBox_maxUserLevelCPUID;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBox_maxUserlevelPassword;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBox_maxUserlevelWithout;
        private System.Windows.Forms.NumericUpDown numericUpDown_maxValidity;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox checkBox_restrictDeviceID;
        private System.Windows.Forms.NumericUpDown numericUpDown_DeviceID;
        private System.Windows.Forms.CheckBox checkBox_allowLicenseGenerator;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox comboBox_maxUserlevelUSBStick;
        /// <summary>
        /// Live reads of control state, so they reflect the user's latest edits without any change
        /// event.
        /// </summary>
        public bool RestrictVendor { get { return checkBox_restrictVendor.Checked; } }
        public string RestrictVendorText { get { return textBox_restrictVendor.Text; } }
        /// <summary>
        /// Levels are list indices from 0 (None) to 4 (Developer). -1 would mean no selection, but
        /// the constructor selects index 0 in each list.
        /// </summary>
        public int MaxUserLevelCPUID { get { return comboBox_maxUserLevelCPUID.SelectedIndex; } }
        public int MaxUserLevelPassword { get { return comboBox_maxUserlevelPassword.SelectedIndex; } }
        public int MaxUserLevelWithout { get { return comboBox_maxUserlevelWithout.SelectedIndex; } }
        public int maxValidity { get { return Convert.ToInt32(numericUpDown_maxValidity.Value); } }
        public bool RestrictDeviceID { get { return checkBox_restrictDeviceID.Checked; } }
        /// <summary>
        /// LicenseInformationDevice uses this as the forced device ID when RestrictDeviceID is
        /// true.
        /// </summary>
        public int DeviceID { get { return Convert.ToInt32(numericUpDown_DeviceID.Value); } }
        public bool AllowLicenseGenerator { get { return checkBox_allowLicenseGenerator.Checked; } }
        /// <summary>
        /// Serialized like the other levels, but LicenseInformationDevice leaves it out when it
        /// computes its highest access level.
        /// </summary>
        public int MaxUserLevelUSBStick { get { return comboBox_maxUserlevelUSBStick.SelectedIndex; } }
        /// <summary>
        /// Only sets layout, text and tab order and adds the controls to the panel. lic and
        /// PluginLicenses are not used, and the current control values stay as they are.
        /// </summary>
        public override void License_generation_dialog_out(Panel panel, LicenseCode lic, List <LicenseInformation> PluginLicenses)
        {
            // 
            // checkBox_restrictVendor
            // 
            this.checkBox_restrictVendor.AutoSize = true;
            this.checkBox_restrictVendor.Location = new System.Drawing.Point(12, 12);
            this.checkBox_restrictVendor.Name = "checkBox_restrictVendor";
            this.checkBox_restrictVendor.Size = new System.Drawing.Size(125, 17);
            this.checkBox_restrictVendor.TabIndex = 0;
            this.checkBox_restrictVendor.Text = "restrict Vendor Name";
            this.checkBox_restrictVendor.UseVisualStyleBackColor = true;
            // 
            // textBox_restrictVendor
            // 
            this.textBox_restrictVendor.Location = new System.Drawing.Point(134, 10);
            this.textBox_restrictVendor.Name = "textBox_restrictVendor";
            this.textBox_restrictVendor.Size = new System.Drawing.Size(139, 20);
            this.textBox_restrictVendor.TabIndex = 1;
            // 
            // comboBox_maxUserLevelCPUID
            // 
            this.comboBox_maxUserLevelCPUID.FormattingEnabled = true;
            this.comboBox_maxUserLevelCPUID.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_maxUserLevelCPUID.Location = new System.Drawing.Point(162, 57);
            this.comboBox_maxUserLevelCPUID.Name = "comboBox_maxUserLevelCPUID";
            this.comboBox_maxUserLevelCPUID.Size = new System.Drawing.Size(111, 21);
            this.comboBox_maxUserLevelCPUID.TabIndex = 5;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 60);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(137, 13);
            this.label1.Text = "max. Userlevel with CPU-ID";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 84);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(147, 13);
            this.label2.Text = "max. Userlevel with Password";

            // 
            // comboBox_maxUserlevelPassword
            // 
            this.comboBox_maxUserlevelPassword.FormattingEnabled = true;
            this.comboBox_maxUserlevelPassword.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_maxUserlevelPassword.Location = new System.Drawing.Point(162, 81);
            this.comboBox_maxUserlevelPassword.Name = "comboBox_maxUserlevelPassword";
            this.comboBox_maxUserlevelPassword.Size = new System.Drawing.Size(111, 21);
            this.comboBox_maxUserlevelPassword.TabIndex = 6;

            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(9, 108);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(137, 13);
            this.label5.Text = "max. Userlevel USB-Stick";
            // 
            // comboBox_maxUserlevelUSBStick
            // 
            this.comboBox_maxUserlevelUSBStick.FormattingEnabled = true;
            this.comboBox_maxUserlevelUSBStick.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_maxUserlevelUSBStick.Location = new System.Drawing.Point(162, 105);
            this.comboBox_maxUserlevelUSBStick.Name = "comboBox_maxUserlevelUSBStick";
            this.comboBox_maxUserlevelUSBStick.Size = new System.Drawing.Size(111, 21);
            this.comboBox_maxUserlevelUSBStick.TabIndex = 7;

            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 132);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(137, 13);
            this.label3.Text = "max. Userlevel without both";
            // 
            // comboBox_maxUserlevelWithout
            // 
            this.comboBox_maxUserlevelWithout.FormattingEnabled = true;
            this.comboBox_maxUserlevelWithout.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_maxUserlevelWithout.Location = new System.Drawing.Point(162, 129);
            this.comboBox_maxUserlevelWithout.Name = "comboBox_maxUserlevelWithout";
            this.comboBox_maxUserlevelWithout.Size = new System.Drawing.Size(111, 21);
            this.comboBox_maxUserlevelWithout.TabIndex = 8;
            // 
            // numericUpDown_maxValidity
            // 
            this.numericUpDown_maxValidity.Location = new System.Drawing.Point(162, 154);
            this.numericUpDown_maxValidity.Name = "numericUpDown_maxValidity";
            this.numericUpDown_maxValidity.Size = new System.Drawing.Size(111, 20);
            this.numericUpDown_maxValidity.TabIndex = 9;
            // Sets the upper limit to 10000 each time the layout runs, replacing the limit that
            // deserialize sets to the stored value.
            this.numericUpDown_maxValidity.Maximum = 10000;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 156);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(98, 13);
            this.label4.Text = "max. Validity (Days)";
            // 
            // checkBox_restrictDeviceID
            // 
            this.checkBox_restrictDeviceID.AutoSize = true;
            this.checkBox_restrictDeviceID.Location = new System.Drawing.Point(12, 35);
            this.checkBox_restrictDeviceID.Name = "checkBox_restrictDeviceID";
            this.checkBox_restrictDeviceID.Size = new System.Drawing.Size(108, 17);
            this.checkBox_restrictDeviceID.TabIndex = 10;
            this.checkBox_restrictDeviceID.Text = "restrict Device ID";
            this.checkBox_restrictDeviceID.UseVisualStyleBackColor = true;
            // 
            // numericUpDown_DeviceID
            // 
            this.numericUpDown_DeviceID.Location = new System.Drawing.Point(162, 34);
            this.numericUpDown_DeviceID.Name = "numericUpDown_DeviceID";
            this.numericUpDown_DeviceID.Size = new System.Drawing.Size(111, 20);
            this.numericUpDown_DeviceID.TabIndex = 11;
            // 
            // checkBox_allowLicenseGenerator
            // 
            this.checkBox_allowLicenseGenerator.AutoSize = true;
            this.checkBox_allowLicenseGenerator.Location = new System.Drawing.Point(12, 181);
            this.checkBox_allowLicenseGenerator.Name = "checkBox_allowLicenseGenerator";
            this.checkBox_allowLicenseGenerator.Size = new System.Drawing.Size(267, 17);
            this.checkBox_allowLicenseGenerator.TabIndex = 12;
            this.checkBox_allowLicenseGenerator.Text = "allow to create licenses for LicenseGeneratorPlugin";
            this.checkBox_allowLicenseGenerator.UseVisualStyleBackColor = true;
            // The controls join the panel only here; before that the properties still work, but
            // nothing is shown.
            panel.Controls.Add(this.numericUpDown_DeviceID);
            panel.Controls.Add(this.checkBox_restrictDeviceID);
            panel.Controls.Add(this.label4);
            panel.Controls.Add(this.numericUpDown_maxValidity);
            panel.Controls.Add(this.label3);
            panel.Controls.Add(this.comboBox_maxUserlevelWithout);
            panel.Controls.Add(this.label5);
            panel.Controls.Add(this.comboBox_maxUserlevelUSBStick);
            panel.Controls.Add(this.label2);
            panel.Controls.Add(this.comboBox_maxUserlevelPassword);
            panel.Controls.Add(this.label1);
            panel.Controls.Add(this.comboBox_maxUserLevelCPUID);
            panel.Controls.Add(this.textBox_restrictVendor);
            panel.Controls.Add(this.checkBox_restrictVendor);
            panel.Controls.Add(this.checkBox_allowLicenseGenerator);
        }
        /// <summary>
        /// Creates all the controls and gives the four level lists the same five entries in the
        /// same order. An index therefore means the same level in every list and in
        /// LicenseInformationDevice's access-level list.
        /// </summary>
        public LicenseInformationPluginLicenseGen(string Name)
        {
            _name = Name;
            this.checkBox_restrictVendor = new System.Windows.Forms.CheckBox();
            this.textBox_restrictVendor = new System.Windows.Forms.TextBox();
            this.comboBox_maxUserLevelCPUID = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBox_maxUserlevelPassword = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBox_maxUserlevelWithout = new System.Windows.Forms.ComboBox();
            this.numericUpDown_maxValidity = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.comboBox_maxUserlevelUSBStick = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.checkBox_restrictDeviceID = new System.Windows.Forms.CheckBox();
            this.numericUpDown_DeviceID = new System.Windows.Forms.NumericUpDown();
            this.checkBox_allowLicenseGenerator = new System.Windows.Forms.CheckBox();
            comboBox_maxUserLevelCPUID.Items.Add("None");
            comboBox_maxUserLevelCPUID.Items.Add("Viewer");
            comboBox_maxUserLevelCPUID.Items.Add("User");
            comboBox_maxUserLevelCPUID.Items.Add("Professional");
            comboBox_maxUserLevelCPUID.Items.Add("Developer");

            comboBox_maxUserlevelWithout.Items.Add("None");
            comboBox_maxUserlevelWithout.Items.Add("Viewer");
            comboBox_maxUserlevelWithout.Items.Add("User");
            comboBox_maxUserlevelWithout.Items.Add("Professional");
            comboBox_maxUserlevelWithout.Items.Add("Developer");

            comboBox_maxUserlevelPassword.Items.Add("None");
            comboBox_maxUserlevelPassword.Items.Add("Viewer");
            comboBox_maxUserlevelPassword.Items.Add("User");
            comboBox_maxUserlevelPassword.Items.Add("Professional");
            comboBox_maxUserlevelPassword.Items.Add("Developer");

            comboBox_maxUserlevelUSBStick.Items.Add("None");
            comboBox_maxUserlevelUSBStick.Items.Add("Viewer");
            comboBox_maxUserlevelUSBStick.Items.Add("User");
            comboBox_maxUserlevelUSBStick.Items.Add("Professional");
            comboBox_maxUserlevelUSBStick.Items.Add("Developer");

            // Selecting None makes the level properties and serialize return 0 rather than -1 on a
            // fresh instance.
            comboBox_maxUserlevelPassword.SelectedIndex=0;
            comboBox_maxUserlevelWithout.SelectedIndex=0;
            comboBox_maxUserLevelCPUID.SelectedIndex=0;
            comboBox_maxUserlevelUSBStick.SelectedIndex=0;
        }
        /// <summary>
        /// Delegates to the named constructor with an empty name, so the controls are still
        /// created.
        /// </summary>
        public LicenseInformationPluginLicenseGen():this("")
        {
        }
        /// <summary>
        /// Writes one PlugIn element with ten children in the fixed order that deserialize expects.
        /// Booleans become "True" or "False", levels become their indices, and numbers come from
        /// decimal.ToString in the current culture. WriteStartDocument is never called, so there is
        /// no XML declaration; the output begins
        /// &lt;PlugIn&gt;&lt;restrictVendor&gt;False&lt;/restrictVendor&gt; for a fresh instance.
        /// </summary>
        public override string serialize()
        {
            StringWriter sw = new StringWriter();
            // Disposing the writer flushes its output into sw before sw.ToString() reads it.
            using (XmlTextWriter writer = new XmlTextWriter(sw))
            {
                writer.WriteStartElement("PlugIn");
                writer.WriteElementString("restrictVendor", checkBox_restrictVendor.Checked.ToString());
                writer.WriteElementString("restrictVendorText", textBox_restrictVendor.Text.ToString());
                writer.WriteElementString("maxUserLevelCPUID", comboBox_maxUserLevelCPUID.SelectedIndex.ToString());
                writer.WriteElementString("maxUserLevelPassword", comboBox_maxUserlevelPassword.SelectedIndex.ToString());
                writer.WriteElementString("maxUserLevelWithout", comboBox_maxUserlevelWithout.SelectedIndex.ToString());
                writer.WriteElementString("maxValidity", numericUpDown_maxValidity.Value.ToString());
                writer.WriteElementString("restrictDeviceID", checkBox_restrictDeviceID.Checked.ToString());
                writer.WriteElementString("restrictDeviceIDNumber", numericUpDown_DeviceID.Value.ToString());
                writer.WriteElementString("allowLicenseGenerator", checkBox_allowLicenseGenerator.Checked.ToString());
                writer.WriteElementString("maxUserLevelUSBStick", comboBox_maxUserlevelUSBStick.SelectedIndex.ToString());
                writer.WriteEndElement();
            }
            return sw.ToString();
        }
        /// <summary>
        /// Reads the elements strictly in the order serialize writes them. Each
        /// ReadElementContentAsString checks the current element's name, throws XmlException on a
        /// mismatch, and then moves past that element. Number conversions throw FormatException on
        /// bad text, and these are not caught.
        /// </summary>
        public override void deserialize(string input)
        {
            string text;
            using (XmlReader reader = XmlReader.Create(new StringReader(input)))
            {
                reader.MoveToContent();

                // MoveToContent skips any declaration and stops on the root; ReadToDescendant then
                // moves to the first field.
                reader.ReadToDescendant("restrictVendor");
                text = reader.ReadElementContentAsString("restrictVendor", "");
                // Only the exact text "True", as bool.ToString produces it, checks the box; any
                // other text clears it.
                checkBox_restrictVendor.Checked = (text == "True");
                textBox_restrictVendor.Text = reader.ReadElementContentAsString("restrictVendorText", "");
                text = reader.ReadElementContentAsString("maxUserLevelCPUID", "");
                // The index must lie between -1 and 4, the range the five list items allow, or the
                // SelectedIndex setter throws.
                comboBox_maxUserLevelCPUID.SelectedIndex = Convert.ToInt32(text);
                text = reader.ReadElementContentAsString("maxUserLevelPassword", "");
                comboBox_maxUserlevelPassword.SelectedIndex = Convert.ToInt32(text);
                text = reader.ReadElementContentAsString("maxUserLevelWithout", "");
                comboBox_maxUserlevelWithout.SelectedIndex = Convert.ToInt32(text);
                text = reader.ReadElementContentAsString("maxValidity", "");
                // The limit is set before Value so that the assignment stays in range. Example:
                // "365" gives Maximum 365 and Value 365, until License_generation_dialog_out
                // raises the limit back to 10000.
                numericUpDown_maxValidity.Maximum = Convert.ToDecimal(text);
                numericUpDown_maxValidity.Value = Convert.ToDecimal(text);
                text = reader.ReadElementContentAsString("restrictDeviceID", "");
                checkBox_restrictDeviceID.Checked = (text == "True");
                text = reader.ReadElementContentAsString("restrictDeviceIDNumber", "");
                // The value must lie within the control's Minimum and Maximum, or the Value setter
                // throws ArgumentOutOfRangeException.
                numericUpDown_DeviceID.Value = Convert.ToDecimal(text);
                text = reader.ReadElementContentAsString("allowLicenseGenerator", "");
                checkBox_allowLicenseGenerator.Checked = (text == "True");
                // The USB-stick level is the last element and may be missing. The reader then sits
                // on the PlugIn end tag, the read throws XmlException, and the level falls back to
                // 0 (None), the same value the constructor selects. Only XmlException is caught.
                try
                {
                    text = reader.ReadElementContentAsString("maxUserLevelUSBStick", "");
                    comboBox_maxUserlevelUSBStick.SelectedIndex = Convert.ToInt32(text);
                }
                catch (XmlException)
                {
                    comboBox_maxUserlevelUSBStick.SelectedIndex = 0;
                }
            }
        }
    }
}
