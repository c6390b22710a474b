/*
 * Computes an 8-bit table-driven CRC: Add folds one byte into the running value with a single
 * table lookup, and Calc chains Add over a slice of an array starting at Offset.
 */
namespace TALTEDEX.Interface
{
    class MathCRC8
    {
        /// <summary>
        /// Holds 256 precomputed values, one per possible byte, indexed by the running CRC XORed
        /// with the next byte.
        /// </summary>
        public static readonly byte[] crc8x_table =
        {
            0, 29, 58, 39, 116, 105, 78, 83, 232, 245,
            210, 207, 156, 129, 166, 187, 205, 208, 247, 234,
            185, 164, 131, 158, 37, 56, 31, 2, 81, 76,
            107, 118, 135, 154, 189, 160, 243, 238, 201, 212,
            111, 114, 85, 72, 27, 6, 33, 60, 74, 87,
            112, 109, 62, 35, 4, 25, 162, 191, 152, 133,
            214, 203, 236, 241, 19, 14, 41, 52, 103, 122,
            93, 64, 251, 230, 193, 220, 143, 146, 181, 168,
            222, 195, 228, 249, 170, 183, 144, 141, 54, 43,
            12, 17, 66, 95, 120, 101, 148, 137, 174, 179,
            224, 253, 218, 199, 124, 97, 70, 91, 8, 21,
            50, 47, 89, 68, 99, 126, 45, 48, 23, 10,
            177, 172, 139, 150, 197, 216, 255, 226, 38, 59,
            28, 1, 82, 79, 104, 117, 206, 211, 244, 233,
            186, 167, 128, 157, 235, 246, 209, 204, 159, 130,
            165, 184, 3, 30, 57, 36, 119, 106, 77, 80,
            161, 188, 155, 134, 213, 200, 239, 242, 73, 84,
            115, 110, 61, 32, 7, 26, 108, 113, 86, 75,
            24, 5, 34, 63, 132, 153, 190, 163, 240, 237,
            202, 215, 53, 40, 15, 18, 65, 92, 123, 102,
            221, 192, 231, 250, 169, 180, 147, 142, 248, 229,
            194, 223, 140, 145, 182, 171, 16, 13, 42, 55,
            100, 121, 94, 67, 178, 175, 136, 149, 198, 219,
            252, 225, 90, 71, 96, 125, 46, 51, 20, 9,
            127, 98, 69, 88, 11, 22, 49, 44, 151, 138,
            173, 176, 227, 254, 217, 196
        };

        public static byte Add(byte crc, byte data)
        {
            // Both operands are bytes, so the XOR lies between 0 and 255 and always falls inside
            // the table; for example Add(0, 1) returns crc8x_table[1], which is 29.
            return crc8x_table[crc ^ data];
        }

        public static byte Calc(byte StartValue, byte[] Adr, int length, int Offset = 0)
        {
            // A length of 0 or less returns StartValue unchanged; the slice read runs from
            // Adr[Offset] to Adr[Offset + length - 1].
            for (int i = 0; i < length; i++)
            {
                StartValue = Add(StartValue, Adr[i + Offset]);
            }
            return StartValue;
        }
    }
}
