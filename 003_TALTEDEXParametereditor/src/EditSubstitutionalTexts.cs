using System;
using System.Windows.Forms;

using TALTEDEX.Interface;

namespace TALTEDEX.Parametereditor
{
    /// <summary>
    /// Dialog that edits the substitutional texts of a device (wet is set before and read after ShowDialog).
    /// </summary>
    public partial class EditSubstitutionalTexts : Form
    {
        public static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public Wertersatztexte wet;

        public EditSubstitutionalTexts()
        {
        }
    }
}
