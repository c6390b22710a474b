using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TALTEDEX.Interface.Forms;

namespace TALTEDEX.Interface
{
    public partial class TALTEDEXParaInterface
    {
        /// <summary>
        /// The port on which the Lab listens for device announcements.
        /// </summary>
        public static ushort UDPListenPort = 47302;

        private UdpClient UDPListener;

        /// <summary>
        /// Listens for devices that announce themselves with BROADCAST_SEND ([6] u16 device port,
        /// [8] u8 encrypted) and raises AddUDPDevice through labNotification for each
        /// announcement. A second call replaces the listener of the first.
        /// </summary>
        public void InitUDPInterface(EventHandler labNotification, int timeout, int maxRetries)
        {
            if (UDPListener != null)
            {
                UDPListener.Close();
            }
            try
            {
                UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Any, UDPListenPort));
                UDPListener = listener;
                Thread t = new Thread(() => UDPListen(listener, labNotification));
                t.IsBackground = true;
                t.Name = "UDP Listener";
                t.Start();
            }
            catch (SocketException ex)
            {
                UDPParaInterface.logger.Error("UDP port " + UDPListenPort.ToString() + " can't be opened for device announcements", ex);
            }
        }

        private void UDPListen(UdpClient listener, EventHandler labNotification)
        {
            while (true)
            {
                IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                byte[] data;
                try
                {
                    data = listener.Receive(ref remote);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    if (listener != UDPListener) return;
                    continue;
                }
                if (data.Length < 9 || data[Parameter_TransferObject.cPositionType] != (byte)Parameter_TransferObject.PARA_CMD.BROADCAST_SEND)
                {
                    continue;
                }
                LabNotificationEventArgs args = new LabNotificationEventArgs();
                args.command = LabNotificationEventArgs.commands.AddUDPDevice;
                args.device = new ip_Device(remote.Address, BitConverter.ToUInt16(data, 6), "UDP Device", data[8] != 0, data[Parameter_TransferObject.cPositionProtocolVersionNumber]);
                UDPParaInterface.logger.Info("UDP Device announced: " + args.device.ToString());
                if (labNotification != null)
                {
                    labNotification(this, args);
                }
            }
        }

        /// <summary>
        /// Asks ip:port for a device, reads its parameter descriptions (P50-P52, as over serial and
        /// USB) and registers it. Returns the number of devices registered: 0 when nothing answered
        /// within the retries, the device is already registered, or it is encrypted (no transfer is
        /// encrypted here, so such a device is refused).
        /// </summary>
        public int UDPLookForDevices(IPAddress ip, ushort port, int timeout, int maxRetries, bool encrypted, byte version)
        {
            if (encrypted)
            {
                UDPParaInterface.logger.Warn("UDP Device " + ip.ToString() + ":" + port.ToString() + " is encrypted; encrypted transfers are not supported");
                return 0;
            }
            // A device announces itself again and again; one that is registered is left alone.
            if (Devices.Values.Any(d => d.PInterfaceHandler is UDPParaInterface && ((UDPParaInterface)d.PInterfaceHandler).DevIP.Equals(ip) && ((UDPParaInterface)d.PInterfaceHandler).port == port))
            {
                return 0;
            }
            UDPParaInterface udp = new UDPParaInterface(ip, port, timeout, maxRetries, version);
            if (!udp.Transfer.Discover())
            {
                UDPParaInterface.logger.Info("No UDP Device answers at " + udp.Address);
                udp.Dispose();
                return 0;
            }
            Device dev = new Device(this, udp, Device.CommInterfaceType.ComInterfaceUDP);
            udp.Device = dev;
            if (!ReadParameterDescriptions(dev, udp, Licenses) || !AddDevice(dev))
            {
                udp.Dispose();
                return 0;
            }
            return 1;
        }
    }
}
