/*
 * Edits the Lab's transport, CAN, update and help-language options. The constructor copies every
 * value from Properties.Settings.Default into its control. buttonOK_Click copies them back with
 * type conversions, saves them and closes with OK. Cancel closes without writing anything back, so
 * the stored settings stay untouched. InitializeComponent must run first, because it sets the
 * control maximums and the parity items that the loaded values are checked and matched against.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using Peak.Can.Basic;
using TALTEDEX.Interface;

namespace TALTEDEX.Lab
{
	/// <summary>
	/// Edits the Lab's settings: which transports are used and searched at startup, their
	/// timeouts, retries, ports and baud rates, the CAN adapter, the automatic finding and
	/// connecting of announcing devices, update checks and the help language. OK saves them.
	/// </summary>
	public class Settings : Form
	{
		private IContainer components = null;
		private GroupBox groupBoxUSB;
		private CheckBox checkBoxUseUSB;
		private CheckBox checkBoxStartupUSB;
		private GroupBox groupBoxSerial;
		private CheckBox checkBoxUseSerial;
		private CheckBox checkBoxStartupSerial;
		private TextBox textBoxSerialPorts;
		private Label label1;
		private NumericUpDown numericUpDownSerialBaudrate;
		private Label label2;
		private ComboBox comboBoxSerialParity;
		private Label label3;
		private NumericUpDown numericUpDownSerialTimeout;
		private Label label4;
		private NumericUpDown numericUpDownSerialRetry;
		private Label label5;
		private CheckBox checkBoxSerialBurst;
		private NumericUpDown numericUpDownSerialBurstBaudrate;
		private Label label6;
		private GroupBox groupBoxEthernet;
		private CheckBox checkBoxUseEthernet;
		private CheckBox checkBoxStartupEthernet;
		private NumericUpDown numericUpDownEthernetTimeout;
		private Label label7;
		private GroupBox groupBoxUDP;
		private CheckBox checkBoxUseUDP;
		private NumericUpDown numericUpDownUDPTimeout;
		private Label label8;
		private NumericUpDown numericUpDownUDPMaxRetries;
		private Label label9;
		private CheckBox checkBoxUDPAutoFind;
		private CheckBox checkBoxUDPAutoConnect;
		private CheckBox checkBoxUDPAutoReconnect;
		private GroupBox groupBoxCAN;
		private CheckBox checkBoxUseCAN;
		private CheckBox checkBoxStartupCAN;
		private ComboBox comboBoxCANBaudrate;
		private Label label10;
		private NumericUpDown numericUpDownCANHandle;
		private Label label11;
		private NumericUpDown numericUpDownCANTimeout;
		private Label label12;
		private NumericUpDown numericUpDownCANBroadcastID;
		private Label label13;
		private CheckBox checkBoxCANAutoFind;
		private CheckBox checkBoxCANAutoConnect;
		private GroupBox groupBoxGeneral;
		private CheckBox checkBoxUpdateChecks;
		private ComboBox comboBoxHelpLanguage;
		private Label label14;
		private Button buttonOK;
		private Button buttonCancel;

		public Settings()
		{
			InitializeComponent();
			checkBoxUseUSB.Checked = Properties.Settings.Default.UseUSB;
			checkBoxStartupUSB.Checked = Properties.Settings.Default.StartupUSB;
			checkBoxUseSerial.Checked = Properties.Settings.Default.UseSerial;
			checkBoxStartupSerial.Checked = Properties.Settings.Default.StartupSerial;
			// Setting NumericUpDown.Value outside Minimum (0 by default) to Maximum (set in
			// InitializeComponent) throws ArgumentOutOfRangeException. Every stored number must
			// therefore lie inside its control's range, for example 0 to 4000000 for a baud rate.
			numericUpDownSerialBaudrate.Value = Properties.Settings.Default.SerialBaudrate;
			// The match is by Equals against the five boxed Parity values added in
			// InitializeComponent.
			comboBoxSerialParity.SelectedItem = Properties.Settings.Default.serialParity;
			numericUpDownSerialTimeout.Value = Properties.Settings.Default.serialTimeout;
			numericUpDownSerialRetry.Value = Properties.Settings.Default.serialRetry;
			checkBoxSerialBurst.Checked = Properties.Settings.Default.SerialBurst;
			numericUpDownSerialBurstBaudrate.Value = Properties.Settings.Default.SerialBurstBaudrate;
			checkBoxUseEthernet.Checked = Properties.Settings.Default.UseEthernet;
			checkBoxStartupEthernet.Checked = Properties.Settings.Default.StartupEthernet;
			numericUpDownEthernetTimeout.Value = Properties.Settings.Default.Ethernet_timeout;
			checkBoxUseUDP.Checked = Properties.Settings.Default.useUDP;
			numericUpDownUDPTimeout.Value = Properties.Settings.Default.UDP_Timeout;
			numericUpDownUDPMaxRetries.Value = Properties.Settings.Default.UDP_MaxRetries;
			checkBoxUDPAutoFind.Checked = Properties.Settings.Default.UDPAutoFind;
			checkBoxUDPAutoConnect.Checked = Properties.Settings.Default.UDPAutoConnect;
			checkBoxUDPAutoReconnect.Checked = Properties.Settings.Default.UDPAutoReconnect;
			checkBoxUseCAN.Checked = Properties.Settings.Default.useCAN;
			checkBoxStartupCAN.Checked = Properties.Settings.Default.startupCAN;
			// The list holds the enum's names as strings, filled at runtime. The selection on the
			// next line compares the stored value's ToString name, and buttonOK_Click parses the
			// chosen name back.
			comboBoxCANBaudrate.Items.AddRange(Enum.GetNames(typeof(TPCANBaudrate)));
			comboBoxCANBaudrate.SelectedItem = Properties.Settings.Default.CANBaudrate.ToString();
			// The control shows hex, so a stored handle of 81 is displayed as 51.
			numericUpDownCANHandle.Value = Properties.Settings.Default.CANHandle;
			numericUpDownCANTimeout.Value = Properties.Settings.Default.CANTimeout;
			numericUpDownCANBroadcastID.Value = Properties.Settings.Default.CANBroadcastID;
			checkBoxCANAutoFind.Checked = Properties.Settings.Default.CANAutoFind;
			checkBoxCANAutoConnect.Checked = Properties.Settings.Default.CANAutoConnect;
			checkBoxUpdateChecks.Checked = Properties.Settings.Default.UpdateChecks;
			// The items must be added before selecting, or the current language would find nothing
			// to match.
			comboBoxHelpLanguage.Items.AddRange(OnlineHelp.AvailabeLanguages);
			comboBoxHelpLanguage.SelectedItem = OnlineHelp.Language;
			// The stored port collection is shown comma-joined. For example, COM1 and COM3 become
			// "COM1,COM3".
			textBoxSerialPorts.Text = String.Join(",", Properties.Settings.Default.SelectedSerialPorts.Cast<string>());
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// Mirrors the constructor field by field. Any setting added there needs its write-back
			// here.
			Properties.Settings.Default.UseUSB = checkBoxUseUSB.Checked;
			Properties.Settings.Default.StartupUSB = checkBoxStartupUSB.Checked;
			Properties.Settings.Default.UseSerial = checkBoxUseSerial.Checked;
			Properties.Settings.Default.StartupSerial = checkBoxStartupSerial.Checked;
			Properties.Settings.Default.SerialBaudrate = (int)numericUpDownSerialBaudrate.Value;
			Properties.Settings.Default.serialParity = (Parity)comboBoxSerialParity.SelectedItem;
			Properties.Settings.Default.serialTimeout = numericUpDownSerialTimeout.Value;
			Properties.Settings.Default.serialRetry = numericUpDownSerialRetry.Value;
			Properties.Settings.Default.SerialBurst = checkBoxSerialBurst.Checked;
			Properties.Settings.Default.SerialBurstBaudrate = (int)numericUpDownSerialBurstBaudrate.Value;
			Properties.Settings.Default.UseEthernet = checkBoxUseEthernet.Checked;
			Properties.Settings.Default.StartupEthernet = checkBoxStartupEthernet.Checked;
			Properties.Settings.Default.Ethernet_timeout = numericUpDownEthernetTimeout.Value;
			Properties.Settings.Default.useUDP = checkBoxUseUDP.Checked;
			Properties.Settings.Default.UDP_Timeout = (int)numericUpDownUDPTimeout.Value;
			Properties.Settings.Default.UDP_MaxRetries = (int)numericUpDownUDPMaxRetries.Value;
			Properties.Settings.Default.UDPAutoFind = checkBoxUDPAutoFind.Checked;
			Properties.Settings.Default.UDPAutoConnect = checkBoxUDPAutoConnect.Checked;
			Properties.Settings.Default.UDPAutoReconnect = checkBoxUDPAutoReconnect.Checked;
			Properties.Settings.Default.useCAN = checkBoxUseCAN.Checked;
			Properties.Settings.Default.startupCAN = checkBoxStartupCAN.Checked;
			Properties.Settings.Default.CANBaudrate = (TPCANBaudrate)Enum.Parse(typeof(TPCANBaudrate), (string)comboBoxCANBaudrate.SelectedItem);
			// The byte cast cannot overflow, because the control's maximum is 255.
			Properties.Settings.Default.CANHandle = (byte)numericUpDownCANHandle.Value;
			Properties.Settings.Default.CANTimeout = (int)numericUpDownCANTimeout.Value;
			// The value is entered in hex and limited to 0..2047 by the control's maximum.
			Properties.Settings.Default.CANBroadcastID = (int)numericUpDownCANBroadcastID.Value;
			Properties.Settings.Default.CANAutoFind = checkBoxCANAutoFind.Checked;
			Properties.Settings.Default.CANAutoConnect = checkBoxCANAutoConnect.Checked;
			Properties.Settings.Default.UpdateChecks = checkBoxUpdateChecks.Checked;
			// With no language selected, the current help language is left as it is.
			if (comboBoxHelpLanguage.SelectedItem != null)
				OnlineHelp.Language = (string)comboBoxHelpLanguage.SelectedItem;
			StringCollection ports = new StringCollection();
			// Splits on commas, semicolons or spaces and drops empty pieces. "COM1; COM3" gives
			// COM1 and COM3, while blank text gives an empty collection. The new collection
			// replaces the old one entirely.
			foreach (string port in textBoxSerialPorts.Text.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				ports.Add(port);
			}
			Properties.Settings.Default.SelectedSerialPorts = ports;
			// Until Save runs, the changed values exist only in memory.
			Properties.Settings.Default.Save();
			// Setting DialogResult before Close lets a ShowDialog caller see OK and know the
			// settings changed.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			// Nothing was written to Properties.Settings.Default, so cancelling discards every
			// edit.
			DialogResult = DialogResult.Cancel;
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// BeginInit and EndInit on the NumericUpDown controls defer value checks until Minimum,
		/// Maximum and Hexadecimal are all set. The Maximum values set here are the ranges the
		/// constructor's assignments must respect.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBoxUSB = new GroupBox();
			this.checkBoxUseUSB = new CheckBox();
			this.checkBoxStartupUSB = new CheckBox();
			this.groupBoxSerial = new GroupBox();
			this.checkBoxUseSerial = new CheckBox();
			this.checkBoxStartupSerial = new CheckBox();
			this.textBoxSerialPorts = new TextBox();
			this.label1 = new Label();
			this.numericUpDownSerialBaudrate = new NumericUpDown();
			this.label2 = new Label();
			this.comboBoxSerialParity = new ComboBox();
			this.label3 = new Label();
			this.numericUpDownSerialTimeout = new NumericUpDown();
			this.label4 = new Label();
			this.numericUpDownSerialRetry = new NumericUpDown();
			this.label5 = new Label();
			this.checkBoxSerialBurst = new CheckBox();
			this.numericUpDownSerialBurstBaudrate = new NumericUpDown();
			this.label6 = new Label();
			this.groupBoxEthernet = new GroupBox();
			this.checkBoxUseEthernet = new CheckBox();
			this.checkBoxStartupEthernet = new CheckBox();
			this.numericUpDownEthernetTimeout = new NumericUpDown();
			this.label7 = new Label();
			this.groupBoxUDP = new GroupBox();
			this.checkBoxUseUDP = new CheckBox();
			this.numericUpDownUDPTimeout = new NumericUpDown();
			this.label8 = new Label();
			this.numericUpDownUDPMaxRetries = new NumericUpDown();
			this.label9 = new Label();
			this.checkBoxUDPAutoFind = new CheckBox();
			this.checkBoxUDPAutoConnect = new CheckBox();
			this.checkBoxUDPAutoReconnect = new CheckBox();
			this.groupBoxCAN = new GroupBox();
			this.checkBoxUseCAN = new CheckBox();
			this.checkBoxStartupCAN = new CheckBox();
			this.comboBoxCANBaudrate = new ComboBox();
			this.label10 = new Label();
			this.numericUpDownCANHandle = new NumericUpDown();
			this.label11 = new Label();
			this.numericUpDownCANTimeout = new NumericUpDown();
			this.label12 = new Label();
			this.numericUpDownCANBroadcastID = new NumericUpDown();
			this.label13 = new Label();
			this.checkBoxCANAutoFind = new CheckBox();
			this.checkBoxCANAutoConnect = new CheckBox();
			this.groupBoxGeneral = new GroupBox();
			this.checkBoxUpdateChecks = new CheckBox();
			this.comboBoxHelpLanguage = new ComboBox();
			this.label14 = new Label();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			((ISupportInitialize)(this.numericUpDownSerialBaudrate)).BeginInit();
			((ISupportInitialize)(this.numericUpDownSerialTimeout)).BeginInit();
			((ISupportInitialize)(this.numericUpDownSerialRetry)).BeginInit();
			((ISupportInitialize)(this.numericUpDownSerialBurstBaudrate)).BeginInit();
			((ISupportInitialize)(this.numericUpDownEthernetTimeout)).BeginInit();
			((ISupportInitialize)(this.numericUpDownUDPTimeout)).BeginInit();
			((ISupportInitialize)(this.numericUpDownUDPMaxRetries)).BeginInit();
			((ISupportInitialize)(this.numericUpDownCANHandle)).BeginInit();
			((ISupportInitialize)(this.numericUpDownCANTimeout)).BeginInit();
			((ISupportInitialize)(this.numericUpDownCANBroadcastID)).BeginInit();
			this.groupBoxUSB.SuspendLayout();
			this.groupBoxSerial.SuspendLayout();
			this.groupBoxEthernet.SuspendLayout();
			this.groupBoxUDP.SuspendLayout();
			this.groupBoxCAN.SuspendLayout();
			this.groupBoxGeneral.SuspendLayout();
			this.SuspendLayout();
			//
			// checkBoxUseUSB
			//
			this.checkBoxUseUSB.AutoSize = true;
			this.checkBoxUseUSB.Location = new Point(10, 20);
			this.checkBoxUseUSB.Name = "checkBoxUseUSB";
			this.checkBoxUseUSB.Text = "Use USB";
			//
			// checkBoxStartupUSB
			//
			this.checkBoxStartupUSB.AutoSize = true;
			this.checkBoxStartupUSB.Location = new Point(10, 45);
			this.checkBoxStartupUSB.Name = "checkBoxStartupUSB";
			this.checkBoxStartupUSB.Text = "Search at startup";
			//
			// groupBoxUSB
			//
			this.groupBoxUSB.Controls.Add(this.checkBoxUseUSB);
			this.groupBoxUSB.Controls.Add(this.checkBoxStartupUSB);
			this.groupBoxUSB.Location = new Point(12, 12);
			this.groupBoxUSB.Name = "groupBoxUSB";
			this.groupBoxUSB.Size = new Size(260, 75);
			this.groupBoxUSB.Text = "USB";
			//
			// checkBoxUseSerial
			//
			this.checkBoxUseSerial.AutoSize = true;
			this.checkBoxUseSerial.Location = new Point(10, 20);
			this.checkBoxUseSerial.Name = "checkBoxUseSerial";
			this.checkBoxUseSerial.Text = "Use serial";
			//
			// checkBoxStartupSerial
			//
			this.checkBoxStartupSerial.AutoSize = true;
			this.checkBoxStartupSerial.Location = new Point(10, 45);
			this.checkBoxStartupSerial.Name = "checkBoxStartupSerial";
			this.checkBoxStartupSerial.Text = "Search at startup";
			//
			// label1
			//
			this.label1.AutoSize = true;
			this.label1.Location = new Point(10, 73);
			this.label1.Name = "label1";
			this.label1.Text = "Ports (comma separated)";
			//
			// textBoxSerialPorts
			//
			this.textBoxSerialPorts.Location = new Point(10, 90);
			this.textBoxSerialPorts.Name = "textBoxSerialPorts";
			this.textBoxSerialPorts.Size = new Size(240, 20);
			//
			// label2
			//
			this.label2.AutoSize = true;
			this.label2.Location = new Point(10, 119);
			this.label2.Name = "label2";
			this.label2.Text = "Baud rate";
			//
			// numericUpDownSerialBaudrate
			//
			this.numericUpDownSerialBaudrate.Location = new Point(150, 116);
			this.numericUpDownSerialBaudrate.Name = "numericUpDownSerialBaudrate";
			this.numericUpDownSerialBaudrate.Size = new Size(100, 20);
			this.numericUpDownSerialBaudrate.Maximum = new decimal(new int[] { 4000000, 0, 0, 0 });
			//
			// label3
			//
			this.label3.AutoSize = true;
			this.label3.Location = new Point(10, 145);
			this.label3.Name = "label3";
			this.label3.Text = "Parity";
			//
			// comboBoxSerialParity
			//
			this.comboBoxSerialParity.Location = new Point(150, 142);
			this.comboBoxSerialParity.Name = "comboBoxSerialParity";
			this.comboBoxSerialParity.Size = new Size(100, 20);
			this.comboBoxSerialParity.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxSerialParity.Items.AddRange(new object[] { Parity.None, Parity.Odd, Parity.Even, Parity.Mark, Parity.Space });
			//
			// label4
			//
			this.label4.AutoSize = true;
			this.label4.Location = new Point(10, 171);
			this.label4.Name = "label4";
			this.label4.Text = "Timeout [ms]";
			//
			// numericUpDownSerialTimeout
			//
			this.numericUpDownSerialTimeout.Location = new Point(150, 168);
			this.numericUpDownSerialTimeout.Name = "numericUpDownSerialTimeout";
			this.numericUpDownSerialTimeout.Size = new Size(100, 20);
			this.numericUpDownSerialTimeout.Maximum = new decimal(new int[] { 60000, 0, 0, 0 });
			//
			// label5
			//
			this.label5.AutoSize = true;
			this.label5.Location = new Point(10, 197);
			this.label5.Name = "label5";
			this.label5.Text = "Retries";
			//
			// numericUpDownSerialRetry
			//
			this.numericUpDownSerialRetry.Location = new Point(150, 194);
			this.numericUpDownSerialRetry.Name = "numericUpDownSerialRetry";
			this.numericUpDownSerialRetry.Size = new Size(100, 20);
			this.numericUpDownSerialRetry.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
			//
			// checkBoxSerialBurst
			//
			this.checkBoxSerialBurst.AutoSize = true;
			this.checkBoxSerialBurst.Location = new Point(10, 220);
			this.checkBoxSerialBurst.Name = "checkBoxSerialBurst";
			this.checkBoxSerialBurst.Text = "Burst mode";
			//
			// label6
			//
			this.label6.AutoSize = true;
			this.label6.Location = new Point(10, 248);
			this.label6.Name = "label6";
			this.label6.Text = "Burst baud rate";
			//
			// numericUpDownSerialBurstBaudrate
			//
			this.numericUpDownSerialBurstBaudrate.Location = new Point(150, 245);
			this.numericUpDownSerialBurstBaudrate.Name = "numericUpDownSerialBurstBaudrate";
			this.numericUpDownSerialBurstBaudrate.Size = new Size(100, 20);
			this.numericUpDownSerialBurstBaudrate.Maximum = new decimal(new int[] { 4000000, 0, 0, 0 });
			//
			// groupBoxSerial
			//
			this.groupBoxSerial.Controls.Add(this.checkBoxUseSerial);
			this.groupBoxSerial.Controls.Add(this.checkBoxStartupSerial);
			this.groupBoxSerial.Controls.Add(this.label1);
			this.groupBoxSerial.Controls.Add(this.textBoxSerialPorts);
			this.groupBoxSerial.Controls.Add(this.label2);
			this.groupBoxSerial.Controls.Add(this.numericUpDownSerialBaudrate);
			this.groupBoxSerial.Controls.Add(this.label3);
			this.groupBoxSerial.Controls.Add(this.comboBoxSerialParity);
			this.groupBoxSerial.Controls.Add(this.label4);
			this.groupBoxSerial.Controls.Add(this.numericUpDownSerialTimeout);
			this.groupBoxSerial.Controls.Add(this.label5);
			this.groupBoxSerial.Controls.Add(this.numericUpDownSerialRetry);
			this.groupBoxSerial.Controls.Add(this.checkBoxSerialBurst);
			this.groupBoxSerial.Controls.Add(this.label6);
			this.groupBoxSerial.Controls.Add(this.numericUpDownSerialBurstBaudrate);
			this.groupBoxSerial.Location = new Point(12, 93);
			this.groupBoxSerial.Name = "groupBoxSerial";
			this.groupBoxSerial.Size = new Size(260, 285);
			this.groupBoxSerial.Text = "Serial";
			//
			// checkBoxUseEthernet
			//
			this.checkBoxUseEthernet.AutoSize = true;
			this.checkBoxUseEthernet.Location = new Point(10, 20);
			this.checkBoxUseEthernet.Name = "checkBoxUseEthernet";
			this.checkBoxUseEthernet.Text = "Use TCP";
			//
			// checkBoxStartupEthernet
			//
			this.checkBoxStartupEthernet.AutoSize = true;
			this.checkBoxStartupEthernet.Location = new Point(10, 45);
			this.checkBoxStartupEthernet.Name = "checkBoxStartupEthernet";
			this.checkBoxStartupEthernet.Text = "Search at startup";
			//
			// label7
			//
			this.label7.AutoSize = true;
			this.label7.Location = new Point(10, 73);
			this.label7.Name = "label7";
			this.label7.Text = "Timeout [ms]";
			//
			// numericUpDownEthernetTimeout
			//
			this.numericUpDownEthernetTimeout.Location = new Point(150, 70);
			this.numericUpDownEthernetTimeout.Name = "numericUpDownEthernetTimeout";
			this.numericUpDownEthernetTimeout.Size = new Size(100, 20);
			this.numericUpDownEthernetTimeout.Maximum = new decimal(new int[] { 60000, 0, 0, 0 });
			//
			// groupBoxEthernet
			//
			this.groupBoxEthernet.Controls.Add(this.checkBoxUseEthernet);
			this.groupBoxEthernet.Controls.Add(this.checkBoxStartupEthernet);
			this.groupBoxEthernet.Controls.Add(this.label7);
			this.groupBoxEthernet.Controls.Add(this.numericUpDownEthernetTimeout);
			this.groupBoxEthernet.Location = new Point(12, 384);
			this.groupBoxEthernet.Name = "groupBoxEthernet";
			this.groupBoxEthernet.Size = new Size(260, 100);
			this.groupBoxEthernet.Text = "TCP";
			//
			// checkBoxUseUDP
			//
			this.checkBoxUseUDP.AutoSize = true;
			this.checkBoxUseUDP.Location = new Point(10, 20);
			this.checkBoxUseUDP.Name = "checkBoxUseUDP";
			this.checkBoxUseUDP.Text = "Use UDP";
			//
			// label8
			//
			this.label8.AutoSize = true;
			this.label8.Location = new Point(10, 48);
			this.label8.Name = "label8";
			this.label8.Text = "Timeout [ms]";
			//
			// numericUpDownUDPTimeout
			//
			this.numericUpDownUDPTimeout.Location = new Point(150, 45);
			this.numericUpDownUDPTimeout.Name = "numericUpDownUDPTimeout";
			this.numericUpDownUDPTimeout.Size = new Size(100, 20);
			this.numericUpDownUDPTimeout.Maximum = new decimal(new int[] { 60000, 0, 0, 0 });
			//
			// label9
			//
			this.label9.AutoSize = true;
			this.label9.Location = new Point(10, 74);
			this.label9.Name = "label9";
			this.label9.Text = "Retries";
			//
			// numericUpDownUDPMaxRetries
			//
			this.numericUpDownUDPMaxRetries.Location = new Point(150, 71);
			this.numericUpDownUDPMaxRetries.Name = "numericUpDownUDPMaxRetries";
			this.numericUpDownUDPMaxRetries.Size = new Size(100, 20);
			this.numericUpDownUDPMaxRetries.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
			//
			// checkBoxUDPAutoFind
			//
			this.checkBoxUDPAutoFind.AutoSize = true;
			this.checkBoxUDPAutoFind.Location = new Point(10, 97);
			this.checkBoxUDPAutoFind.Name = "checkBoxUDPAutoFind";
			this.checkBoxUDPAutoFind.Text = "Add announcing devices to the list";
			//
			// checkBoxUDPAutoConnect
			//
			this.checkBoxUDPAutoConnect.AutoSize = true;
			this.checkBoxUDPAutoConnect.Location = new Point(10, 122);
			this.checkBoxUDPAutoConnect.Name = "checkBoxUDPAutoConnect";
			this.checkBoxUDPAutoConnect.Text = "Connect announcing devices";
			//
			// checkBoxUDPAutoReconnect
			//
			this.checkBoxUDPAutoReconnect.AutoSize = true;
			this.checkBoxUDPAutoReconnect.Location = new Point(10, 147);
			this.checkBoxUDPAutoReconnect.Name = "checkBoxUDPAutoReconnect";
			this.checkBoxUDPAutoReconnect.Text = "Reconnect selected devices";
			//
			// groupBoxUDP
			//
			this.groupBoxUDP.Controls.Add(this.checkBoxUseUDP);
			this.groupBoxUDP.Controls.Add(this.label8);
			this.groupBoxUDP.Controls.Add(this.numericUpDownUDPTimeout);
			this.groupBoxUDP.Controls.Add(this.label9);
			this.groupBoxUDP.Controls.Add(this.numericUpDownUDPMaxRetries);
			this.groupBoxUDP.Controls.Add(this.checkBoxUDPAutoFind);
			this.groupBoxUDP.Controls.Add(this.checkBoxUDPAutoConnect);
			this.groupBoxUDP.Controls.Add(this.checkBoxUDPAutoReconnect);
			this.groupBoxUDP.Location = new Point(284, 12);
			this.groupBoxUDP.Name = "groupBoxUDP";
			this.groupBoxUDP.Size = new Size(260, 185);
			this.groupBoxUDP.Text = "UDP";
			//
			// checkBoxUseCAN
			//
			this.checkBoxUseCAN.AutoSize = true;
			this.checkBoxUseCAN.Location = new Point(10, 20);
			this.checkBoxUseCAN.Name = "checkBoxUseCAN";
			this.checkBoxUseCAN.Text = "Use CAN";
			//
			// checkBoxStartupCAN
			//
			this.checkBoxStartupCAN.AutoSize = true;
			this.checkBoxStartupCAN.Location = new Point(10, 45);
			this.checkBoxStartupCAN.Name = "checkBoxStartupCAN";
			this.checkBoxStartupCAN.Text = "Search at startup";
			//
			// label10
			//
			this.label10.AutoSize = true;
			this.label10.Location = new Point(10, 73);
			this.label10.Name = "label10";
			this.label10.Text = "Baud rate";
			//
			// comboBoxCANBaudrate
			//
			this.comboBoxCANBaudrate.Location = new Point(150, 70);
			this.comboBoxCANBaudrate.Name = "comboBoxCANBaudrate";
			this.comboBoxCANBaudrate.Size = new Size(100, 20);
			this.comboBoxCANBaudrate.DropDownStyle = ComboBoxStyle.DropDownList;
			//
			// label11
			//
			this.label11.AutoSize = true;
			this.label11.Location = new Point(10, 99);
			this.label11.Name = "label11";
			this.label11.Text = "Channel handle";
			//
			// numericUpDownCANHandle
			//
			this.numericUpDownCANHandle.Location = new Point(150, 96);
			this.numericUpDownCANHandle.Name = "numericUpDownCANHandle";
			this.numericUpDownCANHandle.Size = new Size(100, 20);
			this.numericUpDownCANHandle.Hexadecimal = true;
			this.numericUpDownCANHandle.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
			//
			// label12
			//
			this.label12.AutoSize = true;
			this.label12.Location = new Point(10, 125);
			this.label12.Name = "label12";
			this.label12.Text = "Timeout [ms]";
			//
			// numericUpDownCANTimeout
			//
			this.numericUpDownCANTimeout.Location = new Point(150, 122);
			this.numericUpDownCANTimeout.Name = "numericUpDownCANTimeout";
			this.numericUpDownCANTimeout.Size = new Size(100, 20);
			this.numericUpDownCANTimeout.Maximum = new decimal(new int[] { 60000, 0, 0, 0 });
			//
			// label13
			//
			this.label13.AutoSize = true;
			this.label13.Location = new Point(10, 151);
			this.label13.Name = "label13";
			this.label13.Text = "Broadcast ID";
			//
			// numericUpDownCANBroadcastID
			//
			this.numericUpDownCANBroadcastID.Location = new Point(150, 148);
			this.numericUpDownCANBroadcastID.Name = "numericUpDownCANBroadcastID";
			this.numericUpDownCANBroadcastID.Size = new Size(100, 20);
			this.numericUpDownCANBroadcastID.Hexadecimal = true;
			this.numericUpDownCANBroadcastID.Maximum = new decimal(new int[] { 2047, 0, 0, 0 });
			//
			// checkBoxCANAutoFind
			//
			this.checkBoxCANAutoFind.AutoSize = true;
			this.checkBoxCANAutoFind.Location = new Point(10, 174);
			this.checkBoxCANAutoFind.Name = "checkBoxCANAutoFind";
			this.checkBoxCANAutoFind.Text = "Add announcing devices to the list";
			//
			// checkBoxCANAutoConnect
			//
			this.checkBoxCANAutoConnect.AutoSize = true;
			this.checkBoxCANAutoConnect.Location = new Point(10, 199);
			this.checkBoxCANAutoConnect.Name = "checkBoxCANAutoConnect";
			this.checkBoxCANAutoConnect.Text = "Connect announcing devices";
			//
			// groupBoxCAN
			//
			this.groupBoxCAN.Controls.Add(this.checkBoxUseCAN);
			this.groupBoxCAN.Controls.Add(this.checkBoxStartupCAN);
			this.groupBoxCAN.Controls.Add(this.label10);
			this.groupBoxCAN.Controls.Add(this.comboBoxCANBaudrate);
			this.groupBoxCAN.Controls.Add(this.label11);
			this.groupBoxCAN.Controls.Add(this.numericUpDownCANHandle);
			this.groupBoxCAN.Controls.Add(this.label12);
			this.groupBoxCAN.Controls.Add(this.numericUpDownCANTimeout);
			this.groupBoxCAN.Controls.Add(this.label13);
			this.groupBoxCAN.Controls.Add(this.numericUpDownCANBroadcastID);
			this.groupBoxCAN.Controls.Add(this.checkBoxCANAutoFind);
			this.groupBoxCAN.Controls.Add(this.checkBoxCANAutoConnect);
			this.groupBoxCAN.Location = new Point(284, 203);
			this.groupBoxCAN.Name = "groupBoxCAN";
			this.groupBoxCAN.Size = new Size(260, 235);
			this.groupBoxCAN.Text = "CAN";
			//
			// checkBoxUpdateChecks
			//
			this.checkBoxUpdateChecks.AutoSize = true;
			this.checkBoxUpdateChecks.Location = new Point(10, 20);
			this.checkBoxUpdateChecks.Name = "checkBoxUpdateChecks";
			this.checkBoxUpdateChecks.Text = "Check for updates";
			//
			// label14
			//
			this.label14.AutoSize = true;
			this.label14.Location = new Point(10, 48);
			this.label14.Name = "label14";
			this.label14.Text = "Help language";
			//
			// comboBoxHelpLanguage
			//
			this.comboBoxHelpLanguage.Location = new Point(150, 45);
			this.comboBoxHelpLanguage.Name = "comboBoxHelpLanguage";
			this.comboBoxHelpLanguage.Size = new Size(100, 20);
			this.comboBoxHelpLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
			//
			// groupBoxGeneral
			//
			this.groupBoxGeneral.Controls.Add(this.checkBoxUpdateChecks);
			this.groupBoxGeneral.Controls.Add(this.label14);
			this.groupBoxGeneral.Controls.Add(this.comboBoxHelpLanguage);
			this.groupBoxGeneral.Location = new Point(284, 444);
			this.groupBoxGeneral.Name = "groupBoxGeneral";
			this.groupBoxGeneral.Size = new Size(260, 75);
			this.groupBoxGeneral.Text = "General";
			//
			// buttonOK
			//
			this.buttonOK.Location = new Point(388, 530);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Text = "&OK";
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			//
			// buttonCancel
			//
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(469, 530);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.Text = "&Cancel";
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			//
			// Settings
			//
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(556, 565);
			this.Controls.Add(this.groupBoxUSB);
			this.Controls.Add(this.groupBoxSerial);
			this.Controls.Add(this.groupBoxEthernet);
			this.Controls.Add(this.groupBoxUDP);
			this.Controls.Add(this.groupBoxCAN);
			this.Controls.Add(this.groupBoxGeneral);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Settings";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Settings";
			((ISupportInitialize)(this.numericUpDownSerialBaudrate)).EndInit();
			((ISupportInitialize)(this.numericUpDownSerialTimeout)).EndInit();
			((ISupportInitialize)(this.numericUpDownSerialRetry)).EndInit();
			((ISupportInitialize)(this.numericUpDownSerialBurstBaudrate)).EndInit();
			((ISupportInitialize)(this.numericUpDownEthernetTimeout)).EndInit();
			((ISupportInitialize)(this.numericUpDownUDPTimeout)).EndInit();
			((ISupportInitialize)(this.numericUpDownUDPMaxRetries)).EndInit();
			((ISupportInitialize)(this.numericUpDownCANHandle)).EndInit();
			((ISupportInitialize)(this.numericUpDownCANTimeout)).EndInit();
			((ISupportInitialize)(this.numericUpDownCANBroadcastID)).EndInit();
			this.groupBoxUSB.ResumeLayout(false);
			this.groupBoxUSB.PerformLayout();
			this.groupBoxSerial.ResumeLayout(false);
			this.groupBoxSerial.PerformLayout();
			this.groupBoxEthernet.ResumeLayout(false);
			this.groupBoxEthernet.PerformLayout();
			this.groupBoxUDP.ResumeLayout(false);
			this.groupBoxUDP.PerformLayout();
			this.groupBoxCAN.ResumeLayout(false);
			this.groupBoxCAN.PerformLayout();
			this.groupBoxGeneral.ResumeLayout(false);
			this.groupBoxGeneral.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
