using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// The parameter interface of a device reached over UDP. Every request is a transfer object
    /// that UDPParaTransferClass sends and resends; the calls here wait for its answer.
    /// </summary>
    public class UDPParaInterface : iParaInterface, IDisposable
    {
        public static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The protocol version this client speaks; it is the first byte of every request.
        /// </summary>
        public static byte UDP_Parameterinterface_Version_actual = 1;

        /// <summary>
        /// Memory areas per request, so that the request stays below its limit of about 1000 bytes.
        /// </summary>
        private const int MaxMemoryAreasPerRequest = 100;

        public event EventHandler DeviceRemoved;
        public event EventHandler ParameterRead;
        public event EventHandler ParameterWritten;

        internal Device Device;
        public IPAddress DevIP;                  //die IP des Geräts
        public ushort port;                      //der UDP-Port des Geräts
        internal UDPParaTransferClass Transfer;

        public string Address { get { return "UDP: " + DevIP.ToString() + ":" + port.ToString(); } }
        public string DeviceName { get { return "UDP"; } }

        public UDPParaInterface(IPAddress DeviceIP, ushort DevicePort, int timeout, int maxRetries, byte version)
        {
            DevIP = DeviceIP;
            port = DevicePort;
            Transfer = new UDPParaTransferClass(this, new IPEndPoint(DeviceIP, DevicePort), timeout, maxRetries, version);
        }

        #region Parameterlesen

        public string[] ReadFromDevice(Parameter p)
        {
            Exchange(new Parameter_TransferObjectSingle(Transfer, Parameter_TransferObject.PARA_CMD.PARAMETER_READ_REQUEST, p, false));
            return p.Values;
        }

        public string ReadFromDevice(Parameter p, UInt16 SubID)
        {
            Exchange(new Parameter_TransferObjectSingle(Transfer, Parameter_TransferObject.PARA_CMD.PARAMETER_READ_REQUEST, p, SubID, false));
            return p.Values[SubID];
        }

        public T ReadFromDevice<T>(Parameter p, UInt16 SubID)
        {
            Exchange(new Parameter_TransferObjectSingle(Transfer, Parameter_TransferObject.PARA_CMD.PARAMETER_READ_REQUEST, p, SubID, false));
            if (p._Data[SubID] == null) { return default(T); }
            return (T)p._Data[SubID];
        }

        public T[] ReadFromDevice<T>(Parameter p)
        {
            Exchange(new Parameter_TransferObjectSingle(Transfer, Parameter_TransferObject.PARA_CMD.PARAMETER_READ_REQUEST, p, false));
            T[] t = new T[p.AnzahlWerte];
            for (int i = 0; i < p.AnzahlWerte; i++)
            {
                t[i] = (T)p._Data[i];
            }
            return t;
        }

        /// <summary>
        /// Reads the list in bursts of as many values as fit in one answer. Strings, which a burst
        /// does not carry, and a parameter too long for any burst are read one by one.
        /// </summary>
        public bool ReadFromDeviceBurst(List<Parameter> list)
        {
            List<Parameter> rest = new List<Parameter>(list);
            while (rest.Count > 0)
            {
                Parameter_TransferObjectBurst burst = Parameter_TransferObjectBurst.CreateBurstList(Transfer, ref rest);
                if (burst == null)
                {
                    break;
                }
                if (!Exchange(burst))
                {
                    return false;
                }
            }
            foreach (Parameter p in rest)
            {
                if (!Exchange(new Parameter_TransferObjectSingle(Transfer, Parameter_TransferObject.PARA_CMD.PARAMETER_READ_REQUEST, p, false)))
                {
                    return false;
                }
            }
            return true;
        }

        public bool ReadParameterListBurst(ref Dictionary<ushort, Parameter> list, UInt32 ParameterCount, UInt16 actual_access_level)
        {
            return false;
        }

        public bool ReadScopeMemoryBurst(ref List<byte> ScopeBuffer, ref ProgressBar progress, ref Label TimeLabel)
        {
            return false;
        }

        /// <summary>
        /// An area is complete when its last byte has arrived, so every area starts invalid.
        /// </summary>
        public bool ReadMemoryFromDeviceBurst(List<MemoryArea> list)
        {
            foreach (MemoryArea area in list)
            {
                area.DataValid = false;
            }
            for (int i = 0; i < list.Count; i += MaxMemoryAreasPerRequest)
            {
                Parameter_TransferObjectMemory memory = Parameter_TransferObjectMemory.CreateMemoryAreaList(Transfer, list.GetRange(i, Math.Min(MaxMemoryAreasPerRequest, list.Count - i)));
                if (!Exchange(memory))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sends the read and returns at once; the answer updates the parameter and raises
        /// ParameterRead.
        /// </summary>
        public bool ReadFromDeviceBackground(Parameter p)
        {
            Transfer.sendObject(new Parameter_TransferObjectSingle(Transfer, Parameter_TransferObject.PARA_CMD.PARAMETER_READ_REQUEST, p, true));
            return true;
        }

        #endregion

        #region Parameterschreiben

        public bool WriteToDevice(Parameter p, string[] values)
        {
            byte[] data = Generic.GetValueData(p, values);
            Parameter_TransferObjectSingle o = new Parameter_TransferObjectSingle(Transfer, Parameter_TransferObject.PARA_CMD.PARAMETER_WRITE_REQUEST, p, false, data, (ushort)data.Length);
            o.SubIDCount = (ushort)Math.Min(values.Length, p.SubIDCount);
            return Exchange(o);
        }

        public bool WriteToDevice(Parameter p, UInt16 SubID, string value)
        {
            byte[] data = Generic.GetValueData(p, value);
            return Exchange(new Parameter_TransferObjectSingle(Transfer, Parameter_TransferObject.PARA_CMD.PARAMETER_WRITE_REQUEST, p, SubID, false, data, (ushort)data.Length));
        }

        public bool WriteToDevice<T>(Parameter p, T[] values)
        {
            int count = Math.Min(values.Length, p.SubIDCount);
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms, Encoding.GetEncoding(28591));
            for (int i = 0; i < count; i++)
            {
                Generic.WriteDataToStream(p, values[i], writer);
            }
            writer.Flush();
            Parameter_TransferObjectSingle o = new Parameter_TransferObjectSingle(Transfer, Parameter_TransferObject.PARA_CMD.PARAMETER_WRITE_REQUEST, p, false, ms.ToArray(), (ushort)ms.Length);
            o.SubIDCount = (ushort)count;
            return Exchange(o);
        }

        public bool WriteToDevice<T>(Parameter p, UInt16 SubID, T value)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms, Encoding.GetEncoding(28591));
            Generic.WriteDataToStream(p, value, writer);
            writer.Flush();
            return Exchange(new Parameter_TransferObjectSingle(Transfer, Parameter_TransferObject.PARA_CMD.PARAMETER_WRITE_REQUEST, p, SubID, false, ms.ToArray(), (ushort)ms.Length));
        }

        #endregion

        /// <summary>
        /// Sends the object and waits for its answer: false when the device was dropped,
        /// UDPErrorException when it answered with an error.
        /// </summary>
        private bool Exchange(Parameter_TransferObject o)
        {
            Transfer.sendObject(o);
            return Transfer.WaitForAnswer(o);
        }

        /// <summary>
        /// Called by the transfer class for every transfer answered without error.
        /// </summary>
        internal void TransferCompleted(Parameter_TransferObject o, Parameter_TransferObject.PARA_CMD answer)
        {
            Parameter_TransferObjectSingle single = o as Parameter_TransferObjectSingle;
            Parameter_TransferObjectBurst burst = o as Parameter_TransferObjectBurst;
            if (single != null)
            {
                EventHandler handler = answer == Parameter_TransferObject.PARA_CMD.PARAMETER_WRITE_ANSWER ? ParameterWritten : ParameterRead;
                if (handler != null) handler(this, new ParameterEventArg(single.para));
            }
            if (burst != null && ParameterRead != null)
            {
                foreach (Parameter p in burst.list)
                {
                    ParameterRead(this, new ParameterEventArg(p));
                }
            }
        }

        /// <summary>
        /// Called by the transfer class when a transfer ran out of retries.
        /// </summary>
        internal void TransferDeviceDropped()
        {
            if (DeviceRemoved != null) DeviceRemoved(this, new DeviceEventArg(Device));
        }

        /// <summary>
        /// Memory areas can be read, so the editor may offer a memory dump.
        /// </summary>
        public bool MemoryDumpPossible()
        {
            return true;
        }

        /// <summary>
        /// Closes the socket (Device.DeviceDisconnect, or a search that found nothing new).
        /// </summary>
        public void Dispose()
        {
            Transfer.Close();
        }
    }
}
