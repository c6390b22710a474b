using System.Windows.Forms;

namespace TALTEDEX.Interface.Forms
{
    public class InfoBox : Form
    {
        public enum InfoBoxButtons { NONE, OK, OKCancel }
        public enum InfoBoxIcons { NORMAL_PROGRESS, Information, Question, Warning, Error, ERROR = Error }

        public int ProgressMinValue;
        public int ProgressMaxValue;
        public int ProgressValue;

        public InfoBox(string title, string text1, string text2, string text3, InfoBoxButtons buttons, InfoBoxIcons icon) { }

        public static DialogResult Show(string title, string text1, string text2, string text3, InfoBoxButtons buttons, InfoBoxIcons icon) { return DialogResult.OK; }
    }
}
