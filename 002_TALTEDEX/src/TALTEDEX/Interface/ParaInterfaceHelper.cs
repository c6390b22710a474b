/*
 * Provides a countdown counter that the caller decrements once per Tick, and a bitwise CRC-16
 * routine. Calc feeds a span of bytes one at a time through Add, carrying the running checksum
 * forward from a caller-supplied start value.
 */
using System;

namespace TALTEDEX.Interface
{
    class Timeout
    {
        int Timer;

        public Timeout(int ReloadValue)
        {
            Timer = ReloadValue;
        }
        public void Tick()
        {
            Timer--;
        }
        /// <summary>
        /// A reload value of zero or less counts as expired at once, before any Tick.
        /// </summary>
        public bool isExpired
        {
            get { return (Timer <= 0); }
        }

    }
    class MathCrc16
    {
        private const UInt16 CRC16POLYREV = 0x8048; // CRC-16 Polynomial MaSK

        /// <summary>
        /// Each byte from Calc arrives zero-extended, so all 16 bits are still shifted through
        /// least significant bit first, including eight zero bits.
        /// </summary>
        public static UInt16 Add(UInt16 crc, UInt16 data)
        {
            for (UInt16 i = 0; i < 16; i++)
            {
                UInt16 sum = (UInt16)(data & 0x0001);

                if ((UInt16)(crc & 0x0001) != sum)
                {
                    crc = (UInt16)((crc >> 1) ^ CRC16POLYREV);
                }
                else
                {
                    crc >>= 1;
                }
                data >>= 1;
            }
            return crc;
        }
        public static UInt16 Calc(UInt16 StartValue, Byte[] Adr, UInt32 length, uint Offset = 0)
        {
            UInt16 data_buffer;
            // With length 0, StartValue comes back unchanged. Offset + length must not pass the
            // end of Adr, or the indexing throws.
            for (uint i = 0; i < length; i++)
            {
                data_buffer = Adr[i + Offset];
                StartValue = Add(StartValue, data_buffer);
            }
            return StartValue;
        }
    }
}
