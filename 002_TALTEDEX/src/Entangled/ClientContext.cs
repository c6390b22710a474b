using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Entangled
{

    /// <summary>
    /// Contains information regarding a recently connected client.
    /// </summary>
    public class ClientContext
    {

        /// <summary>
        /// A 64-bit number that identifies the remote client.
        /// </summary>
        public ulong Id { get; set; }

        /// <summary>
        /// The remote device IPv4 address.
        /// </summary>
        public IPAddress Address { get; set; }

        /// <summary>
        /// The network stream reference between the PC and the remote device.
        /// </summary>
        public NetworkStream Stream { get; set; }

        /// <summary>
        /// The maximum packet size accepted by the device.
        /// </summary>
        public ushort MaxPacketLength { get; set; }
    }
}
