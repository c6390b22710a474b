namespace TALTEDEX.Parametereditor
{
    partial class AddCustomViewElement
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
            this.comboBoxDevice = new System.Windows.Forms.ComboBox();
            this.labelView = new System.Windows.Forms.Label();
            this.listBoxDevice = new System.Windows.Forms.ListBox();
            this.listBoxView = new System.Windows.Forms.ListBox();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // comboBoxDevice
            // 
            this.comboBoxDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDevice.Location = new System.Drawing.Point(12, 12);
            this.comboBoxDevice.Name = "comboBoxDevice";
            this.comboBoxDevice.Size = new System.Drawing.Size(260, 21);
            this.comboBoxDevice.TabIndex = 0;
            this.comboBoxDevice.SelectedIndexChanged += new System.EventHandler(this.comboBoxDevice_SelectedIndexChanged);
            // 
            // labelView
            // 
            this.labelView.AutoSize = true;
            this.labelView.Location = new System.Drawing.Point(330, 15);
            this.labelView.Name = "labelView";
            this.labelView.Size = new System.Drawing.Size(70, 13);
            this.labelView.TabIndex = 1;
            this.labelView.Text = "In the view:";
            // 
            // listBoxDevice
            // 
            this.listBoxDevice.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.listBoxDevice.FormattingEnabled = true;
            this.listBoxDevice.IntegralHeight = false;
            this.listBoxDevice.Location = new System.Drawing.Point(12, 40);
            this.listBoxDevice.Name = "listBoxDevice";
            this.listBoxDevice.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxDevice.Size = new System.Drawing.Size(260, 350);
            this.listBoxDevice.TabIndex = 2;
            this.listBoxDevice.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.listBox_Format);
            this.listBoxDevice.DoubleClick += new System.EventHandler(this.buttonAdd_Click);
            // 
            // listBoxView
            // 
            this.listBoxView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.listBoxView.FormattingEnabled = true;
            this.listBoxView.IntegralHeight = false;
            this.listBoxView.Location = new System.Drawing.Point(330, 40);
            this.listBoxView.Name = "listBoxView";
            this.listBoxView.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxView.Size = new System.Drawing.Size(260, 350);
            this.listBoxView.TabIndex = 5;
            this.listBoxView.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.listBox_Format);
            this.listBoxView.DoubleClick += new System.EventHandler(this.buttonRemove_Click);
            // 
            // buttonAdd
            // 
            this.buttonAdd.Location = new System.Drawing.Point(282, 150);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(38, 23);
            this.buttonAdd.TabIndex = 3;
            this.buttonAdd.Text = ">";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // buttonRemove
            // 
            this.buttonRemove.Location = new System.Drawing.Point(282, 190);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(38, 23);
            this.buttonRemove.TabIndex = 4;
            this.buttonRemove.Text = "<";
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // AddCustomViewElement
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(602, 402);
            this.Controls.Add(this.comboBoxDevice);
            this.Controls.Add(this.labelView);
            this.Controls.Add(this.listBoxDevice);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.listBoxView);
            this.MinimizeBox = false;
            this.Name = "AddCustomViewElement";
            this.ShowInTaskbar = false;
            this.Text = "Edit elements of the custom view";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ComboBox comboBoxDevice;
        private System.Windows.Forms.Label labelView;
        private System.Windows.Forms.ListBox listBoxDevice;
        private System.Windows.Forms.ListBox listBoxView;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Button buttonRemove;
    }
}
