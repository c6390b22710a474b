/*
 * Fills a fixed about dialog once, in its constructor, from the plugin list, the licence interface
 * and the system code it is given. Nothing is read again later. The OK button closes the dialog
 * both by click and by the Enter and Escape keys.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TALTEDEX.Interface;
using TALTEDEX.PlugIn;

namespace TALTEDEX.Lab.Forms
{
	/// <summary>
	/// Shows the Lab's version, the plugins with their versions and attached licences, the
	/// licences read from the licence files and the system code that licences are bound to.
	/// </summary>
	public class About : Form
	{
		private IContainer components = null;
		private Label labelVersion;
		private Label labelSystemCode;
		private Label labelPlugins;
		private ListView listViewPlugins;
		private ColumnHeader columnHeaderName;
		private ColumnHeader columnHeaderVersion;
		private ColumnHeader columnHeaderLicenses;
		private Label labelLicenses;
		private ListBox listBoxLicenses;
		private Button buttonOK;

		public About(AvailablePlugins plugins, TALTEDEXParaInterface ParaInterface, uint SystemCode)
		{
			InitializeComponent();
			labelVersion.Text = "TALTEDEX Lab V" + Assembly.GetExecutingAssembly().GetName().Version.ToString();
			// The "X8" format always gives eight upper-case hex digits, padded with leading zeros,
			// so 0x1A2B is shown as 00001A2B.
			labelSystemCode.Text = "System code: " + SystemCode.ToString("X8");
			foreach (AvailablePlugin plugin in plugins)
			{
				string licenses = "";
				foreach (PluginLicenseCode license in plugin.Instance.Licenses)
				{
					// The separator goes only between entries. A plugin with no licences therefore
					// gets an empty third column, and one with two gets "A, B".
					licenses += (licenses.Length > 0 ? ", " : "") + license.ToString();
				}
				listViewPlugins.Items.Add(new ListViewItem(new string[] { plugin.Instance.Name, plugin.Instance.Version, licenses }));
			}
			foreach (LicenseCode license in ParaInterface.Licenses.LicenseCodes)
			{
				// Each licence line is its text, then the user name and validity date in
				// parentheses. The date uses the "d" format string.
				listBoxLicenses.Items.Add(license.ToString() + " (" + license.Username + ", valid until " + license.Valid_Until.ToString("d") + ")");
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.labelVersion = new Label();
			this.labelSystemCode = new Label();
			this.labelPlugins = new Label();
			this.listViewPlugins = new ListView();
			this.columnHeaderName = new ColumnHeader();
			this.columnHeaderVersion = new ColumnHeader();
			this.columnHeaderLicenses = new ColumnHeader();
			this.labelLicenses = new Label();
			this.listBoxLicenses = new ListBox();
			this.buttonOK = new Button();
			this.SuspendLayout();
			//
			// labelVersion
			//
			this.labelVersion.AutoSize = true;
			this.labelVersion.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.labelVersion.Location = new Point(12, 9);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Text = "TALTEDEX Lab";
			//
			// labelSystemCode
			//
			this.labelSystemCode.AutoSize = true;
			this.labelSystemCode.Location = new Point(12, 40);
			this.labelSystemCode.Name = "labelSystemCode";
			this.labelSystemCode.Text = "System code:";
			//
			// labelPlugins
			//
			this.labelPlugins.AutoSize = true;
			this.labelPlugins.Location = new Point(12, 66);
			this.labelPlugins.Name = "labelPlugins";
			this.labelPlugins.Text = "Plugins:";
			//
			// listViewPlugins
			//
			this.listViewPlugins.Columns.AddRange(new ColumnHeader[] {
				this.columnHeaderName,
				this.columnHeaderVersion,
				this.columnHeaderLicenses});
			this.listViewPlugins.FullRowSelect = true;
			this.listViewPlugins.Location = new Point(15, 85);
			this.listViewPlugins.Name = "listViewPlugins";
			this.listViewPlugins.Size = new Size(450, 130);
			this.listViewPlugins.View = View.Details;
			//
			// columnHeaderName
			//
			this.columnHeaderName.Text = "Name";
			this.columnHeaderName.Width = 150;
			//
			// columnHeaderVersion
			//
			this.columnHeaderVersion.Text = "Version";
			this.columnHeaderVersion.Width = 90;
			//
			// columnHeaderLicenses
			//
			this.columnHeaderLicenses.Text = "Licenses";
			this.columnHeaderLicenses.Width = 200;
			//
			// labelLicenses
			//
			this.labelLicenses.AutoSize = true;
			this.labelLicenses.Location = new Point(12, 225);
			this.labelLicenses.Name = "labelLicenses";
			this.labelLicenses.Text = "Licenses:";
			//
			// listBoxLicenses
			//
			this.listBoxLicenses.Location = new Point(15, 244);
			this.listBoxLicenses.Name = "listBoxLicenses";
			this.listBoxLicenses.Size = new Size(450, 95);
			//
			// buttonOK
			//
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Location = new Point(390, 350);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Text = "&OK";
			//
			// About
			//
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonOK;
			this.ClientSize = new Size(477, 385);
			this.Controls.Add(this.labelVersion);
			this.Controls.Add(this.labelSystemCode);
			this.Controls.Add(this.labelPlugins);
			this.Controls.Add(this.listViewPlugins);
			this.Controls.Add(this.labelLicenses);
			this.Controls.Add(this.listBoxLicenses);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "About";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "About";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
