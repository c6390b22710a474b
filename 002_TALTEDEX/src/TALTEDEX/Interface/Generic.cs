/*
 * Converts parameter values between objects and bytes for each parameter's data type. GetValueData
 * encodes one value, or each array element, through WriteDataToStream into a byte array.
 * ReadDataFromStream reads one value back and turns a stream that ends too early into
 * GenericDataException, and ReadMinMaxDefValueFromStream fills a parameter's limits and default
 * with it. Text given for a numeric type is parsed by ParseNumber before conversion, and any data
 * type outside the switch cases throws GenericDataException.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using log4net;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// The value encoding that every transport and the parameter file use: numeric values are
    /// little-endian with the size of the parameter's data type, strings are BinaryWriter strings
    /// (7-bit length prefix, then the characters).
    /// </summary>
    internal static class Generic
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(Generic));

        /// <summary>
        /// Encodes one value, or every element of an array, for the parameter's data type.
        /// </summary>
        public static byte[] GetValueData(Parameter p, object value)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // The writer's encoding decides which bytes a string's characters become.
                BinaryWriter w = new BinaryWriter(ms, Encoding.GetEncoding(28591));
                // Elements are written back to back with no count before them, so the reader must
                // know how many there are; a uint16 array {1, 2} gives 01 00 02 00.
                if (value is Array && !(value is string))
                {
                    foreach (object o in (Array)value)
                        WriteDataToStream(p, o, w);
                }
                else
                    WriteDataToStream(p, value, w);
                // Flushing first makes sure any bytes the writer still buffers reach the stream
                // before ToArray copies it.
                w.Flush();
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Writes one value converted to the parameter's data type. Text is read as a number first.
        /// </summary>
        public static void WriteDataToStream<T>(Parameter p, T value, BinaryWriter w)
        {
            object v = value;
            if (p.DataType == Parameter.DataTypes.TYPE_string)
            {
                // A null value becomes an empty string, which is written as the single length byte
                // 0x00.
                w.Write(v == null ? String.Empty : v.ToString());
                return;
            }
            // Text for a numeric type becomes a long or double first, so "0x1F" for TYPE_uint8 is
            // written as the byte 0x1F.
            if (v is string)
                v = ParseNumber((string)v);

            // Convert rounds fractions half to even and throws OverflowException when out of
            // range: 2.5 for TYPE_int16 gives 2, and 300 for TYPE_uint8 throws.
            switch (p.DataType)
            {
                case Parameter.DataTypes.TYPE_int8: w.Write(Convert.ToSByte(v)); break;
                case Parameter.DataTypes.TYPE_uint8: w.Write(Convert.ToByte(v)); break;
                case Parameter.DataTypes.TYPE_int16: w.Write(Convert.ToInt16(v)); break;
                case Parameter.DataTypes.TYPE_uint16: w.Write(Convert.ToUInt16(v)); break;
                case Parameter.DataTypes.TYPE_int32: w.Write(Convert.ToInt32(v)); break;
                case Parameter.DataTypes.TYPE_uint32: w.Write(Convert.ToUInt32(v)); break;
                case Parameter.DataTypes.TYPE_int64: w.Write(Convert.ToInt64(v)); break;
                case Parameter.DataTypes.TYPE_uint64: w.Write(Convert.ToUInt64(v)); break;
                case Parameter.DataTypes.TYPE_float32: w.Write(Convert.ToSingle(v)); break;
                case Parameter.DataTypes.TYPE_float64: w.Write(Convert.ToDouble(v)); break;
                case Parameter.DataTypes.TYPE_boolean: w.Write(Convert.ToBoolean(v)); break;
                default: throw new GenericDataException(GenericDataException.tErrorCode.unknownError, "Unknown data type " + p.DataType.ToString());
            }
        }

        /// <summary>
        /// Reads one value of the parameter's data type.
        /// </summary>
        public static object ReadDataFromStream(Parameter p, BinaryReader r)
        {
            try
            {
                return ReadValue(p, r);
            }
            catch (EndOfStreamException)
            {
                throw new GenericDataException(GenericDataException.tErrorCode.StreamToShort, "Parameter " + p.ParaID.ToString());
            }
        }

        private static object ReadValue(Parameter p, BinaryReader r)
        {
            switch (p.DataType)
            {
                case Parameter.DataTypes.TYPE_int8: return r.ReadSByte();
                case Parameter.DataTypes.TYPE_uint8: return r.ReadByte();
                case Parameter.DataTypes.TYPE_int16: return r.ReadInt16();
                case Parameter.DataTypes.TYPE_uint16: return r.ReadUInt16();
                case Parameter.DataTypes.TYPE_int32: return r.ReadInt32();
                case Parameter.DataTypes.TYPE_uint32: return r.ReadUInt32();
                case Parameter.DataTypes.TYPE_int64: return r.ReadInt64();
                case Parameter.DataTypes.TYPE_uint64: return r.ReadUInt64();
                case Parameter.DataTypes.TYPE_float32: return r.ReadSingle();
                case Parameter.DataTypes.TYPE_float64: return r.ReadDouble();
                case Parameter.DataTypes.TYPE_boolean: return r.ReadBoolean();
                case Parameter.DataTypes.TYPE_string: return r.ReadString();
                default: throw new GenericDataException(GenericDataException.tErrorCode.unknownError, "Unknown data type " + p.DataType.ToString());
            }
        }

        /// <summary>
        /// Reads minimum, maximum and default value in device units. For a string they are
        /// lengths (u16 each); the maximum is the longest string the device holds.
        /// </summary>
        public static void ReadMinMaxDefValueFromStream(Parameter p, ref BinaryReader r)
        {
            // For a string the three values are u16 lengths rather than strings, so six bytes are
            // read.
            if (p.DataType == Parameter.DataTypes.TYPE_string)
            {
                p._MinValue = r.ReadUInt16();
                p._MaxValue = r.ReadUInt16();
                p._DefaultValue = r.ReadUInt16();
                return;
            }
            // Read in the order minimum, maximum, default; if the stream ends partway, the fields
            // read before it keep their new values.
            p._MinValue = ReadDataFromStream(p, r);
            p._MaxValue = ReadDataFromStream(p, r);
            p._DefaultValue = ReadDataFromStream(p, r);
        }

        public static byte GetDataTypeLength(Parameter.DataTypes t)
        {
            return (byte)Parameter.DataTypeSize(t);
        }

        private static object ParseNumber(string s)
        {
            double d;
            // Hex needs the lowercase "0x" prefix and is parsed invariantly, so "0xFF" gives 255;
            // if the hex part does not parse, the text falls through to the decimal parsing below.
            if (s.StartsWith("0x") && long.TryParse(s.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out long l))
                return l;
            // The current culture is tried first and the invariant one second: under German
            // culture "1,5" gives 1.5 here, while "1.5" fails here and gives 1.5 below. Text that
            // neither accepts throws FormatException.
            if (Double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out d))
                return d;
            return Double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
