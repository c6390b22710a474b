/*
 * Scope tree nodes, the ordering rule for them, and plain holders for trace and scope settings.
 * ScopeTreeNode carries a TraceItem built from a name, a Parameter or an existing trace, and finds
 * its Device through its ancestors when none is set on the node itself. ScopeTreeSorter reads the
 * TreeNodeInfo kept in each node's Tag. It puts group nodes first, ordered by ID, then orders
 * parameter nodes by address and branch nodes by ID. TraceSetting and SettingsStorageObject only
 * hold values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using TALTEDEX.Interface;

namespace TALTEDEX.Scope
{
    /// <summary>
    /// Kept in a ScopeTreeNode's Tag and read by ScopeTreeSorter; nodes without it compare as equal
    /// to every node.
    /// </summary>
    class TreeNodeInfo
    {
        ushort _ID;
        public ushort ID
        { get { return _ID; } }

        ushort _ParentID;
        public ushort ParentID
        { get { return _ParentID; } }

        bool _IsGroupNode;
        public bool IsGroupNode
        { get { return _IsGroupNode; } }

        public TreeNodeInfo(UInt16 ID, UInt16 ParentID, bool IsGroupNode)
        {
            _ID = ID;
            _ParentID = ParentID;
            _IsGroupNode = IsGroupNode;
        }
    }
    public class ScopeTreeNode : TreeNode, ICloneable
    {
        public TraceItem Trace;
        public ChannelEntry ScopeChannel;
        public FFT FFTWindow = null;

        private Device _device = null;

        public ScopeTreeNode(String name)
        {
            Name = name;
            Text = name;

            // Even name-only nodes get a TraceItem, so UpdateToolTipText, Clone and the sorter can
            // read Trace without a null check.
            Trace = new TraceItem(name, 0, 0, false, false);
        }

        public ScopeTreeNode(String name, Device device)
        {
            Name = name;
            Text = name;
            Trace = new TraceItem(name, 0, 0, false, false);
            _device = device;
        }

        public ScopeTreeNode(Parameter p)
        {
            Trace = new TraceItem(p);
            Text = Trace.name;
            Name = Trace.name;
            ToolTipText = p.Details;
        }

        /// <summary>
        /// The sub-index is appended to both Text and Name, e.g. SubID 3 on parameter "speed" gives
        /// "speed[3]", so elements of one parameter get distinct names.
        /// </summary>
        public ScopeTreeNode(Parameter p, UInt16 SubID)
        {
            Trace = new TraceItem(p, SubID);
            Text = Trace.name + "[" + Convert.ToString(SubID) + "]";
            Name = Trace.name + "[" + Convert.ToString(SubID) + "]";
            ToolTipText = p.Details;
        }
        public ScopeTreeNode(TraceItem trace)
        {
            Trace = trace;     
            UpdateToolTipText();

            Text = Trace.name;
            Name = Trace.name;
        }
        /// <summary>
        /// Walks up the parents until one has a device set and returns null at a root without one;
        /// every ancestor must be a ScopeTreeNode because Parent is cast directly.
        /// </summary>
        public TALTEDEX.Interface.Device device {
            get
            { 
                if(_device != null) {
                    return _device;
                }
                else 
                {
                    ScopeTreeNode pnode = (ScopeTreeNode)this.Parent;
                    if (pnode == null) return null;
                    return pnode.device;
                }
            }
            set { _device = value; }
        }
        /// <summary>
        /// The unit line is added only when the unit is not empty; the first line ends in \r\n
        /// while later lines use \n.
        /// </summary>
        public void UpdateToolTipText()
        {
            if (Trace.sigend)
            {
                ToolTipText = "Signed \r\n";
            }
            else
            {
                ToolTipText = "Unsigned \r\n";
            }
            ToolTipText = ToolTipText + "Size:" + Convert.ToString(Trace.size);
            ToolTipText = ToolTipText + "\nScaling:" + Convert.ToString(Trace.scaling);

            if (Trace.unit != "")
            {
                ToolTipText = ToolTipText + "\nUnit: " + Trace.unit;
            }
        }
        /// <summary>
        /// The clone is rebuilt from Trace, so its tooltip is recomputed; only ScopeChannel is
        /// carried over, not device, FFTWindow, Tag or child nodes.
        /// </summary>
        public override Object Clone()
        {
            ScopeTreeNode n = new ScopeTreeNode(Trace);
            n.ScopeChannel = ScopeChannel;
            return n;
        }

    }
    public class TraceSetting
    {
        public String unit;
		public TALTEDEX.Interface.Parameter.DataTypes DataType;
        public String Scaling;

        public TraceSetting() {
            unit = "";
        }
    }
    
    public class ScopeTreeSorter: System.Collections.IComparer
    {
        public ScopeTreeSorter()
        {
        }

        /// <summary>
        /// Both arguments must be ScopeTreeNode instances, since Tag is read from the result of the
        /// as cast.
        /// </summary>
        public int Compare(object x, object y)
        {
            TreeNodeInfo Info_X;
            TreeNodeInfo Info_Y;

            ScopeTreeNode Node_X = (x as ScopeTreeNode);
            ScopeTreeNode Node_Y = (y as ScopeTreeNode);

            Info_X = Node_X.Tag as TreeNodeInfo;
            Info_Y = Node_Y.Tag as TreeNodeInfo;

            if ((Info_X == null) || (Info_Y == null))
                return 0;

            // Group nodes sort before all others; two groups with IDs 2 and 5 return -1.
            if((Info_X.IsGroupNode == true) && (Info_Y.IsGroupNode == true))
                return Info_X.ID.CompareTo(Info_Y.ID);
            else if((Info_X.IsGroupNode == true))
                return -1;

            else if((Info_Y.IsGroupNode == true))
                return 1;


            UInt32 Pos_X;
            UInt32 Pos_Y;

            // A leaf that is not a parameter compares as equal to anything, so its place is not
            // fixed by this comparer.
            if(Node_X.Trace.IsParamter)
                Pos_X = Node_X.Trace.adress;
            else if(Node_X.Nodes.Count>0)
                Pos_X = Info_X.ID;
            else
                return 0;


            if(Node_Y.Trace.IsParamter)
                Pos_Y = Node_Y.Trace.adress;
            else if(Node_Y.Nodes.Count>0)
                Pos_Y = Info_Y.ID;
            else 
                return 0;


            // An address may be compared against an ID, since both are widened to UInt32; address
            // 16 against ID 20 returns -1.
            return Pos_X.CompareTo(Pos_Y);

        }
    }
    public class SettingsStorageObject
    {
        public UInt16 version = 1;
        public List<SettingsStorageChannel> channels;
		public Int32 TriggerType;
        public Decimal TriggerLevel;
        public Decimal Pretrigger;
        public Decimal SamplingTime;
        public Decimal RollTime;
        public bool single;

		public SettingsStorageObject()
        {
            
        }
    }
}
