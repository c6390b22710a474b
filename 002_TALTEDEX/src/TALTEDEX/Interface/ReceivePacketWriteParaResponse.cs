/*
 * Validates a six-byte write acknowledgement. setComplete checks the CRC and the running counter
 * at bytes 2 and 3, and when both pass it sets complete and success together.
 */
using System;

namespace TALTEDEX.Interface
{
    public class ReceivePacketWriteParaResponse : SerialReceivePacket
    {
        public const byte SERIAL_POSITION_RunningCounter = 2;
        /// <summary>
        /// Starts false and becomes true only in setComplete's accepting branch; a failed check
        /// throws instead of returning, so success stays false.
        /// </summary>
        private bool _success;
        public ReceivePacketWriteParaResponse()
        {
            ReceiveBufferLength = 6;//type[1] + calltype[1] + runningcounter[2] + crc[2]
            receiveBuffer = new byte[ReceiveBufferLength];
            receiveBufferPosition = 0;
            complete = false;
            _success = false;
        }

        public override void setComplete(ushort ExpectedRunningCounter)
        {
            if (MathCRC16
                .Calc(0, receiveBuffer, receiveBufferPosition, 0)==0)
            {
                // Read in host byte order; on a mismatch the method logs and throws rather than
                // returning with success still false.
                ushort Responce_RunningCounter = BitConverter.ToUInt16(receiveBuffer, SERIAL_POSITION_RunningCounter);
                if (Responce_RunningCounter == ExpectedRunningCounter)
                {
                    complete = true;
                    _success = true;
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


        /// <summary>
        /// Becomes true together with complete, so a caller can test one flag to learn whether the
        /// acknowledgement was accepted.
        /// </summary>
        public bool success
        {
            get { return _success; }
        }
    }
}
