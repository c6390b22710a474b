// PLACEHOLDER (core); owned by "lab".
using System.Collections;
using System.Windows.Forms;

namespace TALTEDEX.Interface.Forms
{
    public class DeviceIpAdrBox_Serial : Form
    {
        public DeviceSerialAdrBoxSettings settings;
        public ArrayList selected_devices = new ArrayList();

        public DeviceIpAdrBox_Serial(ref DeviceSerialAdrBoxSettings _settings, string header)
        {
            settings = _settings;
        }
    }
}
