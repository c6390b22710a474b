using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TALTEDEX.Interface;
using TALTEDEX.Scope;

namespace ScopeExample
{
    /// <summary>
    /// What a caller of the scope parts does: builds scope tree nodes for a few parameters and sorts
    /// them, then shows the FFT window with the curve of a sampled 50 Hz sine.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            TreeView tree = new TreeView();
            tree.TreeViewNodeSorter = new ScopeTreeSorter();
            foreach (ushort id in new ushort[] { 12, 3, 7 })
            {
                Parameter p = new Parameter(null, 1, id, "Para" + id, "", "", "1", 1, Parameter.DataTypes.TYPE_int16, 0, "");
                tree.Nodes.Add(new ScopeTreeNode(p) { Tag = new TreeNodeInfo(id, 1, false) });
            }
            tree.Nodes.Add(new ScopeTreeNode("Group 2") { Tag = new TreeNodeInfo(2, 0, true) });
            tree.Sort();
            foreach (TreeNode n in tree.Nodes)
                Console.WriteLine(n.Text);

            List<double> samples = new List<double>();
            for (int i = 0; i < 1000; i++)
                samples.Add(Math.Sin(2 * Math.PI * 50 * i * 0.001));
            FFT fft = new FFT("FFT example");
            fft.AddFFTCurve(samples, 0.001, "sine 50 Hz", "V");
            Application.Run(fft);
        }
    }
}
