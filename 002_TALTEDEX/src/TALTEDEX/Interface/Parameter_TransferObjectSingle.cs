/*
 * Transfer object for reading or writing one parameter, addressed by ParaID, a starting SubID and
 * a count. One constructor covers every SubID of the parameter from 0, and the other covers
 * exactly one SubID. toStream writes the header, those three fields, a payload size and an
 * optional payload. An answer may come split over several packets: ReceiveData stores each piece
 * by packet number and sums the SubIDs until they match the count. ReceivedDataStream then joins
 * the pieces in packet order, and PrepareResend discards partial data so a retry starts fresh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TALTEDEX.Interface
{
    public class Parameter_TransferObjectSingle : Parameter_TransferObject
    {
        #region public
        /// <summary>
        /// Offsets are ParaID 6, SubID 8, Count 10, DataSize 12 and data 14. The fixed request is
        /// 14 bytes, followed by the payload.
        /// </summary>
        public const int cPositionParaID = cLengthHeader;
        public const int cPositionSubID = cPositionParaID + 2;
        public const int cPositionCount = cPositionSubID + 2;
        public const int cPositionDataSize = cPositionCount + 2;
        public const int cPositionData = cPositionDataSize + 2;

        public const int cLengthRequest = cLengthHeader + 2 + 2 + 2 + 2;

        /// <summary>
        /// data and send_data_size default to none and 0, and a size of 0 writes no payload.
        /// </summary>
        public Parameter_TransferObjectSingle(UDPParaTransferClass parent, PARA_CMD command, Parameter p, bool _isBackground, byte[] data = null, ushort send_data_size = 0)
        {
            _info = new Parameter_InfoHeader();
            _info.ParaID = p.ParaID;
            _info.SubID = 0;
            _info.Count = p.SubIDCount;
            _p = p;

            runningID = 0;
            this._command = command;
            this._send_data_size = send_data_size;
            this._data = data;
            retries = 0;
            error_id = UDPErrorException.UDPTransferErrors.OK;
            isBackground = _isBackground;

            receivedSubIDs = 0;
            _parent = parent;
        }

        public Parameter_TransferObjectSingle(UDPParaTransferClass parent, PARA_CMD command, Parameter p, UInt16 SubID, bool _isBackground, byte[] data = null, ushort send_data_size = 0)
        {
            _info = new Parameter_InfoHeader();
            _info.ParaID = p.ParaID;
            _info.SubID = SubID;
            _info.Count = 1;
            _p = p;

            runningID = 0;
            this._command = command;
            this._send_data_size = send_data_size;
            this._data = data;
            retries = 0;
            error_id = UDPErrorException.UDPTransferErrors.OK;
            isBackground = _isBackground;

            receivedSubIDs = 0;
            _parent = parent;

        }
        //einzelnes Byte Array für UDP erstellen.
        public override MemoryStream toStream(Byte UDP_Data_Version)
        {
            MemoryStream sendStream = new MemoryStream();
            BinaryWriter output = new BinaryWriter(sendStream, Encoding.GetEncoding(28591));

            //write Protocol Version number
            output.Write(UDP_Data_Version);
            output.Write((Byte)_command);

            //running ID + retry
            uint id = (uint)(runningID + (retries << 24));

            output.Write(id);
            output.Write(_info.ParaID);
            output.Write(_info.SubID);
            output.Write(_info.Count);

            output.Write(_send_data_size);


            if (_send_data_size > 0)
            {
                // Writes the first _send_data_size bytes of _data, so _data must hold at least
                // that many.
                output.Write(_data, 0, _send_data_size);
            }
            return sendStream;
        }

        public override void PrepareResend()
        {
            Parameter_TransferObject.logger.Warn("Resend Parameter with id " + _p.ParameterID.ToString() + ". Subids " + receivedSubIDs.ToString() + " of " + _p.SubIDCount.ToString() + " received");
            //Restart!
            receivedSubIDs = 0;
            // Dropping the buffer lets the next ReceiveData create a fresh one, so pieces from
            // before the retry are not mixed in.
            ReceivedDataBuffer = null;

        }

        /// <summary>
        /// Returns true only when the summed received_count equals Count. For example, with Count
        /// 10, pieces of 6 and then 4 return false, then true.
        /// </summary>
        public bool ReceiveData(BinaryReader input, int packet_number, UInt16 length, UInt16 received_count)
        {
            if (ReceivedDataBuffer == null)
            {
                ReceivedDataBuffer = new Dictionary<int, byte[]>();
            }
            // A duplicate packet number returns before reading, so input is not advanced and the
            // piece is not counted again.
            if (ReceivedDataBuffer.ContainsKey(packet_number))
            {
                logger.Warn("Received Data Packet was already received.");
                return false;
            }
            ReceivedDataBuffer[packet_number] = input.ReadBytes(length);

            // The data is already stored when this check throws TOO_MUCH_DATA.
            receivedSubIDs += received_count;
            if (receivedSubIDs > _info.Count)
            {
                throw new UDPErrorException(UDPErrorException.UDPTransferErrors.TOO_MUCH_DATA);
            }

            if (receivedSubIDs == _info.Count)
            {
                return true;
            }

            return false;
        }

        public BinaryReader ReceivedDataStream()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms, Encoding.GetEncoding(28591));

            // Keys are looked up from 0 to Count-1, so packet numbers must run contiguously from
            // 0. Keys 0 and 2 would fail at key 1. ReceiveData must have run at least once, or the
            // buffer is null.
            for (int i = 0; i < ReceivedDataBuffer.Count; i++)
            {
                writer.Write(ReceivedDataBuffer[i]);
            }

            // Rewinds the stream so the reader starts at the first received byte.
            ms.Seek(0, SeekOrigin.Begin);
            return new BinaryReader(ms, Encoding.GetEncoding(28591));
        }
        #endregion

        #region private
        Parameter_InfoHeader _info;
        Parameter _p;
        byte[] _data;
        ushort _send_data_size;

        UInt16 receivedSubIDs;
        Dictionary<int, Byte[]> ReceivedDataBuffer;
        #endregion

        public Parameter para
        {
            get
            {
                return _p;
            }
        }
        /// <summary>
        /// Changing SubID or SubIDCount affects the next toStream. A new SubIDCount also changes
        /// the count ReceiveData waits for.
        /// </summary>
        public UInt16 SubID
        {
            get { return _info.SubID; }
            set { _info.SubID = value; }
        }

        public UInt16 SubIDCount
        {
            get { return _info.Count; }
            set { _info.Count = value; }
        }

        #region Override-Methoden
        public override string ToString()
        {
            return "Single Parameter Id " + _info.ParaID.ToString();
        }
        #endregion
    }
}
