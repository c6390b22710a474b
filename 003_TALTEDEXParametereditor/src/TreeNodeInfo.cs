/*
 * Tags a tree node with its Device and either a Group or a dock window info. The constructor used
 * decides which one is set, and isDockWindow reports the dock case by checking that info is
 * non-null.
 */
using TALTEDEX.Interface;

namespace TALTEDEX.Parametereditor
{
    class TreeNodeInfo
    {
        private Device _device;
        private Group _group;
        private TALTEDEX.PlugIn.DockFenster_info _info;

        public bool isDockWindow() { return _info != null; }

        public Device Device { get { return _device; } }
        public Group Group { get { return _group; } }
        public TALTEDEX.PlugIn.DockFenster_info info { get { return _info; } }

        public TreeNodeInfo(Device Dev, Group Group)
        {
            _device = Dev;
            _group = Group;
            _info = null;
        }

        public TreeNodeInfo(Device Dev, TALTEDEX.PlugIn.DockFenster_info dock)
        {
            _device = Dev;
            _group = null;
            _info = dock;
        }
    }
}
