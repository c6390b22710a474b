using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Entangled
{
    /// <summary>
    /// A remote device connection.
    /// </summary>
    public class DeviceContext
    {

        /// <summary>
        /// A 64-bit number that uniquely identifies the remote device.
        /// </summary>
        public ulong Guid { get; set; }

        /// <summary>
        /// The remote device's IPv4 address.
        /// </summary>
        public IPAddress Address { get; set; }

        /// <summary>
        /// The TCP stream connection to the remote device.
        /// </summary>
        public NetworkStream Stream { get; set; }

        /// <summary>
        /// The maximum packet length that the remote device is able to handle.
        /// </summary>
        public ushort MaxPacketLength { get; set; }

        /// <summary>
        /// A 16-bit value assigned to the device.
        /// </summary>
        public ushort ProductId { get; set; }

        /// <summary>
        /// A 16-bit value provided by the device itself, typically the CRC32
        /// of vendor-specified encoding.
        /// </summary>
        public ushort HardwareId { get; set; }

        /// <summary>
        /// The first 8 bits of the firmware identification.
        /// </summary>
        public byte VersionHigh { get; set; }

        /// <summary>
        /// The last 8 bits of the firmware identification.
        /// </summary>
        public byte VersionLow { get; set; }

        /// <summary>
        /// The serial number provided by the device, typically a jumbled 
        /// combination of numbers and hexadecimal values.
        /// </summary>
        public string DeviceSerialNumber { get; set; }

        /// <summary>
        /// The firmware version number provided by the device.
        /// </summary>
        public string FirmwareIdentification { get; set; }

        /// <summary>
        /// Creates an instance of a device context.
        /// </summary>
        /// <param name="Guid">64-bit Globally Unique Identifier</param>
        /// <param name="Address">IPv4 Address</param>
        /// <param name="Stream">Network Stream</param>
        public DeviceContext(
            ulong Guid,
            IPAddress Address,
            NetworkStream Stream)
        {
            // The parameters share their names with the properties, so the "this." qualifier is
            // required; without it each line would assign the parameter to itself and leave the
            // property at its default.
            this.Guid = Guid;
            this.Address = Address;
            // The stream is stored as given, not opened or checked here; whoever created it still
            // decides when it is closed.
            this.Stream = Stream;
        }

        /// <summary>
        /// Sets the default device properties using a Discover message.
        /// </summary>
        /// <param name="Msg">Discover response message</param>
        public void SetDeviceInformation(DiscoverMessage Msg)
        {
            // Copies every field reported in the discovery reply, overwriting any values set
            // earlier; Guid, Address and Stream are left as the constructor set them. Msg must not
            // be null, or the first read throws before any property changes.
            MaxPacketLength = Msg.MaxPacketLength;
            ProductId = Msg.ProductId;
            HardwareId = Msg.HardwareId;
            VersionHigh = Msg.VersionHigh;
            VersionLow = Msg.VersionLow;
            // The serial number and firmware identification strings are assigned by reference, so
            // this context shares those strings with Msg rather than holding its own copies.
            DeviceSerialNumber = Msg.DeviceSerialNumber;
            FirmwareIdentification = Msg.FirmwareIdentification;
        }
    }
}
