/*
 * Turns an error reply from the device into an exception. setComplete checks the CRC and the
 * running counter as the other reply types do. When both pass, it still throws
 * SerialParaInterfaceException_FromDevice carrying the error code byte, so it never returns
 * normally.
 */
using System;
using System.Linq;

namespace TALTEDEX.Interface
{
    public class ReceivePacketError : SerialReceivePacket
    {
        public const byte SERIAL_POSITION_Errcode = 2;
        public const byte SERIAL_POSITION_RunningCounter = 3;

        public ReceivePacketError()
        {
            // The seven bytes hold two bytes ahead of the error code at byte 2, the counter at
            // bytes 3 and 4, and two bytes after it.
            ReceiveBufferLength = 2 + 5;
            receiveBuffer = new byte[ReceiveBufferLength];
            receiveBufferPosition = 0;
            complete = false;
        }

        public override void setComplete(ushort ExpectedRunningCounter)
        {
            if (MathCRC16
                .Calc(0, receiveBuffer, receiveBufferPosition, 0)==0)
            {
                ushort Responce_RunningCounter = BitConverter.ToUInt16(receiveBuffer, SERIAL_POSITION_RunningCounter);
                if (Responce_RunningCounter == ExpectedRunningCounter)
                {
                    complete = true;
                }
                else
                {
                    logger.Error("Serial Parameter Error: Wrong Running Counter");
                    throw new SerialParaInterfaceException_WrongRunningCounter(Responce_RunningCounter, ExpectedRunningCounter);
                }

                // This point is reached only after complete has been set; the error code is logged
                // as its numeric value.
                logger.Error("Serial Parameter Error from Device: " + receiveBuffer[SERIAL_POSITION_Errcode]);
                throw new SerialParaInterfaceException_FromDevice(receiveBuffer[SERIAL_POSITION_Errcode]);
            }
            else
            {
                logger.Error("Serial Parameter Error: Wrong CRC");
                throw new SerialParaInterfaceException_WrongCRC();
            }
        }
    }
}
