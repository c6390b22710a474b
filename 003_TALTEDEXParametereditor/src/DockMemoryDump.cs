using System;
using System.Windows.Forms;

using TALTEDEX.Interface;

namespace TALTEDEX.Parametereditor
{
    /// <summary>
    /// Docked memory dump of an address range of the device, read through MemoryArea.
    /// </summary>
    public partial class DockMemoryDump : CustomView
    {
        public static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        TALTEDEXParaInterface ParaInterface;

        public DockMemoryDump(Device dev, TALTEDEXParaInterface _ParaInterface)
        {
            Device = dev;
            ParaInterface = _ParaInterface;
        }
    }
}
