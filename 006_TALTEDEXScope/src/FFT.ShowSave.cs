/*
 * Exports this form's ZedGraph chart once the user confirms the save dialog. Most filter choices
 * render the pane to an image in the chosen format, while one choice writes the curves as
 * comma-separated text. That text has one header line, then one row per point of the first curve,
 * holding that point's X and the Y at the same index in every curve.
 */
namespace TALTEDEX.Scope
{
    using System;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Text;
    using ZedGraph;

    public partial class FFT
    {
        /// <summary>
        /// The chart menu's "Save As...": the chart as an image of the type chosen in the dialog,
        /// or its curves as CSV (frequency, then one column per curve).
        /// </summary>
        private void ShowSave(object sender, EventArgs e)
        {
            if (this.saveScopeFile.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
                return;
            string file = this.saveScopeFile.FileName;
            // FilterIndex counts from 1. Index 1, and any index not listed here, falls to PNG, so
            // the dialog's filter order has to match these cases.
            switch (this.saveScopeFile.FilterIndex)
            {
                case 2: this.zedGraphScope.GraphPane.GetImage().Save(file, ImageFormat.Gif); break;
                case 3: this.zedGraphScope.GraphPane.GetImage().Save(file, ImageFormat.Jpeg); break;
                case 4: this.zedGraphScope.GraphPane.GetImage().Save(file, ImageFormat.Tiff); break;
                case 5: this.zedGraphScope.GraphPane.GetImage().Save(file, ImageFormat.Bmp); break;
                case 6: this.zedGraphScope.GraphPane.GetImage().Save(file, ImageFormat.Emf); break;
                case 7: File.WriteAllText(file, this.CurvesAsCSV()); break;
                default: this.zedGraphScope.GraphPane.GetImage().Save(file, ImageFormat.Png); break;
            }
        }

        private string CurvesAsCSV()
        {
            CurveList curves = this.zedGraphScope.GraphPane.CurveList;
            // The header row starts with this label, then adds one column per curve, with each
            // label passed through CheckCSVString.
            StringBuilder csv = new StringBuilder("Frequency [Hz]");
            foreach (CurveItem curve in curves)
                csv.Append(",").Append(this.CheckCSVString(curve.Label.Text));
            csv.AppendLine();
            // The Count test leaves an empty chart with just the header line. The row count and
            // the X column both come only from the first curve.
            for (int i = 0; curves.Count > 0 && i < curves[0].Points.Count; i++)
            {
                // InvariantCulture always writes a '.' decimal point. Under a culture with comma
                // decimals, 1234.5 would become "1234,5" and split into two fields.
                csv.Append(curves[0].Points[i].X.ToString(System.Globalization.CultureInfo.InvariantCulture));
                foreach (CurveItem curve in curves)
                    csv.Append(",").Append(curve.Points[i].Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
                csv.AppendLine();
            }
            return csv.ToString();
        }
    }
}
