using System.Collections.Generic;
using TALTEDEX.Interface;
using WeifenLuo.WinFormsUI.Docking;

namespace TALTEDEX.PlugIn
{
    /// <summary>
    /// Base of the dock windows built through DockFenster_info: the window's id, its device and
    /// the parameters the Parametereditor reads cyclically for it.
    /// </summary>
    public class Dock_template : DockContent
    {
        public ushort id;
        public Device device;
        public Dictionary<ushort, Parameter> used_Parameters = new Dictionary<ushort, Parameter>();

        public Dock_template()
        {
        }

        public Dock_template(ushort id, Device device)
        {
            this.id = id;
            this.device = device;
        }

        /// <summary>
        /// Called after each cyclic read of a parameter; a window shows the new value here.
        /// </summary>
        public virtual void Daten_aktualisieren(ParameterEventArg pe)
        {
        }
    }
}
