using System;
using System.Windows.Forms;

using TALTEDEX.Interface;

namespace TALTEDEX.Parametereditor.Forms
{
    /// <summary>
    /// Compare with file: lists the parameters whose values differ between a device and a saved file.
    /// </summary>
    public partial class ParaCompare : Form
    {
        public static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        Device dev;
        Device fileDevice;

        public ParaCompare(Device _dev)
        {
            dev = _dev;
        }

        public void Load_Device_from_File(string file, TALTEDEXParaInterface ParaInterface)
        {
        }

        public void window_update()
        {
        }
    }
}
