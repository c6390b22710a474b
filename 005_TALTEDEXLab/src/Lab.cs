/*
 * Runs a borderless, always-on-top toolbar window that loads plugin assemblies from the program
 * folder, reads license files, finds devices over USB, serial, TCP, UDP, CAN or files, and lists
 * the found devices in a drop-down. The constructor restores the settings, loads the plugins and
 * licenses and builds the toolbar, and the Shown handler then sets up the interfaces and runs the
 * lookups enabled for startup. The shared parameter interface reports found, lost and reconnected
 * devices, and the handlers marshal those reports to the UI thread to update the drop-down and the
 * alert parameters. Plugins report back through PlugInNotificationEvent, which can start file
 * lookups, UDP or CAN auto-connects, or the parameter editor. After each background read, the
 * alert parameters being watched are checked and any new device messages are shown in message
 * boxes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Threading;
using TALTEDEX.PlugIn;
using TALTEDEX.Interface;
using TALTEDEX.Interface.Forms;
using System.Management;
using TALTEDEX.Parametereditor;
using System.Security.Cryptography;
using AutoUpdaterDotNET;
using System.Runtime.InteropServices;

using log4net;
using log4net.Config;

namespace TALTEDEX.Lab
{
	/// <summary>
	/// Main toolbar form; it owns the single parameter interface that every lookup, plugin and
	/// alert check shares.
	/// </summary>
	public class Lab : Form
	{
		/// <summary>
		/// Logger for this class, named after the declaring type; it records serial and CAN lookup
		/// failures.
		/// </summary>
		public static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Shared parameter interface; it holds the device list and the licenses and does all
		/// device communication.
		/// </summary>
		TALTEDEXParaInterface ParaInterface;
		/// <summary>
		/// Loaded plugins; besides the plugin buttons, the count of entries sets the form width.
		/// </summary>
		AvailablePlugins colAvailablePlugins;
		/// <summary>
		/// Click handler attached to every plugin button, which starts or brings to front the
		/// plugin named by the button.
		/// </summary>
		private EventHandler OnPlugInClickEventHandler;
		/// <summary>
		/// Machine code from GetSystemCode, computed once; it is used for each license read and is
		/// shown in the About box.
		/// </summary>
		private uint ActualSystemCode;

		/// <summary>
		/// Drop-down button whose text shows the device count, such as "1 Device" or "3 Devices".
		/// </summary>
		private ToolStripDropDownButton DevicesDropDownButton;
		/// <summary>
		/// One label per device; the label's Tag holds the Device, and the lost-device handler
		/// matches on that Tag.
		/// </summary>
		private ToolStripDropDown DevicesDropDown;

		/// <summary>
		/// Window message for a left mouse press in the non-client area; sent with HT_CAPTION it
		/// lets a drag on the grip move the borderless form.
		/// </summary>
		public const int WM_NCLBUTTONDOWN = 0xA1;
		public const int HT_CAPTION = 0x2;

		[DllImportAttribute("user32.dll")]
		public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
		[DllImportAttribute("user32.dll")]
		public static extern bool ReleaseCapture();

		/// <summary>
		/// UDP address settings; the UDP lookup dialog edits them by ref, and UDP notifications
		/// read and extend them under a lock.
		/// </summary>
		private DeviceIpAdrBoxSettings EthernetSettings = new DeviceIpAdrBoxSettings();
		/// <summary>
		/// CAN address settings, edited by ref in the CAN dialog and extended under a lock when a
		/// CAN device reports itself.
		/// </summary>
		private DeviceCANAdrBoxSettings CANSettings = new DeviceCANAdrBoxSettings();
		/// <summary>
		/// Completion callback that is posted back through each CAN search's AsyncOperation.
		/// </summary>
		private SendOrPostCallback CANonCompletedDelegate;
		/// <summary>
		/// CAN addresses that have a background search in progress, so that repeated notifications
		/// for the same address start only one search; it is created on first use.
		/// </summary>
		private List<ushort> CANLookForDeviceActiveList;
		/// <summary>
		/// Signature of the CAN search worker, so that it can be started on the thread pool through
		/// BeginInvoke.
		/// </summary>
		private delegate void CANWorkerEventHandler(ushort DeviceAddress, DeviceLicenseList licenses, int timeout, AsyncOperation asyncOp);
		/// <summary>
		/// Lets the device event handlers re-invoke themselves on the UI thread with the same
		/// arguments.
		/// </summary>
		private delegate void InvokeEventDelegate(object sender, EventArgs arg);
		private delegate void VoidInvoke();

		private IContainer components;
		private ToolStrip ToolStripMain;
		private ToolStripButton ToolStripButtonSettings;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripButton toolStripButtonAbout;
		private ToolStripButton toolStripButtonLookFor;
		private ToolStripLabel toolStripGrip;

		/// <summary>
		/// The order of steps matters: plugins must be loaded before the licenses are attached to
		/// them and before the width is set from their count.
		/// </summary>
		public Lab()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.ParaInterface = new TALTEDEXParaInterface();
			colAvailablePlugins = new AvailablePlugins();
			ActualSystemCode = GetSystemCode();
			// A settings upgrade runs once, which carries values over from an earlier settings
			// store; clearing the flag and saving stops it from running again.
			if(Properties.Settings.Default.needSettingsUpdate == true)
			{
				Properties.Settings.Default.Upgrade();
				Properties.Settings.Default.needSettingsUpdate = false;
				Properties.Settings.Default.Save();
			}
			// The parameter interface gets the interface enable flags before any lookup runs.
			this.ParaInterface._LabSettings = GetLabSettings();


			this.StartPosition = FormStartPosition.Manual;
			// The saved position is used only if it still overlaps the working area of some
			// screen; otherwise the toolbar is centred at the top of the primary screen, once its
			// width is set below.
			bool centred = false;
			if(Properties.Settings.Default.WindowPosition != Rectangle.Empty && IsVisibleOnAnyScreen(Properties.Settings.Default.WindowPosition))
			{
				Location = new Point(Properties.Settings.Default.WindowPosition.X, Properties.Settings.Default.WindowPosition.Y);
			}
			else
			{
				centred = true;
				Location = new Point(Screen.PrimaryScreen.Bounds.Width / 2, Screen.PrimaryScreen.Bounds.Top);
            }

			// The UDP settings are loaded into memory here, so that the UDP dialog and the UDP
			// notifications work on one shared object.
			EthernetSettings.defaultIP1 = Properties.Settings.Default.UDP_DefaultIP1;
			EthernetSettings.defaultIP2 = Properties.Settings.Default.UDP_DefaultIP2;
			EthernetSettings.defaultIP3 = Properties.Settings.Default.UDP_DefaultIP3;
			EthernetSettings.defaultIP4 = Properties.Settings.Default.UDP_DefaultIP4;
			EthernetSettings.defaultPort = Properties.Settings.Default.UDP_DefaultPort;
			EthernetSettings.ips = Properties.Settings.Default.UDP_IPs;
			EthernetSettings.selectedips = Properties.Settings.Default.UDP_selectedIPs;

			CANSettings.defaultAddress = Properties.Settings.Default.CANDefaultAddress;
			CANSettings.Addresses = Properties.Settings.Default.CANDevices;
			CANSettings.selectedAddresses = Properties.Settings.Default.CANSelectedDevices;

			// NotificationFromPlugin receives the notifications from plugins and interfaces, since
			// this event is handed to them.
			this.PlugInNotificationEvent += new EventHandler(this.NotificationFromPlugin);
			this.OnPlugInClickEventHandler += new EventHandler(this.OnPlugInClick);

			this.ToolStripButtonSettings.Click += new EventHandler(this.ToolStripButtonSettings_Click);

			// Every .dll file in the application's base folder is tried as a plugin.
			FindPlugins(AppDomain.CurrentDomain.BaseDirectory);

			// These folders are created two levels above the per-version local app-data path, so
			// every version shares them.
			if(!Directory.Exists(Application.LocalUserAppDataPath + @"\..\..\License"))
			{
				Directory.CreateDirectory(Application.LocalUserAppDataPath + @"\..\..\License");
			}
			if (!Directory.Exists(Application.LocalUserAppDataPath + @"\..\..\Logdata"))
			{
				Directory.CreateDirectory(Application.LocalUserAppDataPath + @"\..\..\Logdata");
			}
			if (!Directory.Exists(Application.LocalUserAppDataPath + @"\..\..\DeviceData"))
			{
				Directory.CreateDirectory(Application.LocalUserAppDataPath + @"\..\..\DeviceData");
			}
			// If a sibling version folder has licenses, each file missing from the shared License
			// folder is copied there, and existing files are kept. The old folder is then deleted,
			// and a failed delete is ignored.
			if (Directory.Exists(Application.LocalUserAppDataPath + @"\..\1.0.0.0\License"))
			{
				foreach (string file in Directory.GetFiles(Application.LocalUserAppDataPath + @"\..\1.0.0.0\License"))
				{
					String name = file.ToString();
					String dest = Application.LocalUserAppDataPath + @"\..\..\License\" + Path.GetFileName(name);
					if(!File.Exists(dest))
					{
						File.Copy(name, dest);
					}
				}
				try
				{
					Directory.Delete(Application.LocalUserAppDataPath + @"\..\1.0.0.0", true);
				}
				catch { }
			}
			// Licenses come from the shared folder and from two fixed-named License folders at the
			// root of each drive, where they exist.
			ReadLicenseFiles(Application.LocalUserAppDataPath + @"\..\..\License\");
			foreach(DriveInfo drive in DriveInfo.GetDrives())
			{
				String ps = drive.RootDirectory.FullName;
				String folder = ps + @"Teltevan\License";
				if (Directory.Exists(folder))
				{
					ReadLicenseFiles(folder);
				}
				folder = drive.RootDirectory.FullName + @"Allanix\License";
				if(Directory.Exists(folder))
				{
					ReadLicenseFiles(folder);
				}
			}
			// Only licenses whose type is exactly PluginLicenseCode are attached, each to every
			// loaded plugin whose Name equals the license's plugin name.
			foreach(TALTEDEX.Interface.LicenseCode license in ParaInterface.Licenses.LicenseCodes)
			{
				if(license.GetType() == typeof(PluginLicenseCode))
				{
					PluginLicenseCode hilf = (PluginLicenseCode)license;
					foreach(AvailablePlugin plugin in colAvailablePlugins)
					{
						if(plugin.Instance.Name == hilf.pluginName)
						{
							plugin.Instance.Licenses.Add(hilf);
						}
					}
				}
			}
			
			ToolStripMain.Dock = DockStyle.Fill;

			//Device Menu
			ToolStripSeparator trennlinie = new ToolStripSeparator();

			// The text starts at zero and is rewritten from the device count on each found, lost
			// or reconnect event.
			DevicesDropDownButton = new ToolStripDropDownButton("0 Devices");
			DevicesDropDownButton.ForeColor = Color.White;
			DevicesDropDown = new ToolStripDropDown();
			DevicesDropDownButton.DropDown = DevicesDropDown;

			// Quit Button
			ToolStripButton Button_Quit = new ToolStripButton("Quit");
			Button_Quit.DisplayStyle = ToolStripItemDisplayStyle.Image;
			Button_Quit.ImageScaling = ToolStripItemImageScaling.None;
			Button_Quit.Image = Properties.Resources.Quit24x24.ToBitmap();
			Button_Quit.Alignment = ToolStripItemAlignment.Right;
			Button_Quit.Click += new EventHandler(this.buttonQuit_Click);

			// Each plugin adds 28 pixels to a fixed 225, and plugins without an icon still count.
			// For example, 4 plugins give 4 * 28 + 225 = 337.
			Width = colAvailablePlugins.Count * 28 + 225;
			if (centred)
			{
				// On a primary screen 1920 wide, a 337-wide form ends up at 960 - 168 = 792,
				// centred.
				Left -= Width / 2;
			}

			ToolStripMain.Items.Add(trennlinie);
			ToolStripMain.Items.Add(DevicesDropDownButton);
			ToolStripMain.Items.Add(Button_Quit);

			// The vertical black-to-white gradient is twice the form's height, so the strip shows
			// mostly its darker upper part.
			Bitmap backgroundBM = new Bitmap(ToolStripMain.Width, Height * 2);
			Graphics graph = Graphics.FromImage(backgroundBM);
			LinearGradientBrush liner = new LinearGradientBrush(new Rectangle(0, 0, ToolStripMain.Width, Height * 2), Color.Black, Color.White, LinearGradientMode.Vertical);
			graph.FillRectangle(liner, liner.Rectangle);
			graph.Dispose();
			liner.Dispose();

			ToolStripMain.BackgroundImage = backgroundBM;

			// These maps must exist before the device events are subscribed, because the found
			// handler writes to them.
			DeviceActualMessageLine = new Dictionary<TALTEDEX.Interface.Device, uint>();
			DeviceActualAlertAddress = new Dictionary<TALTEDEX.Interface.Device, uint>();

			// Device events can arrive from threads other than the UI thread, so each handler
			// re-invokes itself on the UI thread.
			ParaInterface.DeviceFound += new EventHandler(ParaInterface_DeviceFound);
			ParaInterface.DeviceLost += new EventHandler(ParaInterface_DeviceLost);
			ParaInterface.DeviceReconnect += new EventHandler(ParaInterface_DeviceReconnect);
			this.Shown += new EventHandler(Lab_Shown);

			// After each background parameter read, the watched alert parameters are compared and
			// new device messages are shown.
			ParaInterface.ReadParameterListDone += new EventHandler(ParaInterface_BackgroundReadDone);

			if(Properties.Settings.Default.UpdateChecks == true)
			{
				AutoUpdate.DoUpdate();
			}
		}

		/// <summary>
		/// True when the rectangle overlaps the working area of at least one screen, even in part.
		/// </summary>
		bool IsVisibleOnAnyScreen(Rectangle rect)
		{
			foreach (Screen screen in Screen.AllScreens)
			{
				if (screen.WorkingArea.IntersectsWith(rect))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Raises the Closed event and stores the window position.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			// Only the X and Y of these bounds are restored on start, because the width is
			// computed again from the plugin count.
			Properties.Settings.Default.WindowPosition = DesktopBounds;
			Properties.Settings.Default.Save();
		}

		/// <summary>
		/// Sets up the enabled interfaces and runs the startup lookups once the form is visible;
		/// each lookup that opens a dialog blocks until the dialog is closed.
		/// </summary>
		private void Lab_Shown(object sender, EventArgs e)
		{
			// Lets pending window messages, such as painting, run before the lookups, which can
			// open modal dialogs.
			Application.DoEvents();
			if (Properties.Settings.Default.useUDP)
			{ 
				// UDP gets its interface only; no UDP lookup runs at startup.
				ParaInterface.InitUDPInterface(this.PlugInNotificationEvent, Properties.Settings.Default.UDP_Timeout, Properties.Settings.Default.UDP_MaxRetries);
			}
			if (Properties.Settings.Default.UseUSB && Properties.Settings.Default.StartupUSB)
			{
				LookForUSBDevices();
			}
			if (Properties.Settings.Default.UseSerial && Properties.Settings.Default.StartupSerial)
			{
				LookForSerialDevices();
			}
			if (Properties.Settings.Default.UseEthernet)
			{
				this.ParaInterface.InitEthernetInterface();
				if(Properties.Settings.Default.StartupEthernet)
				{
					LookForEthernetDevices();
				}
			}
			if (Properties.Settings.Default.useCAN)
			{
				// CAN hardware settings are built from the saved baud rate and handle, and the
				// remaining values are fixed.
				CAN_HardwareSettings CanSettings = new CAN_HardwareSettings(Peak.Can.Basic.TPCANType.PCAN_NONE, Properties.Settings.Default.CANBaudrate, Properties.Settings.Default.CANHandle, 0, 0);
				this.ParaInterface.InitCANInterface(CanSettings, this.PlugInNotificationEvent, Properties.Settings.Default.CANTimeout, (ushort)Properties.Settings.Default.CANBroadcastID, Properties.Settings.Default.CANAutoFind);
				if (Properties.Settings.Default.startupCAN)
				{
					LookForCANDevices();
				}
			}
		}

		/// <summary>
		/// Removes the first drop-down label whose Tag is the lost device, then stops watching that
		/// device's alert parameters.
		/// </summary>
		private void ParaInterface_DeviceLost(object sender, EventArgs e)
		{
			InvokeEventDelegate del = ParaInterface_DeviceLost;
			if (InvokeRequired)
			{
				this.Invoke(del, new object[] { sender, e });
			}
			else
			{
				DeviceEventArg arg = (DeviceEventArg)e;
				foreach (ToolStripLabel label in DevicesDropDown.Items)
				{
					if (arg.Device == (TALTEDEX.Interface.Device)label.Tag)
					{
						// The loop ends right after the removal, so the collection is not iterated
						// again after it has changed.
						DevicesDropDown.Items.Remove(label);
						DevicesDropDownButton.Text = ParaInterface.Devices.Count.ToString() + " Device";
						if (ParaInterface.Devices.Count != 1)
						{
							DevicesDropDownButton.Text += "s";
						}
						break;
					}
				}
				AlertMessageBoxRemoveParameters(arg.Device);
			}
		}

		/// <summary>
		/// Updates the count, initializes the device if that has not been done, and adds its label
		/// and alert watch.
		/// </summary>
		private void ParaInterface_DeviceFound(object sender, EventArgs e)
		{
			InvokeEventDelegate del = ParaInterface_DeviceFound;
			if (InvokeRequired)
			{
				this.Invoke(del, new object[] { sender, e });
			}
			else
			{
				DeviceEventArg arg = (DeviceEventArg)e;
				DevicesDropDownButton.Text = ParaInterface.Devices.Count.ToString() + " Device";
				if(ParaInterface.Devices.Count != 1)
				{
					DevicesDropDownButton.Text += "s";
				}
				if(!arg.Device.isInitialized)
				{
					// File-based devices are initialized with false and all other connection types
					// with true.
					if(arg.Device.ConnectionType == Device.CommInterfaceType.FILE)
					{
						arg.Device.DeviceInitialize(false, ParaInterface.Licenses);
					}
					else
					{
						arg.Device.DeviceInitialize(true, ParaInterface.Licenses);
                    }
				}
				ToolStripLabel label = new ToolStripLabel(arg.Device.Description);
				label.Tag = arg.Device;
				DevicesDropDown.Items.Add(label);
				AlertMessageBoxAddParameters(arg.Device);
			}
		}

		/// <summary>
		/// Unlike DeviceFound, the device is not initialized again; only its label and alert watch
		/// are added back.
		/// </summary>
		private void ParaInterface_DeviceReconnect(object sender, EventArgs e)
		{
			InvokeEventDelegate del = ParaInterface_DeviceReconnect;
			if (InvokeRequired)
			{
				this.Invoke(del, new object[] { sender, e });
			}
			else
			{
				DeviceEventArg arg = (DeviceEventArg)e;
				DevicesDropDownButton.Text = ParaInterface.Devices.Count.ToString() + " Device";
				if (ParaInterface.Devices.Count != 1)
				{
					DevicesDropDownButton.Text += "s";
				}
				ToolStripLabel label = new ToolStripLabel(arg.Device.Description);
				label.Tag = arg.Device;
				DevicesDropDown.Items.Add(label);
				AlertMessageBoxAddParameters(arg.Device);
			}
        }

        /// <summary>
        /// Only devices still uninitialized whose initialization succeeds get a label, so devices
        /// that are already listed are not added twice.
        /// </summary>
        private void LookForUSBDevices()
		{
			ushort found = ParaInterface.UsbLookForDevices(0x1cbe, -1, ParaInterface.Licenses);
			if (found > 0)
			{
				foreach (Device dev in ParaInterface.Devices.Values)
				{
					if (!dev.isInitialized && dev.DeviceInitialize(true, ParaInterface.Licenses))
					{
						ToolStripLabel label = new ToolStripLabel(dev.Description);
						label.Tag = dev;
						DevicesDropDown.Items.Add(label);
					}
				}
			}
		}

		/// <summary>
		/// Uses its own TCP settings, separate from the shared UDP settings object, and saves them
		/// only when the dialog returns OK.
		/// </summary>
		private void LookForEthernetDevices()
		{
			DeviceIpAdrBoxSettings settings = new DeviceIpAdrBoxSettings();
			settings.defaultIP1 = Properties.Settings.Default.TCP_DefaultIP1;
			settings.defaultIP2 = Properties.Settings.Default.TCP_DefaultIP2;
			settings.defaultIP3 = Properties.Settings.Default.TCP_DefaultIP3;
			settings.defaultIP4 = Properties.Settings.Default.TCP_DefaultIP4;
			settings.defaultPort = Properties.Settings.Default.TCP_DefaultPort;
			settings.ips = Properties.Settings.Default.TCP_IPs;
			settings.selectedips = Properties.Settings.Default.TCP_selectedIPs;
			DeviceIpAdrBox Eth_boxform = new DeviceIpAdrBox(settings, "TCP");
			if (Eth_boxform.ShowDialog() == DialogResult.OK)
			{
				int lookedfor = 0;
				Properties.Settings.Default.TCP_DefaultIP1 = Eth_boxform.settings.defaultIP1;
				Properties.Settings.Default.TCP_DefaultIP2 = Eth_boxform.settings.defaultIP2;
				Properties.Settings.Default.TCP_DefaultIP3 = Eth_boxform.settings.defaultIP3;
				Properties.Settings.Default.TCP_DefaultIP4 = Eth_boxform.settings.defaultIP4;
				Properties.Settings.Default.TCP_IPs = Eth_boxform.settings.ips;
				Properties.Settings.Default.TCP_selectedIPs = Eth_boxform.settings.selectedips;
				Properties.Settings.Default.TCP_DefaultPort = Eth_boxform.settings.defaultPort;
				Properties.Settings.Default.Save();
				foreach (ip_Device device in Eth_boxform.ip_adressen)
				{
					bool vorhanden = false;
					// An address counts as connected when an existing Ethernet device has the same
					// IP and port; only the other addresses are searched.
					foreach(Device existing in ParaInterface.Devices.Values)
					{
						if(existing.PInterfaceHandler.GetType() == typeof(EthernetParaInterface))
						{
							EthernetParaInterface ParaI = (EthernetParaInterface)existing.PInterfaceHandler;
							if(ParaI.DevIP.Equals(device.IpAdr) && ParaI.port == device.port)
							{
								vorhanden = true;
							}
						}
					}
					if(vorhanden == false)
					{
						// The counts of devices found are added up; initialization runs only if
						// the total is non-zero.
						lookedfor += ParaInterface.EthernetLookForDevices(device.IpAdr, device.port, device.name, (int)Properties.Settings.Default.Ethernet_timeout);
					}
				}
				if (lookedfor != 0)
				{
					foreach (Device dev in ParaInterface.Devices.Values)
					{
						if (!dev.isInitialized && dev.DeviceInitialize(true, ParaInterface.Licenses))
						{
							ToolStripLabel label = new ToolStripLabel(dev.Description);
							label.Tag = dev;
							DevicesDropDown.Items.Add(label);
						}
					}
				}
			}
		}

		/// <summary>
		/// The dialog edits the shared UDP settings by ref, so accepted changes reach the
		/// notification handler's lists at once.
		/// </summary>
		private void LookForUDPDevices()
		{
			DeviceIpAdrBox_UDP UDP_boxform = new DeviceIpAdrBox_UDP(ref EthernetSettings, "UDP");
			if (UDP_boxform.ShowDialog() == DialogResult.OK)
			{
				int lookedfor = 0;

				Properties.Settings.Default.UDP_DefaultIP1 = UDP_boxform.settings.defaultIP1;
				Properties.Settings.Default.UDP_DefaultIP2 = UDP_boxform.settings.defaultIP2;
				Properties.Settings.Default.UDP_DefaultIP3 = UDP_boxform.settings.defaultIP3;
				Properties.Settings.Default.UDP_DefaultIP4 = UDP_boxform.settings.defaultIP4;
				Properties.Settings.Default.UDP_IPs = UDP_boxform.settings.ips;
				Properties.Settings.Default.UDP_selectedIPs = UDP_boxform.settings.selectedips;
				Properties.Settings.Default.UDP_DefaultPort = UDP_boxform.settings.defaultPort;
				Properties.Settings.Default.Save();

				foreach (ip_Device device in UDP_boxform.ip_adressen)
				{
					bool vorhanden = false;
					foreach(Device existing in ParaInterface.Devices.Values)
					{
						if(existing.PInterfaceHandler.GetType() == typeof(UDPParaInterface))
						{
							UDPParaInterface ParaI = (UDPParaInterface)existing.PInterfaceHandler;
							if(ParaI.DevIP.Equals(device.IpAdr) && ParaI.port == device.port)
							{
								vorhanden = true;
							}
						}
					}
					if(!vorhanden)
					{
						// A failed UDP search is ignored, so the remaining addresses are still
						// tried.
						try
						{
							lookedfor += ParaInterface.UDPLookForDevices(device.IpAdr, device.port, Properties.Settings.Default.UDP_Timeout, Properties.Settings.Default.UDP_MaxRetries, device.encrypted, UDPParaInterface.UDP_Parameterinterface_Version_actual);
						}
						catch { }
					}
				}
			}
		}

		/// <summary>
		/// CANSettings is read after the dialog returns because the dialog changed it through the
		/// ref.
		/// </summary>
		private void LookForCANDevices()
		{
			DeviceIpAdrBox_CAN CAN_boxform = new DeviceIpAdrBox_CAN(ref CANSettings, "CAN");
			if (CAN_boxform.ShowDialog() == DialogResult.OK)
			{
				Properties.Settings.Default.CANDefaultAddress = CANSettings.defaultAddress;
				Properties.Settings.Default.CANDevices = CANSettings.Addresses;
				Properties.Settings.Default.CANSelectedDevices = CANSettings.selectedAddresses;
				Properties.Settings.Default.Save();

				foreach (CAN_Device device in CAN_boxform.selected_devices)
				{
					// New devices are initialized after each address that responds, not once at
					// the end.
					if (ParaInterface.CANLookForDevice(device.Address, ParaInterface.Licenses, Properties.Settings.Default.CANTimeout))
					{
						foreach (Device dev in ParaInterface.Devices.Values)
						{
							if (!dev.isInitialized && dev.DeviceInitialize(true, ParaInterface.Licenses))
							{
								ToolStripLabel label = new ToolStripLabel(dev.Description);
								label.Tag = dev;
								DevicesDropDown.Items.Add(label);
							}
						}
					}
				}
			}
		}


		private void LookForSerialDevices()
		{		
			// The burst baud rate equals the normal baud rate unless burst mode is enabled.
			DeviceSerialAdrBoxSettings settings = new DeviceSerialAdrBoxSettings();
			settings.ParaInt = ParaInterface;
			settings.Addresses = Properties.Settings.Default.serialDevices;
			settings.selectedAddresses = Properties.Settings.Default.serialSelectedDevices;
			settings.selectedSerialPorts = Properties.Settings.Default.SelectedSerialPorts;
			settings.baudrate = Properties.Settings.Default.SerialBaudrate;
			settings.parity = Properties.Settings.Default.serialParity;
			settings.BurstBaudrate = Properties.Settings.Default.SerialBaudrate;
			if(Properties.Settings.Default.SerialBurst == true)
			{
				settings.BurstBaudrate = Properties.Settings.Default.SerialBurstBaudrate;
			}
			DeviceIpAdrBox_Serial Serial_boxform = new DeviceIpAdrBox_Serial(ref settings, "Serial");
			if (Serial_boxform.ShowDialog() == DialogResult.OK)
			{
				Properties.Settings.Default.serialDevices = Serial_boxform.settings.Addresses;
				Properties.Settings.Default.serialSelectedDevices = Serial_boxform.settings.selectedAddresses;
				Properties.Settings.Default.Save();

				foreach (Serial_Device device in Serial_boxform.selected_devices)
				{
					try
					{
						// Each device is tried on every selected port in turn, and the loop stops
						// at the first port where it is found.
						foreach(string port in Properties.Settings.Default.SelectedSerialPorts)
						{
							if(this.ParaInterface.SerialLookForDevice(device.Address, (int)Properties.Settings.Default.serialTimeout, (uint)Properties.Settings.Default.serialRetry, port, Properties.Settings.Default.SerialBaudrate, Properties.Settings.Default.serialParity, this.ParaInterface.Licenses, settings.BurstBaudrate) == true)
							{
								break;
							}
						}
					}
					catch (ParaInterfaceException ex)
					{
						// A ParaInterfaceException ends the search for all remaining devices, but
						// the devices already found are still initialized below.
						logger.Error("Exception while connection new Devices", ex);
						break;
					}
				}
				foreach (Device device in ParaInterface.Devices.Values)
				{
					if(!device.isInitialized && device.DeviceInitialize(true, ParaInterface.Licenses))
					{
						ToolStripLabel label = new ToolStripLabel(device.Description);
						label.Tag = device;
						DevicesDropDown.Items.Add(label);
					}
				}
			}
		}

		/// <summary>
		/// Called for file notifications; the arguments' file is copied to a temporary file and
		/// devices are read from the copy.
		/// </summary>
		void LookForFileDevices(Object sender, EventArgs e)
		{
			LabNotificationEventArgs arg = (LabNotificationEventArgs)e;
			string temp = System.IO.Path.GetTempFileName();
			System.IO.File.Copy(arg.filename, temp, true);
			if (ParaInterface.FileLookForDevices(temp, ParaInterface.Licenses, ParaInterface) > 0)
			{
				foreach (Device dev in ParaInterface.Devices.Values)
				{
					// The match is by label text, so a device whose description is already listed
					// gets no second label.
					bool vorhanden = false;
					foreach (ToolStripLabel label in DevicesDropDown.Items)
					{
						if (label.Text == dev.Description)
						{
							vorhanden = true;
						}
					}
					if (vorhanden == false)
					{
						ToolStripLabel newLabel = new ToolStripLabel(dev.Description);
						DevicesDropDown.Items.Add(newLabel);
					}
				}
			}
		}

		/// <summary>
		/// The sender is the plugin button, whose text is the plugin name, so the plugin is looked
		/// up by that name.
		/// </summary>
		private void OnPlugInClick(object sender, EventArgs e)
		{
			AvailablePlugin plugin = colAvailablePlugins.Find(sender.ToString());
			if(plugin != null)
			{
				// A running single-instance plugin is only brought to front; all others are
				// started again through Initialize.
				if(plugin.Running == true && plugin.Instance.MultipleInstancesAllowed == false)
				{
					plugin.Instance.BringToFront();
					return;
				}
				plugin.Running = true;
				plugin.Instance.Initialize(ParaInterface, PlugInNotificationEvent, colAvailablePlugins);
			}
		}

		/// <summary>
		/// Clears the list and loads every file in the folder whose extension is exactly ".dll";
		/// the comparison is case-sensitive, so ".DLL" files are skipped.
		/// </summary>
		public void FindPlugins(String Path)
		{					
			colAvailablePlugins.Clear();

			string[] Files = Directory.GetFiles(Path);
			foreach (string Filename in Files)
			{
				FileInfo fi = new FileInfo(Filename);
				if(fi.Extension.Equals(".dll"))
				{
					AddPlugin(Filename);
				}
			}
		}

		private void AddPlugin(string FileName)
		{
			// Files whose names contain any of these three substrings are never loaded as plugins.
			if(FileName.Contains("DYMO"))
			{
				return;
			}
			if (FileName.Contains("bootp_server"))
			{
				return;
			}
			if (FileName.Contains("PCAN"))
			{
				return;
			}
			Assembly Plugin;

			try
			{
				Plugin = Assembly.LoadFrom(FileName);
			}
			catch
			{
				return;
			}
			try
			{
				foreach (Type ExportedType in Plugin.GetTypes())
				{
					// Every public, non-abstract type that implements the plugin interface,
					// matched by full name with case ignored, becomes a separate plugin.
					if (ExportedType.IsPublic && !ExportedType.IsAbstract)
					{
						Type InterfaceType = ExportedType.GetInterface("TALTEDEX.PlugIn.IPlugInInterface", true);
						if (InterfaceType != null)
						{
							AvailablePlugin NewPlugin = new AvailablePlugin();
							NewPlugin.AssemblyPath = FileName;
							NewPlugin.Instance = (IPlugInInterface)Activator.CreateInstance(Plugin.GetType(ExportedType.ToString()));
							NewPlugin.Instance.PlugInClosed += new EventHandler(Instance_PlugInClosed);

							ToolStripMenuItem pluginButton = new ToolStripMenuItem();
							pluginButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
							pluginButton.ToolTipText = NewPlugin.Instance.Name + " V" + NewPlugin.Instance.Version;
                            object bild = NewPlugin.Instance.GetIcon();
							// Only plugins with an icon get a toolbar button; an icon that is not
							// a Bitmap is cast to Icon and converted to one.
							if(bild != null)
							{
								if(bild.GetType() == typeof(Bitmap))
								{
									pluginButton.Image = (Bitmap)bild;
								}
								else
								{
									pluginButton.Image = ((Icon)bild).ToBitmap();
								}
								pluginButton.Text = NewPlugin.Instance.Name;
								pluginButton.Click += new EventHandler(OnPlugInClickEventHandler);
								ToolStripMain.Items.Add(pluginButton);
							}
							colAvailablePlugins.Add(NewPlugin);
							NewPlugin = null;
						}
					}
				}
			}
			catch (ReflectionTypeLoadException)
			{
				MessageBox.Show("Plugin " + Path.GetFileName(FileName) + " is not compatible with this Version", "Plugin Incompatible");
				return;
			}
			Plugin = null;
		}

		/// <summary>
		/// Clears Running for the plugin that closed, so the next button click starts it again.
		/// </summary>
		private void Instance_PlugInClosed(object sender, EventArgs e)
		{
			foreach(AvailablePlugin entry in colAvailablePlugins)
			{
				if (entry.Instance.Equals(sender))
				{
					entry.Running = false;
				}
			}
		}


		/// <summary>
		/// Handed to plugins and interfaces as their way to report back; the constructor routes it
		/// to NotificationFromPlugin.
		/// </summary>
		public event EventHandler PlugInNotificationEvent;
		/// <summary>
		/// Dispatches a plugin or interface notification by command; each case acts independently
		/// and uses the settings in effect.
		/// </summary>
		private void NotificationFromPlugin(object sender, EventArgs e)
		{
			LabNotificationEventArgs LEA = (LabNotificationEventArgs)e;
			switch (LEA.command)
			{
				// Both commands run a file lookup using the file name in the arguments.
				case LabNotificationEventArgs.commands.Initialize:
				case LabNotificationEventArgs.commands.UpdateDeviceList:
					LookForFileDevices(this, e);
					break;
				case LabNotificationEventArgs.commands.AddUDPDevice:
					// With auto-connect on, every announced UDP device is searched; with
					// auto-reconnect on, the device is searched only if it is in the selected
					// list.
					if (Properties.Settings.Default.UDPAutoConnect)
					{
						ParaInterface.UDPLookForDevices(LEA.device.IpAdr, LEA.device.port, Properties.Settings.Default.UDP_Timeout, Properties.Settings.Default.UDP_MaxRetries, LEA.device.encrypted, LEA.device.Version);
					}
					if (Properties.Settings.Default.UDPAutoReconnect)
					{
						// The lock serializes notifications that read or extend the shared UDP
						// lists, which the UDP dialog also edits.
						lock (this.EthernetSettings)
						{
							bool enhalten = false;
							if (this.EthernetSettings.selectedips != null && this.EthernetSettings.selectedips.Count > 0)
							{
								foreach (String entry in this.EthernetSettings.selectedips)
								{
									ip_Device device = new ip_Device(entry);
									if (device.IpAdr.Equals(LEA.device.IpAdr) && device.port == LEA.device.port)
									{
										enhalten = true;
									}
								}
							}
							if(enhalten == true)
							{
								ParaInterface.UDPLookForDevices(LEA.device.IpAdr, LEA.device.port, Properties.Settings.Default.UDP_Timeout, Properties.Settings.Default.UDP_MaxRetries, LEA.device.encrypted, LEA.device.Version);
							}
						}
					}
					// Auto-find adds an announced device to the known list if no entry has the
					// same IP and port; it does not connect.
					if(Properties.Settings.Default.UDPAutoFind)
					{
						lock (this.EthernetSettings)
						{
							bool enhalten = false;
							if (this.EthernetSettings.ips != null && this.EthernetSettings.ips.Count > 0)
							{
								foreach (String entry in this.EthernetSettings.ips)
								{
									ip_Device device = new ip_Device(entry);
									if (device.IpAdr.Equals(LEA.device.IpAdr) && device.port == LEA.device.port)
									{
										enhalten = true;
									}
								}
							}
							if (enhalten == false)
							{
								if(this.EthernetSettings.ips == null)
								{
									EthernetSettings.ips = new StringCollection();
								}
								this.EthernetSettings.ips.Add(LEA.device.speichern());
							}
						}
					}
					break;
				case LabNotificationEventArgs.commands.OpenParameterEditor:
					// The parameter editor is shown at the requested parameter whether it was
					// already running or has just been started.
					AvailablePlugin paraplugin = colAvailablePlugins.Find("Parametereditor");
					if(paraplugin != null)
					{
						if(paraplugin.Running == true && paraplugin.Instance.MultipleInstancesAllowed == false)
						{
							paraplugin.Instance.BringToFront();
							((PlugInParametereditor)paraplugin.Instance).ShowParaID(LEA.ParaID, LEA.ParaDevice);
						}
						else
						{
							paraplugin.Running = true;
							paraplugin.Instance.Initialize(ParaInterface, PlugInNotificationEvent, colAvailablePlugins);
							((PlugInParametereditor)paraplugin.Instance).ShowParaID(LEA.ParaID, LEA.ParaDevice);
						}
					}
					break;
				case LabNotificationEventArgs.commands.AddCANDevice:
					// Auto-connect is nested inside auto-find, so a CAN device is never
					// auto-connected while auto-find is off.
					if (Properties.Settings.Default.CANAutoFind)
					{
						lock (this.CANSettings)
						{
							bool enhalten = false;
							if (this.CANSettings != null && this.CANSettings.Addresses != null && this.CANSettings.Addresses.Count > 0)
							{
								foreach (String entry in this.CANSettings.Addresses)
								{
									CAN_Device device = new CAN_Device(entry);
									if (device.Address == LEA.CANAddress)
									{
										enhalten = true;
									}
								}
							}
							if (enhalten == false)
							{
								if (this.CANSettings == null)
								{
									return;
								}
								if (CANSettings.Addresses == null)
								{
									CANSettings.Addresses = new StringCollection();
								}
								CAN_Device cand = new CAN_Device(LEA.CANAddress, LEA.CANVersion);
								this.CANSettings.Addresses.Add(cand.speichern());
							}
						}
						if (Properties.Settings.Default.CANAutoConnect)
						{
							// The active list blocks a second search for an address until the
							// completion callback removes it.
							if (CANLookForDeviceActiveList == null)
							{
								CANLookForDeviceActiveList = new List<ushort>();
							}
							if (!CANLookForDeviceActiveList.Contains(LEA.CANAddress))
							{
								this.CANLookForDeviceActiveList.Add(LEA.CANAddress);
								// Create the AsyncOperation. 
								AsyncOperation asyncOp = AsyncOperationManager.CreateOperation(new object());
								this.CANonCompletedDelegate =
									new SendOrPostCallback(this.CANLookForDeviceCompleted);
								CANWorkerEventHandler workerDelegate = new CANWorkerEventHandler(this.CANLookForDeviceAsyncWorker);
								// The delegate's BeginInvoke runs the search on a thread-pool
								// thread and is available on .NET Framework. EndInvoke gets an
								// exception of the search, which then posts the completion itself.
								workerDelegate.BeginInvoke(LEA.CANAddress, ParaInterface.Licenses, Properties.Settings.Default.CANTimeout, asyncOp, delegate (IAsyncResult result)
								{
									try
									{
										workerDelegate.EndInvoke(result);
									}
									catch (Exception ex)
									{
										logger.Error("Exception while connecting CAN device " + LEA.CANAddress, ex);
										asyncOp.PostOperationCompleted(this.CANonCompletedDelegate, LEA.CANAddress);
									}
								}, null);
							}
						} 
                    }
					break;
			}
		}

		/// <summary>
		/// Runs on a pool thread; the blocking CAN search happens here, and the completion is
		/// posted afterwards whether or not the device was found.
		/// </summary>
		private void CANLookForDeviceAsyncWorker(ushort DeviceAddress, DeviceLicenseList licenses, int timeout, AsyncOperation asyncOp)
		{
			if (ParaInterface.CANLookForDevice(DeviceAddress, licenses, timeout))
			{
				// The devices are initialized and get their labels on the UI thread, which owns the
				// drop-down and the initialization's info box.
				this.Invoke((VoidInvoke)delegate ()
				{
					foreach (Device dev in ParaInterface.Devices.Values)
					{
						if (!dev.isInitialized && dev.DeviceInitialize(true, ParaInterface.Licenses))
						{
							ToolStripLabel label = new ToolStripLabel(dev.Description);
							label.Tag = dev;
							DevicesDropDown.Items.Add(label);
						}
					}
				});
			}
			asyncOp.PostOperationCompleted(this.CANonCompletedDelegate, DeviceAddress);
		}

		/// <summary>
		/// Removes the address from the active list so that a later notification can search it
		/// again; states that are not a ushort are ignored.
		/// </summary>
		private void CANLookForDeviceCompleted(object operationState)
		{
			if (operationState.GetType() == typeof(ushort))
			{
				ushort DeviceAddress = (ushort)operationState;
				CANLookForDeviceActiveList.Remove(DeviceAddress);
			}
		}

		/// <summary>
		/// Runs the lookup for every enabled interface in a fixed order: USB, serial, UDP, TCP,
		/// CAN.
		/// </summary>
		private void toolStripButtonLookFor_Click(object sender, EventArgs e)
		{
			if(Properties.Settings.Default.UseUSB)
			{
				LookForUSBDevices();
			}
			if(Properties.Settings.Default.UseSerial)
			{
				LookForSerialDevices();
			}
			if(Properties.Settings.Default.useUDP)
			{
				LookForUDPDevices();
			}
			if(Properties.Settings.Default.UseEthernet)
			{
				LookForEthernetDevices();
			}
			if(Properties.Settings.Default.useCAN)
			{
				LookForCANDevices();
			}
		}
		
		
		/// <summary>
		/// After the dialog returns OK, the UDP, CAN and Ethernet interfaces are set up again from
		/// the new settings; USB and serial are not touched.
		/// </summary>
		private void ToolStripButtonSettings_Click(object sender, System.EventArgs e)
		{
			Settings SettingsForm = new Settings();
			if(SettingsForm.ShowDialog() == DialogResult.OK)
			{
				if (Properties.Settings.Default.useUDP)
				{
					ParaInterface.InitUDPInterface(this.PlugInNotificationEvent, Properties.Settings.Default.UDP_Timeout, Properties.Settings.Default.UDP_MaxRetries);
				}
				if (Properties.Settings.Default.useCAN)
				{
					CAN_HardwareSettings CanSettings = new CAN_HardwareSettings(Peak.Can.Basic.TPCANType.PCAN_NONE, Properties.Settings.Default.CANBaudrate, Properties.Settings.Default.CANHandle, 0, 0);
					this.ParaInterface.InitCANInterface(CanSettings, this.PlugInNotificationEvent, Properties.Settings.Default.CANTimeout, (ushort)Properties.Settings.Default.CANBroadcastID, Properties.Settings.Default.CANAutoFind);
				}
				if (Properties.Settings.Default.UseEthernet)
				{
					this.ParaInterface.InitEthernetInterface();
				}
				// The parameter interface gets the new enable flags.
				ParaInterface._LabSettings = this.GetLabSettings();
			}
		}

		/// <summary>
		/// Copies the four interface enable flags into a new settings object; Ethernet is not among
		/// them.
		/// </summary>
		public TALTEDEXParaInterface.LabSettings GetLabSettings()
		{
			TALTEDEXParaInterface.LabSettings retVal = new TALTEDEXParaInterface.LabSettings();

			retVal.useUDP = Properties.Settings.Default.useUDP;
			retVal.UseSerial = Properties.Settings.Default.UseSerial;
			retVal.UseUSB = Properties.Settings.Default.UseUSB;
			retVal.useCAN = Properties.Settings.Default.useCAN;
			return retVal;
		}

		private void toolStripButtonAbout_Click(object sender, System.EventArgs e)
		{
			Forms.About AboutBox = new Forms.About(this.colAvailablePlugins, this.ParaInterface, ActualSystemCode);
			AboutBox.ShowDialog();
		}
		
		/// <summary>
		/// Each plugin is asked to close and is then disposed before the interface shuts down;
		/// Close then saves the window position.
		/// </summary>
		private void buttonQuit_Click(object sender, EventArgs e)
		{
			foreach(AvailablePlugin plugin in colAvailablePlugins)
			{
				plugin.Instance.CloseRequest();
				plugin.Instance.Dispose();
			}
			ParaInterface.ShutDown();
			Close();
		}

		/// <summary>
		/// For each device with parameters 90 and 91: the next line index of parameter 90 that has
		/// not yet been checked.
		/// </summary>
		Dictionary<Device, uint> DeviceActualMessageLine;
		/// <summary>
		/// For each device that watches parameter 134: the last alert address that was read.
		/// </summary>
		Dictionary<Device, uint> DeviceActualAlertAddress;

		/// <summary>
		/// Parameters 90 and 91 win over 134; the value read now is the start point, so only
		/// messages that arrive later are shown.
		/// </summary>
		private void AlertMessageBoxAddParameters(Device dev)
		{
			if (dev.ParameterExists(90) && dev.ParameterExists(91))
			{
				ParaInterface.TransferListAddParameter(dev.Parameters[91]);
				DeviceActualMessageLine[dev] = dev.Parameters[91].ReadFromDevice<uint>(0);
			}
			else if(dev.ParameterExists(134))
			{
				ParaInterface.TransferListAddParameter(dev.Parameters[134]);
				DeviceActualAlertAddress[dev] = dev.Parameters[134].ReadFromDevice<uint>(0);
            }
		}

		/// <summary>
		/// Uses the same test as the add method, so it removes whichever parameter the device was
		/// registered with.
		/// </summary>
		private void AlertMessageBoxRemoveParameters(Device dev)
		{
			if (dev.ParameterExists(90) && dev.ParameterExists(91))
			{
				ParaInterface.TransferListRemoveParameter(dev.Parameters[91]);
				DeviceActualMessageLine.Remove(dev);
			}
			else if(dev.ParameterExists(134))
			{
				ParaInterface.TransferListRemoveParameter(dev.Parameters[134]);
				DeviceActualAlertAddress.Remove(dev);
            }

		}

		private void ParaInterface_BackgroundReadDone(Object sender, EventArgs e)
		{
			foreach (Device dev in ParaInterface.Devices.Values)
			{
				if (DeviceActualMessageLine.ContainsKey(dev) && DeviceActualMessageLine[dev] != Convert.ToUInt32(dev.Parameters[91].Value()))
				{
					dev.ReadFromDevice(90);
					while (DeviceActualMessageLine[dev] != Convert.ToUInt32(dev.Parameters[91].Value()))
					{
						uint line = DeviceActualMessageLine[dev];
						DeviceActualMessageLine[dev]++;
						if (DeviceActualMessageLine[dev] == dev.Parameters[90].SubIDCount)
						{
							DeviceActualMessageLine[dev] = 0;
						}
						// Only lines that start with "!" are shown; each gets its own thread,
						// since MessageBox.Show blocks until it is dismissed.
						if (dev.Parameters[90].Value((ushort)line).StartsWith("!"))
						{
							Thread t = new Thread(delegate ()
							{
								AlertMessageBox(dev.Parameters[90].Value((ushort)line).TrimStart(new char[] { '!' }), "Message from Device " + dev.ToString());
							});
							t.Start();
						}
					}
				}
				else if (DeviceActualAlertAddress.ContainsKey(dev) && DeviceActualAlertAddress[dev] != Convert.ToUInt32(dev.Parameters[134].Data[0]) && Convert.ToUInt32(dev.Parameters[134].Data[0]) != 0)
				{
					DeviceActualAlertAddress[dev] = Convert.ToUInt32(dev.Parameters[134].Data[0]);
					// Reads a fixed 0x10-byte header at the alert address.
					// AlertHeaderReadCompleted reads at least bytes 0 to 7 of it.
					MemoryArea area = new MemoryArea(DeviceActualAlertAddress[dev], 0x10, dev);
					area.ReadCompleted += new EventHandler(this.AlertHeaderReadCompleted);
					dev.ReadMemoryFromDevice(area);
				}
			}
		}

		/// <summary>
		/// The header is accepted when byte 3 is 0xAA and bit 0x04 of byte 1 is set; it then reads
		/// byte 0 as the length of the text and bytes 4 to 7 as its address.
		/// </summary>
		private void AlertHeaderReadCompleted(object sender, EventArgs e)
		{
			if(sender.GetType() != typeof(MemoryArea))
			{
				return;
			}
			MemoryArea area = (MemoryArea)sender;
			if(area.Data[3] == 0xAA)
			{
				if((area.Data[1] & 0x04) > 0)
				{
					MemoryArea textArea = new MemoryArea(BitConverter.ToUInt32(area.Data, 4), area.Data[0], area.Device);
					textArea.ReadCompleted += new EventHandler(this.AlertTextReadCompleted);
					area.Device.ReadMemoryFromDevice(textArea);
				}
			}
		}

		/// <summary>
		/// The bytes read are decoded with the system's default ANSI code page, and the message box
		/// runs on its own thread.
		/// </summary>
		private void AlertTextReadCompleted(object sender, EventArgs e)
		{
			if (sender.GetType() != typeof(MemoryArea))
			{
				return;
			}
			MemoryArea area = (MemoryArea)sender;
			String message = System.Text.Encoding.Default.GetString(area.Data);
			Thread t = new Thread(delegate ()
			{
				AlertMessageBox(message.TrimStart(new char[] { '!' }), "Message from Device " + area.Device.ToString());
			});
			t.Start();
		}

		/// <summary>
		/// DefaultDesktopOnly shows the box on the active desktop without an owner window, so it
		/// can come from a worker thread.
		/// </summary>
		private void AlertMessageBox(object text, object caption)
		{
			MessageBox.Show((String)text, (String)caption, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}

		private void ReadLicenseFiles(String path)
		{
			this.ParaInterface.ReadLicenseFiles(path, ActualSystemCode);
		}

		/// <summary>
		/// Appends each processor ID and BIOS serial number, each followed by a fixed suffix, to
		/// one string. It hashes that string with MD5 and returns the first four bytes of the hash
		/// as a uint. Any exception returns 0.
		/// </summary>
		public static uint GetSystemCode()
		{
			try
			{
				String serial = "";
				ManagementObjectSearcher objOSDetails = new ManagementObjectSearcher("Select * From Win32_Processor");
				if (objOSDetails != null)
				{
					foreach (ManagementObject objMgmt in objOSDetails.Get())
					{
						Object temp = objMgmt.GetPropertyValue("ProcessorID");
						if (temp != null)
							serial += temp.ToString() + "tdes";
					}
				}
				objOSDetails = new ManagementObjectSearcher("Select * From Win32_Bios");
				if (objOSDetails != null)
				{
					foreach (ManagementObject objMgmt in objOSDetails.Get())
					{
						Object temp = objMgmt.GetPropertyValue("SerialNumber");
						if (temp != null)
							serial += temp.ToString() + "Txa";
					}
				}
				MD5CryptoServiceProvider x = new MD5CryptoServiceProvider();
				byte[] h = x.ComputeHash(System.Text.Encoding.UTF8.GetBytes(serial));
				// BitConverter reads the bytes in the machine's byte order.
				return BitConverter.ToUInt32(h, 0);
			}
			catch
			{
				return 0;
			}
		}

		/// <summary>
		/// F1 on the form opens the help document for this window.
		/// </summary>
		private void Lab_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			OnlineHelp.OpenDocument("Lab.html");
		}

		/// <summary>
		/// Releasing the mouse capture and sending a caption click makes Windows drag the
		/// borderless form while the left button is held.
		/// </summary>
		private void toolStripGrip_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				ReleaseCapture();
				SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
			}
		}

		private void toolStripGrip_MouseEnter(object sender, EventArgs e)
		{
			this.Cursor = Cursors.SizeAll;
		}

		private void toolStripGrip_MouseLeave(object sender, EventArgs e)
		{
			this.Cursor = Cursors.Default;
		}

		///////////////////////////////////////////////////
		/// Form is not allowed to go past the top screen
		///////////////////////////////////////////////////
		protected override void OnLocationChanged(EventArgs e)
		{
			// A form within 5 pixels of its screen's top, or above it, snaps to the top. Example:
			// top 0 and Y 3 give Y 0.
			int screenTop = System.Windows.Forms.Screen.FromControl(this).Bounds.Top;
			if (Location.Y < (screenTop + 5))
				Location = new System.Drawing.Point(Location.X, screenTop);
			base.OnLocationChanged(e);
		}

		/// <summary>
		/// Disposes the designer components before the base form is disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the strip: the drag grip, then the Look for, Settings and About buttons, then a
		/// separator; the constructor adds the plugin buttons and the device and Quit items after
		/// these.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(Lab));
			this.ToolStripMain = new ToolStrip();
			this.toolStripGrip = new ToolStripLabel();
			this.toolStripButtonLookFor = new ToolStripButton();
			this.ToolStripButtonSettings = new ToolStripButton();
			this.toolStripButtonAbout = new ToolStripButton();
			this.toolStripSeparator2 = new ToolStripSeparator();
			this.ToolStripMain.SuspendLayout();
			this.SuspendLayout();
			//
			// ToolStripMain
			//
			this.ToolStripMain.AccessibleRole = AccessibleRole.None;
			this.ToolStripMain.Dock = DockStyle.Fill;
			this.ToolStripMain.GripMargin = new Padding(0);
			this.ToolStripMain.GripStyle = ToolStripGripStyle.Hidden;
			this.ToolStripMain.ImageScalingSize = new Size(20, 20);
			this.ToolStripMain.Items.AddRange(new ToolStripItem[] {
				this.toolStripGrip,
				this.toolStripButtonLookFor,
				this.ToolStripButtonSettings,
				this.toolStripButtonAbout,
				this.toolStripSeparator2});
			this.ToolStripMain.Location = new Point(0, 0);
			this.ToolStripMain.Name = "ToolStripMain";
			this.ToolStripMain.Padding = new Padding(0);
			this.ToolStripMain.Size = new Size(2938, 52);
			this.ToolStripMain.TabIndex = 1;
			this.ToolStripMain.Text = "toolStrip1";
			//
			// toolStripGrip
			//
			this.toolStripGrip.AutoSize = false;
			this.toolStripGrip.BackgroundImage = (Image)resources.GetObject("toolStripGrip.BackgroundImage");
			this.toolStripGrip.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripGrip.Margin = new Padding(0, 0, 2, 0);
			this.toolStripGrip.Name = "toolStripGrip";
			this.toolStripGrip.Size = new Size(10, 50);
			this.toolStripGrip.MouseEnter += new EventHandler(this.toolStripGrip_MouseEnter);
			this.toolStripGrip.MouseLeave += new EventHandler(this.toolStripGrip_MouseLeave);
			this.toolStripGrip.MouseMove += new MouseEventHandler(this.toolStripGrip_MouseMove);
			//
			// toolStripButtonLookFor
			//
			this.toolStripButtonLookFor.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButtonLookFor.Image = (Image)resources.GetObject("toolStripButtonLookFor.Image");
			this.toolStripButtonLookFor.ImageTransparentColor = Color.Magenta;
			this.toolStripButtonLookFor.Name = "toolStripButtonLookFor";
			this.toolStripButtonLookFor.Size = new Size(29, 49);
			this.toolStripButtonLookFor.Text = "Look for devices";
			this.toolStripButtonLookFor.Click += new EventHandler(this.toolStripButtonLookFor_Click);
			//
			// ToolStripButtonSettings
			//
			this.ToolStripButtonSettings.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.ToolStripButtonSettings.Image = Properties.Resources.Werkzeugkoffer;
			this.ToolStripButtonSettings.ImageTransparentColor = Color.Magenta;
			this.ToolStripButtonSettings.Name = "ToolStripButtonSettings";
			this.ToolStripButtonSettings.Size = new Size(29, 49);
			this.ToolStripButtonSettings.Text = "Settings";
			//
			// toolStripButtonAbout
			//
			this.toolStripButtonAbout.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButtonAbout.Image = (Image)resources.GetObject("toolStripButtonAbout.Image");
			this.toolStripButtonAbout.ImageTransparentColor = Color.Magenta;
			this.toolStripButtonAbout.Name = "toolStripButtonAbout";
			this.toolStripButtonAbout.Size = new Size(29, 49);
			this.toolStripButtonAbout.Text = "About";
			this.toolStripButtonAbout.Click += new EventHandler(this.toolStripButtonAbout_Click);
			//
			// toolStripSeparator2
			//
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new Size(6, 52);
			//
			// Lab
			//
			this.AutoScaleDimensions = new SizeF(16F, 31F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.MenuHighlight;
			this.ClientSize = new Size(2938, 52);
			this.Controls.Add(this.ToolStripMain);
			this.FormBorderStyle = FormBorderStyle.None;
			this.Margin = new Padding(8, 8, 8, 8);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Lab";
			this.ShowIcon = false;
			this.Text = "Taltedex";
			this.TopMost = true;
			this.HelpRequested += new HelpEventHandler(this.Lab_HelpRequested);
			this.ToolStripMain.ResumeLayout(false);
			this.ToolStripMain.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
