/*
 * Validates a memory read reply of up to 30000 bytes carrying raw bytes from position 4.
 * setComplete checks the CRC, decodes the byte count and finds the running counter after the data.
 * It sets complete only if the counter matches and the total length fits; GetStream then exposes
 * the buffer.
 */
using System;

namespace TALTEDEX.Interface
{
    public class ReceivePacketReadMemoryResponse : SerialReceivePacket
    {
        public const byte SERIAL_POSITION_DataLength = 2;
        public const byte SERIAL_LENGTH_DataLength = 2;
        public const byte SERIAL_POSITION_Data = 4;

        private uint _Datalength;
        /// <summary>
        /// Has the same value as SERIAL_POSITION_Data, the position of the first data byte.
        /// </summary>
        public const int InputOffset = 4;

        public ReceivePacketReadMemoryResponse()
        {
            ReceiveBufferLength = 30000;
            receiveBuffer = new byte[ReceiveBufferLength];
            receiveBufferPosition = 0;
            complete = false;
        }

        public override void setComplete(ushort ExpectedRunningCounter)
        {
            if (MathCRC16
                .Calc(0, receiveBuffer, receiveBufferPosition, 0)==0)
            {
                
                // A little-endian byte count from bytes 2 and 3; here it counts bytes, not
                // elements.
                _Datalength = ((uint)receiveBuffer[SERIAL_POSITION_DataLength + 1] << 8) + receiveBuffer[SERIAL_POSITION_DataLength];


                ushort Responce_RunningCounter = BitConverter.ToUInt16(receiveBuffer, SERIAL_POSITION_Data + (int)_Datalength);
                if (Responce_RunningCounter == ExpectedRunningCounter )
                {
                    // Sums to the count plus 8: 4 header bytes, 2 counter bytes and 2 CRC bytes. A
                    // count of 100 puts the counter at bytes 104 and 105 and needs exactly 108
                    // received bytes.
                    UInt32 ExpectedMessageLength = _Datalength + 1/*Datatype*/ + 1/*calltype*/ + 2/*parameterid*/ + 2/*Subid*/+2/*datalengthbyte*/;
                    if (receiveBufferPosition != ExpectedMessageLength)
                    {
                        logger.Error("Serial Parameter Error: Wrong Data Length");
                        throw new SerialParaInterfaceException_WrongDataLength((uint)receiveBufferPosition, ExpectedMessageLength);
                    }

                    // complete is set only after the length check, so a packet of the wrong length
                    // stays incomplete.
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
            // Covers all 30000 bytes of the buffer; Datalength bounds the data that starts at
            // InputOffset.
            return new System.IO.MemoryStream(receiveBuffer);
        }
        public uint Datalength
        {
            get { return _Datalength; }
        }
    }
}
