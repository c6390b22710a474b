/*
 * Validates a parameter read reply of up to 10000 bytes whose length field takes one or two bytes.
 * setComplete checks the CRC, decodes the length and works out where the data starts. It then
 * checks the total length, followed by the running counter that comes after the data. GetStream
 * returns the buffer only once complete is set, and Datalength gives the decoded byte count.
 */
using System;

namespace TALTEDEX.Interface
{
    public class ReceivePacketReadParaResponse : SerialReceivePacket
    {
        public const byte SERIAL_POSITION_DataLength = 2;
        public const byte SERIAL_LENGTH_DataLength = 1; // the first byte of datalength is used for 2 byte datalength encoding -> actual datalength is 128*secondbyte + firstbyte&127
        private uint _Datalength;
        public ReceivePacketReadParaResponse()
        {
            ReceiveBufferLength = 10000;
            receiveBuffer = new byte[ReceiveBufferLength];
            receiveBufferPosition = 0;
            complete = false;
        }

        public override void setComplete(ushort ExpectedRunningCounter)
        {
	    // Data starts at byte 3 after a one-byte length, and at byte 4 when the two-byte form is
	    // used.
	    int datastart = 3;
            if (MathCRC16
                .Calc(0, receiveBuffer, receiveBufferPosition, 0)==0)
            {
                _Datalength = receiveBuffer[SERIAL_POSITION_DataLength];
                // A first length byte above 127 has its top bit set, which marks the two-byte
                // form.
                if (_Datalength > 127)
                {
                    _Datalength = receiveBuffer[SERIAL_POSITION_DataLength + 1];
                    // For bytes 0x85 and 0x02 this gives (2 << 7) + (0x85 & 127) = 256 + 5 = 261.
                    _Datalength = _Datalength << 7;
                    _Datalength += (uint)((receiveBuffer[SERIAL_POSITION_DataLength] & 127));
                    datastart = 4;

                    // Count plus 8 for the two-byte form, so 261 data bytes need 269 received
                    // bytes, with the counter at bytes 265 and 266.
                    uint ExpectedMessageLength = _Datalength + 1/*Datatype*/ + 1/*calltype*/ + 2/*parameterid*/ + 2/*Subid*/+1/*datalengthbyte1*/+1/*datalengthbyte2*/;
                    if (receiveBufferPosition != ExpectedMessageLength)
                    {
                        logger.Error("Serial Parameter Error: Wrong DateLength");
                        throw new SerialParaInterfaceException_WrongDataLength((uint)receiveBufferPosition, ExpectedMessageLength);
                    }
                }
                else
                {
                    // Count plus 7 for the one-byte form: a length byte of 10 puts the counter at
                    // bytes 13 and 14 and needs 17 received bytes.
                    uint ExpectedMessageLength = _Datalength + 1/*Datatype*/ + 1/*calltype*/ + 2/*parameterid*/ + 2/*Subid*/+1/*datalengthbyte1*/;
                    if (receiveBufferPosition != ExpectedMessageLength)
                    {
                        logger.Error("Serial Parameter Error: Wrong DateLength");
                        throw new SerialParaInterfaceException_WrongDataLength((uint)receiveBufferPosition, ExpectedMessageLength);
                    }
                }


                // Unlike the read-all and memory replies, this one checks the length before it
                // reads the counter.
                ushort Responce_RunningCounter = BitConverter.ToUInt16(receiveBuffer, datastart + (int)_Datalength);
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
