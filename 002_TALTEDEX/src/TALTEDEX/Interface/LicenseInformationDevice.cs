/*
 * Lets a user edit a device licence code through a panel of WinForms controls, with the choices
 * narrowed by a list of plugin licence-generator settings. The constructor creates the controls
 * once. License_generation_dialog_out keeps the passed licence in _lic, lays out the controls,
 * applies the vendor and device-ID restrictions and the highest user level found in the plugin
 * list, and adds everything to the panel. After that, change, leave and check handlers copy each
 * edit straight into _lic, so the caller's licence object itself is the result. A vendor-name
 * check drives an ErrorProvider and the Validating event.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace TALTEDEX.Interface
{
    public class LicenseInformationDevice : LicenseInformation
    {
        /// <summary>
        /// Set only by License_generation_dialog_out; every handler attached there writes its
        /// control's value into this object.
        /// </summary>
        private DeviceLicenseCode _lic;
        private System.Windows.Forms.TextBox textBox_VendorName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown numericUpDown_Device_ID;
        private System.Windows.Forms.CheckBox checkBox_all_Devices;
        private System.Windows.Forms.ComboBox comboBox_AccessLevel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown numericUpDown_AccessCode;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ErrorProvider errProvider1;
        private System.Windows.Forms.CheckBox checkBox_all_Vendors;
        /// <summary>
        /// All controls are created here so the dialog method only configures and places them.
        /// label1 is the inherited protected field.
        /// </summary>
        public LicenseInformationDevice(string Name)
        {
            _name = Name;
            label1 = new System.Windows.Forms.Label();
            this.textBox_VendorName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.numericUpDown_Device_ID = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_AccessCode = new System.Windows.Forms.NumericUpDown();
            this.checkBox_all_Devices = new System.Windows.Forms.CheckBox();
            this.checkBox_all_Vendors = new System.Windows.Forms.CheckBox();
            this.comboBox_AccessLevel = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.errProvider1 = new System.Windows.Forms.ErrorProvider();
            checkBox_all_Vendors.Checked=false;
        }
        public override void License_generation_dialog_out(Panel panel, LicenseCode lic, List <LicenseInformation> PluginLicenses)
        {
            // Direct cast: a LicenseCode of any other type throws InvalidCastException here.
            _lic = (DeviceLicenseCode)lic;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(75, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Vendor Name:";
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 38);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(58, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Device ID:";
            //
            // label4
            //
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 92);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(74, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Access Code:";
            // 
            // textBox_VendorName
            //
            string vn="";
            bool isVendorRestrictSet=false;
            // The foreach casts each element, so a list holding any other LicenseInformation type
            // throws InvalidCastException. An empty list leaves no vendor restriction and an empty
            // vn.
            foreach (LicenseInformationPluginLicenseGen p in PluginLicenses)
            {
                if (p.RestrictVendor)
                {
                    if (isVendorRestrictSet)
                    {
                        if (vn == p.RestrictVendorText)
                        {
                            isVendorRestrictSet = false;
                        }
                    }
                    else
                    {
                        isVendorRestrictSet = true;
                        vn = p.RestrictVendorText;
                    }
                }
            }
            this.textBox_VendorName.Location = new System.Drawing.Point(94, 10);
            this.textBox_VendorName.Name = "textBox_VendorName";
            this.textBox_VendorName.Size = new System.Drawing.Size(93, 20);
            this.textBox_VendorName.TabIndex = 1;
            this.textBox_VendorName.Leave += new System.EventHandler(this.textBox_VendorName_Leave);
            // The text comes from the licence first and is replaced when a vendor restriction
            // applies. In that case the box is disabled, so it cannot take focus and its Leave
            // handler cannot copy the name, and the restricted name is written into the licence
            // directly instead.
            this.textBox_VendorName.Text = _lic.VendorName;
            if (isVendorRestrictSet)
            {
                this.textBox_VendorName.Text = vn;
                this.textBox_VendorName.Enabled = false;
                _lic.VendorName = vn;
            }
            // Validating keeps focus in the box while validateVendorName reports an error.
            // KeyPress filters the characters as they are typed.
            this.textBox_VendorName.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_VendorName_Validating);
            textBox_VendorName.KeyPress += new KeyPressEventHandler(this.VendorName_KeyPress);

            // 
            // numericUpDown_Device_ID
            //
            decimal DeviceIDForce=0;
            bool isDeviceIDSet=false;
            foreach (LicenseInformationPluginLicenseGen p in PluginLicenses)
            {
                if (p.RestrictDeviceID)
                {
                    if (isDeviceIDSet)
                    {
                        if (DeviceIDForce == p.DeviceID)
                        {
                            isDeviceIDSet = false;
                        }
                    }
                    else
                    {
                        isDeviceIDSet = true;
                        DeviceIDForce = p.DeviceID;
                        // A device-ID restriction also rules out the all-vendors option, both on
                        // the check box and in the licence.
                        checkBox_all_Vendors.Enabled = false;
                        checkBox_all_Vendors.Checked =false;
                        _lic.AllVendorNames = false;
                    }
                }
            }

            this.numericUpDown_Device_ID.Location = new System.Drawing.Point(94, 36);
            this.numericUpDown_Device_ID.Name = "numericUpDown_Device_ID";
            this.numericUpDown_Device_ID.Size = new System.Drawing.Size(93, 20);
            this.numericUpDown_Device_ID.TabIndex = 3;
            // The range 0 to uint.MaxValue matches the Convert.ToUInt32 in the ValueChanged
            // handler, so that conversion cannot overflow.
            this.numericUpDown_Device_ID.Maximum=uint.MaxValue;
            this.numericUpDown_Device_ID.Minimum=0x00;
            // The value is loaded before ValueChanged is attached, so loading it does not write
            // back into _lic. The same order is used for the other controls below.
            numericUpDown_Device_ID.Value = _lic.DeviceID;
            this.numericUpDown_Device_ID.ValueChanged += new System.EventHandler(this.numericUpDown_Device_ID_ValueChanged);
            // 
            // numericUpDown_AccessCode
            // 
            this.numericUpDown_AccessCode.Location = new System.Drawing.Point(94, 90);
            this.numericUpDown_AccessCode.Name = "numericUpDown_AccessCode";
            this.numericUpDown_AccessCode.Size = new System.Drawing.Size(178, 20);
            this.numericUpDown_AccessCode.TabIndex = 4;
            this.numericUpDown_AccessCode.Maximum=uint.MaxValue;
            this.numericUpDown_AccessCode.Minimum=0x00;
            numericUpDown_AccessCode.Value = _lic.AccessCode;
            // Hexadecimal only changes how the number is shown and typed, not the stored value.
            numericUpDown_AccessCode.Hexadecimal = true;
            this.numericUpDown_AccessCode.ValueChanged += new System.EventHandler(this.numericUpDown_AccessCode_ValueChanged);
            // 
            // checkBox_all_Devices
            // 
            this.checkBox_all_Devices.AutoSize = true;
            this.checkBox_all_Devices.Location = new System.Drawing.Point(205, 37);
            this.checkBox_all_Devices.Name = "checkBox_all_Devices";
            this.checkBox_all_Devices.Size = new System.Drawing.Size(78, 17);
            this.checkBox_all_Devices.TabIndex = 4;
            this.checkBox_all_Devices.Text = "all Devices";
            this.checkBox_all_Devices.UseVisualStyleBackColor = true;
            this.checkBox_all_Devices.Checked = _lic.all_devices;
            this.checkBox_all_Devices.CheckedChanged += new System.EventHandler(this.checkBox_all_Devices_check_changed);
            // 
            // checkBox_all_Vendors
            // 
            this.checkBox_all_Vendors.AutoSize = true;
            this.checkBox_all_Vendors.Location = new System.Drawing.Point(205, 11);
            this.checkBox_all_Vendors.Name = "checkBox_all_Vendors";
            this.checkBox_all_Vendors.Size = new System.Drawing.Size(78, 17);
            this.checkBox_all_Vendors.TabIndex = 4;
            this.checkBox_all_Vendors.Text = "all Vendors";
            this.checkBox_all_Vendors.UseVisualStyleBackColor = true;
            this.checkBox_all_Vendors.Checked = _lic.AllVendorNames;
            this.checkBox_all_Vendors.CheckedChanged += new System.EventHandler(this.checkBox_all_Vendors_check_changed);
            //Now enable/disable controls
            if (isDeviceIDSet)
            {
                // The forced ID overrides the loaded one. The handlers for these controls are
                // already attached, so these assignments also fire them, and the explicit writes
                // to _lic store the same values. Example: one plugin restricting the ID to 42
                // leaves the ID box locked at 42, with all devices and all vendors off.
                checkBox_all_Devices.Checked=false;
                checkBox_all_Devices.Enabled=false;
                numericUpDown_Device_ID.Value=DeviceIDForce;
                numericUpDown_Device_ID.Enabled=false;
                _lic.DeviceID=Convert.ToUInt32(DeviceIDForce);
                _lic.all_devices=false;
                checkBox_all_Vendors.Enabled = false;
                checkBox_all_Vendors.Checked = false;
                _lic.AllVendorNames = false;
            }

            // 
            // comboBox_AccessLevel
            // 
            this.comboBox_AccessLevel.FormattingEnabled = true;
            this.comboBox_AccessLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_AccessLevel.Location = new System.Drawing.Point(94, 63);
            this.comboBox_AccessLevel.Name = "comboBox_AccessLevel";
            this.comboBox_AccessLevel.Size = new System.Drawing.Size(178, 21);
            this.comboBox_AccessLevel.TabIndex = 5;
            //
            byte MaxAccessLevelDevice = 0;
            // The top level offered is the highest CPU-ID, password or without-both level across
            // all plugins; the USB-stick level is not considered. Example: plugins with levels
            // (2,1,0) and (0,3,1) give 3, so None, Viewer, User and Professional are listed.
            foreach (LicenseInformationPluginLicenseGen p in PluginLicenses)
            {
                if (p.MaxUserLevelCPUID > MaxAccessLevelDevice)
                {
                    MaxAccessLevelDevice = (byte)(p.MaxUserLevelCPUID);
                }
                if (p.MaxUserLevelPassword > MaxAccessLevelDevice)
                {
                    MaxAccessLevelDevice = (byte)(p.MaxUserLevelPassword);
                }
                if (p.MaxUserLevelWithout > MaxAccessLevelDevice)
                {
                    MaxAccessLevelDevice = (byte)(p.MaxUserLevelWithout);
                }
            }
            // Items are added in order from level 0 up to the computed maximum, so an item's index
            // equals its access level. With an empty plugin list only None is offered.
            this.comboBox_AccessLevel.Items.Clear();
            this.comboBox_AccessLevel.Items.Add("None");
            if (MaxAccessLevelDevice >= 1)
                this.comboBox_AccessLevel.Items.Add("Viewer");
            if (MaxAccessLevelDevice >= 2)
                this.comboBox_AccessLevel.Items.Add("User");
            if (MaxAccessLevelDevice >= 3)
                this.comboBox_AccessLevel.Items.Add("Professional");
            if (MaxAccessLevelDevice >= 4)
                this.comboBox_AccessLevel.Items.Add("Developer");
            // A stored level above the maximum leaves nothing selected, and the licence keeps its
            // old level until the user picks one.
            if (_lic.AccessLevel <= MaxAccessLevelDevice)
            {
                comboBox_AccessLevel.SelectedIndex = _lic.AccessLevel;
            }
            this.comboBox_AccessLevel.SelectedIndexChanged += new System.EventHandler(this.comboBox_AccessLevel_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 66);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(74, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Access Level:";

            panel.Controls.Add(this.label1);
            panel.Controls.Add(this.textBox_VendorName);
            panel.Controls.Add(this.label3);
            panel.Controls.Add(this.comboBox_AccessLevel);
            panel.Controls.Add(this.checkBox_all_Devices);
            panel.Controls.Add(this.numericUpDown_Device_ID);
            panel.Controls.Add(this.label2);
            panel.Controls.Add(this.numericUpDown_AccessCode);
            panel.Controls.Add(this.label4);
            panel.Controls.Add(this.checkBox_all_Vendors);

            //Error Provider
            errProvider1.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            errProvider1.SetIconAlignment(textBox_VendorName, ErrorIconAlignment.MiddleRight);
            errProvider1.SetIconPadding(textBox_VendorName, 2);
            // Runs once here so the error icon appears at once if the loaded name is too short.
            validateVendorName();
        }
        #region Events and Changers
        /// <summary>
        /// In WinForms, Leave runs before Validating, so the licence already holds the typed name
        /// even when validation then refuses to let focus go.
        /// </summary>
        private void textBox_VendorName_Leave(object sender, EventArgs e)
        {
            _lic.VendorName = textBox_VendorName.Text;
            validateVendorName();
        }
        /// <summary>
        /// Fires on user edits and also on the forced-ID assignment in the dialog method.
        /// </summary>
        private void numericUpDown_Device_ID_ValueChanged(object sender, EventArgs e)
        {
            _lic.DeviceID = Convert.ToUInt32( numericUpDown_Device_ID.Value);
        }
        private void numericUpDown_AccessCode_ValueChanged(object sender, EventArgs e)
        {
            _lic.AccessCode = Convert.ToUInt32(numericUpDown_AccessCode.Value);
        }
        /// <summary>
        /// The index is stored as the level because the items run from None = 0 upward.
        /// </summary>
        private void comboBox_AccessLevel_SelectedIndexChanged(object sender, EventArgs e)
        {
            _lic.AccessLevel = (byte)comboBox_AccessLevel.SelectedIndex;
        }
        private void checkBox_all_Devices_check_changed(object sender, EventArgs e)
        {
            _lic.all_devices = checkBox_all_Devices.Checked;
        }
        /// <summary>
        /// Rechecks the name because a checked all-vendors box makes a short or empty name
        /// acceptable.
        /// </summary>
        private void checkBox_all_Vendors_check_changed(object sender, EventArgs e)
        {
            _lic.AllVendorNames = checkBox_all_Vendors.Checked;
            validateVendorName();
        }
        #endregion Events and Changers

        /// <summary>
        /// Unlike the base version, the name gets no "Plugin: " prefix and no plugin name is set;
        /// ToString below likewise returns the bare name.
        /// </summary>
        public override LicenseCode newLicense()
        {
            return new DeviceLicenseCode()
            {
                Name = _name
            };
        }
        public override string ToString()
        {
            return _name;
        }


        /// <summary>
        /// Returns true when there is an error, so the result can be assigned straight to
        /// CancelEventArgs.Cancel. Example: "AB" with all vendors unchecked gives an error and
        /// true; the same "AB" with all vendors checked clears the icon and gives false.
        /// </summary>
        private bool validateVendorName()
        {
            if (textBox_VendorName.Text.Length > 2 || checkBox_all_Vendors.Checked)
            {
                errProvider1.SetError(textBox_VendorName, string.Empty);
                return false;
            }
            else
            {
                errProvider1.SetError(textBox_VendorName, "Vendor-Name must be set (Min. 3 Characters)");
                return true;
            }
        }
        private void textBox_VendorName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = validateVendorName();
        }
        /// <summary>
        /// Filters typed keys only: setting Handled to true drops the character.
        /// </summary>
        private void VendorName_KeyPress(object sender, KeyPressEventArgs e)
        {
            const string allowedChars="ABCDEFGHIJKLMNOPQRSTUVWXYZ abcdefghijklmnopqrstuvwxyz_0123456789_-/.:,;";
            // Backspace must be let through explicitly because it is not in the allowed list;
            // every other character missing from the list is dropped.
            if (e.KeyChar == 0x08)//Backspace
            {
                e.Handled=false;
                return;
            }
            // Example: 'A' is found and kept, while '#' gives -1 and is dropped.
            if (allowedChars.IndexOf(e.KeyChar.ToString()) < 0)
            {
                e.Handled = true;
                return;
            }


        }
    }
}
