/*
 * Shows the one-sided amplitude spectrum of a real sampled signal in a ZedGraph chart, along with
 * a peak-hold curve that carries over between calls. AddFFTCurve runs the transform and clears
 * every curve and Y axis. It then re-adds the spectrum on a fresh axis built by AddAxis and merges
 * the result into the stored maxima. Context-menu handlers toggle point symbols and a logarithmic
 * Y axis through the MarkDataPoints and LogScale fields, which also set the check marks each time
 * the menu is built. The zoom handler stops the axes from scrolling into negative ranges.
 */
namespace TALTEDEX.Scope
{
    using MathNet.Numerics.IntegralTransforms;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Numerics;
    using System.Windows.Forms;
    using ZedGraph;

    public partial class FFT : Form
    {
        /// <summary>
        /// Mirrors the "Mark data points" check; AddFFTCurve resets it to false because its curves
        /// are created without symbols.
        /// </summary>
        private bool MarkDataPoints;
        /// <summary>
        /// Chooses the axis type in AddAxis and the initial check of the "Log Scale" item.
        /// </summary>
        private bool LogScale = false;

        /// <summary>
        /// Per-frequency peak values kept across AddFFTCurve calls; restarted whenever the number
        /// of spectrum points changes.
        /// </summary>
        private PointPairList MaxFFTDataPoints;

        private IContainer components = null;
        private ZedGraphControl zedGraphScope;
        private SaveFileDialog saveScopeFile;

        /// <summary>
        /// The caption comes from Name; MaxGrace 0 makes the X axis end at the last plotted
        /// frequency.
        /// </summary>
        public FFT(string Name)
        {
            this.InitializeComponent();

            this.Text = Name;
            this.zedGraphScope.GraphPane.Title.IsVisible = false;
            this.zedGraphScope.GraphPane.XAxis.Title.IsVisible = false;
            this.zedGraphScope.GraphPane.YAxis.Title.IsVisible = false;
            this.zedGraphScope.GraphPane.IsFontsScaled = false;
            this.zedGraphScope.GraphPane.XAxis.Scale.MaxGrace = 0;
            this.zedGraphScope.ZoomEvent += new ZedGraphControl.ZoomEventHandler(this.ZedGraphScope_ZoomEvent);
            this.zedGraphScope.GraphPane.Chart.Fill = new Fill(Color.White, Color.LightGoldenrodYellow, 45f);
        }

