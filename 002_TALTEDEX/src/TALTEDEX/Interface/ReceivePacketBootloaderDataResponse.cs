/*
 * Validates a bootloader data reply of up to 255 bytes. setComplete accepts it when the CRC over
 * all received bytes yields 0 and the counter in bytes 2 and 3 equals the expected value;
 * otherwise it logs and throws.
 */
using System;

namespace TALTEDEX.Interface
{
    public class ReceivePacketBootloaderDataResponse : SerialReceivePacket
    {
        public const byte SERIAL_POSITION_RunningCounter = 2;
        public ReceivePacketBootloaderDataResponse()
        {
            ReceiveBufferLength = 255;
            receiveBuffer = new byte[ReceiveBufferLength];
            receiveBufferPosition = 0;
            complete = false;

        }

        public override void setComplete(ushort ExpectedRunningCounter)
        {
            if (MathCRC16
                .Calc(0, receiveBuffer, receiveBufferPosition, 0)==0)
            {
                // BitConverter reads this in host byte order; for example bytes 0x05 and 0x00 give
                // 5 on a little-endian host.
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
            }
            else
            {
                logger.Error("Serial Parameter Error: Wrong CRC");
                throw new SerialParaInterfaceException_WrongCRC();
            }
        }

    }
}
