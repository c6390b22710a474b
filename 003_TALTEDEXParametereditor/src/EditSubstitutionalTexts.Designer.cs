namespace TALTEDEX.Parametereditor
{
    partial class EditSubstitutionalTexts
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelDeviceName = new System.Windows.Forms.Label();
            this.textBoxDeviceName = new System.Windows.Forms.TextBox();
            this.labelVersion = new System.Windows.Forms.Label();
            this.numericUpDownVersionHigh = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownVersionLow = new System.Windows.Forms.NumericUpDown();
            this.dataGridViewTexts = new System.Windows.Forms.DataGridView();
            this.ColumnParaId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnDeviceText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnErsatzText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownVersionHigh)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownVersionLow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTexts)).BeginInit();
            this.SuspendLayout();
            // 
            // labelDeviceName
            // 
            this.labelDeviceName.AutoSize = true;
            this.labelDeviceName.Location = new System.Drawing.Point(12, 15);
            this.labelDeviceName.Name = "labelDeviceName";
            this.labelDeviceName.Size = new System.Drawing.Size(44, 13);
            this.labelDeviceName.TabIndex = 0;
            this.labelDeviceName.Text = "Device:";
            // 
            // textBoxDeviceName
            // 
            this.textBoxDeviceName.Location = new System.Drawing.Point(70, 12);
            this.textBoxDeviceName.Name = "textBoxDeviceName";
            this.textBoxDeviceName.Size = new System.Drawing.Size(200, 20);
            this.textBoxDeviceName.TabIndex = 1;
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new System.Drawing.Point(290, 15);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(67, 13);
            this.labelVersion.TabIndex = 2;
            this.labelVersion.Text = "From version:";
            // 
            // numericUpDownVersionHigh
            // 
            this.numericUpDownVersionHigh.Location = new System.Drawing.Point(370, 12);
            this.numericUpDownVersionHigh.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.numericUpDownVersionHigh.Name = "numericUpDownVersionHigh";
            this.numericUpDownVersionHigh.Size = new System.Drawing.Size(60, 20);
            this.numericUpDownVersionHigh.TabIndex = 3;
            // 
            // numericUpDownVersionLow
            // 
            this.numericUpDownVersionLow.Location = new System.Drawing.Point(440, 12);
            this.numericUpDownVersionLow.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.numericUpDownVersionLow.Name = "numericUpDownVersionLow";
            this.numericUpDownVersionLow.Size = new System.Drawing.Size(60, 20);
            this.numericUpDownVersionLow.TabIndex = 4;
            // 
            // dataGridViewTexts
            // 
            this.dataGridViewTexts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewTexts.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewTexts.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnParaId,
            this.ColumnDeviceText,
            this.ColumnErsatzText});
            this.dataGridViewTexts.Location = new System.Drawing.Point(12, 42);
            this.dataGridViewTexts.Name = "dataGridViewTexts";
            this.dataGridViewTexts.Size = new System.Drawing.Size(496, 310);
            this.dataGridViewTexts.TabIndex = 5;
            // 
            // ColumnParaId
            // 
            this.ColumnParaId.HeaderText = "ParaID";
            this.ColumnParaId.Name = "ColumnParaId";
            this.ColumnParaId.Width = 70;
            // 
            // ColumnDeviceText
            // 
            this.ColumnDeviceText.HeaderText = "Device text";
            this.ColumnDeviceText.Name = "ColumnDeviceText";
            this.ColumnDeviceText.Width = 150;
            // 
            // ColumnErsatzText
            // 
            this.ColumnErsatzText.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColumnErsatzText.HeaderText = "Substitutional text";
            this.ColumnErsatzText.Name = "ColumnErsatzText";
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(352, 362);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 6;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(433, 362);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // EditSubstitutionalTexts
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(520, 397);
            this.Controls.Add(this.labelDeviceName);
            this.Controls.Add(this.textBoxDeviceName);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.numericUpDownVersionHigh);
            this.Controls.Add(this.numericUpDownVersionLow);
            this.Controls.Add(this.dataGridViewTexts);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.MinimizeBox = false;
            this.Name = "EditSubstitutionalTexts";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit substitutional texts";
            this.Load += new System.EventHandler(this.EditSubstitutionalTexts_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownVersionHigh)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownVersionLow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTexts)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelDeviceName;
        private System.Windows.Forms.TextBox textBoxDeviceName;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.NumericUpDown numericUpDownVersionHigh;
        private System.Windows.Forms.NumericUpDown numericUpDownVersionLow;
        private System.Windows.Forms.DataGridView dataGridViewTexts;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnParaId;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnDeviceText;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnErsatzText;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