        public void AddFFTCurve(List<double> Samples, double SampleTime, string name, string unit)
        {
            // Point-value tooltips are turned off while the curves are rebuilt and restored at the
            // end of the method.
            bool IsYPointValues = this.zedGraphScope.IsShowPointValues;
            this.zedGraphScope.IsShowPointValues = false;

            //FFT ********************************************
            var complexSignal = new List<Complex>();
            for (int i = 0; i < Samples.Count; i++)
            {
                complexSignal.Add(new Complex(Samples[i], 0));
            }
            var complexSignalArray = complexSignal.ToArray();
            // Bluestein accepts any length, not only powers of two, and overwrites the array with
            // the spectrum; an empty Samples list makes the index 0 read below throw.
            Fourier.BluesteinForward(complexSignalArray, FourierOptions.Default);

            PointPairList FFTAdd = new PointPairList();
            // Bin spacing is 1/(N*T); for example, N = 1000 samples at T = 0.001 s gives 1 Hz per
            // bin, so bin 10 plots at 10 Hz.
            double xTskaling = 1 / (Samples.Count * SampleTime);

            // 0 Hz
            double sqrtN = Math.Sqrt(Samples.Count);
            // The 0 Hz bin has no mirrored partner, so unlike the others it is not doubled.
            FFTAdd.Add(0, complexSignalArray[0].Magnitude / sqrtN);
            // other samples
            for (int i = 1; i < complexSignalArray.Length / 2; i++)
            {
                // For real input the upper half mirrors the lower half, so only bins below N/2 are
                // kept and doubled to fold in the mirror. With N = 8, bins 1 to 3 plus 0 Hz give 4
                // points and the N/2 bin is not plotted.
                FFTAdd.Add(i * xTskaling, 2 * complexSignalArray[i].Magnitude / sqrtN);
            }

            //keep max and min value and axis settings
            double Max = this.zedGraphScope.GraphPane.YAxis.Scale.Max;
            // The Y scale is captured before the axes are removed so a zoomed view can be put back
            // afterwards.
            double Min = this.zedGraphScope.GraphPane.YAxis.Scale.Min;
            double MajorStep = this.zedGraphScope.GraphPane.YAxis.Scale.MajorStep;
            double MinorStep = this.zedGraphScope.GraphPane.YAxis.Scale.MinorStep;
            bool MajorStepAuto = this.zedGraphScope.GraphPane.YAxis.Scale.MajorStepAuto;
            bool MinorStepAuto = this.zedGraphScope.GraphPane.YAxis.Scale.MinorStepAuto;

            //erase axis before readd new ones
            while (this.zedGraphScope.GraphPane.CurveList.Count > 0)
            { this.zedGraphScope.GraphPane.CurveList.RemoveAt(0); }
            // Y axes are removed too, so AddAxis starts from an empty list rather than stacking a
            // new axis on every call.
            while (this.zedGraphScope.GraphPane.YAxisList.Count > 0)
            { this.zedGraphScope.GraphPane.YAxisList.RemoveAt(0); }
            while (this.zedGraphScope.GraphPane.Y2AxisList.Count > 0)
            { this.zedGraphScope.GraphPane.Y2AxisList.RemoveAt(0); }

            //Add the line
            LineItem myItem = this.zedGraphScope.GraphPane.AddCurve(name, FFTAdd, Color.Blue, SymbolType.None);
            myItem.YAxisIndex = 0;

            // Index 0 is even, so the curve gets a left-hand Y axis.
            this.AddAxis(unit, 0, ref myItem, Color.Blue);

            //calculate the worst values between FFT and MaxFFT
            if (this.MaxFFTDataPoints == null || this.MaxFFTDataPoints.Count != FFTAdd.Count)
            {
                // On the first call, or when the sample count changed, the peak restarts as the
                // current spectrum and no red curve is drawn this time.
                this.MaxFFTDataPoints = new PointPairList(FFTAdd);
            }
            else
            {
                // Old peaks are keyed by frequency; the lookup below needs every frequency to
                // match a stored one, which requires the same count and the same SampleTime as
                // before.
                var dictFFT = MaxFFTDataPoints.ToDictionary<PointPair, double>(i => i.X);

                this.MaxFFTDataPoints = new PointPairList(FFTAdd);
                foreach (var p in MaxFFTDataPoints)
                {
                    double oldPeak = dictFFT[p.X].Y;
                    // Keeps the larger value per bin: an old peak of 0.8 against a new 0.5 stays
                    // 0.8, while a new 1.2 replaces it.
                    if (p.Y < oldPeak)
                    { p.Y = oldPeak; }
                }

                // The peak curve is added after the spectrum and shares its axis 0.
                LineItem myMaxFFTAdd = this.zedGraphScope.GraphPane.AddCurve(name + " max", MaxFFTDataPoints, Color.Red, SymbolType.None);
                myMaxFFTAdd.YAxisIndex = 0;
            }

            this.MarkDataPoints = false;

            // When not zoomed, the axes autoscale and the X minimum sits one minor step below 0 so
            // the 0 Hz point clears the axis.
            if (this.zedGraphScope.GraphPane.IsZoomed == false)
            {
                this.zedGraphScope.GraphPane.XAxis.Scale.Min = -this.zedGraphScope.GraphPane.XAxis.Scale.MinorStep;

                this.zedGraphScope.AxisChange();
                this.zedGraphScope.Invalidate();
            }
            else
            {
                // When zoomed, the saved Y settings are written back so new data does not change
                // the user's view.
                this.zedGraphScope.Invalidate();
                this.zedGraphScope.GraphPane.YAxis.Scale.Max = Max;
                this.zedGraphScope.GraphPane.YAxis.Scale.Min = Min;
                this.zedGraphScope.GraphPane.YAxis.Scale.MajorStep = MajorStep;
                this.zedGraphScope.GraphPane.YAxis.Scale.MinorStep = MinorStep;
                this.zedGraphScope.GraphPane.YAxis.Scale.MajorStepAuto = MajorStepAuto;
                this.zedGraphScope.GraphPane.YAxis.Scale.MinorStepAuto = MinorStepAuto;
            }

            this.zedGraphScope.IsShowPointValues = IsYPointValues;
        }

