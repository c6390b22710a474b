using System;
using System.Collections.Generic;
using System.Windows.Forms;

using TALTEDEX.Interface;

namespace TALTEDEX.Parametereditor
{
    /// <summary>
    /// Dialog that edits the substitutional texts of a device: one row per parameter ID, device
    /// text and substitutional text, plus the device name and version the text file is saved for.
    /// The caller sets wet before ShowDialog; only OK writes the rows back into it, so Cancel
    /// leaves wet unchanged.
    /// </summary>
    public partial class EditSubstitutionalTexts : Form
    {
        public static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public Wertersatztexte wet;

        public EditSubstitutionalTexts()
        {
            InitializeComponent();
        }

        private void EditSubstitutionalTexts_Load(object sender, EventArgs e)
        {
            if (wet == null)
                wet = new Wertersatztexte();
            textBoxDeviceName.Text = wet.DeviceName;
            numericUpDownVersionHigh.Value = wet.DeviceVersionHigh;
            numericUpDownVersionLow.Value = wet.DeviceVersionLow;
            dataGridViewTexts.Rows.Clear();
            foreach (ParameterWertersatzttexte pwt in wet.SubstitutionalTexts)
                foreach (Wertersatztext txt in pwt.Wertersatztexte)
                    dataGridViewTexts.Rows.Add(pwt.ParaId.ToString(), txt.DeviceText, txt.ErsatzText);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Rows are grouped by parameter ID, in the order the IDs first appear.
            List<ParameterWertersatzttexte> list = new List<ParameterWertersatzttexte>();
            Dictionary<ushort, ParameterWertersatzttexte> byId = new Dictionary<ushort, ParameterWertersatzttexte>();
            foreach (DataGridViewRow row in dataGridViewTexts.Rows)
            {
                if (row.IsNewRow)
                    continue;
                ushort paraId;
                if (!UInt16.TryParse(Convert.ToString(row.Cells[0].Value), out paraId))
                {
                    MessageBox.Show("Row " + (row.Index + 1) + ": the parameter ID must be a number from 0 to 65535.", Text);
                    return;
                }
                ParameterWertersatzttexte pwt;
                if (!byId.TryGetValue(paraId, out pwt))
                {
                    pwt = new ParameterWertersatzttexte();
                    pwt.ParaId = paraId;
                    byId[paraId] = pwt;
                    list.Add(pwt);
                }
                pwt.Wertersatztexte.Add(new Wertersatztext(Convert.ToString(row.Cells[1].Value).Trim(), Convert.ToString(row.Cells[2].Value)));
            }
            wet.DeviceName = textBoxDeviceName.Text.Trim();
            wet.DeviceVersionHigh = (int)numericUpDownVersionHigh.Value;
            wet.DeviceVersionLow = (int)numericUpDownVersionLow.Value;
            wet.SubstitutionalTexts = list;
            DialogResult = DialogResult.OK;
        }
    }
}
