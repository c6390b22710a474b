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
            this.panelRange = new System.Windows.Forms.Panel();
            this.labelAddress = new System.Windows.Forms.Label();
            this.textBoxAddress = new System.Windows.Forms.TextBox();
            this.labelLength = new System.Windows.Forms.Label();
            this.textBoxLength = new System.Windows.Forms.TextBox();
            this.buttonRead = new System.Windows.Forms.Button();
            this.textBoxDump = new System.Windows.Forms.TextBox();
            this.panelRange.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelRange
            // 
            this.panelRange.Controls.Add(this.labelAddress);
            this.panelRange.Controls.Add(this.textBoxAddress);
            this.panelRange.Controls.Add(this.labelLength);
            this.panelRange.Controls.Add(this.textBoxLength);
            this.panelRange.Controls.Add(this.buttonRead);
            this.panelRange.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelRange.Location = new System.Drawing.Point(0, 0);
            this.panelRange.Name = "panelRange";
            this.panelRange.Size = new System.Drawing.Size(600, 30);
            this.panelRange.TabIndex = 0;
            // 
            // labelAddress
            // 
            this.labelAddress.AutoSize = true;
            this.labelAddress.Location = new System.Drawing.Point(3, 8);
            this.labelAddress.Name = "labelAddress";
            this.labelAddress.Size = new System.Drawing.Size(76, 13);
            this.labelAddress.TabIndex = 0;
            this.labelAddress.Text = "Address (hex):";
            // 
            // textBoxAddress
            // 
            this.textBoxAddress.Location = new System.Drawing.Point(95, 5);
            this.textBoxAddress.Name = "textBoxAddress";
            this.textBoxAddress.Size = new System.Drawing.Size(90, 20);
            this.textBoxAddress.TabIndex = 1;
            this.textBoxAddress.Text = "0";
            // 
            // labelLength
            // 
            this.labelLength.AutoSize = true;
            this.labelLength.Location = new System.Drawing.Point(200, 8);
            this.labelLength.Name = "labelLength";
            this.labelLength.Size = new System.Drawing.Size(80, 13);
            this.labelLength.TabIndex = 2;
            this.labelLength.Text = "Length (bytes):";
            // 
            // textBoxLength
            // 
            this.textBoxLength.Location = new System.Drawing.Point(295, 5);
            this.textBoxLength.Name = "textBoxLength";
            this.textBoxLength.Size = new System.Drawing.Size(60, 20);
            this.textBoxLength.TabIndex = 3;
            this.textBoxLength.Text = "256";
            // 
            // buttonRead
            // 
            this.buttonRead.Location = new System.Drawing.Point(370, 3);
            this.buttonRead.Name = "buttonRead";
            this.buttonRead.Size = new System.Drawing.Size(75, 23);
            this.buttonRead.TabIndex = 4;
            this.buttonRead.Text = "Read";
            this.buttonRead.UseVisualStyleBackColor = true;
            this.buttonRead.Click += new System.EventHandler(this.buttonRead_Click);
            // 
            // textBoxDump
            // 
            this.textBoxDump.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxDump.Font = new System.Drawing.Font("Courier New", 9F);
            this.textBoxDump.Location = new System.Drawing.Point(0, 30);
            this.textBoxDump.Multiline = true;
            this.textBoxDump.Name = "textBoxDump";
            this.textBoxDump.ReadOnly = true;
            this.textBoxDump.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxDump.Size = new System.Drawing.Size(600, 370);
            this.textBoxDump.TabIndex = 1;
            this.textBoxDump.WordWrap = false;
            // 
            // DockMemoryDump
            // 
            this.AcceptButton = this.buttonRead;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 400);
            this.Controls.Add(this.textBoxDump);
            this.Controls.Add(this.panelRange);
            this.Name = "DockMemoryDump";
            this.panelRange.ResumeLayout(false);
            this.panelRange.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Panel panelRange;
        private System.Windows.Forms.Label labelAddress;
        private System.Windows.Forms.TextBox textBoxAddress;
        private System.Windows.Forms.Label labelLength;
        private System.Windows.Forms.TextBox textBoxLength;
        private System.Windows.Forms.Button buttonRead;
        private System.Windows.Forms.TextBox textBoxDump;
    }
}
