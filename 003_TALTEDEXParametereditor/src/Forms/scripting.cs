using System;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using TALTEDEX.Interface;

namespace TALTEDEX.Parametereditor.Forms
{
    /// <summary>
    /// Scripting window of the Script button. A script is run line by line on the selected device:
    /// "P86" reads parameter 86 and prints its value, "P86 = 5" writes it (the same text write path
    /// as the editor), "P20[3]" addresses SubID 3, "//" starts a comment. The first failing line
    /// stops the script. The window is created once by the editor and only hidden when closed.
    /// </summary>
    public partial class scripting : Form
    {
        public static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        static readonly Regex ScriptLine = new Regex(@"^P(\d+)(?:\[(\d+)\])?\s*(?:=\s*(.*))?$", RegexOptions.IgnoreCase);

        TALTEDEXParaInterface ParaInterface;
        List<Device> Devices = new List<Device>();

        public scripting(TALTEDEXParaInterface _ParaInterface)
        {
            ParaInterface = _ParaInterface;
            InitializeComponent();
        }

        /// <summary>
        /// Runs the script on dev and returns what it printed.
        /// </summary>
        public string Run(Device dev, string script)
        {
            StringBuilder output = new StringBuilder();
            string[] lines = script.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                int comment = line.IndexOf("//");
                if (comment >= 0)
                    line = line.Remove(comment);
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                try
                {
                    Match m = ScriptLine.Match(line);
                    if (!m.Success)
                        throw new FormatException("unknown command \"" + line + "\"");
                    if (dev == null)
                        throw new InvalidOperationException("no device selected");
                    ushort paraID = UInt16.Parse(m.Groups[1].Value);
                    ushort subID = m.Groups[2].Success ? UInt16.Parse(m.Groups[2].Value) : (ushort)0;
                    if (!dev.ParameterExists(paraID))
                        throw new ArgumentException("parameter P" + paraID + " does not exist");
                    Parameter p = dev.Parameters[paraID];
                    if (m.Groups[3].Success)
                    {
                        if (!p.WriteToDevice(m.Groups[3].Value.Trim(), subID))
                            throw new InvalidOperationException("writing P" + paraID + " failed");
                    }
                    p.ReadFromDevice();
                    output.AppendLine(line.Split('=')[0].Trim() + " = " + p[subID]);
                }
                catch (Exception ex)
                {
                    logger.Warn("script line " + (i + 1), ex);
                    output.AppendLine("line " + (i + 1) + ": " + ex.Message);
                    break;
                }
            }
            return output.ToString();
        }

        private void toolStripButtonRun_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            Device dev = toolStripComboBoxDevice.SelectedIndex >= 0 ? Devices[toolStripComboBoxDevice.SelectedIndex] : null;
            textBoxOutput.Text = Run(dev, textBoxScript.Text);
            Cursor = Cursors.Default;
        }

        private void toolStripComboBoxDevice_DropDown(object sender, EventArgs e)
        {
            UpdateDeviceList();
        }

        private void scripting_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
                UpdateDeviceList();
        }

        /// <summary>
        /// Lists the connected devices; the selection is kept while its device stays connected.
        /// </summary>
        private void UpdateDeviceList()
        {
            Device selected = toolStripComboBoxDevice.SelectedIndex >= 0 ? Devices[toolStripComboBoxDevice.SelectedIndex] : null;
            Devices = new List<Device>(ParaInterface.Devices.Values);
            toolStripComboBoxDevice.Items.Clear();
            foreach (Device dev in Devices)
                toolStripComboBoxDevice.Items.Add(dev.Description);
            if (Devices.Count > 0)
                toolStripComboBoxDevice.SelectedIndex = Math.Max(0, Devices.IndexOf(selected));
        }

        private void scripting_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The editor keeps this one instance, so closing only hides it.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
