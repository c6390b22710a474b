/*
 * Validates a read-all reply of up to 10000 bytes whose payload is an array of elements of one
 * data type. setComplete checks the CRC, decodes the element count and the data type, and finds
 * the running counter right after the payload. It then checks the counter and the total length
 * before setting complete. GetStream and Datalength let a caller read the payload from byte 5.
 */
using System;

namespace TALTEDEX.Interface
{
    public class ReceivePacketReadAllResponse : SerialReceivePacket
    {
        public const byte SERIAL_POSITION_DataType = 2;
        public const byte SERIAL_LENGTH_DataType = 1;
        public const byte SERIAL_POSITION_DataLength = 3;
        public const byte SERIAL_LENGTH_DataLength = 2;
        public const byte SERIAL_POSITION_Data = 5;

        private byte _datatype;
        private ushort _Datalength;
        public ReceivePacketReadAllResponse()
        {
            ReceiveBufferLength = 10000;
            receiveBuffer = new byte[ReceiveBufferLength];
            receiveBufferPosition = 0;
            complete = false;
        }

        public override void setComplete(ushort ExpectedRunningCounter)
        {
            if (MathCRC16
                .Calc(0, receiveBuffer, receiveBufferPosition, 0)==0)
            {
                // The count is little-endian, with byte 4 as the high byte, so bytes 0x03 and 0x00
                // give 3.
                _Datalength = (ushort)((receiveBuffer[SERIAL_POSITION_DataLength + 1] << 8) + receiveBuffer[SERIAL_POSITION_DataLength]);

                _datatype = receiveBuffer[SERIAL_POSITION_DataType];
                byte elementSize = Generic.GetDataTypeLength((Parameter.DataTypes)_datatype);
                // The payload size in bytes is the count times the element size; with 3 elements
                // of 4 bytes each, the counter sits at bytes 17 and 18.
                ushort Responce_RunningCounter = BitConverter.ToUInt16(receiveBuffer, SERIAL_POSITION_Data + _Datalength * elementSize);
                if (Responce_RunningCounter == ExpectedRunningCounter)
                {
                    // The terms add up to the payload plus 9: 5 header bytes, 2 counter bytes and
                    // 2 CRC bytes. The example above needs exactly 21 received bytes.
                    UInt32 ExpectedMessageLength = (UInt32)(_Datalength * elementSize) + 1/*Datatype*/ + 1/*calltype*/ + 2/*parameterid*/ + 2/*Subid*/+1/*datalengthbyte1*/+2/*datalengthbyte2*/;
                    if (receiveBufferPosition != ExpectedMessageLength)
                    {
                        logger.Error("Serial Parameter Error: Wrong Data Length");
                        throw new SerialParaInterfaceException_WrongDataLength((uint)receiveBufferPosition, ExpectedMessageLength);
                    }
                    complete = true;
                }
                else
                {
                    logger.Error("Serial Parameter Error: Wrong Running Counter");
                    throw new SerialParaInterfaceException_WrongRunningCounter(Responce_RunningCounter, ExpectedRunningCounter);
                }
            }
            else
            {
                logger.Error("Serial Parameter Error: Wrong CRC");
                throw new SerialParaInterfaceException_WrongCRC();
            }

        }

        public System.IO.MemoryStream GetStream()
        {
            if (!complete)
                return null;
            // The stream spans the whole 10000-byte buffer, not just the received bytes, so a
            // caller has to bound reads with Datalength and the element size.
            return new System.IO.MemoryStream(receiveBuffer);
        }
        public uint Datalength
        {
            get { return _Datalength; }
        }

    }
}
