/*
 * Compares a live device with a device loaded from a parameter file. Load_Device_from_File must
 * run first, because window_update reads fileDevice. window_update then rereads the device, walks
 * the union of both parameter ID sets in ascending order, and passes each difference to AddRow.
 * Values are compared as formatted strings, so a row appears only when the displayed text differs.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using TALTEDEX.Interface;

namespace TALTEDEX.Parametereditor.Forms
{
    /// <summary>
    /// Compare with file: lists the parameter values that differ between the device and a saved
    /// parameter file (.bpf/.xml), one row per differing SubID. The file's values are shown in the
    /// device parameter's own format; a parameter that only one side has shows "-" on the other.
    /// </summary>
    public partial class ParaCompare : Form
    {
        public static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        Device dev;
        Device fileDevice;

        public ParaCompare(Device _dev)
        {
            dev = _dev;
            InitializeComponent();
        }

        /// <summary>
        /// Builds a second Device from the file through the same interface and names the window
        /// after both sources.
        /// </summary>
        public void Load_Device_from_File(string file, TALTEDEXParaInterface ParaInterface)
        {
            fileDevice = Device.ReadFromFile(file, ParaInterface);
            Text = "Compare " + dev.Description + " with " + Path.GetFileName(file);
        }

        /// <summary>
        /// Reads the device's values again and lists the differences.
        /// </summary>
        public void window_update()
        {
            // A failed read is only logged. The comparison then uses whatever values the device
            // already holds.
            try
            {
                dev.ReadAllParameterValues(false);
            }
            catch (Exception ex)
            {
                logger.Warn("reading values for the comparison failed", ex);
            }
            listViewCompare.BeginUpdate();
            listViewCompare.Items.Clear();
            foreach (ushort id in dev.Parameters.Keys.Union(fileDevice.Parameters.Keys).OrderBy(id => id))
            {
                Parameter p, fp;
                dev.Parameters.TryGetValue(id, out p);
                fileDevice.Parameters.TryGetValue(id, out fp);
                // A parameter found on one side only gets a single row without a SubID. Its name
                // comes from whichever side has it, and the missing side shows "-".
                if (p == null || fp == null)
                {
                    AddRow(id, null, p ?? fp, p == null ? "-" : p.Value() ?? "", fp == null ? "-" : fp.ValueFormat(0, fp.Unit, false) ?? "");
                    continue;
                }
                for (ushort sub = 0; sub < Math.Max(p.SubIDCount, fp.SubIDCount); sub++)
                {
                    string devValue = sub < p.SubIDCount ? p.Value(sub) ?? "" : "-";
                    // Formatting the file's data with the device parameter puts both columns in
                    // one format, so equal values compare equal. SubIDs beyond the device's count
                    // use the file parameter's own format.
                    string fileValue = sub >= fp.SubIDCount ? "-" : (sub < p.SubIDCount ? p.ValueFormat(sub, p.Unit, true, fp.Data) : fp.ValueFormat(sub, fp.Unit, false)) ?? "";
                    if (devValue != fileValue)
                        AddRow(id, p.SubIDCount > 1 ? (ushort?)sub : null, p, devValue, fileValue);
                }
            }
            listViewCompare.EndUpdate();
            toolStripStatusLabel.Text = listViewCompare.Items.Count + " differences";
        }

        private void AddRow(ushort id, ushort? sub, Parameter p, string devValue, string fileValue)
        {
            // Example: ID 86 with SubID 3 gives "0086 [003]", while a single-SubID parameter shows
            // just "0086".
            ListViewItem item = new ListViewItem(id.ToString("0000") + (sub.HasValue ? " [" + sub.Value.ToString("000") + "]" : ""));
            item.SubItems.Add(p.Name);
            item.SubItems.Add(devValue);
            item.SubItems.Add(fileValue);
            listViewCompare.Items.Add(item);
        }
    }
}
