/*
 * Buffers a bootloader connect reply of up to 255 bytes and, once setComplete accepts it, exposes
 * the version byte and the maximum packet length it carries. setComplete checks the CRC, decodes
 * both values and then compares the running counter, throwing on a bad CRC or a bad counter.
 */
using System;

namespace TALTEDEX.Interface
{
    public class ReceivePacketBootloaderConnectResponse : SerialReceivePacket
    {
        byte _version;
        ushort _MaxPacketLength;
        
        public const byte SERIAL_POSITION_Version = 2;
        public const byte SERIAL_POSITION_MaxPacketLength = 3;
        public const byte SERIAL_POSITION_RunningCounter = 5;

        public ReceivePacketBootloaderConnectResponse()
        {
            ReceiveBufferLength = 255;
            receiveBuffer = new byte[ReceiveBufferLength];
            receiveBufferPosition = 0;
            complete = false;
            
        }

        public override void setComplete(ushort ExpectedRunningCounter)
        {
            // For a packet whose last two bytes hold the CRC of the rest, high byte first, running
            // every received byte through Calc from 0, check bytes included, gives 0.
            if (MathCRC16.Calc(0, receiveBuffer, receiveBufferPosition, 0) == 0)
            {
                _version = receiveBuffer[SERIAL_POSITION_Version];
                // BitConverter decodes bytes 3 and 4 in the host's byte order. Both values are
                // stored before the counter is checked, but Version and MaxPacketLength hide them
                // until complete is set.
                _MaxPacketLength= BitConverter.ToUInt16(receiveBuffer, SERIAL_POSITION_MaxPacketLength);
                    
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

        public byte Version
        {
            // Returns 0xFF until a reply has passed both checks; MaxPacketLength likewise returns
            // 0 until then.
            get { if (complete){return _version;}else{return 0xFF;} }
        }
        public ushort MaxPacketLength
        {
            get { if (complete) { return _MaxPacketLength; } else { return 0; } }
        }
        
    }
}
