using System;

namespace TALTEDEX.Interface
{
	public class Crc32
	{
		/// <summary>
		///  Computes the CRC Checksum of the given byte array
		/// </summary>
		/// <param name="bytes">The byte array</param>
		/// <returns>The crc32 Checksum</returns>
		public uint ComputeChecksum(byte[] bytes)
		{
			// Starts from all ones and the result is inverted on return; an empty array therefore
			// yields 0.
			uint crc = 0xffffffff;
			for (int i = 0; i < bytes.Length; i++)
			{
				// Low byte of the running value mixed with the input byte selects the table entry.
				byte index = (byte)(((crc) & 0xff) ^ bytes[i]);
				crc = (crc >> 8) ^ table[index];
			}
			return ~crc;
		}

		/// <summary>
		/// Computes the CRC Checksum and converts it to an byte array
		/// </summary>
		/// <param name="bytes">The source byte array</param>
		/// <returns>The crc32 Checksum as byteArray</returns>
		public byte[] ComputeChecksumBytes(byte[] bytes)
		{
			// Byte order follows the machine's endianness, as BitConverter does.
			return BitConverter.GetBytes(this.ComputeChecksum(bytes));
		}

		uint[] table;

		public Crc32()
		{
			// Reflected polynomial; table entries are built by shifting right, least significant
			// bit first.
			uint poly = 0xedb88320;
			table = new uint[256];
			uint temp = 0;
			for (uint i = 0; i < table.Length; ++i)
			{
				temp = i;
				// Eight shifts process one full byte per table entry, giving 256 entries.
				for (int j = 8; j > 0; --j)
				{
					if ((temp & 1) == 1)
					{
						temp = (temp >> 1) ^ poly;
					}
					else
					{
						temp >>= 1;
					}
				}
				table[i] = temp;
			}
		}
	}
}
