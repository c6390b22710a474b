// PLACEHOLDER (core) for the serial COM-port transport; owned by "transport".
namespace TALTEDEX.Interface
{
    public class SerialHardwarePort
    {
        public string ComPort = "";

        public SerialReceivePacket TransceivePacket(Device dev, SerialTransmitPacket packet, bool b)
        {
            return null;
        }
    }
}