        /// <summary>
        /// Even indices get a left Y axis whose type follows LogScale; odd indices get a right Y2
        /// axis, and the curve is flagged to use it. Tics point outward and labels take the curve
        /// colour.
        /// </summary>
        private void AddAxis(string unit, int AxisIndex, ref LineItem myItem, Color AxeColor)
        {
            if (AxisIndex == 0 || AxisIndex % 2 == 0)
            {
                YAxis YAxis = new YAxis(unit);
                if (this.LogScale == false)
                { YAxis.Type = AxisType.Linear; }
                else
                { YAxis.Type = AxisType.Log; }
                this.zedGraphScope.GraphPane.YAxisList.Add(YAxis);

                YAxis.MajorTic.IsInside = false;
                YAxis.MinorTic.IsInside = false;
                YAxis.MajorTic.IsOpposite = false;
                YAxis.MinorTic.IsOpposite = false;
                YAxis.Scale.Align = AlignP.Inside;
                YAxis.Scale.FontSpec.FontColor = AxeColor;
                YAxis.Title.FontSpec.FontColor = AxeColor;
            }
            else
            {
                myItem.IsY2Axis = true;

                Y2Axis Y2Axis = new Y2Axis(unit);
                this.zedGraphScope.GraphPane.Y2AxisList.Add(Y2Axis);
                this.zedGraphScope.GraphPane.Y2Axis.IsVisible = true;
                Y2Axis.IsVisible = true;

                Y2Axis.MajorTic.IsInside = false;
                Y2Axis.MinorTic.IsInside = false;
                Y2Axis.MajorTic.IsOpposite = false;
                Y2Axis.MinorTic.IsOpposite = false;
                Y2Axis.Scale.Align = AlignP.Inside;
                Y2Axis.Scale.FontSpec.FontColor = AxeColor;
                Y2Axis.Title.FontSpec.FontColor = AxeColor;
            }
        }

        /// <summary>
        /// Runs each time the chart's context menu opens, so items are re-created and their checks
        /// read from the fields; the insert positions depend on the default menu order after the
        /// Copy entry is removed.
        /// </summary>
        private void zedGraphScope_ContextMenuBuilder(ZedGraphControl sender, ContextMenuStrip menuStrip, Point mousePt, ZedGraphControl.ContextMenuObjectState objState)
        {
            menuStrip.Items.RemoveAt(1);  // Remove Copy

            //Save As...
            ToolStripMenuItem Save_As = new ToolStripMenuItem();
            Save_As.Name = "Save As...";
            Save_As.Text = "Save As...";
            Save_As.Click += this.ShowSave;
            menuStrip.Items.Insert(1, Save_As);

            //Mark data points
            ToolStripMenuItem Mark_data_points = new ToolStripMenuItem();
            Mark_data_points.Name = "Mark data points";
            Mark_data_points.Text = "Mark data points";
            Mark_data_points.Checked = this.MarkDataPoints;
            Mark_data_points.CheckOnClick = true;
            Mark_data_points.CheckedChanged += new EventHandler(this.Mark_data_points_CheckedChanged);
            menuStrip.Items.Insert(6, Mark_data_points);

            //Log Scale
            ToolStripMenuItem Log_Scale = new ToolStripMenuItem();
            Log_Scale.Name = "Log Scale";
            Log_Scale.Text = "Log Scale";
            Log_Scale.Checked = this.LogScale;
            Log_Scale.CheckOnClick = true;
            Log_Scale.CheckedChanged += new EventHandler(this.LogScale_CheckedChanged);
            menuStrip.Items.Insert(7, Log_Scale);
        }

        /// <summary>
        /// Toggles from the field rather than the sender's Checked; every curve here comes from
        /// AddCurve, so the LineItem cast holds.
        /// </summary>
        private void Mark_data_points_CheckedChanged(object sender, EventArgs e)
        {
            if (this.MarkDataPoints == false)
            {
                foreach (CurveItem item in this.zedGraphScope.GraphPane.CurveList)
                {
                    ((LineItem)item).Symbol.Type = SymbolType.Circle;
                }
                this.MarkDataPoints = true;
            }
            else
            {
                foreach (CurveItem item in this.zedGraphScope.GraphPane.CurveList)
                {
                    ((LineItem)item).Symbol.Type = SymbolType.None;
                }

                this.MarkDataPoints = false;
            }

            this.zedGraphScope.Invalidate();
        }

