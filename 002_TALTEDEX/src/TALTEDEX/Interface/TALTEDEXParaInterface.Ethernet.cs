using System;
using System.Net;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// Device search over TCP (EthernetParaInterface).
    /// </summary>
    public partial class TALTEDEXParaInterface
    {
        /// <summary>
        /// Prepares TCP searches: asks the firewall manager as EthernetParaInterface.CheckFirewall
        /// does. A system without one (Mono) only logs it.
        /// </summary>
        public void InitEthernetInterface()
        {
            try
            {
                EthernetParaInterface.CheckFirewall(false);
            }
            catch (Exception ex)
            {
                logger.Warn("No firewall manager: " + ex.Message);
            }
        }

        /// <summary>
        /// Connects to ip:port and registers the device there. Its parameter count (P50) is read
        /// here; DeviceInitialize reads the list through ReadParameterListBurst. Returns the number
        /// of devices found (0 or 1).
        /// </summary>
        public int EthernetLookForDevices(IPAddress ip, ushort port, string name, int timeout)
        {
            EthernetParaInterface iface = new EthernetParaInterface(ip, timeout);
            iface.port = port;
            if (!iface.Connect())
            {
                logger.Info("No TCP device at " + ip.ToString() + ":" + port.ToString());
                return 0;
            }
            Device dev = new Device(this, iface, Device.CommInterfaceType.ComInterfaceEthernet);
            if (!String.IsNullOrEmpty(name))
                dev.UserName = name;
            Parameter count = DescriptionParameter(dev, ParameterCountId, Parameter.DataTypes.TYPE_uint16, 1);
            iface.ReadFromDevice(count);
            if (count._Data[0] == null)
            {
                logger.Info("TCP device at " + ip.ToString() + ":" + port.ToString() + " does not answer");
                iface.Disconnet();
                return 0;
            }
            dev.ParameterCount = Convert.ToUInt32(count._Data[0]);
            return AddDevice(dev) ? 1 : 0;
        }
    }
}
