// PLACEHOLDER (core); owned by "udp".
namespace Entangled
{
    public class DiscoverMessage
    {
        public ushort MaxPacketLength;
        public ushort ProductId;
        public ushort HardwareId;
        public byte VersionHigh;
        public byte VersionLow;
        public string DeviceSerialNumber;
        public string FirmwareIdentification;
    }
}