        /// <summary>
        /// Spectrum and peak share one axis, so it is set once per curve; AxisChange is needed to
        /// recompute the scale for the new type.
        /// </summary>
        private void LogScale_CheckedChanged(object sender, EventArgs e)
        {
            if (this.LogScale == false)
            {
                foreach (CurveItem item in this.zedGraphScope.GraphPane.CurveList)
                {
                    item.GetYAxis(this.zedGraphScope.GraphPane).Type = AxisType.Log;
                }

                this.LogScale = true;
            }
            else
            {
                foreach (CurveItem item in this.zedGraphScope.GraphPane.CurveList)
                {
                    item.GetYAxis(this.zedGraphScope.GraphPane).Type = AxisType.Linear;
                }
                this.LogScale = false;
            }

            this.zedGraphScope.AxisChange();
            this.zedGraphScope.Refresh();
        }

        /// <summary>
        /// Fields containing a quote, comma, CR or LF are wrapped in quotes with inner quotes
        /// doubled, so a"b becomes "a""b".
        /// </summary>
        private string CheckCSVString(string field)
        {
            string checkedString = field;
            if (field.IndexOfAny("\",\n\r".ToCharArray()) > -1)
            {
                checkedString = "\"" + field.Replace("\"", "\"\"") + "\"";
            }
            return checkedString;
        }

        /// <summary>
        /// Magnitudes are never negative, so Y is kept at 0 and above, and X may not pass the same
        /// one-minor-step margin used when unzoomed.
        /// </summary>
        private void ZedGraphScope_ZoomEvent(ZedGraphControl sender, ZoomState oldState, ZoomState newState)
        {
            //prevention of negative values
            if (this.zedGraphScope.GraphPane.YAxis.Scale.Min < 0)
            {
                this.zedGraphScope.GraphPane.YAxis.Scale.Min = 0;
            }
            if (this.zedGraphScope.GraphPane.XAxis.Scale.Min < -this.zedGraphScope.GraphPane.XAxis.Scale.MinorStep)
            {
                this.zedGraphScope.GraphPane.XAxis.Scale.Min = -this.zedGraphScope.GraphPane.XAxis.Scale.MinorStep;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FFT));
            this.zedGraphScope = new ZedGraphControl();
            this.saveScopeFile = new SaveFileDialog();
            this.SuspendLayout();
            // 
            // zedGraphScope
            // 
            this.zedGraphScope.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right);
            this.zedGraphScope.Location = new Point(-1, -1);
            this.zedGraphScope.Margin = new Padding(4);
            this.zedGraphScope.Name = "zedGraphScope";
            this.zedGraphScope.ScrollGrace = 0D;
            this.zedGraphScope.ScrollMaxX = 0D;
            this.zedGraphScope.ScrollMaxY = 0D;
            this.zedGraphScope.ScrollMaxY2 = 0D;
            this.zedGraphScope.ScrollMinX = 0D;
            this.zedGraphScope.ScrollMinY = 0D;
            this.zedGraphScope.ScrollMinY2 = 0D;
            this.zedGraphScope.Size = new Size(946, 540);
            this.zedGraphScope.TabIndex = 106;
            this.zedGraphScope.ContextMenuBuilder += new ZedGraphControl.ContextMenuBuilderEventHandler(this.zedGraphScope_ContextMenuBuilder);
            // 
            // saveScopeFile
            // 
            this.saveScopeFile.Filter = "png file (*.png)|*.png|gif file (*.gif)|*.gif|jpg file (*.jpg)|*.jpg|tif file (*.tif)|*.tif|bmp file (*.bmp)|*.bmp|emf file (*.emf)|*.emf|csv file (*.csv)|*.csv";
            // 
            // FFT
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(944, 538);
            this.Controls.Add(this.zedGraphScope);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "FFT";
            this.Text = "FFT";
            this.ResumeLayout(false);

        }
    }
}
