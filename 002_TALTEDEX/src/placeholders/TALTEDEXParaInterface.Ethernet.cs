// PLACEHOLDER (core) for the TCP device search; owned by "transport".
using System.Net;

namespace TALTEDEX.Interface
{
    public partial class TALTEDEXParaInterface
    {
        public void InitEthernetInterface() { }
        public int EthernetLookForDevices(IPAddress ip, ushort port, string name, int timeout) { return 0; }
    }
}
