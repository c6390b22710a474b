/*
 * Read-memory request that collects MemoryArea entries into one packet. It keeps a running total
 * of their lengths in ui32TotalDatasize as each area is added. toStream writes the header, the
 * area count, that total and an address and length per area, and throws once its size tally passes
 * 1000. isComplete turns true once every area reports DataValid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace TALTEDEX.Interface
{
    public class Parameter_TransferObjectMemory : Parameter_TransferObject
    {
        #region public

        public List<MemoryArea> list;
        /// <summary>
        /// Offsets are: element count at 6, receive size at 8, actual elements at 12 and start
        /// offset at 14. The fixed request length is 6+2+4+2+4 = 18.
        /// </summary>
        public const int cPositionElementsCount = cLengthHeader;
        public const int cPositionReceiveSize = cPositionElementsCount + 2;
        public const int cPositionActualElements = cPositionReceiveSize + 4;
        public const int cPositionStartOffset = cPositionActualElements + 2;

        public UInt32 ui32TotalDatasize;
        public const int cLengthRequest = cLengthHeader + 2 + 4 + 2 + 4;

        public override void PrepareResend()
        {

        }

        /// <summary>
        /// There is no null check here, so a null area throws in addListElement when it reads
        /// area.length.
        /// </summary>
        public static Parameter_TransferObjectMemory CreateMemoryAreaList(UDPParaTransferClass parent, MemoryArea area)
        {
            Parameter_TransferObjectMemory neu = new Parameter_TransferObjectMemory(parent);
            neu.addListElement(area);
            return neu;
        }
        /// <summary>
        /// Returns null for a null or empty list. Null entries are skipped, so a list of only nulls
        /// yields an object with no areas, not null.
        /// </summary>
        public static Parameter_TransferObjectMemory CreateMemoryAreaList(UDPParaTransferClass parent, List<MemoryArea> list)
        {
            if (list == null)
                return null;

            if (list.Count == 0)
                return null;

            Parameter_TransferObjectMemory neu = new Parameter_TransferObjectMemory(parent);
            foreach (MemoryArea area in list)
            {
                if (area != null)
                    neu.addListElement(area);
            }

            return neu;
        }

        public void addListElement(MemoryArea area)
        {
            list.Add(area);
            ui32TotalDatasize += area.length;
        }

        public Parameter_TransferObjectMemory(UDPParaTransferClass parent)
        {
            list = new List<MemoryArea>();
            ui32TotalDatasize = 0;

            runningID = 0;
            _command = PARA_CMD.PARAMETER_READ_MEMORY_REQUEST;
            retries = 0;
            error_id = UDPErrorException.UDPTransferErrors.OK;
            isBackground = false;
            _parent = parent;
        }

        //einzelnes Byte Array für UDP erstellen.
        public override MemoryStream toStream(Byte UDP_Data_Version)
        {
            // Running tally checked against 1000. The header and total add 10 before the loop, and
            // each area adds 8. With 123 areas the tally is 994, which passes; with 124 it is
            // 1002, which throws.
            UInt16 actual_size = 0;
            MemoryStream sendStream = new MemoryStream();
            BinaryWriter output = new BinaryWriter(sendStream, Encoding.GetEncoding(28591));

            output.Write(UDP_Data_Version);
            output.Write((Byte)_command);
            actual_size += 2;
            uint id = (uint)(runningID + (retries << 24));
            output.Write(id);
            actual_size += 4;
            output.Write((UInt16)list.Count);
            output.Write(ui32TotalDatasize);
            actual_size += 4;

            foreach (MemoryArea m in list)
            {
                output.Write(m.MemoryAddress);
                output.Write(m.length);
                actual_size += 8;

                if (actual_size > 1000)
                {
                    // Throws partway through writing, so no stream is returned for an oversized
                    // list.
                    throw new Exception("Too many Memory Areas in one Packet");
                }
            }

            return sendStream;
        }

        public bool isComplete
        {
            get
            {
                // An empty list has nothing to check, so it counts as complete.
                foreach (MemoryArea mem in list)
                {
                    if (!mem.DataValid)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public override string ToString()
        {
            return "Transferobject with " + list.Count.ToString() + " MemoryAreas: TotalSize: " + ui32TotalDatasize.ToString();
        }

        #endregion

    }
}
