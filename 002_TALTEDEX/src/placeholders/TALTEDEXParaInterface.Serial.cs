// PLACEHOLDER (core) for the serial device search; owned by "transport".
using System.IO.Ports;

namespace TALTEDEX.Interface
{
    public partial class TALTEDEXParaInterface
    {
        public bool SerialLookForDevice(byte address, int timeout, uint retries, string port, int baudrate, Parity parity, DeviceLicenseList licenses, int burstBaudrate) { return false; }
    }
}
