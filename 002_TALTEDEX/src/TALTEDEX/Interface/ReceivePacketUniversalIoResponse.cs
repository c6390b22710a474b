/*
 * Collects a universal IO response into a fixed-size receive buffer, and exposes that buffer as a
 * stream only once the packet is marked complete.
 */
using System;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// Represents a received universal IO response packet
    /// </summary>
    public class ReceivePacketUniversalIoResponse : SerialReceivePacket
    {
        private UInt32 _Datalength = 0;


        public ReceivePacketUniversalIoResponse()
            : base()
        {
            // The length must be set before allocation because the array size is read from it,
            // which gives a buffer of 10000 bytes.
            this.ReceiveBufferLength = 10000;

            this.receiveBuffer = new byte[ReceiveBufferLength];

            receiveBufferPosition = 0;
            complete = false;
        }

        public override void setComplete(UInt16 ExpectedRunningCounter)
        {


            UInt16 calcCRC = MathCRC16.Calc(0x00, this.receiveBuffer, this.receiveBufferPosition, 0);
        }

        public System.IO.MemoryStream GetStream()
        {
            // Callers get null while the packet is incomplete, so they must check the result
            // before reading it.
            if (!complete)
            {
                return null;
            }
            
            // The stream spans the whole 10000-byte array, not only the bytes up to
            // receiveBufferPosition.
            return new System.IO.MemoryStream(this.receiveBuffer);
        }
        public UInt32 Datalength
        {
            get
            {
                return _Datalength;
            }
        }
    }
}
