/*
 * Plots time series of parameter values in a dockable window, with each curve on a left or right Y
 * axis. AddParameterToGraph registers a parameter and SubID by adding one unchecked entry under
 * "Signals left" and one under "Signals right", each tagged with an object array of the Parameter,
 * the SubID and a side flag. The user checks entries to choose what is drawn. UpdateGraph clears
 * the pane and GenerateGraphData draws each supplied ParameterPointPairList whose parameter and
 * SubID match a checked entry, cut to the time window chosen in the combo box. GetPersistString
 * saves the checked entries with the docking layout, export writes the drawn curves to CSV, and
 * sample-time changes are raised only after the window has first been shown.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using ZedGraph;
using System.Drawing;
using System.IO.Ports;
using TALTEDEX.Interface;
using TALTEDEX.Interface.Forms;

namespace TALTEDEX.Parametereditor
{
    public partial class Oscilloscope : DockContent
    {
        /// <summary>
        /// Carries the SampleTimeItem chosen in the sample-time combo box; it is raised through a
        /// plain EventHandler, so subscribers cast the EventArgs to this type to read it.
        /// </summary>
        public class SampleTimeEventArgs : EventArgs
        {
            public SampleTimeItem SampleTime{ get; set; }

            public SampleTimeEventArgs(SampleTimeItem it)
            {
                this.SampleTime = it;
            }
        }

        /// <summary>
        /// Raised only from toolStripComboBoxSampleTime_SelectedIndexChanged, with this form as
        /// sender and a SampleTimeEventArgs as argument.
        /// </summary>
        public event EventHandler OscilloscopeSampleTimeChangedEvent;

        /// <summary>
        /// Curve palette shared by both axes; GenerateGraphData takes one color per drawn curve and
        /// wraps to index 0 after the tenth, so the eleventh curve is red again.
        /// </summary>
        Color[] myColors = { Color.Red, Color.Blue, Color.Green, Color.Yellow, Color.Black, Color.DarkRed, Color.DarkBlue, Color.DarkGreen, Color.DarkCyan, Color.LightBlue };

        /// <summary>
        /// Builds the controls, sets the ivory pane background and gray Y grid, and fills both
        /// combo boxes; selecting defaults and attaching the change handler wait for the Shown
        /// event.
        /// </summary>
        public Oscilloscope(TALTEDEXParaInterface PInterface)
        {
            InitializeComponent();

            GraphPane p = this.Graph.GraphPane;

            p.Fill = new ZedGraph.Fill(Color.Ivory, Color.Ivory);
            p.Chart.Fill = p.Fill;
            p.YAxis.MajorGrid.IsVisible = true;
            p.YAxis.MajorGrid.Color = Color.Gray;

            // Window lengths in seconds; -1 shows as "all" and makes GenerateGraphData skip
            // trimming, while e.g. 60*15 = 900 shows as "15 min".
            toolStripComboBoxWindow.Items.Add(new TimeLineItem   (-1));
            toolStripComboBoxWindow.Items.Add(new TimeLineItem   (30));
            toolStripComboBoxWindow.Items.Add(new TimeLineItem   (60));
            toolStripComboBoxWindow.Items.Add(new TimeLineItem   (60*5));
            toolStripComboBoxWindow.Items.Add(new TimeLineItem   (60*15));
            toolStripComboBoxWindow.Items.Add(new TimeLineItem   (60*30));
            toolStripComboBoxWindow.Items.Add(new TimeLineItem   (60*60));
            toolStripComboBoxWindow.Items.Add(new TimeLineItem   (60*60*2));
            toolStripComboBoxWindow.Items.Add(new TimeLineItem   (60*60*4));
            toolStripComboBoxWindow.Items.Add(new TimeLineItem   (60*60*12));
            toolStripComboBoxWindow.Items.Add(new TimeLineItem   (60*60*24));

            // Sample times in seconds, shown through SampleTimeItem.ToString, e.g. 60*5 = 300
            // shows as "5 min".
            toolStripComboBoxSampleTime.Items.Add(new SampleTimeItem(1));
            toolStripComboBoxSampleTime.Items.Add(new SampleTimeItem(5));
            toolStripComboBoxSampleTime.Items.Add(new SampleTimeItem(10));
            toolStripComboBoxSampleTime.Items.Add(new SampleTimeItem(1));
            toolStripComboBoxSampleTime.Items.Add(new SampleTimeItem(15));
            toolStripComboBoxSampleTime.Items.Add(new SampleTimeItem(30));
            toolStripComboBoxSampleTime.Items.Add(new SampleTimeItem(60));
            toolStripComboBoxSampleTime.Items.Add(new SampleTimeItem(60*5));
            toolStripComboBoxSampleTime.Items.Add(new SampleTimeItem(60*10));

            this.Shown += new EventHandler(Oscilloscope_Shown);
      	}

        /// <summary>
        /// Forwards the new selection to subscribers; it is attached only in Oscilloscope_Shown, so
        /// filling and defaulting the combo box raise nothing.
        /// </summary>
        void toolStripComboBoxSampleTime_SelectedIndexChanged(object sender, EventArgs e)
        {
            SampleTimeItem it = (SampleTimeItem)toolStripComboBoxSampleTime.SelectedItem;
        
            if (OscilloscopeSampleTimeChangedEvent != null)
            {
                OscilloscopeSampleTimeChangedEvent(this, new SampleTimeEventArgs(it));
            }
        }

        /// <summary>
        /// Selects the entry whose SampleTime equals it.SampleTime; the loop does not break, so
        /// with several equal values the last one stays selected, and with none the selection is
        /// unchanged. Once the handler is attached, a selection change made here also raises
        /// OscilloscopeSampleTimeChangedEvent.
        /// </summary>
        public void SampleTimeChanged(SampleTimeItem it)
        {
            foreach(SampleTimeItem st in toolStripComboBoxSampleTime.Items)
            {
                if(st.SampleTime == it.SampleTime)
                    toolStripComboBoxSampleTime.SelectedItem = st;
            }

        }

        /// <summary>
        /// Setting both indexes to 0 before attaching the handler selects "all" and the first
        /// sample time without raising OscilloscopeSampleTimeChangedEvent.
        /// </summary>
        void Oscilloscope_Shown(object sender, EventArgs e)
        {
            toolStripComboBoxWindow.SelectedIndex = 0;
            toolStripComboBoxSampleTime.SelectedIndex = 0;
            // add event after construction to avoid constructor calls
            toolStripComboBoxSampleTime.SelectedIndexChanged += new EventHandler(toolStripComboBoxSampleTime_SelectedIndexChanged);
        }
       
        /// <summary>
        /// Appends one record per checked entry to the docking persist string, left menu first,
        /// then right: ",DeviceName;Adress;ParameterID;SubID;L" or "...;R". For example, a checked
        /// left entry for parameter 12, SubID 0, on device "D" at address 3 adds ",D;3;12;0;L".
        /// </summary>
        protected override string GetPersistString()
        {
            string strPerisistentString = base.GetPersistString();

            object[] para;
            Parameter p;
            UInt16 sid;
            foreach(ToolStripMenuItem tsm in this.toolStripMenuItemSignalsLeft.DropDownItems)
            {
                // Entries without a Tag are skipped; the casts expect the array built in
                // AddParameterToGraph, whose boxed ushort unboxes only to UInt16.
                para = (object[])tsm.Tag;
                if(para != null)
                {
                    p = (Parameter)para[0];
                    sid = (UInt16)para[1];
                    if(tsm.Checked)
                    {
                        strPerisistentString += "," + p.Device.Name;
                        strPerisistentString += ";" + p.Device.Adress;
                        strPerisistentString += ";" + p.ParameterID;
                        strPerisistentString += ";" + sid;
                        strPerisistentString += ";" + "L";
                    }
                }
                
            }

            foreach (ToolStripMenuItem tsm in this.toolStripMenuItemSignalsRight.DropDownItems)
            {
                para = (object[])tsm.Tag;
                if (para != null)
                {
                    p = (Parameter)para[0];
                    sid = (UInt16)para[1];
                    if (tsm.Checked)
                    {
                        strPerisistentString += "," + p.Device.Name;
                        strPerisistentString += ";" + p.Device.Adress;
                        strPerisistentString += ";" + p.ParameterID;
                        strPerisistentString += ";" + sid;
                        strPerisistentString += ";" + "R";
                    }
                }

            }

            return strPerisistentString;
        }

        /// <summary>
        /// Builds a new list of the points whose X, read as an XDate, is at or after min_time; the
        /// input list is not changed and point order is kept.
        /// </summary>
        private PointPairList SelectTimeFrame(PointPairList points, DateTime min_time)
        {
            PointPairList pNeu = new PointPairList();
            foreach (PointPair pp in points)
            {
                XDate x = new XDate(pp.X);
                if (x.DateTime.CompareTo(min_time) >= 0)
                {
                    pNeu.Add(pp);
                }
            }
            return pNeu;
        }

        /// <summary>
        /// Adds one line curve without symbols and 3 pixels wide; color_index must be below
        /// myColors.Length, which callers keep by wrapping.
        /// </summary>
        private LineItem DrawParameterPointPairList(GraphPane pane, PointPairList p, int color_index, string name)
        {
            LineItem linie = pane.AddCurve(name,p, this.myColors[color_index],SymbolType.None);
            linie.Line.Width = 3;
            return linie;
        }

        /// <summary>
        /// Expects UpdateGraph to have cleared CurveList already, since every call adds curves. It
        /// sets the pane style and X format, draws each list once per axis menu in which its entry
        /// is checked, then shows or hides Y2 and rescales.
        /// </summary>
        private void GenerateGraphData(List<ParameterPointPairList> GraphParaList)
        {
            // Achse für Skala rechts kommt nur wenn Werte auf der rechten Achse gezeichnet werden sollen.
            bool NeedsRightAxis = false;
            bool Shorten = false;
            // Starts as now; when a finite window is chosen it becomes now minus the window and
            // acts as the cutoff for SelectTimeFrame.
            DateTime DataMin = DateTime.Now;

            TimeLineItem tli = (TimeLineItem)toolStripComboBoxWindow.SelectedItem;

            GraphPane pane = this.Graph.GraphPane;
            pane.XAxis.Type = ZedGraph.AxisType.Date;
            pane.Fill = new ZedGraph.Fill(Color.Ivory, Color.Ivory);
            pane.Chart.Fill = pane.Fill;
            pane.YAxis.MajorGrid.IsVisible = true;
            pane.YAxis.MajorGrid.Color = Color.Gray;
            pane.Title.IsVisible = false;
            // The X minimum starts at now and is lowered only by series that begin earlier; the
            // maximum is only ever raised.
            pane.XAxis.Scale.Min = new XDate(DataMin);
            pane.YAxis.Title.Text = "Value Left";
            
            if(tli != null)
            {
                if (tli.Seconds > 0)
                {
                    Shorten = true;
                    // For a 900 s window, -900 / 60d = -15, so the cutoff is 15 minutes ago; the
                    // division by 60d keeps fractions, so 30 s gives -0.5 minutes.
                    DataMin = DataMin.AddMinutes((-tli.Seconds) / 60d);
                }

                // Windows up to 5 minutes label the axis in minutes and seconds; "all" and longer
                // windows use hours and minutes. With no selection the format is left as it was.
                if(Shorten && tli.Seconds <= 60*5)
                {
                    pane.XAxis.Scale.Format = "mm:ss";
                    pane.XAxis.Title.Text = "Time (min:sec)";
                }
                else
                {
                    pane.XAxis.Scale.Format = "HH:mm";
                    pane.XAxis.Title.Text = "Time (hour:min)";
                }
            }

            // Shared by left and right curves, so a series drawn on both axes gets two different
            // colors.
            int colorindex= 0;


            // Es werden nur die Parameter angezeigt, die auch wirklich markiert sind.
            foreach (ParameterPointPairList p_list in GraphParaList)
            {
                #region DrawLeftAxis
                // A list is drawn on the left only if a checked left entry has the same Parameter
                // and SubID; the right side is checked separately below.
                bool FoundParameter = false;

                foreach (ToolStripMenuItem item in this.toolStripMenuItemSignalsLeft.DropDownItems)
                {
                    object[] para = (object[])item.Tag;
                    if (para != null)
                    {
                        Parameter p = (Parameter)para[0];
                        UInt16 sid = (UInt16)para[1];
                        if (item.Checked)
                        {
                            if (p == p_list.Parameter && sid == p_list.SubID)
                            {
                                FoundParameter = true;
                                break;
                            }
                        }
                    }
                }
                if (FoundParameter)
                {
                    PointPairList points = p_list.PointPairList;

                    if (Shorten)
                    {
                        points = this.SelectTimeFrame(points, DataMin);
                    }

                    // The first and last points are taken as the series' time span to widen the X
                    // axis; with fewer than two points the axis is not adjusted.
                    if (points.Count > 1)
                    {
                        if (pane.XAxis.Scale.Min > points[0].X)
                            pane.XAxis.Scale.Min = points[0].X;
                        if (pane.XAxis.Scale.Max < points[points.Count - 1].X)
                            pane.XAxis.Scale.Max = points[points.Count - 1].X;
                    }

                    string name;

                    // The label is the device user name, or the device name when the user name is
                    // empty, then the parameter name, plus "[SubID]" only for parameters with more
                    // than one SubID, e.g. "Pump:Speed[2]".
                    if (p_list.Parameter.Device.UserName != "")
                    {
                        name = p_list.Parameter.Device.UserName + ":";
                    }
                    else
                    {
                        name = p_list.Parameter.Device.Name + "+";
                    }

                    name += p_list.Parameter.Name;
                    if (p_list.Parameter.SubIDCount > 1)
                        name += "[" + p_list.SubID.ToString() + "]";

                    DrawParameterPointPairList(pane, points, colorindex, name);
                    // Wraps to 0 at myColors.Length so DrawParameterPointPairList never indexes
                    // past the palette.
                    colorindex++; if (colorindex >= myColors.Length) colorindex = 0;
                }
                #endregion

                #region DrawRightAxis
                // Same match as for the left axis, against the right menu, whose entries are
                // separate items with their own check state.
                FoundParameter = false;
                foreach (ToolStripMenuItem item in this.toolStripMenuItemSignalsRight.DropDownItems)
                {
                    object[] para = (object[])item.Tag;
                    if (para != null)
                    {
                        Parameter p = (Parameter)para[0];
                        UInt16 sid = (UInt16)para[1];
                        if (item.Checked)
                        {
                            if (p == p_list.Parameter && sid == p_list.SubID)
                            {
                                FoundParameter = true;
                                break;
                            }
                        }
                    }
                }
                if (FoundParameter)
                {
                    PointPairList points = p_list.PointPairList;

                    if (Shorten)
                    {
                        points = this.SelectTimeFrame(points, DataMin);
                    }

                    if (points.Count > 1)
                    {
                        if (pane.XAxis.Scale.Min > points[0].X)
                            pane.XAxis.Scale.Min = points[0].X;
                        if (pane.XAxis.Scale.Max < points[points.Count - 1].X)
                            pane.XAxis.Scale.Max = points[points.Count - 1].X;
                    }

                    string name;

                    if (p_list.Parameter.Device.UserName != "")
                    {
                        name = p_list.Parameter.Device.UserName + "+";
                    }
                    else
                    {
                        name = p_list.Parameter.Device.Name + "+";
                    }

                    name += p_list.Parameter.Name;
                    if (p_list.Parameter.SubIDCount > 1)
                        name += "[" + p_list.SubID.ToString() + "]";

                    LineItem line = DrawParameterPointPairList(pane, points, colorindex, name);
                    // Puts this curve on the Y2 scale, and NeedsRightAxis makes Y2 visible after
                    // the loop.
                    line.IsY2Axis = true;
                    NeedsRightAxis = true;
                    colorindex++; if (colorindex >= myColors.Length) colorindex = 0;
                }
                #endregion
            }

            if (NeedsRightAxis)
            {
                pane.Y2Axis.Title.Text = "Value Right";
                pane.Y2Axis.IsVisible = true;
            }
            else
            {
                pane.Y2Axis.IsVisible = false;
            }

            // While the user has not zoomed, the left Y axis starts at 0; with a zoom on the stack
            // the zoomed range is kept.
            if (pane.ZoomStack.Count == 0)
            {
                pane.YAxis.Scale.Min = 0; // Baugruppenaufgabe: Werteanzeige ab 0
            }

            // Recalculates the axis scales for the new curves; it must run after all curves and
            // limits are set and before the graph repaints.
            this.Graph.AxisChange();

        }

        /// <summary>
        /// Only string parameters are rejected; every other data type counts as plottable.
        /// </summary>
        static bool IsParameterOkForScope(Parameter p)
        {
            if (p.DataType == Parameter.DataTypes.TYPE_string)
                return false;
            return true;
        }

        /// <summary>
        /// Counts the left menu entries per Parameter, checked or not. Each registered SubID adds
        /// one entry, so the value is the number of SubIDs registered for that parameter.
        /// </summary>
        public Dictionary<Parameter, int> GetShownParametersfromScope()
        {
            Dictionary<Parameter, int> liste = new Dictionary<Parameter, int>();

            foreach (ToolStripMenuItem item in this.toolStripMenuItemSignalsLeft.DropDownItems)
            {
                object[] tag = (object[])item.Tag;
                if (tag != null)
                {
                    Parameter p = (Parameter)tag[0];
                    if (liste.ContainsKey(p))
                    {
                        liste[p]++;
                    }
                    else
                    {
                        liste.Add(p, 1);
                    }
                }
            }
            return liste;
        }

        /// <summary>
        /// Returns false without changes if this Parameter and SubID already have a left entry;
        /// left and right entries are always added together, so checking the left menu is enough.
        /// Both new entries start unchecked, so nothing is drawn until one is checked.
        /// </summary>
        public bool AddParameterToGraph(Parameter p, ushort SubID)
        {
            string name;

            foreach (ToolStripMenuItem item in this.toolStripMenuItemSignalsLeft.DropDownItems)
            {
                object[] para = (object[])item.Tag;
                if (para != null)
                {
                    Parameter fparam = (Parameter)para[0];
                    UInt16 sid = (UInt16)para[1];
                    if (fparam == p && sid == SubID)
                    {
                        return false;
                    }
                }
            }

            // Menu text is the device user name, or the device name when that is empty, then ":"
            // and the parameter name.
            if (p.Device.UserName != "")
            {
                name = p.Device.UserName + ":";
            }
            else
            {
                name = p.Device.Name + ":";
            }

            name += p.Name;

            if (p.SubIDCount > 1)
                name += "[" + SubID.ToString() + "]";

            // Parameter links einblenden
            ToolStripMenuItem t = new ToolStripMenuItem();
            // AutoSize off with a fixed 220 by 22 size keeps long names from widening the
            // drop-down.
            t.AutoSize = false;
            t.Text = name;
            t.CheckOnClick = true;
            t.Checked = false;
            t.CheckState = System.Windows.Forms.CheckState.Unchecked;
            // The third element marks the side, false for left and true for right; the rest of
            // this class reads only the first two.
            t.Tag = new object[] { p, SubID, false };
            t.Size = new System.Drawing.Size(220, 22);
            t.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            t.RightToLeft = RightToLeft.Yes;
            t.TextImageRelation = TextImageRelation.ImageBeforeText;
            t.Enabled = true;
            this.toolStripMenuItemSignalsLeft.DropDownItems.Add(t);

            // Parameter rechts einblenden
            t = new ToolStripMenuItem();
            t.AutoSize = false;
            t.Text = name;
            t.CheckOnClick = true;
            t.Checked = false;
            t.CheckState = System.Windows.Forms.CheckState.Unchecked;
            t.Tag = new object[] { p, SubID, true };
            t.Size = new System.Drawing.Size(220, 22);
            t.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            t.RightToLeft = RightToLeft.Yes;
            t.TextImageRelation = TextImageRelation.ImageBeforeText;
            t.Enabled = true;
            this.toolStripMenuItemSignalsRight.DropDownItems.Add(t);

            return true;
        }

        /// <summary>
        /// Removes the first matching entry from each menu, breaking straight after Remove so the
        /// loop does not go on over the changed collection. Returns true even when nothing matched.
        /// </summary>
        public bool RemoveParameterFromGraph(Parameter p, UInt16 SubID)
        {
            foreach (ToolStripMenuItem item in this.toolStripMenuItemSignalsLeft.DropDownItems)
            {
                object[] para = (object[])item.Tag;
                if (para != null)
                {
                    Parameter fparam = (Parameter)para[0];
                    UInt16 sid = (UInt16)para[1];
                    if (fparam == p && sid == SubID)
                    {
                        this.toolStripMenuItemSignalsLeft.DropDownItems.Remove(item);
                        break;
                    }
                }
            }

            foreach (ToolStripMenuItem item in this.toolStripMenuItemSignalsRight.DropDownItems)
            {
                object[] para = (object[])item.Tag;
                if (para != null)
                {
                    Parameter fparam = (Parameter)para[0];
                    UInt16 sid = (UInt16)para[1];
                    if (fparam == p && sid == SubID)
                    {
                        this.toolStripMenuItemSignalsRight.DropDownItems.Remove(item);
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Only checks the matching entry on the chosen side; other entries keep their state and
        /// nothing is redrawn until UpdateGraph runs. Returns true even when no entry matched.
        /// </summary>
        public bool SelectParameter(Parameter p, UInt16 SubID, bool RightAxis)
        {
            if (RightAxis)
            {
                foreach (ToolStripMenuItem item in this.toolStripMenuItemSignalsRight.DropDownItems)
                {
                    object[] para = (object[])item.Tag;
                    if (para != null)
                    {
                        Parameter fparam = (Parameter)para[0];
                        UInt16 sid = (UInt16)para[1];
                        if (fparam == p && sid == SubID)
                        {
                            item.Checked = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                foreach (ToolStripMenuItem item in this.toolStripMenuItemSignalsLeft.DropDownItems)
                {
                    object[] para = (object[])item.Tag;
                    if (para != null)
                    {
                        Parameter fparam = (Parameter)para[0];
                        UInt16 sid = (UInt16)para[1];
                        if (fparam == p && sid == SubID)
                        {
                            item.Checked = true;
                            break;
                        }
                    }
                }
            }
            return true;
        }




        /// <summary>
        /// Prints the graph through the ZedGraph control's PrintDocument with the printer settings
        /// picked in the dialog; cancelling prints nothing.
        /// </summary>
        private void ToolStripButton_Print_Click(object sender, EventArgs e)
        {
            PrintDialog pd = new PrintDialog();

            if (pd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.Graph.PrintDocument.PrinterSettings = pd.PrinterSettings;
                this.Graph.PrintDocument.Print();
            }

        }

        /// <summary>
        /// "NULL" in the setting means no folder has been remembered yet. The chosen folder is
        /// saved before writing, so it is kept even if writing fails, and any exception while
        /// writing shows an error box.
        /// </summary>
        private void toolStripButton_Export_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Comma separated values (*.csv)|*.csv";

            if (Properties.Settings.Default.ScopeValues_initialDir != "NULL")
                dlg.InitialDirectory = Properties.Settings.Default.ScopeValues_initialDir;

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Properties.Settings.Default.ScopeValues_initialDir = Path.GetDirectoryName(dlg.FileName);
                Properties.Settings.Default.Save();

                try
                {
                    using (TextWriter tw = new StreamWriter(dlg.FileName))
                    {
                        WriteCsvDataToStream(tw);
                    }
                }
                catch
                {
                    InfoBox.Show("Save File Error", "An Error has occurd", String.Empty, string.Empty, InfoBox.InfoBoxButtons.OK, InfoBox.InfoBoxIcons.Error);
                }
            }

        }

        /// <summary>
        /// Writes a header naming every curve, then one row per second with a column per curve.
        /// Header and values both follow CurveList order, so curveIndex links each value to its
        /// column.
        /// </summary>
        private void WriteCsvDataToStream(TextWriter writer)
        {
            // Hole alle Messwerte ein und sortiere nach der Zeit
            SortedDictionary<DateTime, List<double>> sortierteMesswerteNachZeit =
                new SortedDictionary<DateTime, List<double>>();
            int curveCount = Graph.GraphPane.CurveList.Count;

            int curveIndex = 0;
            string header = string.Empty;

            // oberste Zeile : Datum;Uhrzeit;Kurvenname1;Kurvenname2;...
            // ab Zeile 2: 2011/09/10;10:43;WertKurve1;WertKurve2;...
            header = "Datum;Uhrzeit;";
            foreach (CurveItem curve in Graph.GraphPane.CurveList)
            {
                header += curve.Label.Text + ";";
                for (int i = 0; i < curve.NPts; i++)
                {
                    double x = curve.Points[i].X;
                    double y = curve.Points[i].Y;

                    List<double> value;
                    XDate xd = new XDate(x);
                    // The key is the time cut to whole seconds, so all samples of one curve that
                    // fall in the same second share a row and the last one wins. Rows are ordered
                    // by time and written as the local short date and long time text.
                    DateTime key = xd.DateTime.AddTicks(-(xd.DateTime.Ticks % TimeSpan.TicksPerSecond));
                    if (sortierteMesswerteNachZeit.TryGetValue(key, out value) == false)
                    {
                        value = new List<double>();
                        sortierteMesswerteNachZeit[key] = value;
                        // A new row gets one 0 per curve, so a curve with no sample in that second
                        // is written as 0, not left empty.
                        for (int j = 0; j < curveCount; j++)
                        {
                            value.Add(0);
                        }
                    }
                    value[curveIndex] = y;
                }
                curveIndex++;
            }

            // Kopfzeile in die Datei schreiben
            writer.WriteLine(header);

            // Messwerte in die Datei schreiben
            foreach (DateTime key in sortierteMesswerteNachZeit.Keys)
            {
                // Date, time and values use the current culture; fields are split by ';', so a ','
                // decimal separator does not clash with them.
                writer.Write(key.ToShortDateString() + ";" + key.ToLongTimeString() + ";");
                foreach (double value in sortierteMesswerteNachZeit[key])
                {
                    writer.Write(value.ToString() + ";");
                }
                writer.Write(writer.NewLine);
            }
        }

        /// <summary>
        /// Clears all curves, rebuilds them from GraphParaList and repaints. Any exception is
        /// swallowed, so a failure keeps whatever curves were added before it.
        /// </summary>
        public void UpdateGraph(List<ParameterPointPairList> GraphParaList)
        {
            try
            {
                if (this.Graph.GraphPane.CurveList != null)
                    Graph.GraphPane.CurveList.Clear();

                this.GenerateGraphData(GraphParaList);
                this.Graph.Refresh();
                this.Graph.Invalidate();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens the help page for this window through OnlineHelp.
        /// </summary>
        private void helpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OnlineHelp.OpenDocument("ParaEditorGraph.html");
        }
    }

    /// <summary>
    /// One time-window choice in seconds, with -1 meaning all data. ToString uses integer division:
    /// 300 gives "5 min", 7200 gives "2 h", and 5400 gives "1 h".
    /// </summary>
    class TimeLineItem
    {
        public int Seconds;
        public override string ToString()
        {
            if (Seconds == -1)
                return "all";
            else
                if (Seconds < 60)
                    return Seconds.ToString() + " sec";
                else
                    if (Seconds < 3600)
                        return (Seconds / 60).ToString() + " min";
                    else
                        return (Seconds / 3600).ToString() + " h";

        }

        public TimeLineItem(int Seconds)
        {
            this.Seconds = Seconds;
        }
    }

    /// <summary>
    /// One sample-time choice in seconds. Values below 60 show as seconds, larger ones as whole
    /// minutes, so 600 gives "10 min" and 90 would give "1 min".
    /// </summary>
    public class SampleTimeItem
    {
        public int SampleTime { get; set; }
        public override string ToString()
        {
            if(this.SampleTime < 60)
                return this.SampleTime.ToString() + " s";
            return (this.SampleTime/60).ToString() + " min";
        }
        public SampleTimeItem(int Seconds)
        {
            this.SampleTime = Seconds;
        }
    }

}
