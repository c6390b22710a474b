using System;
using System.Linq;

namespace TALTEDEX.Interface
{
    public partial class TALTEDEXParaInterface
    {
        /// <summary>
        /// Versions of the CAN telegrams that this program understands (byte 0 of an announcement).
        /// </summary>
        private const byte CAN_Data_Version_actual = 1;
        private const byte CAN_Data_Version_minimum = 1;

        private CANBroadcastInterfaceClass CANBroadcast;

        /// <summary>
        /// Opens the CAN channel and listens for devices that announce themselves on broadcastId.
        /// A second call releases the channel of the first.
        /// </summary>
        public void InitCANInterface(CAN_HardwareSettings settings, EventHandler labNotification, int timeout, ushort broadcastId, bool autoFind)
        {
            if (CANBroadcast != null)
                CANBroadcast.CAN_Hardware.disconnect();
            CANBroadcast = new CANBroadcastInterfaceClass(settings, labNotification, CAN_Data_Version_actual, CAN_Data_Version_minimum, this, timeout, broadcastId, autoFind);
            if (!CANBroadcast.connect())
                logger.Error("CAN: the adapter could not be opened");
        }

        /// <summary>
        /// Registers the device at the address if it answers within timeout.
        /// </summary>
        public bool CANLookForDevice(ushort address, DeviceLicenseList licenses, int timeout)
        {
            if (CANBroadcast == null || !CANBroadcast.CAN_Hardware.AddDevice())
                return false;
            CANParaInterface iface = new CANParaInterface(CANBroadcast.CAN_Hardware, address, timeout);
            if (Devices.Values.Any(d => d.ConnectionType == Device.CommInterfaceType.ComInterfaceCAN && d.Adress == iface.Address) || !iface.Ping())
            {
                iface.Disconnect();
                return false;
            }
            Device dev = new Device(this, iface, Device.CommInterfaceType.ComInterfaceCAN);
            iface.Device = dev;
            return AddDevice(dev);
        }
    }
}
