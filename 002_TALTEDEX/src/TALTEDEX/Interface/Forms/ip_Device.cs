/*
 * Holds one network device and converts it to and from colon-separated settings text. speichern
 * writes all five fields, and the string constructor reads them back, using defaults for the name,
 * encryption flag and version when trailing fields are missing.
 */
using System;
using System.Net;

namespace TALTEDEX.Interface.Forms
{
    /// <summary>
    /// A TCP or UDP device entry of the device selectors, stored in the settings as the text that
    /// speichern writes: "ip:port:name:encrypted:version", such as "127.0.0.1:47300:Pump:False:1".
    /// </summary>
    [Serializable]
    public class ip_Device
    {
        public IPAddress IpAdr;
        public ushort port;
        public string name;
        public bool encrypted;
        public byte Version;

        public ip_Device(string str)
        {
            string[] parts = str.Split(':');
            IpAdr = IPAddress.Parse(parts[0]);
            port = Convert.ToUInt16(parts[1]);
            name = parts.Length > 2 ? parts[2] : "new Device";
            encrypted = parts.Length > 3 && Convert.ToBoolean(parts[3]);
            Version = parts.Length > 4 ? Convert.ToByte(parts[4]) : (byte)0;
        }

        public ip_Device(IPAddress ip, ushort port, string name, bool encrypted, byte version)
        {
            IpAdr = ip;
            this.port = port;
            this.name = name;
            this.encrypted = encrypted;
            Version = version;
        }

        public override string ToString()
        {
            return name + " " + IpAdr.ToString() + ":" + port.ToString();
        }

        public string speichern()
        {
            return IpAdr.ToString() + ":" + port.ToString() + ":" + name + ":" + encrypted.ToString() + ":" + Version.ToString();
        }
    }
}
