// PLACEHOLDER (core) for the UDP device search; owned by "udp".
using System;
using System.Net;

namespace TALTEDEX.Interface
{
    public partial class TALTEDEXParaInterface
    {
        public void InitUDPInterface(EventHandler labNotification, int timeout, int maxRetries) { }
        public int UDPLookForDevices(IPAddress ip, ushort port, int timeout, int maxRetries, bool encrypted, byte version) { return 0; }
    }
}
