// PLACEHOLDER (core); owned by "lab".
using System.Collections.Specialized;

namespace TALTEDEX.Interface.Forms
{
    public class DeviceIpAdrBoxSettings
    {
        public int defaultIP1;
        public int defaultIP2;
        public int defaultIP3;
        public int defaultIP4;
        public int defaultPort;
        public StringCollection ips = new StringCollection();
        public StringCollection selectedips = new StringCollection();
    }
}
