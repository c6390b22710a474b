using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// Device search over a serial port (SerialParaInterface), and the parameter descriptions of
    /// the interfaces that have no parameter-list command (serial, USB).
    /// </summary>
    public partial class TALTEDEXParaInterface
    {
        /// <summary>
        /// The device tells how many parameters it has in P50; an index written to P51 puts that
        /// parameter's description record into P52 (the record of the Ethernet parameter list).
        /// </summary>
        private const ushort ParameterCountId = 50, ParameterInfoIndexId = 51, ParameterInfoId = 52;
        private const ushort ParameterInfoSize = 256;

        /// <summary>
        /// One port for all the devices on it.
        /// </summary>
        private readonly Dictionary<string, SerialHardwarePort> SerialPorts = new Dictionary<string, SerialHardwarePort>();

        /// <summary>
        /// Pings the address on the port and registers the device that answers. True when a device
        /// was found there.
        /// </summary>
        public bool SerialLookForDevice(byte address, int timeout, uint retries, string port, int baudrate, Parity parity, DeviceLicenseList licenses, int burstBaudrate)
        {
            SerialHardwarePort hardwarePort;
            lock (SerialPorts)
            {
                if (!SerialPorts.TryGetValue(port, out hardwarePort))
                {
                    hardwarePort = new SerialHardwarePort(port, baudrate, parity, timeout, retries, burstBaudrate);
                    SerialPorts[port] = hardwarePort;
                }
            }
            SerialParaInterface iface = new SerialParaInterface(hardwarePort);
            if (!iface.Connect(address, burstBaudrate))
            {
                logger.Info("No serial device at address " + address.ToString() + " on " + port);
                return false;
            }
            Device dev = new Device(this, iface, Device.CommInterfaceType.ComInterfaceSerial);
            dev.Name = iface.PingAddress(address, burstBaudrate) ?? dev.Name;
            if (!ReadParameterDescriptions(dev, iface, licenses))
                return false;
            AddDevice(dev);
            return true;
        }

        /// <summary>
        /// A parameter of the description protocol (P50-P52), known before the list is.
        /// </summary>
        private static Parameter DescriptionParameter(Device dev, ushort id, Parameter.DataTypes type, ushort subIds)
        {
            return new Parameter(dev, 0, id, "", "", "{0}", "", subIds, type, 0, "");
        }

        /// <summary>
        /// Fills dev.Parameters from the description records, with the access rules of the
        /// Ethernet parameter list for the access level that the licences give.
        /// </summary>
        private bool ReadParameterDescriptions(Device dev, iParaInterface iface, DeviceLicenseList licenses)
        {
            Parameter count = DescriptionParameter(dev, ParameterCountId, Parameter.DataTypes.TYPE_uint16, 1);
            Parameter index = DescriptionParameter(dev, ParameterInfoIndexId, Parameter.DataTypes.TYPE_uint16, 1);
            Parameter record = DescriptionParameter(dev, ParameterInfoId, Parameter.DataTypes.TYPE_uint8, ParameterInfoSize);
            ushort level = (ushort)dev.AccessLevelFromLicenses(licenses);
            try
            {
                iface.ReadFromDevice(count);
                if (count._Data[0] == null)
                    return false;
                for (ushort i = 0; i < Convert.ToUInt16(count._Data[0]); i++)
                {
                    record._Data = new object[ParameterInfoSize];
                    if (!iface.WriteToDevice(index, 0, i.ToString()))
                        return false;
                    iface.ReadFromDevice(record);
                    if (record._Data.Contains(null))
                        return false;
                    Parameter p = ParameterFromRecord(new BinaryReader(new MemoryStream(record._Data.Select(Convert.ToByte).ToArray())), level);
                    if (p != null)
                        dev.Parameters[p.ParaID] = p;
                }
                return true;
            }
            catch (ParaInterfaceException ex)
            {
                logger.Error("Parameter descriptions of " + dev.Description + " could not be read: " + ex.Text);
                return false;
            }
        }

        /// <summary>
        /// A parameter from its description record; null for one that the access level hides and
        /// for the description parameters 50-67.
        /// </summary>
        internal static Parameter ParameterFromRecord(BinaryReader sr, ushort actual_access_level)
        {
            ushort sossize = sr.ReadUInt16();
            Parameter param = new Parameter(sossize);
            param.AnzahlWerte = sossize;
            param.GruppenID = sr.ReadUInt16();
            param.ParaID = sr.ReadUInt16();
            param.Access = sr.ReadUInt16();
            if (actual_access_level == 0)
                param.WriteProtected = (param.Access & 0x000AA) == 0;
            else
                param.WriteProtected = (param.Access & (1 << ((actual_access_level * 2) - 1))) == 0;
            param.DatenTyp = sr.ReadUInt16();
            byte countbezeichnung = sr.ReadByte();
            byte countbeschreibung = sr.ReadByte();
            byte countScale_unit = sr.ReadByte();
            param.Bezeichnung = new string(sr.ReadChars(countbezeichnung));
            param.Beschreibung = new string(sr.ReadChars(countbeschreibung));
            string scaleunit = new string(sr.ReadChars(countScale_unit));
            int unitstart = scaleunit.IndexOf(']');
            if (unitstart != -1)
            {
                param.Einheit = scaleunit.Substring(unitstart + 1);
                string scaling = scaleunit.Remove(unitstart);
                param.Skalierung = scaling.Remove(0, scaling.IndexOf('[') + 1);
            }
            else
            {
                param.Einheit = scaleunit;
                param.Skalierung = string.Empty;
            }
            Generic.ReadMinMaxDefValueFromStream(param, ref sr);
            if (param.ParaID >= 50 && param.ParaID <= 67)
                return null;
            if (actual_access_level > 0 && (param.Access & (1 << ((actual_access_level - 1) * 2))) == 0)
                return null;
            return param;
        }
    }
}
