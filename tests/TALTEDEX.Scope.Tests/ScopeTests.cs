/*
 * Checks two pieces of the scope: the FFT window's spectrum curve and the tree sorter that orders
 * groups and parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TALTEDEX.Interface;
using TALTEDEX.Scope;
using Xunit;
using ZedGraph;

namespace TALTEDEX.Scope.Tests
{
    public class ScopeTests
    {
        [Fact]
        public void FFTCurvePeaksAtTheSineFrequency()
        {
            // 1000 samples at 1 ms cover 1 s of a 50 Hz sine with amplitude 2. The frequency
            // resolution is 1/(1000 × 0.001) = 1 Hz, so 50 Hz falls exactly on a bin.
            List<double> samples = Enumerable.Range(0, 1000).Select(i => 2 * Math.Sin(2 * Math.PI * 50 * i * 0.001)).ToList();
            using (FFT fft = new FFT("test"))
            {
                fft.AddFFTCurve(samples, 0.001, "sine", "V");
                // The spectrum is read back from the first curve of the form's single ZedGraph
                // control.
                IPointList curve = fft.Controls.OfType<ZedGraphControl>().Single().GraphPane.CurveList[0].Points;
                // The point with the largest Y is the peak; both of its coordinates are checked to
                // six decimal places.
                PointPair peak = Enumerable.Range(0, curve.Count).Select(i => curve[i]).OrderByDescending(p => p.Y).First();
                Assert.Equal(50, peak.X, 6);
                // the peak shows the sine's amplitude
                Assert.Equal(2, peak.Y, 6);
            }
        }

        [Fact]
        public void SorterPutsGroupsFirstThenParametersByAddress()
        {
            TreeView tree = new TreeView { TreeViewNodeSorter = new ScopeTreeSorter() };
            // Parameter nodes are added out of order, 12 before 3, so the sort is what puts them
            // in order.
            foreach (ushort id in new ushort[] { 12, 3 })
                tree.Nodes.Add(new ScopeTreeNode(new Parameter(null, 1, id, "P" + id, "", "", "1", 1, Parameter.DataTypes.TYPE_int16, 0, "")) { Tag = new TreeNodeInfo(id, 1, false) });
            // Groups are also added out of order; TreeNodeInfo's third argument marks them as
            // groups.
            tree.Nodes.Add(new ScopeTreeNode("G5") { Tag = new TreeNodeInfo(5, 0, true) });
            tree.Nodes.Add(new ScopeTreeNode("G1") { Tag = new TreeNodeInfo(1, 0, true) });
            tree.Sort();
            // P3 comes before P12, so parameters sort by number and not by text, which would put
            // "P12" first.
            Assert.Equal(new[] { "G1", "G5", "P3", "P12" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
        }
    }
}
