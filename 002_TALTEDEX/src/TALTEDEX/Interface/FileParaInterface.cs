/*
 * Serves parameter values from a binary file in place of a device. Callers first register each
 * parameter's byte offset through setParameterFilePosition. ReadFromDevice then seeks to that
 * offset and lets the Parameter decode its values from a BinaryReader. The generic WriteToDevice
 * seeks to the sub-value slot, writes the value and rewrites the checksum at the end of the file.
 * fileStream is held only during a call; the string-array write overloads throw
 * NotImplementedException, and the burst and background reads return false.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace TALTEDEX.Interface
{
    class FileParaInterface : iParaInterface
    {
        private string _filename;
        /// <summary>
        /// Maps a ParaID to the file offset of its first value; it is filled only by
        /// setParameterFilePosition.
        /// </summary>
        private Dictionary<UInt16, Int64> ParaDataPositions;
        private Stream fileStream;

        #region Events
        public event EventHandler DeviceRemoved;
        public event EventHandler ParameterRead;
        public event EventHandler ParameterWritten;
        #endregion

        #region Properties
        public string Address
        {
            get { return "File"; }
        }

        public string DeviceName
        {
            get { return Path.GetFileName(_filename); }
        }
        #endregion



        public FileParaInterface(string filename)
        {
            _filename = filename;
            ParaDataPositions = new Dictionary<UInt16, long>();
            fileStream = null;
        }



        /// <summary>
        /// Updates p from the file and returns p.Values, then raises ParameterRead if a handler is
        /// attached.
        /// </summary>
        public string[] ReadFromDevice(Parameter p)
        {
            if (fileStream == null)
            {
                // The file is opened for each read or write and closed again when it is done, so
                // it is not kept locked.
                fileStream = File.Open(_filename, FileMode.Open);
            }

            try
            {
                // Beim ReadFromDevice könnte für z.B. String mehr als nur die Größe gelesen
                // werden, Deshalb Sonderbehandlung für Strings:
                if (p.DataType == Parameter.DataTypes.TYPE_string)
                {
                    // Each string sub-value sits in a fixed slot of MaxValue+1 bytes and is read
                    // on its own. With MaxValue 15, SubID 2 starts at the registered offset plus
                    // 32.
                    for (UInt16 i = 0; i < p.SubIDCount; i++)
                    {
                        fileStream.Seek(ParaDataPositions[p.ParaID] + (Convert.ToInt32(p.MaxValue) + 1) * i, SeekOrigin.Begin);
                        BinaryReader br = new BinaryReader(fileStream);
                        p.UpdateParameterFromStream(br, i, 1);
                    }
                }
                else
                {
                    // A missing ParaID makes the dictionary throw KeyNotFoundException, which
                    // reaches the caller.
                    fileStream.Seek(ParaDataPositions[p.ParaID], SeekOrigin.Begin);
                    // One reader decodes all SubIDCount values back to back, starting at the
                    // registered offset.
                    BinaryReader br = new BinaryReader(fileStream);
                    p.UpdateParameterFromStream(br, 0, p.SubIDCount);
                }

                if (this.ParameterRead != null)
                    ParameterRead(this, new ParameterEventArg(p));
            }

            finally
            {
                // The stream is closed and set to null, so the next call reopens the file. A
                // failure reaches the caller instead of the unchanged values.
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream = null;
                }
            }
            return p.Values;
        }

        public string ReadFromDevice(Parameter p, UInt16 SubID)
        {
            // Reads every sub-value from the file and returns only the requested one; a SubID
            // outside Values throws IndexOutOfRangeException.
            return ReadFromDevice(p)[SubID];
        }

        public bool WriteToDevice(Parameter p, string[] values)
        {
            throw new NotImplementedException();
        }

        public bool WriteToDevice(Parameter p, UInt16 SubID, string value)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Writes values[0] to values[SubIDCount-1] one at a time, so the file is opened, written,
        /// checksummed and closed once per sub-value. values needs at least SubIDCount entries. The
        /// call binds to the generic single-value overload, not the string one, because T does not
        /// convert to string.
        /// </summary>
        public bool WriteToDevice<T>(Parameter p, T[] values)
        {
            for (UInt16 i = 0; i < p.SubIDCount; i++)
            {
                WriteToDevice(p, i, values[i]);
            }
            return true;
        }

        public bool WriteToDevice<T>(Parameter p, UInt16 SubID, T value)
        {
            if (fileStream == null)
            {
                fileStream = File.Open(_filename, FileMode.Open);
            }

            // The slot is the registered offset plus SubID times the type size; a 4-byte type at
            // SubID 3 lands 12 bytes past the offset.
            fileStream.Position = ParaDataPositions[p.ParaID] + SubID * Parameter.DataTypeSize(p.DataType);
            BinaryWriter bw = new BinaryWriter(fileStream);
            Generic.WriteDataToStream<T>(p, value, bw);

            // The checksum is recomputed after every write so that the trailing 4 bytes match the
            // new contents.
            writeCRC(fileStream);
            fileStream.Close();
            fileStream = null;
            return true;
        }

        /// <summary>
        /// Reads the whole parameter, then casts the stored object for SubID to T; a null entry
        /// yields default(T).
        /// </summary>
        public T ReadFromDevice<T>(Parameter p, UInt16 SubID)
        {
            ReadFromDevice(p, SubID);
            if (p._Data[SubID] != null) return (T)p._Data[SubID];
            else return default(T);
        }

        public T[] ReadFromDevice<T>(Parameter p)
        {
            ReadFromDevice(p);
            T[] result = new T[p.AnzahlWerte];
            for (Int32 c = 0; c < p.AnzahlWerte; c++)
                result[c] = (T)p._Data[c];
            return result;
        }

        public Boolean ReadFromDeviceBurst(List<Parameter> list)
        {
            return false;
        }

        public Boolean ReadParameterListBurst(ref Dictionary<UInt16, Parameter> list, UInt32 ParameterCount, UInt16 actual_access_level)
        {
            return false;
        }

        public Boolean ReadScopeMemoryBurst(ref List<byte> ScopeBuffer, ref ProgressBar progress, ref Label TimeLabel)
        {
            return false;
        }

        public Boolean ReadMemoryFromDeviceBurst(List<MemoryArea> list)
        {
            return false;
        }

        public bool ReadFromDeviceBackground(Parameter p)
        {
            return false;
        }

        /// <summary>
        /// Computes a CRC32 over every byte except the last 4. After the read, the position is left
        /// at those last 4 bytes, and the checksum is written there. The bytes are reversed from
        /// BitConverter order, so on a little-endian host the most significant byte comes first. A
        /// file shorter than 4 bytes gives a negative buffer size and throws.
        /// </summary>
        internal void writeCRC(Stream fileStream)
        {
            // calculate checksum
            var buffer = new byte[fileStream.Length - 4];
            var crc32 = new Crc32();

            fileStream.Position = 0;
            fileStream.Read(buffer, 0, (Int32)fileStream.Length - 4);

            var hash = crc32.ComputeChecksum(buffer);

            var hashBytes = BitConverter.GetBytes(hash);

            var chkBuffer = new byte[] { hashBytes[3], hashBytes[2], hashBytes[1], hashBytes[0] };

            // write checksum
            fileStream.Write(chkBuffer, 0, 4);
        }

        /// <summary>
        /// Only the first position registered for a ParaID is kept; later calls with the same ID
        /// are ignored.
        /// </summary>
        public void setParameterFilePosition(ushort paraid, long position)
        {
            if (!ParaDataPositions.ContainsKey(paraid)) ParaDataPositions.Add(paraid, position);
        }
    }
}
