using System;
using System.Windows.Forms;

using TALTEDEX.Interface;

namespace TALTEDEX.Parametereditor
{
    /// <summary>
    /// Adds parameters of a device to a custom view, or removes them from it.
    /// </summary>
    public partial class AddCustomViewElement : Form
    {
        public static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        Device dev;
        TALTEDEXParaInterface ParaInterface;
        ParameterListView ListView;
        bool showSystemParameters;

        public AddCustomViewElement(Device _dev, TALTEDEXParaInterface _ParaInterface, ParameterListView _ListView, bool _showSystemParameters)
        {
            dev = _dev;
            ParaInterface = _ParaInterface;
            ListView = _ListView;
            showSystemParameters = _showSystemParameters;
        }
    }
}
