// PLACEHOLDER (core); owned by "lab".
using System.Collections;
using System.Windows.Forms;

namespace TALTEDEX.Interface.Forms
{
    public class DeviceIpAdrBox_UDP : Form
    {
        public DeviceIpAdrBoxSettings settings;
        public ArrayList ip_adressen = new ArrayList();

        public DeviceIpAdrBox_UDP(ref DeviceIpAdrBoxSettings _settings, string header)
        {
            settings = _settings;
        }
    }
}
