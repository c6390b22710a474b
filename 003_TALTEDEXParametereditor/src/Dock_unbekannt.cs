/*
 * Acts as the dock window for an id that no plugin supplies, showing that id in a centered label
 * that fills the window.
 */
using System;
using System.Windows.Forms;
using TALTEDEX.Interface;
using TALTEDEX.PlugIn;

namespace TALTEDEX.Parametereditor
{
    /// <summary>
    /// Window shown for a dock window id that no plugin provides.
    /// </summary>
    class Dock_unbekannt : Dock_template
    {
        private System.Windows.Forms.Label labelUnknown;

        public Dock_unbekannt(UInt16 id, Device dev)
        {
            // Stores the id and device in fields inherited from Dock_template before the controls
            // are built.
            this.id = id;
            this.device = dev;
            InitializeComponent();
            labelUnknown.Text = "Unknown window (id " + id + ")";
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.labelUnknown = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelUnknown
            // 
            this.labelUnknown.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelUnknown.Location = new System.Drawing.Point(0, 0);
            this.labelUnknown.Name = "labelUnknown";
            this.labelUnknown.Size = new System.Drawing.Size(300, 100);
            this.labelUnknown.TabIndex = 0;
            this.labelUnknown.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Dock_unbekannt
            // 
            this.ClientSize = new System.Drawing.Size(300, 100);
            this.Controls.Add(this.labelUnknown);
            this.Name = "Dock_unbekannt";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
