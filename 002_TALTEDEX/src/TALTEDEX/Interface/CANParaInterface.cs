/*
 * Carries parameter reads and writes to one device over CAN through a request/answer exchange.
 * Transfer holds syncObject for the whole exchange: it records the expected answer code and
 * ParaID, sends the header and DATA frames, and waits on telegramCompleted. message_empfangen,
 * called from the adapter's receive event, builds the shared telegram from matching header, error
 * or DATA frames and signals the event when it is complete. The read and write methods convert
 * parameters to byte streams and back on top of Transfer. Of the burst methods, only the parameter
 * list works over CAN.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Peak.Can.Basic;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// Signature of the adapter's receive event, called once per received frame.
    /// </summary>
    public delegate void CAN_Message_Receive_delegate(TPCANMsg msg);

    /// <summary>
    /// Commands and error numbers of the CAN parameter telegrams. A telegram is one header frame
    /// on the device's 11-bit address, [0] command | [1..2] ParaID | [3..4] SubID | [5..6] data
    /// length in bytes, followed by DATA frames [0] DATA | [1] Packet_subnumber (0, 1, ... wrapping)
    /// | [2..7] up to 6 data bytes. The device answers on the same address with the command | 0x80,
    /// or with ERROR [0] ERROR | [1] error number | [2..3] ParaID | [4..5] SubID.
    /// </summary>
    public enum CANMessages : byte
    {
        READ_REQUEST = 0x01,
        WRITE_REQUEST = 0x02,
        LIST_REQUEST = 0x03,
        DATA = 0x10,
        /// <summary>
        /// ORed into the request command to form the expected answer code, e.g. 0x01 | 0x80 = 0x81
        /// for a read.
        /// </summary>
        ANSWER = 0x80,
        ERROR = 0xFF,

        /// <summary>
        /// Error numbers carried in ERROR frames; INVALID_DATA is also set locally when a DATA
        /// frame arrives out of order.
        /// </summary>
        INVALID_DATA = 0xE1,
        INVALID_STARTADR = 0xE2,
        INVALID_DATALENGTH = 0xE3,
    }

    /// <summary>
    /// Parameter transfers with one device on the CAN bus. Values are sent as in the other
    /// transports: numbers little-endian of their type size, strings as BinaryWriter strings, one
    /// string SubID per telegram. The parameter list is one LIST telegram holding the list records
    /// of the Ethernet transport back to back.
    /// </summary>
    public class CANParaInterface : iParaInterface
    {
        public static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A frame holds 8 bytes; the command and sub-number take 2, which leaves 6 for data.
        /// </summary>
        private const int CAN_DATA_SIZE = 6;
        /// <summary>
        /// Length requested for every string read; the answered length of a string is not checked.
        /// </summary>
        private const ushort STRING_MAX_LENGTH = 256;

        public CAN_Hardwareadapter CAN_Hardware;
        /// <summary>
        /// Set from outside; while it is null, a missing answer raises no DeviceRemoved.
        /// </summary>
        public Device Device;
        private UInt16 CANAddress;
        /// <summary>
        /// Milliseconds to wait for a complete answer.
        /// </summary>
        private int timeout;
        private object syncObject = new object();
        private CAN_Message_Receive_delegate message_receive_del;

        /// <summary>
        /// Answer code the running transfer expects; it is 0 when no transfer is waiting, and ERROR
        /// frames are then ignored.
        /// </summary>
        private byte expectedAnswer;
        private UInt16 expectedParaID;
        /// <summary>
        /// Answer being assembled; the receiver replaces it, and Transfer reads it after the event
        /// is set.
        /// </summary>
        private AktivesTelegram telegram;
        private AutoResetEvent telegramCompleted = new AutoResetEvent(false);

        public event EventHandler DeviceRemoved;
        public event EventHandler ParameterRead;
        public event EventHandler ParameterWritten;

        public CANParaInterface(CAN_Hardwareadapter hardware, UInt16 address, int _timeout)
        {
            CAN_Hardware = hardware;
            CANAddress = address;
            timeout = _timeout;
            // The same delegate instance is removed again in Disconnect.
            message_receive_del = new CAN_Message_Receive_delegate(message_empfangen);
            CAN_Hardware.CAN_Message_Receive += message_receive_del;
        }

        public string Address
        {
            // Three hex digits cover the 11-bit address, e.g. 0x1A shows as "0x01A".
            get { return "0x" + CANAddress.ToString("X3"); }
        }

        public string DeviceName
        {
            get { return "CAN"; }
        }

        public static string GetFormatedError(TPCANStatus status)
        {
            return "CAN status 0x" + ((uint)status).ToString("X5") + " (" + status.ToString() + ")";
        }

        /// <summary>
        /// A device is there when it answers a read of no data, with data or with an error.
        /// </summary>
        public bool Ping()
        {
            // Any complete answer counts, including an ERROR answer.
            return Transfer(CANMessages.READ_REQUEST, 0, 0, 0, null) != null;
        }

        public void Disconnect()
        {
            // Unsubscribed before the adapter removes the device, so no further frames reach this
            // object.
            CAN_Hardware.CAN_Message_Receive -= message_receive_del;
            CAN_Hardware.RemoveDevice();
        }

        #region CAN Communication
        /// <summary>
        /// Runs on the receiver thread: frames on this device's address fill the telegram that the
        /// running transfer waits for.
        /// </summary>
        public void message_empfangen(TPCANMsg msg)
        {
            // Ignores frames for other addresses and frames too short to hold a command plus one
            // byte.
            if (msg.ID != CANAddress || msg.LEN < 2)
                return;
            AktivesTelegram t = telegram;
            // An answer header must carry the expected code and ParaID. Its bytes 5..6 size the
            // buffer, and a length of 0 completes the telegram at once. A header always starts a
            // new telegram, dropping any one in progress.
            if (msg.DATA[0] == expectedAnswer && msg.LEN >= 7 && BitConverter.ToUInt16(msg.DATA, 1) == expectedParaID)
            {
                t = new AktivesTelegram(BitConverter.ToUInt16(msg.DATA, 5));
                t.completed = t.buffer.Length == 0;
                telegram = t;
            }
            else if (msg.DATA[0] == (byte)CANMessages.ERROR && t == null && expectedAnswer != 0)
            {
                t = new AktivesTelegram(0);
                t.error = true;
                t.error_number = msg.DATA[1];
                t.completed = true;
                telegram = t;
            }
            else if (msg.DATA[0] == (byte)CANMessages.DATA && t != null && !t.completed)
            {
                // A lost or repeated frame shows up as a sub-number mismatch and ends the telegram
                // with INVALID_DATA.
                if (msg.DATA[1] != t.Packet_subnumber)
                {
                    t.error = true;
                    t.error_number = (byte)CANMessages.INVALID_DATA;
                    t.completed = true;
                }
                else
                {
                    // Bytes past the announced length are dropped; for 10 bytes, the frames carry
                    // 6 and then 4.
                    int n = Math.Min(msg.LEN - 2, t.buffer.Length - t.bufferposition);
                    Array.Copy(msg.DATA, 2, t.buffer, t.bufferposition, n);
                    t.bufferposition += (UInt16)n;
                    t.Packet_subnumber++;
                    t.completed = t.bufferposition == t.buffer.Length;
                }
            }
            else
                return;
            // Only a complete telegram wakes Transfer.
            if (t.completed)
                telegramCompleted.Set();
        }

        private bool SendFrame(byte[] data, int len)
        {
            TPCANMsg msg = new TPCANMsg();
            msg.ID = CANAddress;
            msg.MSGTYPE = TPCANMessageType.PCAN_MESSAGE_STANDARD;
            // LEN is the number of bytes used; the rest of the 8-byte DATA array stays zero.
            msg.LEN = (byte)len;
            msg.DATA = new byte[8];
            Array.Copy(data, msg.DATA, len);
            TPCANStatus sts = PCANBasic.Write(CAN_Hardware.CAN_Handle, ref msg);
            if (sts != TPCANStatus.PCAN_ERROR_OK)
                logger.Error("CAN-Error on Send: " + GetFormatedError(sts));
            return sts == TPCANStatus.PCAN_ERROR_OK;
        }

        /// <summary>
        /// Sends one telegram (header and data frames) and waits for the device's answer. Returns
        /// the answer, which may carry an error, or null when nothing came back in time; a device
        /// that has stopped answering is reported with DeviceRemoved.
        /// </summary>
        private AktivesTelegram Transfer(CANMessages cmd, UInt16 ParaID, UInt16 SubID, UInt16 length, byte[] data)
        {
            // Only one transfer may run at a time, because the receiver matches frames against a
            // single expected answer.
            lock (syncObject)
            {
                // Cleared before sending so that a telegram or signal left over from a timed-out
                // transfer is not taken as this answer.
                telegram = null;
                expectedParaID = ParaID;
                expectedAnswer = (byte)((byte)cmd | (byte)CANMessages.ANSWER);
                telegramCompleted.Reset();

                byte[] frame = new byte[8];
                frame[0] = (byte)cmd;
                BitConverter.GetBytes(ParaID).CopyTo(frame, 1);
                BitConverter.GetBytes(SubID).CopyTo(frame, 3);
                // The header carries the data length for writes and the requested length for
                // reads.
                BitConverter.GetBytes(data == null ? length : (UInt16)data.Length).CopyTo(frame, 5);
                bool sent = SendFrame(frame, 7);
                // Example: a 10-byte write sends the header, then DATA sub 0 with 6 bytes and sub
                // 1 with 4. The sub-number goes out as a byte, so it wraps from 255 to 0.
                for (int pos = 0, sub = 0; sent && data != null && pos < data.Length; pos += CAN_DATA_SIZE, sub++)
                {
                    int n = Math.Min(CAN_DATA_SIZE, data.Length - pos);
                    frame[0] = (byte)CANMessages.DATA;
                    frame[1] = (byte)sub;
                    // The frame array is reused; stale bytes past n+2 are not sent, because LEN is
                    // n+2.
                    Array.Copy(data, pos, frame, 2, n);
                    sent = SendFrame(frame, n + 2);
                }

                // A failed send skips the wait and is handled like a missing answer, including
                // DeviceRemoved.
                bool answered = sent && telegramCompleted.WaitOne(timeout);
                // Cleared so that ERROR frames arriving later are not attached to a finished
                // transfer.
                expectedAnswer = 0;
                if (!answered)
                {
                    logger.Error("CAN: no answer from " + Address + " for parameter " + ParaID);
                    if (Device != null && DeviceRemoved != null)
                        DeviceRemoved(this, new DeviceEventArg(Device));
                    return null;
                }
                // An error answer is still returned; callers decide based on t.error.
                if (telegram.error)
                    logger.Error("CAN: " + Address + " refused parameter " + ParaID + " SubID " + SubID + ": " + (CANMessages)telegram.error_number);
                return telegram;
            }
        }

        private bool ParameterLesen(Parameter p, UInt16 SubID, UInt16 count)
        {
            // For non-strings the length is count times the type size; e.g. 3 SubIDs of a 4-byte
            // type ask for 12 bytes.
            UInt16 length = p.DataType == Parameter.DataTypes.TYPE_string ? STRING_MAX_LENGTH : (UInt16)(count * Parameter.DataTypeSize(p.DataType));
            AktivesTelegram t = Transfer(CANMessages.READ_REQUEST, p.ParaID, SubID, length, null);
            // A non-string answer must have exactly the requested length, otherwise the parameter
            // is left unchanged.
            if (t == null || t.error || (p.DataType != Parameter.DataTypes.TYPE_string && t.buffer.Length != length))
                return false;
            p.UpdateParameterFromStream(t.buffer, SubID, count);
            if (ParameterRead != null)
                ParameterRead(this, new ParameterEventArg(p));
            return true;
        }

        private bool ParameterLesen(Parameter p)
        {
            if (p.DataType != Parameter.DataTypes.TYPE_string)
                return ParameterLesen(p, 0, p.SubIDCount);
            bool ret = true;
            // Each string SubID is its own telegram. &= keeps going after a failure, and the
            // result is true only if all of them succeeded.
            for (UInt16 i = 0; i < p.SubIDCount; i++)
                ret &= ParameterLesen(p, i, 1);
            return ret;
        }

        private bool ParameterSchreiben(Parameter p, UInt16 SubID, byte[] data)
        {
            AktivesTelegram t = Transfer(CANMessages.WRITE_REQUEST, p.ParaID, SubID, 0, data);
            if (t == null || t.error)
                return false;
            if (ParameterWritten != null)
                ParameterWritten(this, new ParameterEventArg(p));
            return true;
        }

        /// <summary>
        /// Serialises at most SubIDCount values, in order; extra values are ignored.
        /// </summary>
        private static byte[] ValueData<T>(Parameter p, T[] values)
        {
            using (MemoryStream memStream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(memStream))
            {
                for (int i = 0; i < values.Length && i < p.SubIDCount; i++)
                    Generic.WriteDataToStream(p, values[i], writer);
                writer.Flush();
                return memStream.ToArray();
            }
        }
        #endregion

        #region Interface Methods
        public string[] ReadFromDevice(Parameter p)
        {
            // Returns p.Values whether or not the read succeeded; after a failure they hold
            // whatever p had before.
            ParameterLesen(p);
            return p.Values;
        }

        public string ReadFromDevice(Parameter p, UInt16 SubID)
        {
            ParameterLesen(p, SubID, 1);
            return p.Values[SubID];
        }

        public T ReadFromDevice<T>(Parameter p, UInt16 SubID)
        {
            ParameterLesen(p, SubID, 1);
            return (T)p._Data[SubID];
        }

        public T[] ReadFromDevice<T>(Parameter p)
        {
            ParameterLesen(p);
            T[] ret = new T[p.SubIDCount];
            for (UInt16 i = 0; i < p.SubIDCount; i++)
                ret[i] = (T)p._Data[i];
            return ret;
        }

        public bool WriteToDevice(Parameter p, string[] values)
        {
            // Goes through the generic path, so strings are written one telegram per SubID.
            return WriteToDevice<string>(p, values);
        }

        public bool WriteToDevice(Parameter p, UInt16 SubID, string value)
        {
            return ParameterSchreiben(p, SubID, ValueData(p, new string[] { value }));
        }

        public bool WriteToDevice<T>(Parameter p, T[] values)
        {
            // Non-string values are written in one telegram starting at SubID 0.
            if (p.DataType != Parameter.DataTypes.TYPE_string)
                return ParameterSchreiben(p, 0, ValueData(p, values));
            bool ret = true;
            for (UInt16 i = 0; i < values.Length; i++)
                ret &= ParameterSchreiben(p, i, ValueData(p, new T[] { values[i] }));
            return ret;
        }

        public bool WriteToDevice<T>(Parameter p, UInt16 SubID, T value)
        {
            return ParameterSchreiben(p, SubID, ValueData(p, new T[] { value }));
        }

        /// <summary>
        /// Reads the whole list in one telegram; access levels are applied as on Ethernet.
        /// </summary>
        public bool ReadParameterListBurst(ref Dictionary<ushort, Parameter> list, UInt32 ParameterCount, UInt16 actual_access_level)
        {
            // The list length is whatever the device's answer header announces.
            AktivesTelegram t = Transfer(CANMessages.LIST_REQUEST, 0, 0, 0, null);
            if (t == null || t.error)
                return false;
            using (MemoryStream mstream = new MemoryStream(t.buffer))
            {
                BinaryReader sr = new BinaryReader(mstream);
                while (mstream.Position < mstream.Length)
                {
                    // A null record is skipped, and reading continues with the next one.
                    Parameter param = TALTEDEXParaInterface.ParameterFromRecord(sr, actual_access_level);
                    if (param == null)
                        continue;
                    // A repeated ParaID fails the whole read; entries added before it stay in the
                    // list.
                    if (list.ContainsKey(param.ParaID))
                        return false;
                    list[param.ParaID] = param;
                }
            }
            return true;
        }

        public bool ReadFromDeviceBurst(List<Parameter> list)
        {
            // These burst transfers are not done over CAN and always report failure.
            return false;
        }

        public bool ReadScopeMemoryBurst(ref List<byte> ScopeBuffer, ref ProgressBar progress, ref Label TimeLabel)
        {
            return false;
        }

        public bool ReadMemoryFromDeviceBurst(List<MemoryArea> list)
        {
            return false;
        }

        public bool ReadFromDeviceBackground(Parameter p)
        {
            return false;
        }
        #endregion
    }
}
