namespace TALTEDEX.Parametereditor
{
    partial class DockMemoryDump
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
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripLabelAddress = new System.Windows.Forms.ToolStripLabel();
            this.toolStripTextBoxAddress = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripLabelLength = new System.Windows.Forms.ToolStripLabel();
            this.toolStripTextBoxLength = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripButtonRead = new System.Windows.Forms.ToolStripButton();
            this.textBoxDump = new System.Windows.Forms.TextBox();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabelAddress,
            this.toolStripTextBoxAddress,
            this.toolStripLabelLength,
            this.toolStripTextBoxLength,
            this.toolStripButtonRead});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(600, 25);
            this.toolStrip.TabIndex = 0;
            // 
            // toolStripLabelAddress
            // 
            this.toolStripLabelAddress.Name = "toolStripLabelAddress";
            this.toolStripLabelAddress.Size = new System.Drawing.Size(80, 22);
            this.toolStripLabelAddress.Text = "Address (hex):";
            // 
            // toolStripTextBoxAddress
            // 
            this.toolStripTextBoxAddress.Name = "toolStripTextBoxAddress";
            this.toolStripTextBoxAddress.Size = new System.Drawing.Size(80, 25);
            this.toolStripTextBoxAddress.Text = "0";
            // 
            // toolStripLabelLength
            // 
            this.toolStripLabelLength.Name = "toolStripLabelLength";
            this.toolStripLabelLength.Size = new System.Drawing.Size(78, 22);
            this.toolStripLabelLength.Text = "Length (bytes):";
            // 
            // toolStripTextBoxLength
            // 
            this.toolStripTextBoxLength.Name = "toolStripTextBoxLength";
            this.toolStripTextBoxLength.Size = new System.Drawing.Size(60, 25);
            this.toolStripTextBoxLength.Text = "256";
            // 
            // toolStripButtonRead
            // 
            this.toolStripButtonRead.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonRead.Name = "toolStripButtonRead";
            this.toolStripButtonRead.Size = new System.Drawing.Size(37, 22);
            this.toolStripButtonRead.Text = "Read";
            this.toolStripButtonRead.Click += new System.EventHandler(this.toolStripButtonRead_Click);
            // 
            // textBoxDump
            // 
            this.textBoxDump.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxDump.Font = new System.Drawing.Font("Courier New", 9F);
            this.textBoxDump.Location = new System.Drawing.Point(0, 25);
            this.textBoxDump.Multiline = true;
            this.textBoxDump.Name = "textBoxDump";
            this.textBoxDump.ReadOnly = true;
            this.textBoxDump.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxDump.Size = new System.Drawing.Size(600, 375);
            this.textBoxDump.TabIndex = 1;
            this.textBoxDump.WordWrap = false;
            // 
            // DockMemoryDump
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 400);
            this.Controls.Add(this.textBoxDump);
            this.Controls.Add(this.toolStrip);
            this.Name = "DockMemoryDump";
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripLabel toolStripLabelAddress;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBoxAddress;
        private System.Windows.Forms.ToolStripLabel toolStripLabelLength;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBoxLength;
        private System.Windows.Forms.ToolStripButton toolStripButtonRead;
        private System.Windows.Forms.TextBox textBoxDump;
    }
}
