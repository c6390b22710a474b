/*
 * Collects a serial reply byte by byte into a fixed buffer, then validates and decodes it. A
 * caller feeds bytes through addChar and afterwards calls setComplete with the running counter it
 * expects. The ping-reply subclass checks the CRC, then the device interface version, then the
 * echoed counter, and logs and throws a specific exception at the first failure. complete is set
 * only when every check passes; until then Name and Version return placeholder values.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using log4net;
using System.Reflection;


namespace TALTEDEX.Interface
{
    public class SerialReceivePacket
    {
        public const byte SERIAL_LENGTH_DevAddress   = 1;
        public const byte SERIAL_LENGTH_FuncCode     = 1;
        public const byte SERIAL_LENGTH_MessageCounter = 2;
        public const byte SERIAL_LENGTH_CRC          = 2;
        public const byte SERIAL_LENGTH_ErrorCode = 1;
        public static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// receiveBufferPosition is both the count of bytes stored and the next write index;
        /// ReceiveBufferLength caps it.
        /// </summary>
        internal byte[] receiveBuffer;
        internal int receiveBufferPosition;
        internal bool complete;
        internal int ReceiveBufferLength;



        /// <summary>
        /// Does nothing and never sets complete; an override must validate the buffer and set
        /// complete itself.
        /// </summary>
        public virtual void setComplete(ushort ExpectedRunningCounter)
        {

        }

        /// <summary>
        /// Once the buffer is full, the byte is dropped and false is returned, without an
        /// exception.
        /// </summary>
        public bool addChar(byte c)
        {
            if (receiveBufferPosition < ReceiveBufferLength)
            {
                receiveBuffer[receiveBufferPosition++] = c;
                return true;
            }
            else
            {
                return false;
            }
        }

        public UInt32 length()
        {
            return (UInt32)receiveBufferPosition;
        }

        /// <summary>
        /// Copies all ReceiveBufferLength bytes, not only the length() bytes received.
        /// </summary>
        public byte[] toByte()
        {
            return receiveBuffer.ToArray<byte>();
        }

        public bool isCompleted()
        {
            return complete;
        }     
    }

    public class ReceivePacketPingResponse : SerialReceivePacket
    {
        private string _Name;
        private byte _version;

        /// <summary>
        /// Version is at byte 2, name length at 3 and the name from 4, followed by a two-byte
        /// counter and the CRC. A name length of 5 puts the name at bytes 4 to 8, the counter at 9
        /// and 10, and the CRC at 11 and 12.
        /// </summary>
        public const byte SERIAL_POSITION_Version = SERIAL_LENGTH_DevAddress + SERIAL_LENGTH_FuncCode;
        public const byte SERIAL_POSITION_StrLen = SERIAL_POSITION_Version + 1;
        public const byte SERIAL_POSITION_Name = SERIAL_POSITION_StrLen + 1;

        public ReceivePacketPingResponse()
            : base()
        {
            ReceiveBufferLength = 0xFF;
            receiveBuffer = new byte[ReceiveBufferLength];
            receiveBufferPosition = 0;
            complete = false;
            _Name = "";
        }

        public override void setComplete(ushort ExpectedRunningCounter)
        {
            // The CRC runs over every received byte, the trailing CRC included, and the frame
            // passes only if the result is 0.
            ushort crc = MathCRC16.Calc(0, receiveBuffer, receiveBufferPosition, 0);
            byte strLen = receiveBuffer[SERIAL_POSITION_StrLen];
            if (crc == 0)
            {
                _version = receiveBuffer[SERIAL_POSITION_Version];
                _Name = Encoding.UTF8.GetString(receiveBuffer, SERIAL_POSITION_Name, strLen);

                if (_version < SerialParaInterface.Parameterinterface_Version_minimum)
                {
                    logger.Error("Serial Parameter Error: Device Interface Version too low");
                    throw new SerialParaInterfaceException_InterfaceVersionTooLow(_version, SerialParaInterface.Parameterinterface_Version_minimum);
                }
                else if (_version > SerialParaInterface.Parameterinterface_Version_actual)
                {
                    logger.Error("Serial Parameter Error: Device Interface Version too high");
                    throw new SerialParaInterfaceException_WrongInterfaceVersionTooHigh(_version, SerialParaInterface.Parameterinterface_Version_actual);                    
                }
                else
                {
                    // The counter's offset follows the variable-length name, and BitConverter
                    // reads it in the machine's byte order.
                    ushort runningCounter = BitConverter.ToUInt16(receiveBuffer, SERIAL_POSITION_Name + strLen);
                    if (runningCounter == ExpectedRunningCounter)
                    {                        
                        // complete is set only after the 20 ms pause, so isCompleted, Name and
                        // Version report the new state only after it.
                        Thread.Sleep(20);
                        complete = true;
                    }
                    else
                    {
                        logger.Error("Serial Parameter Error: Wrong Running Counter");
                        throw new SerialParaInterfaceException_WrongRunningCounter(runningCounter, ExpectedRunningCounter);
                    }
                }                
            }
            else
            {
                logger.Error("Serial Parameter Error: Wrong CRC");
                throw new SerialParaInterfaceException_WrongCRC();
            }
        }

        /// <summary>
        /// Returns "Error" until setComplete has succeeded; Version likewise returns 255.
        /// </summary>
        public string Name
        {
            get
            {
                if (complete)
                {
                    return _Name;
                }
                else
                {
                    return "Error";
                }
            }
        }

        public byte Version
        {
            get
            {
                if (complete)
                {
                    return _version;
                }
                else
                {
                    return byte.MaxValue;
                }
            }
        }
    }   
}
