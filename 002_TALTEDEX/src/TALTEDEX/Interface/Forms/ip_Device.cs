using System.Net;

namespace TALTEDEX.Interface.Forms
{
    public class ip_Device
    {
        public IPAddress IpAdr;
        public ushort port;
        public string name = "";
        public bool encrypted;
        public byte Version;

        public ip_Device(string s) { }
        public string speichern() { return ""; }
    }
}
