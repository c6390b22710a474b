using System;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// Device search over USB HID (UsbParaInterface).
    /// </summary>
    public partial class TALTEDEXParaInterface
    {
        /// <summary>
        /// Registers every HID device with the vendor ID (and product ID, -1 = any) whose parameter
        /// descriptions can be read. Returns the number of devices found.
        /// </summary>
        public ushort UsbLookForDevices(int vendorId, int productId, DeviceLicenseList licenses)
        {
            ushort found = 0;
            foreach (string path in UsbParaInterface.LookForDevices((ushort)vendorId, (short)productId))
            {
                UsbParaInterface iface = new UsbParaInterface();
                iface.Path = path;
                Device dev = new Device(this, iface, Device.CommInterfaceType.ComInterfaceUSB);
                if (ReadParameterDescriptions(dev, iface, licenses) && AddDevice(dev))
                    found++;
            }
            return found;
        }
    }
}
