/*
 * Holds a received packet of up to 10000 bytes. setComplete computes the CRC of every byte except
 * the last two and reads those two as a 16-bit value in host byte order. GetStream returns null
 * until complete is set.
 */
using System;

namespace TALTEDEX.Interface
{
    public class ReceiveUserDefinedPacket : SerialReceivePacket
    {
        private uint _Datalength;
        public ReceiveUserDefinedPacket()
        {
            ReceiveBufferLength = 10000;
            receiveBuffer = new byte[ReceiveBufferLength];
            receiveBufferPosition = 0;
            complete = false;
        }

        public override void setComplete(ushort ExpectedRunningCounter)
        {
            ushort erg = MathCRC16
                .Calc(0, receiveBuffer, receiveBufferPosition - 2, 0);
            // With fewer than two received bytes the index is negative, and BitConverter throws
            // ArgumentOutOfRangeException.
            ushort crc= BitConverter.ToUInt16(receiveBuffer, receiveBufferPosition - 2);
        }

        public System.IO.MemoryStream GetStream()
        {
            if (!complete)
                return null;
            return new System.IO.MemoryStream(receiveBuffer);
        }
        public uint Datalength
        {
            get { return _Datalength; }
        }
    }
}
