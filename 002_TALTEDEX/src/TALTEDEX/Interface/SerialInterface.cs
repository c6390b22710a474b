/*
 * Talks to a device over a serial port with request and response packets. The exception classes
 * turn protocol failures into ParaInterfaceException text. For each operation, SerialParaInterface
 * builds a transmit packet and sends it through SerialHardwarePort.TransceivePacket together with
 * Device. It checks that the reply has the expected response type, then decodes parameter values
 * into the Parameter, passes memory bytes to a MemoryArea or hands back the raw reply buffer.
 * Connect stores the device address that every later packet is built with. A null or wrongly typed
 * reply raises ParameterTransferException or MemoryTransferException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;

using log4net;
using System.Reflection;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// Maps the error code byte reported by a device to a readable text. A code not in the table
    /// gives a generic text with the code in decimal, so 0x30 becomes "Received unknown Errorcode
    /// 48 from Device."
    /// </summary>
    class SerialParaInterfaceException_FromDevice : ParaInterfaceException
    {
        private byte ErrorCode;

        public SerialParaInterfaceException_FromDevice(byte _errorcode)
        {
            this.ErrorCode = _errorcode;
            switch (ErrorCode)
            {
                case 0x02:
                    this.Text = "Received Overflow from Device.";
                    break;
                case 0x04:
                    this.Text = "Received Repeated Start from Device.";
                    break;
                case 0x07:
                    this.Text = "Received Unknown Command from Device.";
                    break;
                case 0x08:
                    this.Text = "Received CRC Error from Device.";
                    break;
                case 0x0B:
                    this.Text = "Received Rara ID not found Error from Device.";
                    break;
                case 0x0C:
                    this.Text = "Received Buffer Overflow Error from Device.";
                    break;
                case 0x0E:
                    this.Text = "Received SubID not found Error from Device.";
                    break;
                case 0x11:
                    this.Text = "Received Memory Area not allowed Error from Device.";
                    break;
                case 0x12:
                    this.Text = "Received Cannot write all data Error from Device.";
                    break;
                case 0x14:
                    this.Text = "Received Message too short Error from Device.";
                    break;
                case 0x15:
                    this.Text = "Received DMA Error from Device.";
                    break;
                case 0x16:
                    this.Text = "Received Illegal String Character Error from Device.";
                    break;
                case 0x17:
                    this.Text = "Received Parameter access not allowed Error from Device.";
                    break;
                case 0x18:
                    this.Text = "Received wrong Data Packet from Device.";
                    break;
                case 0x19:
                    this.Text = "Received data without connection telegram first.";
                    break;
                case 0x1A:
                    this.Text = "Parity Error of Received Telegram on Microcontroller";
                    break;
                case 0x1B:
                    this.Text = "Microcontroller has an USART-Error";
                    break;


                default:
                    this.Text = "Received unknown Errorcode " + ErrorCode.ToString() + " from Device.";
                    break;
            }
        }
    }

    class SerialParaInterfaceException_WrongCRC : ParaInterfaceException
    {
        public SerialParaInterfaceException_WrongCRC()
        {
            this.Text = "Packet with wrong CRC received.";
        }
    }

    /// <summary>
    /// Both the received and the expected running counter are put into the text in decimal.
    /// </summary>
    class SerialParaInterfaceException_WrongRunningCounter : ParaInterfaceException
    {
        public SerialParaInterfaceException_WrongRunningCounter(UInt16 rc, UInt16 expected)
        {
            this.Text = "Packet with wrong Running Counter received. Received: " + rc.ToString() + " Expected: " + expected.ToString();
        }
    }

    class SerialParaInterfaceException_WrongDataLength : ParaInterfaceException
    {
        public SerialParaInterfaceException_WrongDataLength(UInt32 wrong, UInt32 right)
        {
            this.Text = "Packet with wrong Data Length received. Received " + wrong.ToString() + " Bytes, requested " + right.ToString() + " Bytes.";
        }
    }

    class SerialParaInterfaceException_RxBufferOverflow : ParaInterfaceException
    {
        public SerialParaInterfaceException_RxBufferOverflow()
        {
            this.Text = "Rx Buffer overflow";
        }
    }

    /// <summary>
    /// This exception and the next carry the device's version together with the limit it fell
    /// outside of.
    /// </summary>
    class SerialParaInterfaceException_InterfaceVersionTooLow : ParaInterfaceException
    {
        public SerialParaInterfaceException_InterfaceVersionTooLow(UInt32 wrong, UInt32 minimum)
        {
            this.Text = "Device interface Version is too low. Device Version:" + wrong.ToString() + ", minimum Version: " + minimum.ToString() + ".";
        }
    }

    class SerialParaInterfaceException_WrongInterfaceVersionTooHigh : ParaInterfaceException
    {
        public SerialParaInterfaceException_WrongInterfaceVersionTooHigh(UInt32 wrong, UInt32 maximum)
        {
            this.Text = "Device interface Version is too high. Device Version:" + wrong.ToString() + ", maximum Version: " + maximum.ToString() + ".";
        }
    }

    public class SerialParaInterface : iParaInterface
    {
        #region Events
        #pragma warning disable 67
        /// <summary>
        /// Of these events only ParameterRead is raised in this class; warning 67 is suppressed
        /// because DeviceRemoved and ParameterWritten are never raised here.
        /// </summary>
        public event EventHandler DeviceRemoved;
        public event EventHandler ParameterRead;
        public event EventHandler ParameterWritten;
        #pragma warning restore 67
        #endregion

        /// <summary>
        /// Both version properties return 1; PingAddress compares the reported version only with
        /// Parameterinterface_Version_actual.
        /// </summary>
        public static byte Parameterinterface_Version_actual { get { return 1; } }
        
        public static byte Parameterinterface_Version_minimum { get { return 1; } }

        /// <summary>
        /// Liefert die Adresse des Gerätes
        /// </summary>
        public string Address
        {
            // Formats the address as two hex digits followed by the port, so address 31 gives
            // "0x1F on " followed by the ComPort text; ShortAddress gives the same address in
            // decimal.
            get { return "0x" + _DeviceAddress.ToString("X2") + " on " + _HardwarePort.ComPort; }
        }

        public string ShortAddress
        {
            get { return _DeviceAddress.ToString(); }
        }

        /// <summary>
        /// Liefert einen Namen des Gerätes (Hardwareversion)
        /// </summary>
        public string DeviceName
        {
            get { return "Serial"; }
        }

        /// <summary>
        /// Liefert den Hardwareport des Gerätes
        /// </summary>
        public SerialHardwarePort Hardwareport
        {
            get { return _HardwarePort; }
        }

        public UInt16 DeviceAddress
        {
            get { return _DeviceAddress; }
        }

        // Private Attribute
        private SerialHardwarePort _HardwarePort;
        private byte _DeviceAddress;

        /// <summary>
        /// Passed unchanged to each TransceivePacket call and to the transfer exceptions thrown
        /// here.
        /// </summary>
        internal Device Device;

        // Konstruktor
        public SerialParaInterface(SerialHardwarePort HardwarePort)
        {
            _HardwarePort = HardwarePort;
        }

        /// <summary>
        /// Verbindung mit einem Gerät aufbauen
        /// </summary>
        /// <param name="Address"></param>
        /// <returns></returns>
        public bool Connect(byte Address, Int32 burstBaudrate)
        {
            // The address is stored before the ping, so it stays set even when the ping fails; the
            // result is true only when PingAddress returns a name.
            _DeviceAddress = Address;
            if (PingAddress(Address, burstBaudrate) != null)
                return true;
            return false;
        }

        /// <summary>
        /// Sends a ping to Address and returns the device name from the reply. It returns null
        /// after showing a message box when the reported version differs from
        /// Parameterinterface_Version_actual. It also returns null for any ParaInterfaceException,
        /// including the one thrown here for a null or wrongly typed reply; other exception types
        /// reach the caller.
        /// </summary>
        public String PingAddress(byte Address, Int32 burstBaudrate)
        {
            SerialPacketPing TxPacket = new SerialPacketPing(Address, burstBaudrate);
            try
            {
                SerialReceivePacket RxPacket = _HardwarePort.TransceivePacket(Device, TxPacket, false);

                if ((RxPacket != null) && (RxPacket.GetType() == typeof(ReceivePacketPingResponse)))
                {
                    var Packet = ((ReceivePacketPingResponse)RxPacket);

                    if(Packet.Version != Parameterinterface_Version_actual) 
                    {
                        MessageBox.Show("Device has wrong Interface Version: " + Packet.Version.ToString(), "Version mismatch");
                        return null;
                    }

                    return Packet.Name;
                }
                else throw new ParaInterfaceException(Device, "Empty Answer after Ping Command");
            }
            catch(ParaInterfaceException)
            {
                return null;
            }
        }


        #region Implement IParaInterface-Functions
        /// <summary>
        /// Strings are fetched with one request per sub ID; every other type is fetched in a single
        /// ReadAll request. Both paths update p, whose Values are then returned.
        /// </summary>
        public string[] ReadFromDevice(Parameter p)
        {
            if (p.DataType == Parameter.DataTypes.TYPE_string)    // Das geht so sonst nicht, nicht alle Parameter und Größe und Version...
            {
                for (UInt16 i = 0; i < p.SubIDCount; i++)
                {
                    Serial_ParameterRead(p, i);
                }
            }
            else
            {
                Serial_ParameterReadAll(p);
            }

            return p.Values;
        }

        /// <summary>
        /// Fetches only the requested sub ID with one read request, then returns its text from
        /// p.Values.
        /// </summary>
        public string ReadFromDevice(Parameter p, UInt16 SubID)
        {
            Serial_ParameterRead(p, SubID);
            return p.Values[SubID];
        }

        public T ReadFromDevice<T>(Parameter p, UInt16 SubID)
        {
            // The type check runs before any transfer, so a mismatched T sends nothing to the
            // device.
            if (!p.checkParameterType(typeof(T)))
                throw new ParameterWrongDatatypeException(p.ParameterID);

            Serial_ParameterRead(p, SubID);
            // A null stored value yields default(T) instead of failing the cast.
            if (p._Data[SubID] != null)
                return (T)p._Data[SubID];
            else return default(T);
        }

        public T[] ReadFromDevice<T>(Parameter p)
        {
            if (!p.checkParameterType(typeof(T)))
                throw new ParameterWrongDatatypeException(p.ParameterID);

            if (p.DataType == Parameter.DataTypes.TYPE_string)    // Das geht so sonst nicht, nicht alle Parameter und Größe und Version...
            {
                for (UInt16 i = 0; i < p.SubIDCount; i++)
                {
                    Serial_ParameterRead(p, i);
                }
            }
            else
            {
                Serial_ParameterReadAll(p);
            }

            // The result has AnzahlWerte entries, each cast from the stored object; a stored value
            // of another type throws InvalidCastException.
            T[] result = new T[p.AnzahlWerte];
            for (Int32 c = 0; c < p.AnzahlWerte; c++)
                result[c] = (T)p._Data[c];
            return result;
        }


        /// <summary>
        /// The burst and background reads are not supported here and return false without sending
        /// anything.
        /// </summary>
        public Boolean ReadFromDeviceBurst(List<Parameter> list)
        {
            return false;
        }

        public Boolean ReadParameterListBurst(ref Dictionary<UInt16, Parameter> list, UInt32 ParameterCount, UInt16 actual_access_level)
        {
            return false;
        }

        public Boolean ReadScopeMemoryBurst(ref List<byte> ScopeBuffer, ref ProgressBar progress, ref Label TimeLabel)
        {
            return false;
        }

        public bool ReadFromDeviceBackground(Parameter p)
        {
            return false;
        }

        /// <summary>
        /// Each Pelroro wrapper forwards to its private sender below. Those senders pass false as
        /// the last TransceivePacket argument, where the parameter and memory transfers pass true.
        /// </summary>
        public Byte[] Transceive_PelroroTranceiveUniversalIO(Byte cmd, UInt16 subcmd, UInt16 outputbits)
        {
            return Serial_PelroroTranceiveUniversalIO(cmd, subcmd, outputbits); 
        }

        public Byte[] Transceive_PelroroReadHoldingRegister(UInt16 startreg, UInt16 numberOfRegisters)
        {
            return Serial_PelroroTranceiveReadHoldingRegister(startreg, numberOfRegisters);
        }

        public Byte[] Transceive_PelroroWriteSingleRegister(UInt16 register, UInt16 data)
        {
            return Serial_PelroroTranceiveWriteSingleRegister(register, data);
        }

        public Byte[] Transceive_PelroroWriteMultipletRegister(UInt16 startreg, Byte numberOfRegisters, UInt16[] data)
        {
            return Serial_PelroroTranceiveWriteMultipletRegister(startreg, numberOfRegisters, data);
        }

        public Byte[] Transceive_PelroroReadParameterSet(UInt16 register)
        {
            return Serial_PelroroTranceiveReadParameterSet(register);
        }

        // Schreibe einen Parameterwert ins Gerät
        public bool WriteToDevice(Parameter p, string[] values)
        {
            // Writes the sub IDs in order and stops at the first one the device reports as failed;
            // the sub-values written before it stay written. values needs at least SubIDCount
            // entries.
            for (UInt16 i = 0; i < p.SubIDCount; i++)
            {
                if (!this.Serial_Parameter_Write<string>(p, i, values[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public bool WriteToDevice(Parameter p, UInt16 SubID, string value)
        {
            return this.Serial_Parameter_Write<string>(p, SubID, value);
        }

        /// <summary>
        /// Same loop for typed values; Serial_Parameter_Write sends each value through its ToString
        /// form.
        /// </summary>
        public bool WriteToDevice<T>(Parameter p, T[] values)
        {
            for (UInt16 i = 0; i < p.SubIDCount; i++)
            {
                if (!this.Serial_Parameter_Write<T>(p, i, values[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public bool WriteToDevice<T>(Parameter p, UInt16 SubID, T value)
        {
            return this.Serial_Parameter_Write<T>(p, SubID, value);
        }

        
        public void ReadMemoryFromDevice(MemoryArea area)
        {
            logger.Debug("Serial ReadMemory: " + area.MemoryAddress.ToString() + " Len: " + area.length.ToString());

            SerialPacketReadMem TxPacket = new SerialPacketReadMem(_DeviceAddress, area);
            SerialReceivePacket RxPacket = _HardwarePort.TransceivePacket(Device, TxPacket, true);


            if ((RxPacket != null) && (RxPacket.GetType() == typeof(ReceivePacketReadMemoryResponse)))
            {
                var packet = ((ReceivePacketReadMemoryResponse)RxPacket);
                // Passes the reply buffer and its Datalength to area.ReceiveData; a null or
                // wrongly typed reply throws MemoryTransferException instead.
                area.ReceiveData(packet.receiveBuffer, 0, 4, (Int32)packet.Datalength);
            }
            else throw new MemoryTransferException(Device, "Empty Answer after MemRead Command");
        }
        #endregion

        #region 'Serial-Versions' of Interface functions
        // Read Parameter from Device
        private void Serial_ParameterRead(Parameter p, UInt16 SubID)
        {
            // Sends one read request for a single sub ID and decodes the answer into p at that
            // SubID.
            logger.Debug("Serial ReadPara: " + p.ParaID.ToString() + " Sub:" + SubID.ToString());

            SerialPacketReadPara TxPacket = new SerialPacketReadPara(_DeviceAddress, p.ParaID, SubID);
            SerialReceivePacket RxPacket = _HardwarePort.TransceivePacket(Device, TxPacket, true);

            if ((RxPacket != null) && (RxPacket.GetType() == typeof(ReceivePacketReadParaResponse)))
            {
                var packet = ((ReceivePacketReadParaResponse)RxPacket);

                var stream = packet.GetStream();

                BinaryReader br;
                if (p.DataType == Parameter.DataTypes.TYPE_string)
                {
                    // String replies are decoded from offset 2 with code page 28591 (ISO-8859-1),
                    // which maps each byte to one character.
                    stream.Position = 2;
                    var encoding = System.Text.Encoding.GetEncoding(28591);
                    br = new BinaryReader(stream, encoding);
                }
                else
                {
                    // For other types, the value starts one byte later when Datalength is 127 or
                    // more: Datalength 4 starts at offset 3, Datalength 200 at offset 4.
                    if (packet.Datalength < 127)
                        stream.Position = 3;
                    else
                        stream.Position = 4;
                    br = new BinaryReader(stream);
                }

                p.UpdateParameterFromStream(br, SubID, 1);

                // ParameterRead fires only after a successful decode, and only if a handler is
                // attached.
                if (this.ParameterRead != null)
                    ParameterRead(this, new ParameterEventArg(p));
            }
            else throw new ParameterTransferException(Device, p.ParaID, SubID, "Empty Answer after Read Command");                
        }

        // ReadAll
        private void Serial_ParameterReadAll(Parameter p)
        {
            // Fetches all sub-values in one request; decoding starts at offset 5 and fills
            // SubIDCount values from index 0.
            logger.Debug("Serial ReadPara: " + p.ParaID.ToString());

            SerialPacketReadParaAll TxPacket = new SerialPacketReadParaAll(_DeviceAddress, p.ParaID);
            SerialReceivePacket RxPacket = _HardwarePort.TransceivePacket(Device, TxPacket, true);

            if ((RxPacket != null) && (RxPacket.GetType() == typeof(ReceivePacketReadAllResponse)))
            {
                var packet = ((ReceivePacketReadAllResponse)RxPacket);

                var stream = packet.GetStream();

                stream.Position = 5;

                BinaryReader br = new BinaryReader(stream);

                p.UpdateParameterFromStream(br, 0, p.SubIDCount);

                if (this.ParameterRead != null)
                    ParameterRead(this, new ParameterEventArg(p));
            }
            else throw new ParameterTransferException(Device, p.ParaID, 0, "Empty Answer after ReadAll Command");

        }

        /// <summary>
        /// Converts val to text and lets Generic.GetValueData turn it into bytes for p's data type.
        /// It then returns the success flag from the device's write response; a null or wrongly
        /// typed reply throws ParameterTransferException.
        /// </summary>
        private Boolean Serial_Parameter_Write<T>(Parameter p, UInt16 SubID, T val)
        {
            logger.Debug("Serial WritePara: " + p.ParaID.ToString() + " Sub: " + SubID.ToString() + " Data: " + val.ToString());

            byte[] data = Generic.GetValueData(p, val.ToString());

            SerialPacketWritePara TxPacket = new SerialPacketWritePara(_DeviceAddress, p, SubID, data);
            SerialReceivePacket RxPacket = _HardwarePort.TransceivePacket(Device, TxPacket, true);

            if ((RxPacket != null) && (RxPacket.GetType() == typeof(ReceivePacketWriteParaResponse)))
            {
                var packet = ((ReceivePacketWriteParaResponse)RxPacket);
                return packet.success;
            }
            else
                throw new ParameterTransferException(Device, p.ParaID, SubID, "Empty Answer after Write Command");
        }

        private byte[] Serial_PelroroTranceiveUniversalIO(byte cmd, UInt16 subcmd, UInt16 outputbits)
        {
            SerialTransmitPelroro_UniversalIO TxPacket = new SerialTransmitPelroro_UniversalIO(_DeviceAddress, cmd, subcmd, outputbits);
            SerialReceivePacket RxPacket = _HardwarePort.TransceivePacket(Device, TxPacket, false);
            // The raw buffer is returned without any type check; when no packet is received,
            // TransceivePacket throws ParaInterfaceTimeoutException.
            return RxPacket.receiveBuffer;
        }

        /// <summary>
        /// Each register sender builds its packet with the stored device address and returns the
        /// reply buffer as received.
        /// </summary>
        private byte[] Serial_PelroroTranceiveReadHoldingRegister(UInt16 startreg, UInt16 numberOfRegisters)
        {
            SerialPelroroTranceiveReadHoldingRegister TxPacket = new SerialPelroroTranceiveReadHoldingRegister(_DeviceAddress, startreg, numberOfRegisters);
            SerialReceivePacket RxPacket = _HardwarePort.TransceivePacket(Device, TxPacket, false);
            return RxPacket.receiveBuffer;
        }

        private byte[] Serial_PelroroTranceiveWriteSingleRegister(UInt16 register, UInt16 data)
        {
            PelroroTranceiveWriteSingleRegister TxPacket = new PelroroTranceiveWriteSingleRegister(_DeviceAddress, register, data);
            SerialReceivePacket RxPacket = _HardwarePort.TransceivePacket(Device, TxPacket, false);
            return RxPacket.receiveBuffer;
        }

        private byte[] Serial_PelroroTranceiveWriteMultipletRegister(UInt16 startreg, Byte numberOfRegisters, UInt16[] data)
        {
            PelroroTranceiveWriteMultipletRegister TxPacket = new PelroroTranceiveWriteMultipletRegister(_DeviceAddress, startreg, numberOfRegisters, data);
            SerialReceivePacket RxPacket = _HardwarePort.TransceivePacket(Device, TxPacket, false);
            return RxPacket.receiveBuffer;
        }

        private byte[] Serial_PelroroTranceiveReadParameterSet(UInt16 register)
        {
            PelroroTranceiveReadParameterSet TxPacket = new PelroroTranceiveReadParameterSet(_DeviceAddress, register);
            SerialReceivePacket RxPacket = _HardwarePort.TransceivePacket(Device, TxPacket, false);
            return RxPacket.receiveBuffer;
        }

        public Boolean ReadMemoryFromDeviceBurst(List<MemoryArea> list)
        {
            return false;
        }

        #endregion

        /// <summary>
        /// Returns true unconditionally for a serial device.
        /// </summary>
        public bool MemoryDumpPossible()
        {
            return true;
        }

        /// <summary>
        /// One logger per class, named after the declaring type; the Debug lines above trace each
        /// parameter and memory request.
        /// </summary>
        public static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    }
}
