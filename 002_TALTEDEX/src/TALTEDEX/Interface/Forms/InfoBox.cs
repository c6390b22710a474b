/*
 * Builds a fixed-size dialog from a title, three text lines, a button set and an icon, and either
 * runs it modally through the static Show or lets a caller keep an instance open and drive its
 * progress bar. The constructor calls InitializeComponent first, because every later assignment
 * writes to controls that it creates. The three progress properties pass straight through to the
 * ProgressBar, and the value is clamped into range.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TALTEDEX.Interface.Forms
{
    /// <summary>
    /// Message box of the tool set: a title, up to three lines of text, an icon and OK/Cancel
    /// buttons; with NORMAL_PROGRESS and no buttons it is a progress window shown with Show().
    /// </summary>
    public class InfoBox : Form
    {
        public enum InfoBoxButtons
        {
            NONE,
            OK,
            OKCancel
        }

        /// <summary>
        /// ERROR and Error are one icon under two names.
        /// </summary>
        public enum InfoBoxIcons
        {
            NORMAL_PROGRESS,
            Information,
            Question,
            Warning,
            Error,
            ERROR = Error
        }

        private PictureBox pictureBoxIcon;
        private Label labelText1;
        private Label labelText2;
        private Label labelText3;
        private ProgressBar progressBar;
        private Button buttonOK;
        private Button buttonCancel;

        public InfoBox(string title, string text1, string text2, string text3, InfoBoxButtons buttons, InfoBoxIcons icon)
        {
            InitializeComponent();
            this.Text = title;
            labelText1.Text = text1;
            labelText2.Text = text2;
            labelText3.Text = text3;
            // The bar is visible only for NORMAL_PROGRESS, and that icon also gets no image,
            // because the switch below has no case for it.
            progressBar.Visible = icon == InfoBoxIcons.NORMAL_PROGRESS;
            switch (icon)
            {
                case InfoBoxIcons.Information: pictureBoxIcon.Image = SystemIcons.Information.ToBitmap(); break;
                case InfoBoxIcons.Question: pictureBoxIcon.Image = SystemIcons.Question.ToBitmap(); break;
                case InfoBoxIcons.Warning: pictureBoxIcon.Image = SystemIcons.Warning.ToBitmap(); break;
                case InfoBoxIcons.Error: pictureBoxIcon.Image = SystemIcons.Error.ToBitmap(); break;
            }
            // NONE hides both buttons, OK shows only OK, and OKCancel shows both; each button
            // closes the dialog through its DialogResult.
            buttonOK.Visible = buttons != InfoBoxButtons.NONE;
            buttonCancel.Visible = buttons == InfoBoxButtons.OKCancel;
        }

        public static DialogResult Show(string title, string text1, string text2, string text3, InfoBoxButtons buttons, InfoBoxIcons icon)
        {
            // The using block disposes the form as soon as ShowDialog returns, so the DialogResult
            // is all the caller gets back.
            using (InfoBox box = new InfoBox(title, text1, text2, text3, buttons, icon))
            {
                return box.ShowDialog();
            }
        }

        public int ProgressMinValue
        {
            get { return progressBar.Minimum; }
            set { progressBar.Minimum = value; }
        }

        public int ProgressMaxValue
        {
            get { return progressBar.Maximum; }
            set { progressBar.Maximum = value; }
        }

        public int ProgressValue
        {
            get { return progressBar.Value; }
            // Clamps into [Minimum, Maximum] before assigning, because ProgressBar rejects
            // out-of-range values; with limits 0..100, 150 becomes 100 and -5 becomes 0.
            set { progressBar.Value = Math.Min(Math.Max(value, progressBar.Minimum), progressBar.Maximum); }
        }

        private void InitializeComponent()
        {
            this.pictureBoxIcon = new System.Windows.Forms.PictureBox();
            this.labelText1 = new System.Windows.Forms.Label();
            this.labelText2 = new System.Windows.Forms.Label();
            this.labelText3 = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBoxIcon
            // 
            this.pictureBoxIcon.Location = new System.Drawing.Point(12, 12);
            this.pictureBoxIcon.Name = "pictureBoxIcon";
            this.pictureBoxIcon.Size = new System.Drawing.Size(32, 32);
            this.pictureBoxIcon.TabStop = false;
            // 
            // labelText1
            // 
            this.labelText1.Location = new System.Drawing.Point(56, 12);
            this.labelText1.Name = "labelText1";
            this.labelText1.Size = new System.Drawing.Size(316, 18);
            // 
            // labelText2
            // 
            this.labelText2.Location = new System.Drawing.Point(56, 32);
            this.labelText2.Name = "labelText2";
            this.labelText2.Size = new System.Drawing.Size(316, 18);
            // 
            // labelText3
            // 
            this.labelText3.Location = new System.Drawing.Point(56, 52);
            this.labelText3.Name = "labelText3";
            this.labelText3.Size = new System.Drawing.Size(316, 18);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(56, 76);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(316, 16);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(216, 100);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(297, 100);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            // 
            // InfoBox
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(384, 133);
            this.Controls.Add(this.pictureBoxIcon);
            this.Controls.Add(this.labelText1);
            this.Controls.Add(this.labelText2);
            this.Controls.Add(this.labelText3);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InfoBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
