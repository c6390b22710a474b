using System;
using System.Windows.Forms;

using TALTEDEX.Interface;

namespace TALTEDEX.Parametereditor.Forms
{
    /// <summary>
    /// Scripting window of the Script button: runs a script that reads and writes parameters.
    /// </summary>
    public partial class scripting : Form
    {
        public static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        TALTEDEXParaInterface ParaInterface;

        public scripting(TALTEDEXParaInterface _ParaInterface)
        {
            ParaInterface = _ParaInterface;
        }
    }
}
