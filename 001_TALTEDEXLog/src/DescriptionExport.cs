/*
 * Queues background reads of error definitions for a range of IDs on one device and writes them to
 * a CSV once they arrive. The export button resolves every ID synchronously through parameter 341.
 * It then hands one MemoryArea per found address to the transfer list and starts the timer. The
 * read callbacks collect results into definitions and count down pendingReads, and the timer polls
 * those two and writes the file. definitions also serves as the lock for pendingReads, because
 * both the callbacks and the timer change them.
 */
namespace TALTEDEX.Log
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using TALTEDEX.Interface;
    using ErrorDefinition = Logfenster.DeviceEntryLogmessage.ErrorDefinition;

    /// <summary>
    /// Exports the error descriptions of a device to a CSV file: for each error ID of the chosen
    /// range the device is asked for the address of its definition (write the ID to parameter 341,
    /// read the address back, 0 = no such error), the definitions and their texts are read in the
    /// background, and once all are complete (or after 10 s) the file is written, sorted by ID.
    /// </summary>
    class DescriptionExport : Form
    {
        public static readonly log4net.ILog logger =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Device and log context of the export; its device answers the address lookups, and it is
        /// handed to every parsed ErrorDefinition.
        /// </summary>
        Logfenster.DeviceEntryLogmessage entry;
        TALTEDEXParaInterface ParaInterface;
        List<ErrorDefinition> definitions = new List<ErrorDefinition>();
        /// <summary>
        /// Reads that are queued but have not yet finished or failed; the timer keeps waiting while
        /// this is above zero.
        /// </summary>
        int pendingReads;
        /// <summary>
        /// Start of the 10 s wait that the timer measures.
        /// </summary>
        DateTime exportStarted;

        public DescriptionExport(Logfenster.DeviceEntryLogmessage _entry, TALTEDEXParaInterface _ParaInterface)
        {
            InitializeComponent();
            entry = _entry;
            ParaInterface = _ParaInterface;
            Text = "Export Error-Descriptions: " + Logfenster.GetName(entry.device);
        }

        private void buttonExport_Click(object sender, EventArgs e)
        {
            Device dev = entry.device;
            // Parameter 341 is the only way to find a definition's address, so without it nothing
            // can be exported.
            if (!dev.ParameterExists(341))
            {
                MessageBox.Show("Device is not compatible. Please update firmware.");
                return;
            }
            if (saveFileDialog1.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // Clears the results of an earlier export before new reads are queued.
            lock (definitions)
            {
                definitions.Clear();
                pendingReads = 0;
            }
            // The range is inclusive. If First is above Last, no read is queued and the next tick
            // writes a file with the header only. With the defaults 1 and 1000, this makes up to
            // 1000 write/read pairs on the device before the handler returns.
            for (uint id = (uint)numericUpDownFirst.Value; id <= (uint)numericUpDownLast.Value; id++)
            {
                // The read must follow the write, because the device answers with the address for
                // the ID just written.
                dev.Parameters[341].WriteToDevice(id, 0);
                UInt32 address = dev.Parameters[341].ReadFromDevice<UInt32>(0);
                if (address == 0)
                {
                    continue;
                }
                MemoryArea definitionArea = new MemoryArea(address, (uint)ErrorDefinition.SizeErrorDefinition, dev);
                definitionArea.ReadCompleted += DefinitionReadCompleted;
                definitionArea.ReadError += DefinitionReadError;
                lock (definitions)
                {
                    // Counted before the area is queued, so a completion can never lower the count
                    // before its read has been added.
                    pendingReads++;
                }
                ParaInterface.TransferListAddMemoryAreaOnce(definitionArea);
            }
            buttonExport.Enabled = false;
            labelState.Text = "Reading error descriptions ...";
            exportStarted = DateTime.Now;
            timerExport.Start();
        }

        private void DefinitionReadCompleted(object sender, EventArgs e)
        {
            // Parsed from the start of the area's data; the definition may still lack its texts,
            // which is why the timer also waits on IsComplete.
            var definition = new ErrorDefinition(((MemoryArea)sender).Data, 0, entry);
            lock (definitions)
            {
                definitions.Add(definition);
                pendingReads--;
            }
        }

        /// <summary>
        /// A failed read is only removed from the count, so the export does not wait for it; its ID
        /// is left out of the file.
        /// </summary>
        private void DefinitionReadError(object sender, EventArgs e)
        {
            logger.Error("Cannot read error definition at 0x" + ((MemoryArea)sender).MemoryAddress.ToString("x8"));
            lock (definitions)
            {
                pendingReads--;
            }
        }

        private void timerExport_Tick(object sender, EventArgs e)
        {
            List<ErrorDefinition> read;
            lock (definitions)
            {
                // Keeps waiting while reads are pending or a definition is incomplete, but for at
                // most 10 s. For example, at 10.5 s with 3 reads still outstanding, the export
                // goes on with whatever is complete.
                if ((pendingReads > 0 || definitions.Any(d => !d.IsComplete)) && DateTime.Now - exportStarted < TimeSpan.FromSeconds(10))
                {
                    return;
                }
                // Copied under the lock so late callbacks cannot change the list while it is
                // sorted and written.
                read = definitions.Where(d => d.IsComplete).ToList();
            }
            timerExport.Stop();
            read.Sort();

            // Overwrites the chosen file, encoded as UTF-8.
            StreamWriter file = new StreamWriter(saveFileDialog1.FileName, false, Encoding.UTF8);
            file.WriteLine("ErrorID; Description; Reaction; Reset reaction; Help");
            foreach (ErrorDefinition definition in read)
            {
                // Line breaks in the help text become spaces so every definition stays on one row.
                file.WriteLine(definition.ErrorID + "; " + definition.Description + "; " + definition.ErrorReaction + "; " +
                               definition.ErrorResetReaction + "; " + definition.HelpText.Replace("\r", " ").Replace("\n", " "));
            }
            file.Close();
            labelState.Text = read.Count + " error descriptions exported to " + saveFileDialog1.FileName;
            // The button stays disabled from the click until here, so only one export runs at a
            // time.
            buttonExport.Enabled = true;
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both IDs are limited to 1..65535, with defaults 1 and 1000; the timer's 500 ms interval
        /// sets how often the export is polled.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelFirst = new System.Windows.Forms.Label();
            this.labelLast = new System.Windows.Forms.Label();
            this.numericUpDownFirst = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownLast = new System.Windows.Forms.NumericUpDown();
            this.buttonExport = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.labelState = new System.Windows.Forms.Label();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.timerExport = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFirst)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownLast)).BeginInit();
            this.SuspendLayout();
            // 
            // labelFirst
            // 
            this.labelFirst.Location = new System.Drawing.Point(12, 14);
            this.labelFirst.Name = "labelFirst";
            this.labelFirst.Size = new System.Drawing.Size(100, 20);
            this.labelFirst.Text = "First Error ID";
            // 
            // labelLast
            // 
            this.labelLast.Location = new System.Drawing.Point(12, 42);
            this.labelLast.Name = "labelLast";
            this.labelLast.Size = new System.Drawing.Size(100, 20);
            this.labelLast.Text = "Last Error ID";
            // 
            // numericUpDownFirst
            // 
            this.numericUpDownFirst.Location = new System.Drawing.Point(118, 12);
            this.numericUpDownFirst.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.numericUpDownFirst.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownFirst.Name = "numericUpDownFirst";
            this.numericUpDownFirst.Size = new System.Drawing.Size(80, 20);
            this.numericUpDownFirst.TabIndex = 0;
            this.numericUpDownFirst.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // numericUpDownLast
            // 
            this.numericUpDownLast.Location = new System.Drawing.Point(118, 40);
            this.numericUpDownLast.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.numericUpDownLast.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownLast.Name = "numericUpDownLast";
            this.numericUpDownLast.Size = new System.Drawing.Size(80, 20);
            this.numericUpDownLast.TabIndex = 1;
            this.numericUpDownLast.Value = new decimal(new int[] { 1000, 0, 0, 0 });
            // 
            // buttonExport
            // 
            this.buttonExport.Location = new System.Drawing.Point(12, 72);
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.Size = new System.Drawing.Size(90, 23);
            this.buttonExport.TabIndex = 2;
            this.buttonExport.Text = "Export ...";
            this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Location = new System.Drawing.Point(292, 72);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(80, 23);
            this.buttonClose.TabIndex = 3;
            this.buttonClose.Text = "Close";
            // 
            // labelState
            // 
            this.labelState.Location = new System.Drawing.Point(12, 104);
            this.labelState.Name = "labelState";
            this.labelState.Size = new System.Drawing.Size(360, 36);
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "csv";
            this.saveFileDialog1.Filter = "csv-Files|*.csv|All Files|*.*";
            // 
            // timerExport
            // 
            this.timerExport.Interval = 500;
            this.timerExport.Tick += new System.EventHandler(this.timerExport_Tick);
            // 
            // DescriptionExport
            // 
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(384, 146);
            this.Controls.Add(this.labelFirst);
            this.Controls.Add(this.labelLast);
            this.Controls.Add(this.numericUpDownFirst);
            this.Controls.Add(this.numericUpDownLast);
            this.Controls.Add(this.buttonExport);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.labelState);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DescriptionExport";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFirst)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownLast)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label labelFirst;
        private System.Windows.Forms.Label labelLast;
        private System.Windows.Forms.NumericUpDown numericUpDownFirst;
        private System.Windows.Forms.NumericUpDown numericUpDownLast;
        private System.Windows.Forms.Button buttonExport;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Label labelState;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.Timer timerExport;

        #endregion
    }
}
