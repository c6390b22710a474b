// PLACEHOLDER (core); owned by "lab".
using System.Collections.Specialized;
using System.IO.Ports;

namespace TALTEDEX.Interface.Forms
{
    public class DeviceSerialAdrBoxSettings
    {
        public TALTEDEXParaInterface ParaInt;
        public StringCollection Addresses = new StringCollection();
        public StringCollection selectedAddresses = new StringCollection();
        public StringCollection selectedSerialPorts = new StringCollection();
        public int baudrate;
        public Parity parity;
        public int BurstBaudrate;
    }
}
