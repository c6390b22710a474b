/*
 * Builds one burst read request by taking non-string parameters from the caller's list until the
 * estimated answer size would reach 1300. Taken parameters are removed from the input list, while
 * strings are skipped and stay in it. Repeated CreateBurstList calls on the same list therefore
 * split it into successive bursts. The packet holds the header, the parameter count, the estimated
 * size and each parameter's ParaID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace TALTEDEX.Interface
{
    public class Parameter_TransferObjectBurst : Parameter_TransferObject
    {
        #region public
        public List<Parameter> list;
        public UInt16 sendelänge;

        const ushort MaxSize = 1300;

        /// <summary>
        /// Request layout: the count is at offset 6 and the size at 8, giving a fixed part of 10
        /// bytes followed by the ParaIDs.
        /// </summary>
        public const int cPositionCount = cLengthHeader;
        public const int cPositionDataSize = cPositionCount + 2;
        public const int cPositionData = cPositionDataSize + 2;

        public const int cLengthRequest = cLengthHeader + 2 + 2;

        /// <summary>
        /// Returns null when nothing could be taken, for example when every remaining entry is a
        /// string.
        /// </summary>
        public static Parameter_TransferObjectBurst CreateBurstList(UDPParaTransferClass parent, ref List<Parameter> inputlist)
        {
            Parameter_TransferObjectBurst neu = new Parameter_TransferObjectBurst(parent, ref inputlist);
            if (neu.list.Count == 0)
            {
                return null;
            }
            else
            {
                return neu;
            }
        }
        /// <summary>
        /// A burst keeps no partial receive state, so there is nothing to reset before a resend.
        /// </summary>
        public override void PrepareResend()
        {

        }

        public Parameter_TransferObjectBurst(UDPParaTransferClass parent, ref List<Parameter> inputlist)
        {
            list = new List<Parameter>();

            bool listOverLimit = false;
            sendelänge = 0;
            int i = 0;
            // This is a do-while, so it reads inputlist[0] before any check; an empty input list
            // throws.
            do
            {
                Parameter p = inputlist[i];
                if (p.DataType == Parameter.DataTypes.TYPE_string)
                {
                    //String werden nicht im Burst mitgesendet.
                    i++;
                    continue;
                }
                // The estimate is 2 plus the type size times SubIDCount. For a 4-byte type with 10
                // sub IDs, that adds 42.
                ushort sendelänge_neu = (ushort)(2 + Parameter.DataTypeSize(p.DataType) * p.SubIDCount);

                // The comparison is strict: a total of 1258 plus 42 reaches 1300 and is rejected.
                // The first parameter that does not fit ends the loop, even if smaller ones
                // follow.
                if ((sendelänge + sendelänge_neu) < MaxSize)
                {
                    // i is not advanced here, because removing the item shifts the next one into
                    // index i.
                    inputlist.RemoveAt(i);

                    list.Add(p);
                    sendelänge += sendelänge_neu;
                }
                else
                {
                    listOverLimit = true;
                }
            } while ((inputlist.Count > i) && (sendelänge < MaxSize) && (!listOverLimit));


            isBackground = false;

            runningID = 0;
            _command = PARA_CMD.PARAMETER_READ_BURST_REQUEST;
            retries = 0;
            error_id = UDPErrorException.UDPTransferErrors.OK;

            _parent = parent;
        }

        //einzelnes Byte Array für UDP erstellen.
        public override MemoryStream toStream(Byte UDP_Data_Version)
        {
            MemoryStream sendStream = new MemoryStream();
            BinaryWriter output = new BinaryWriter(sendStream, Encoding.GetEncoding(28591));

            output.Write(UDP_Data_Version);
            output.Write((Byte)_command);

            // Retry count goes in the top byte, so a resent packet carries the same running ID
            // with a higher retry byte.
            uint id = (uint)(runningID + (retries << 24));
            output.Write(id);

            output.Write((ushort)list.Count);
            // This writes the estimated answer size from the constructor, not the length of this
            // request.
            output.Write(sendelänge);
            foreach (Parameter p in list)
            {
                output.Write(p.ParaID);
            }

            return sendStream;
        }
        #endregion

        #region Override-Methoden
        public override string ToString()
        {
            return "Burst with " + list.Count.ToString() + " Parameters, Länge: " + sendelänge.ToString();
        }
        #endregion
    }
}
