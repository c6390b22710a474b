using TALTEDEX.Interface;

namespace TALTEDEX.PlugIn
{
    /// <summary>
    /// Builds the dock window with this id for a device.
    /// </summary>
    public delegate Dock_template DockFensterCreate_delegate(ushort id, Device dev);

    /// <summary>
    /// Tells whether the dock window can be shown for a device.
    /// </summary>
    public delegate bool DockFensterSupportsDevice_delegate(Device dev);

    /// <summary>
    /// Describes a dock window that a plugin offers to the Parametereditor: its id, the name and
    /// tooltip of its tree node, and the delegates that build it and check a device.
    /// </summary>
    public class DockFenster_info
    {
        public ushort id;
        public string name;
        public string tooltip;
        public DockFensterCreate_delegate del;
        public DockFensterSupportsDevice_delegate delegateDoesSupportDevice;
    }
}
