/*
 * Shows device errors and messages, live or from a binary log file, in a sortable grid beside a
 * per-device filter list. On each ReadParameterListDone event every device entry compares polled
 * counters with what it already processed, queues parameter or memory reads for the new part, and
 * parses the results into LogLine objects, caching referenced strings and error descriptions by
 * device address. logmeldung puts finished lines into the locked newLines queue and appends them
 * to a per-day CSV file; a 500 ms timer moves them into dataGridView1, filters, re-sorts and
 * auto-scrolls. Row colour and visibility follow the hidden State column, and layout and filter
 * choices persist in application settings.
 */
namespace TALTEDEX.Log
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using TALTEDEX.Interface;
    using TALTEDEX.Interface.Forms;
    using log4net.Core;
    using Microsoft.Web.WebView2.WinForms;
    using Properties;

    public class Logfenster : Form
    {
        #region static Members
        /// <summary>
        /// Shared by every nested class in this file; parse problems, compatibility failures and
        /// errors during background reads are reported through it.
        /// </summary>
        public static readonly log4net.ILog logger =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region LogLines
        /// <summary>
        /// Base of everything shown in dataGridView1. GetRow yields the cell values; Row is set by
        /// timer1_Tick once the line has become a grid row and stays null before that, so update
        /// methods such as AddText or UpdatePending change only fields until the row exists and
        /// afterwards also write into the live cells.
        /// </summary>
        public abstract class LogLine
        {
            public DataGridViewRow Row;

            /// <summary>
            /// Must return one slot per LogColums member, indexed by the enum values. save_row
            /// calls it up to twice per column for the CSV file, so it should only build values and
            /// change nothing.
            /// </summary>
            public abstract object[] GetRow();
        }

        /// <summary>
        /// Text produced by the window itself, such as Device found or Device lost, stamped with
        /// the PC clock when created and always in state Message.
        /// </summary>
        public class LogLineSystem : LogLine
        {
            string _meldung;
            DeviceEntry _devE;
            TimeStamp _time;

            public LogLineSystem(string meldung, DeviceEntry devE)
            {
                _devE = devE;
                _meldung = meldung;
                // PC local time becomes nanoseconds since the 2020-01-01 TimeStamp epoch; stack
                // position 0 gives no extra order among lines of the same instant.
                _time = new TimeStamp(DateTime.Now, 0);
            }

            public override object[] GetRow()
            {
                // Sized from the enum, currently 22 slots; slots left unset stay null and are
                // written to the CSV file as empty fields.
                var Row = new object[Enum.GetNames(typeof(LogColums)).Length];
                if (_devE != null)
                {
                    Row[(int)LogColums.Device] = GetName(_devE.device);
                    Row[(int)LogColums.DeviceID] = _devE.device.Adress.ToString();
                    // The GUID column carries the DeviceEntry object itself, not an identifier;
                    // NachrichtFiltern, ParaInterface_DeviceLost, the reconnect handler and
                    // RemoveEntriesFromDevice cast this cell back to DeviceEntry to reach the
                    // device and its filter flags.
                    Row[(int)LogColums.GUID] = _devE;
                }
                else
                {
                    // Without an entry the GUID cell is null, so NachrichtFiltern leaves the row's
                    // visibility alone and the line stays visible whatever filters are set; the
                    // device name shows a short placeholder.
                    Row[(int)LogColums.Device] = "unbek.";
                    Row[(int)LogColums.DeviceID] = "";
                    Row[(int)LogColums.GUID] = null;
                }

                Row[(int)LogColums.Time] = _time;
                Row[(int)LogColums.Text] = _meldung;
                Row[(int)LogColums.State] = LogentryStates.Message;
                return Row;
            }
        }

        #endregion

        #region DeviceEntries
        /// <summary>
        /// Per-device state shared by both device kinds: filter flags copied from the device list
        /// and the Filter menu, counters for the device list, the clock offset applied to device
        /// timestamps, and the last grid row. Subclasses decide how new log data is polled and
        /// parsed.
        /// </summary>
        public abstract class DeviceEntry
        {
            protected Device _device;
            protected TALTEDEXParaInterface ParaInterface;
            /// <summary>
            /// showErrors and showMessages mirror the two check columns of this device's row in
            /// dataGridView2; showNotPendingErrors and showDebugMessages mirror the two Filter menu
            /// items.
            /// </summary>
            public bool showErrors;
            public bool showNotPendingErrors;
            public bool showMessages;
            public bool showDebugMessages;
            /// <summary>
            /// PC time minus device time, set by CalculateTimeOffset and added to device timestamps
            /// for the Time column; zero ticks means not known yet or no clock source.
            /// </summary>
            public TimeSpan TimeOffset;
            /// <summary>
            /// Snapshot of parameter 310's values taken when DeviceEntrySysmessage last processed
            /// its errors; compared on every poll to notice changed error timestamps.
            /// </summary>
            public string[] ErrorTimestamps;
            /// <summary>
            /// Counters shown in the device list. actualMessageCount counts every message handled,
            /// including text appended to an earlier line; actualErrorCount is the last error count
            /// read by DeviceEntrySysmessage.
            /// </summary>
            public uint actualMessageCount;
            public uint actualErrorCount;
            public DataGridViewRow lastMessageObject; // letzte Message welche angezeigt wurde, bzw auch GUI-Object hat
            /// <summary>
            /// Set while the device is lost and cleared again on reconnect.
            /// </summary>
            public bool offline;
            public Device device { get { return _device; } }

            public override string ToString()
            {
                return device.ToString();
            }

            /// <summary>
            /// Builds the six cells of this device's row in dataGridView2, in the order of
            /// DataGridView2Columns. The check cells get int 1 or 0 because datagridView2Cell_Click
            /// and addToDeviceList cast them back with (int); counters are strings, and the last
            /// cell holds the entry itself for UpdateDeviceList and the click handler.
            /// </summary>
            public object[] DeviceZeile()
            {
                var row = new object[6];

                row[(int)DataGridView2Columns.DeviceColumn] = GetName(device);

                if (showErrors)
                {
                    row[(int)DataGridView2Columns.ShowErrorsColumn] = 1;
                }
                else
                {
                    row[(int)DataGridView2Columns.ShowErrorsColumn] = 0;
                }

                // Each subclass counts differently: DeviceEntrySysmessage returns its last read
                // error counter, DeviceEntryLogmessage the number of errors currently displayed as
                // pending.
                row[(int)DataGridView2Columns.ErrorsCounterColumn] = getErrorCount().ToString();

                if (showMessages)
                {
                    row[(int)DataGridView2Columns.ShowMessagesColumn] = 1;
                }
                else
                {
                    row[(int)DataGridView2Columns.ShowMessagesColumn] = 0;
                }

                row[(int)DataGridView2Columns.MessageCounterColumn] = actualMessageCount.ToString();

                // The hidden last column keeps the entry object so handlers working on
                // dataGridView2 rows can reach it.
                row[(int)DataGridView2Columns.DevEntryColumn] = this;

                return row;
            }

            public abstract void DeviceLost();
            public abstract bool UpdateLogMessages();
            public abstract bool UpdateErrorMessages();
            public abstract int getErrorCount();
            public abstract void UpdateCyclicTransferList(bool activate);
            public abstract void changeDevice(Device newDevice);
            public abstract void DeviceReloadErrorsMessages();

            /// <summary>
            /// Returns how much the clock offset moved since the last call and stores the new
            /// offset. Example: device clock 10:00:00 while the PC shows 10:00:05 gives an offset
            /// of 5 s, returned in full on the first call; if a later call measures 7 s it returns
            /// 2 s and stores 7 s.
            /// </summary>
            public TimeSpan CalculateTimeOffset()
            {
                TimeSpan Offset = default;

                // Log file devices and devices without parameter 312 have no clock to compare, so
                // they fall through to a zero offset.
                if (device.ConnectionType != Device.CommInterfaceType.LogFile)
                {
                    if (device.ParameterExists(312))
                    {
                        // Refreshes the parameter from the device before its value is used, so the
                        // offset reflects the clock at this moment.
                        device.Parameters[312].ReadFromDevice();
                        // Scaling UTC means the value is date text, parsed with DateTime.Parse in
                        // the current culture; any other scaling means a second count that
                        // TimeStamp turns into a date after 2020-01-01.
                        if (device.Parameters[312].Scaling == "UTC")
                        {
                            Offset = DateTime.Now - DateTime.Parse(device.Parameters[312].Value(0));
                        }
                        else
                        {
                            Offset = DateTime.Now -
                                     new TimeStamp(Convert.ToUInt32(device.Parameters[312].Value(0)), 0, 0).DateTime;
                        }

                        // Zero ticks stands for no offset stored yet, so the first call returns
                        // the whole offset; a measured offset of exactly zero ticks is treated the
                        // same way on the next call.
                        if (TimeOffset.Ticks == 0)
                        {
                            TimeOffset = Offset;
                            return Offset;
                        }

                        // Duration drops the sign, so a clock moving either way gives a positive
                        // change.
                        TimeSpan DeltaOffset = (Offset.Subtract(TimeOffset).Duration());
                        TimeOffset = Offset;
                        return DeltaOffset;
                    }
                }

                // Without a clock source the offset is reset to zero and device timestamps are
                // shown unshifted.
                TimeOffset = default;
                return TimeOffset;
            }
        }

        /// <summary>
        /// Device kind polled through indexed parameters: a ring of message texts in 90, with times
        /// in 93 and 94 and an index in 91, and error tables in 300 to 314 with the error count in
        /// 306 and timestamps in 310. Each update method runs in two phases across polls: a changed
        /// index or counter adds the bulk parameters to the cyclic transfer list and sets a flag; a
        /// later poll, once their values have arrived, processes them and removes them from the
        /// list again.
        /// </summary>
        class DeviceEntrySysmessage : DeviceEntry
        {
            /// <summary>
            /// Next ring slot of parameter 90 to read; -1 until the first batch sets its start.
            /// </summary>
            short actualProcessedMessage;
            /// <summary>
            /// True between requesting the ring parameters and processing them.
            /// </summary>
            bool updateMessagesInProgress;
            uint actualMessageRow; //könnte wegfallen sobald es einen Index gibt.
            Logfenster parentLogfenster;
            /// <summary>
            /// Same two-phase flag for the error parameters.
            /// </summary>
            public bool updateErrors;

            /// <summary>
            /// One error taken from the error tables at a given index by Logfenster.UpdateErrors;
            /// every field is passed in and the row always starts as ErrorPending.
            /// </summary>
            public class LogLineError : LogLine
            {
                string _meldung;
                DeviceEntry _devE;
                ushort _id;
                ushort _subid;
                string _comment;
                string _source;
                ushort _severity;
                uint _line;
                uint _timestamp_s;
                uint _timestamp_ns;
                uint _stack_position;

                public LogLineError(string meldung, DeviceEntry devE, ushort id, ushort subid, string comment,
                    string source, ushort severity, uint line, uint timestamp_s, uint timestamp_ns, uint stack_position)
                {
                    _devE = devE;
                    _meldung = meldung;
                    _id = id;
                    _subid = subid;
                    _comment = comment;
                    _source = source;
                    _severity = severity;
                    _line = line;
                    _timestamp_ns = timestamp_ns;
                    _timestamp_s = timestamp_s;
                    _stack_position = stack_position;
                }

                public override object[] GetRow()
                {
                    var Row = new object[Enum.GetNames(typeof(LogColums)).Length];
                    if (_devE != null)
                    {
                        Row[(int)LogColums.Device] = GetName(_devE.device);
                        Row[(int)LogColums.DeviceID] = _devE.device.Adress.ToString();
                        Row[(int)LogColums.GUID] = _devE;
                    }
                    else
                    {
                        Row[(int)LogColums.Device] = "unbek.";
                        Row[(int)LogColums.DeviceID] = "";
                        Row[(int)LogColums.GUID] = null;
                    }

                    // Time adds the device's clock offset; TimestampUTC below keeps the raw device
                    // time. Both carry the table index as stack position, so equal times sort by
                    // index.
                    Row[(int)LogColums.Time] = new TimeStamp(_timestamp_s, _timestamp_ns, _devE.TimeOffset,
                    _stack_position); // Time = Timestamp
                    Row[(int)LogColums.ErrorID] = _id;
                    Row[(int)LogColums.SubID] = _subid;
                    Row[(int)LogColums.Text] = _meldung;
                    Row[(int)LogColums.Comment] = _comment;
                    Row[(int)LogColums.SourceFile] = _source;
                    Row[(int)LogColums.Line] = _line;
                    Row[(int)LogColums.Severity] = severityToText(_severity);
                    Row[(int)LogColums.Timestamp_s] = _timestamp_s;
                    // D9 zero-pads nanoseconds to nine digits; dataGridView1_Sorted and the
                    // selection handler parse this text back and add it to the seconds column
                    // times 10^9.
                    Row[(int)LogColums.Timestamp_ns] = _timestamp_ns.ToString("D9");
                    Row[(int)LogColums.StackPosition] = _stack_position;
                    Row[(int)LogColums.TimestampUTC] = new TimeStamp(_timestamp_s, _timestamp_ns, _stack_position);
                    Row[(int)LogColums.State] = LogentryStates.ErrorPending;
                    return Row;
                }

                private static string severityToText(ushort severity)
                {
                    // Maps severity codes 0 to 4 to names; any other code shows unknown.
                    switch (severity)
                    {
                        case 0: return "None";
                        case 1: return "Restart";
                        case 2: return "User";
                        case 3: return "Service";
                        case 4: return "Factory";
                        default: return "unknown";
                    }
                }
            }

            /// <summary>
            /// Message from the parameter ring; the debug flag selects DebugMessage state so the
            /// Filter menu can hide it.
            /// </summary>
            public class LogLineMessage : LogLine
            {
                string _meldung;
                DeviceEntry _devE;
                uint _timestamp_s;
                uint _timestamp_ns;
                uint _stack_position;
                bool _DebugMessage;

                public LogLineMessage(string meldung, DeviceEntry devE, uint timestamp_s, uint timestamp_ns,
                    uint stack_position, bool DebugMessage)
                {
                    _devE = devE;
                    _meldung = meldung;
                    _timestamp_ns = timestamp_ns;
                    _timestamp_s = timestamp_s;
                    _stack_position = stack_position;
                    _DebugMessage = DebugMessage;
                }

                public override object[] GetRow()
                {
                    var Row = new object[Enum.GetNames(typeof(LogColums)).Length];
                    if (_devE != null)
                    {
                        Row.SetValue(GetName(_devE.device), (int)LogColums.Device);
                        Row.SetValue(_devE.device.Adress.ToString(), (int)LogColums.DeviceID);
                        Row[(int)LogColums.GUID] = _devE;
                    }
                    else
                    {
                        Row[(int)LogColums.Device] = "unbek.";
                        Row[(int)LogColums.DeviceID] = "";
                        Row[(int)LogColums.GUID] = null;
                    }

                    Row.SetValue(new TimeStamp(_timestamp_s, _timestamp_ns, _devE.TimeOffset, _stack_position),
                        (int)LogColums.Time);
                    Row[(int)LogColums.Text] = _meldung;
                    Row.SetValue(_timestamp_s, (int)LogColums.Timestamp_s);
                    Row.SetValue(_timestamp_ns.ToString("D9"), (int)LogColums.Timestamp_ns);
                    Row.SetValue(_stack_position, (int)LogColums.StackPosition);
                    Row[(int)LogColums.TimestampUTC] = new TimeStamp(_timestamp_s, _timestamp_ns, _stack_position);
                    // Every line of this kind shows a count of one; only the memory-buffer kind
                    // counts repeats.
                    Row[(int)LogColums.ErrorsCount] = "1";
                    if (_DebugMessage)
                    {
                        Row[(int)LogColums.State] = LogentryStates.DebugMessage;
                    }
                    else
                    {
                        Row[(int)LogColums.State] = LogentryStates.Message;
                    }

                    return Row;
                }
            }

            /// <summary>
            /// Starts with both filters on and Show Old taken from the menu, then registers the
            /// polled parameters and measures the clock offset at once, which uses parameters 91,
            /// 306, 310 and, when present, 312.
            /// </summary>
            public DeviceEntrySysmessage(Device _dev, TALTEDEXParaInterface _ParaInterface, Logfenster _parentLogfenster)
            {
                _device = _dev;
                parentLogfenster = _parentLogfenster;
                ParaInterface = _ParaInterface;
                actualMessageRow = 0;
                updateMessagesInProgress = false;
                updateErrors = false;
                actualProcessedMessage = -1;
                showErrors = true;
                showMessages = true;
                actualMessageCount = 0;
                actualErrorCount = 0;
                offline = false;
                showNotPendingErrors = _parentLogfenster.ShowOldToolStripMenuItem.Checked;
                UpdateCyclicTransferList(true);
                CalculateTimeOffset();
            }

            /// <summary>
            /// Adds or removes the three parameters read on every background cycle: the message
            /// index 91, the error counter 306 and the error timestamps 310. DeviceLost and window
            /// closing remove them; reconnect adds them again.
            /// </summary>
            public override void UpdateCyclicTransferList(bool activate)
            {
                if (activate)
                {
                    ParaInterface.TransferListAddParameter(_device.Parameters[91]);
                    ParaInterface.TransferListAddParameter(_device.Parameters[306]);
                    ParaInterface.TransferListAddParameter(_device.Parameters[310]);
                }
                else
                {
                    ParaInterface.TransferListRemoveParameter(_device.Parameters[91]);
                    ParaInterface.TransferListRemoveParameter(_device.Parameters[306]);
                    ParaInterface.TransferListRemoveParameter(_device.Parameters[310]);
                }
            }

            public override void DeviceLost()
            {
                UpdateCyclicTransferList(false);
            }

            /// <summary>
            /// Returns true only on the poll that actually processes a batch. Phase one (below)
            /// notices that index 91 moved, requests the ring text 90 and the time parameters 93
            /// and 94, and returns false; phase two runs on a later poll, once those values have
            /// arrived, and walks the ring from actualProcessedMessage up to, not including, the
            /// index.
            /// </summary>
            public override bool UpdateLogMessages()
            {

                if (updateMessagesInProgress)
                {
                    // A null first slot means the requested ring has not been read yet; keep
                    // waiting for a later poll.
                    if (_device.Parameters[90].Value(0) == null)
                    {
                        return false;
                    }
                    else
                    {

                        updateMessagesInProgress = false;
                        // The bulk parameters are only read while a batch is pending, so they
                        // leave the transfer list before processing.
                        ParaInterface.TransferListRemoveParameter(_device.Parameters[90]);
                        ParaInterface.TransferListRemoveParameter(_device.Parameters[93]);
                        ParaInterface.TransferListRemoveParameter(_device.Parameters[94]);

                        UInt16 newIndex = Convert.ToUInt16(_device.Parameters[91].Value(0));
                        // First batch: begin one slot after the index in 91 and go round the whole
                        // ring back to it. Example: 16 slots and index 5 read slots 6 to 15 and
                        // then 0 to 4; index 15 starts at slot 0 after the wrap check.
                        if (actualProcessedMessage == -1)
                        {
                            actualProcessedMessage = (short)(newIndex + 1);
                            if (actualProcessedMessage == _device.Parameters[90].SubIDCount)
                                actualProcessedMessage = 0;
                        }

                        while (actualProcessedMessage != newIndex)
                        {
                            string msg = _device.Parameters[90].Value((UInt16)actualProcessedMessage);
                            if (msg != null)
                            {
                                // Leading exclamation marks are stripped; a text that is empty
                                // afterwards is skipped and not counted.
                                msg = msg.TrimStart('!');
                                if (msg != "")
                                {
                                    // With parameter 93 present the line gets device time: 93 as
                                    // seconds and 94 multiplied by 1000 as nanoseconds, with the
                                    // ring slot as stack position. Otherwise it becomes a window
                                    // line stamped with the PC clock.
                                    if (_device.ParameterExists(93))
                                    {
                                        var line = new LogLineMessage(msg, this,
                                            Convert.ToUInt32(_device.Parameters[93].Value((UInt16)actualProcessedMessage)),
                                            Convert.ToUInt32(_device.Parameters[94].Value((UInt16)actualProcessedMessage)) * 1000,
                                            Convert.ToUInt32(actualProcessedMessage), false);
                                        parentLogfenster.logmeldung(line);
                                    }
                                    else
                                    {
                                        parentLogfenster.logmeldung(msg, this);
                                    }

                                    actualMessageCount += 1;
                                }
                            }

                            actualProcessedMessage += 1;
                            if (actualProcessedMessage == _device.Parameters[90].SubIDCount)
                                actualProcessedMessage = 0;
                        }

                        // Remembering the index stops phase one from starting again until
                        // parameter 91 changes once more.
                        actualMessageRow = Convert.ToUInt32(_device.Parameters[91].Value(0));
                        return true;
                    }
                }

                // Phase one: a changed index requests the ring and time parameters; the batch is
                // processed on a later poll.
                if (updateMessagesInProgress == false && Convert.ToUInt32(_device.Parameters[91].Value(0)) != actualMessageRow)
                {

                    ParaInterface.TransferListAddParameter(_device.Parameters[90]);
                    ParaInterface.TransferListAddParameter(_device.Parameters[93]);
                    ParaInterface.TransferListAddParameter(_device.Parameters[94]);
                    updateMessagesInProgress = true;
                    return false;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Two phases like UpdateLogMessages. Once the requested error tables have arrived it
            /// stores the error count and timestamps, removes the eight bulk parameters and lets
            /// Logfenster.UpdateErrors reconcile the grid; a changed count or timestamp then
            /// requests them again. Returns true only on the processing poll.
            /// </summary>
            public override bool UpdateErrorMessages()
            {
                bool changed = false;
                if (updateErrors)
                {

                    // A null first value of parameter 300 means the requested error tables have
                    // not arrived yet.
                    if (device.Parameters[300].Value(0) == null)
                    {
                        return false;
                    }
                    else
                    {
                        updateErrors = false;
                        actualErrorCount = Convert.ToUInt32(device.Parameters[306].Value(0));
                        ErrorTimestamps = device.Parameters[310].Values;
                        changed = true;
                        ParaInterface.TransferListRemoveParameter(device.Parameters[300]);
                        ParaInterface.TransferListRemoveParameter(device.Parameters[311]);
                        ParaInterface.TransferListRemoveParameter(device.Parameters[303]);
                        ParaInterface.TransferListRemoveParameter(device.Parameters[304]);
                        ParaInterface.TransferListRemoveParameter(device.Parameters[305]);
                        ParaInterface.TransferListRemoveParameter(device.Parameters[302]);
                        ParaInterface.TransferListRemoveParameter(device.Parameters[314]);
                        ParaInterface.TransferListRemoveParameter(device.Parameters[301]);

                        parentLogfenster.UpdateErrors(this);
                    }
                }

                int i;
                bool changedErrorTimestamps = false;
                // Compares every current value of parameter 310 with the snapshot; before the
                // first snapshot any existing value counts as a change, so the error tables are
                // requested on the first poll.
                for (i = 0; i < device.Parameters[310].SubIDCount; i++)
                {
                    if (ErrorTimestamps == null || device.Parameters[310].Values[i] != ErrorTimestamps[i])
                        changedErrorTimestamps = true;
                }

                // The non-short-circuit | evaluates both operands; a request starts when the
                // counter differs from the stored count or any timestamp changed, and never while
                // a request is already pending.
                if (updateErrors == false && !(Convert.ToUInt32(device.Parameters[306].Value(0)) == actualErrorCount) |
                    changedErrorTimestamps)
                {
                    ParaInterface.TransferListAddParameter(device.Parameters[300]);
                    ParaInterface.TransferListAddParameter(device.Parameters[311]);
                    ParaInterface.TransferListAddParameter(device.Parameters[303]);
                    ParaInterface.TransferListAddParameter(device.Parameters[304]);
                    ParaInterface.TransferListAddParameter(device.Parameters[305]);
                    ParaInterface.TransferListAddParameter(device.Parameters[302]);
                    ParaInterface.TransferListAddParameter(device.Parameters[314]);
                    ParaInterface.TransferListAddParameter(device.Parameters[301]);
                    updateErrors = true;
                }

                return changed;
            }

            public override int getErrorCount()
            {
                return (int)actualErrorCount;
            }

            /// <summary>
            /// Only swaps the device reference; transfer list registrations made for the old device
            /// are left as they are.
            /// </summary>
            public override void changeDevice(Device newDevice)
            {
                _device = newDevice;
            }

            public override void DeviceReloadErrorsMessages()
            {
            }
        }

        /// <summary>
        /// Device kind that exposes a message buffer in device memory (start, size, write position
        /// and overflow counter in parameters 130 to 133) and an error memory (316 to 319, with
        /// per-slot change counters in 340 from error system version 2). New parts of the buffer
        /// are read as memory areas and parsed as 32-bit words whose first word holds a count in
        /// byte 0, options in byte 1, a type in byte 2 and the header in byte 3. Strings, error
        /// definitions, sources and reactions referenced by address are read once and cached in the
        /// known dictionaries; the same parser handles message data from a binary log file.
        /// </summary>
        public class DeviceEntryLogmessage : DeviceEntry
        {
            /// <summary>
            /// Write position, in 32-bit words, of parameter 132 up to which reads were last
            /// queued, and the overflow counter 133 seen with it.
            /// </summary>
            private uint processedLogMessageBufferPosition;
            private uint processedLogMessageOverflowCounter;
            /// <summary>
            /// Buffer start address and size in bytes from parameters 130 and 131, taken on the
            /// first poll; a start address of 0 marks them as not taken yet.
            /// </summary>
            private uint _LogMessageBufferStartAdress;
            private uint _LogMessageBufferSize;
            /// <summary>
            /// String cache keyed by device address, shared by messages, error definitions, sources
            /// and reactions. Failed reads store an error note under the address, so the address is
            /// not requested again and waiting lines can go on.
            /// </summary>
            Dictionary<uint, string> knownMessageStrings;
            /// <summary>
            /// Parsed records, in buffer order, held until their string is known. The string read
            /// handlers replay them from the front and stop at the first that still cannot be
            /// shown, so display order follows buffer order.
            /// </summary>
            List<uint[]> MessagesWaitingForData;
            /// <summary>
            /// Addresses with a string read in flight, so a second record using the same string
            /// does not queue a second read.
            /// </summary>
            List<uint> RequestedMessageAdresses;
            public Logfenster parentLogfenster;
            /// <summary>
            /// Constant-string record flagged ContainsData, held until the following Data record
            /// appends its words.
            /// </summary>
            uint[] waitingMessageWithData;
            /// <summary>
            /// Absolute address of the first Repeats record since the last other record, or 0.
            /// While set, polls that find no new buffer data re-read its two words to pick up a
            /// changed repeat count.
            /// </summary>
            uint LastRepeatedMessageStartAddress;
            /// <summary>
            /// Latest timestamped message; records without timestamp append their text to it and
            /// Repeats records set its count.
            /// </summary>
            LogLineMessage lastMessageEntry;
            /// <summary>
            /// Created by LoadFromFile; messages go here instead of to a window when
            /// parentLogfenster is null, and SaveToCSV writes them out.
            /// </summary>
            List<LogLineMessage> OfflineLogLineMessageList;
            /// <summary>
            /// Last value of the error change counter 315; a different value starts a new read of
            /// error memory.
            /// </summary>
            private uint LastErrorModifiedCounter;
            private uint ErrorMemStartAdress;
            private uint ErrorMemSize;
            /// <summary>
            /// From parameter 318. Version 1 reads the whole error memory on every change; higher
            /// versions read only slots whose counter in parameter 340 changed. Versions above
            /// cErrorSystemVersion are refused by the constructor.
            /// </summary>
            private uint ErrorSystemVersion;
            /// <summary>
            /// Caches keyed by the device address of the definition, source or reaction record;
            /// each object is created once and shared by every error that points to it.
            /// </summary>
            public Dictionary<uint, ErrorDefinition> knownErrorDefinitions;
            public Dictionary<uint, ErrorSource> knownErrorSources;
            public Dictionary<uint, ErrorReaction> knownErrorReactions;
            /// <summary>
            /// Errors parsed but not yet placed; UpdateErrorList takes the complete ones out and
            /// sorts them into the pending or not-pending display lists.
            /// </summary>
            List<LogLineError> ErrorsWaitingForData;
            List<LogLineError> ErrorsDisplayedPending;
            List<LogLineError> ErrorsDisplayedNotPending;
            /// <summary>
            /// Pending bit mask from parameter 319: bit n set marks the error at stack position n
            /// as pending (see LogLineError.UpdateError).
            /// </summary>
            uint ErrorsPending;
            /// <summary>
            /// Last change counter byte seen for each slot of parameter 340; starts empty and grows
            /// with zeros on the first comparison.
            /// </summary>
            List<byte> ErrorsChangedList;
            const uint cErrorSystemVersion = 2;

            /// <summary>
            /// Value of byte 3 in the first word of every message record.
            /// </summary>
            public const byte MessageHeader = 0xaa;

            /// <summary>
            /// Record types found in byte 2 of the first word.
            /// </summary>
            public enum MessageType : byte
            {
                ConstString = 0x01,
                Repeats = 0x02,
                DynamicString = 0x03,
                Data = 0x04,
                Overflow = 0xFF,
            }

            /// <summary>
            /// Option bits found in byte 1 of the first word.
            /// </summary>
            public enum Options : byte
            {
                Timestamp = 0x01,
                ContainsData = 0x02,
                Alert = 0x04,
                Debug= 0x08,
                Undefined1 = 0x10,
                Undefined2 = 0x20,
                Undefined3 = 0x40,
                Undefined4 = 0x80,
            }

            /// <summary>
            /// Value of byte 3 in the first word of an error record; byte 2 then holds an
            /// ErrorType.
            /// </summary>
            public const byte ErrorHeader = 0xab;

            public enum ErrorType : byte
            {
                Error = 0x01,
                ErrorReset = 0x02,
            }

            public enum ErrorFlags : uint
            {
                VIEWER_RESET = 0x01,
                USER_RESET = 0x02,
                PROFESSIONAL_RESET = 0x04,
                DEVELOPER_RESET = 0x08,
                PLC_RESET = 0x10,
                CODE_RESET = 0x20,
                NV_STORED = 0x40
            }
            #region LogMessageConstants

            const uint LOGMESSAGE_LENGTH_MESSAGETYPE = 1;
            const uint LOGMESSAGE_LENGTH_TIMESTAMP = 2;
            const uint LOGMESSAGE_LENGTH_CONSTSTRING = 2;
            const uint LOGMESSAGE_LENGTH_DYNSTRING = 1;
            const uint LOGMESSAGE_LENGTH_REPEATS = 2;
            const uint LOGMESSAGE_LENGTH_ERROR = 5;
            const uint LOGMESSAGE_LENGTH_ERRORRESET = 5;
            #endregion

            /// <summary>
            /// Online constructor. Reads the error system version synchronously; if that throws, or
            /// the device reports a version above cErrorSystemVersion, it shows a message and
            /// returns early, so the entry then has no registered parameters and a zero clock
            /// offset.
            /// </summary>
            public DeviceEntryLogmessage(Device _dev, TALTEDEXParaInterface _ParaInterface, Logfenster _parentLogfenster)
            {
                Initialize();
                _device = _dev;
                ParaInterface = _ParaInterface;
                parentLogfenster = _parentLogfenster;
                showNotPendingErrors = _parentLogfenster.ShowOldToolStripMenuItem.Checked;
                offline = false;

                try
                {
                    ErrorSystemVersion = _dev.Parameters[318].ReadFromDevice<uint>(0);
                }
                catch
                {
                    logger.Error("Error System Version is not compatible");
                    System.Windows.Forms.MessageBox.Show("Error System is not compatible. Please update PC-Tool.");
                    return;
                }

                if (ErrorSystemVersion > cErrorSystemVersion)
                {
                    logger.Error("Error System Version is not compatible");
                    System.Windows.Forms.MessageBox.Show("Error System is not compatible. Device=" + ErrorSystemVersion + ", PC=" + cErrorSystemVersion + " Please update PC-Tool.");
                    return;
                }
                // Requested once rather than cyclically: buffer start and size, error memory start
                // and size, and the version; UpdateLogMessages and UpdateErrorMessages later read
                // them from the parameters' Data. Parameter 340 is only requested from version 2
                // on.
                ParaInterface.TransferListAddParameterOnce(_dev.Parameters[130]);
                ParaInterface.TransferListAddParameterOnce(_dev.Parameters[131]);
                ParaInterface.TransferListAddParameterOnce(_dev.Parameters[316]);
                ParaInterface.TransferListAddParameterOnce(_dev.Parameters[317]);
                ParaInterface.TransferListAddParameterOnce(_dev.Parameters[318]);
                if(ErrorSystemVersion >1)
                    ParaInterface.TransferListAddParameterOnce(_dev.Parameters[340]);
                
                UpdateCyclicTransferList(true);
                CalculateTimeOffset();
            }

            /// <summary>
            /// For a binary log file: there is no device yet; LoadFromFile creates one from the
            /// file header.
            /// </summary>
            public DeviceEntryLogmessage(Logfenster _parentLogfenster)
            {
                Initialize();
                parentLogfenster = _parentLogfenster;
                showNotPendingErrors = _parentLogfenster.ShowOldToolStripMenuItem.Checked;
            }

            /// <summary>
            /// Entry without a window, with parentLogfenster null; no parameters are registered and
            /// no clock offset is measured.
            /// </summary>
            public DeviceEntryLogmessage(Device _dev, TALTEDEXParaInterface _ParaInterface)
            {
                Initialize();
                parentLogfenster = null;
                _device = _dev;
                ParaInterface = _ParaInterface;
                offline = false;
            }

            public DeviceEntryLogmessage()
            {
                Initialize();
            }

            /// <summary>
            /// Resets every field to its empty state and creates the caches and lists; each
            /// constructor calls it first and then overrides what it knows.
            /// </summary>
            private void Initialize()
            {
                _device = null;
                ParaInterface = null;
                parentLogfenster = null;
                showErrors = true;
                showMessages = true;
                actualErrorCount = 0;
                actualMessageCount = 0;
                processedLogMessageBufferPosition = 0;
                processedLogMessageOverflowCounter = 0;
                LastRepeatedMessageStartAddress = 0;
                knownMessageStrings = new Dictionary<uint, string>();
                MessagesWaitingForData = new List<uint[]>();
                RequestedMessageAdresses = new List<uint>();
                lastMessageEntry = null;
                waitingMessageWithData = null;
                _LogMessageBufferStartAdress = 0;
                _LogMessageBufferSize = 0;
                LastErrorModifiedCounter = 0;
                TimeOffset = default;

                LastErrorModifiedCounter = 0;
                ErrorMemStartAdress = 0;
                ErrorMemSize = 0;
                ErrorSystemVersion = 0;
                knownErrorDefinitions = new Dictionary<uint, ErrorDefinition>();
                knownErrorSources = new Dictionary<uint, ErrorSource>();
                knownErrorReactions = new Dictionary<uint, ErrorReaction>();

                ErrorsWaitingForData = new List<LogLineError>();
                ErrorsDisplayedPending = new List<LogLineError>();
                ErrorsDisplayedNotPending = new List<LogLineError>();
                ErrorsChangedList = new List<byte>();
            }

            public override void DeviceLost()
            {
                UpdateCyclicTransferList(false);
            }

            /// <summary>
            /// Called on reconnect. Zeroing the message count and buffer position makes the next
            /// UpdateLogMessages take its first-read branch and read the buffer from its start;
            /// clearing the change counters makes every error slot with a nonzero counter be read
            /// again. The string and description caches are kept, so they are not fetched again.
            /// </summary>
            public override void DeviceReloadErrorsMessages()
            {
                actualMessageCount = 0;
                processedLogMessageBufferPosition = 0;
                ErrorsChangedList.Clear();
                LastErrorModifiedCounter = 0;

                // update Error-List, to check if error is still pending now
                ErrorsDisplayedPending.Clear();
            }

            protected uint LogMessageBufferStartAdress
            {
                get
                {
                    return _LogMessageBufferStartAdress;
                }
            }

            /// <summary>
            /// Adds or removes the cyclically polled values: write position 132, overflow counter
            /// 133, error change counter 315 and pending mask 319. Removal is skipped for a device
            /// whose parameter list is empty.
            /// </summary>
            public override void UpdateCyclicTransferList(bool activate)
            {
                if (activate)
                {
                    ParaInterface.TransferListAddParameter(_device.Parameters[132]);
                    ParaInterface.TransferListAddParameter(_device.Parameters[133]);
                    ParaInterface.TransferListAddParameter(_device.Parameters[315]);
                    ParaInterface.TransferListAddParameter(_device.Parameters[319]);
                }
                else
                {
                    if (_device.Parameters.Count > 0)
                    {
                        ParaInterface.TransferListRemoveParameter(_device.Parameters[132]);
                        ParaInterface.TransferListRemoveParameter(_device.Parameters[133]);
                        ParaInterface.TransferListRemoveParameter(_device.Parameters[315]);
                        ParaInterface.TransferListRemoveParameter(_device.Parameters[319]);
                    }
                }
            }

            public override void changeDevice(Device newDevice)
            {
                _device = newDevice;
            }

            /// <summary>
            /// Returns true when memory reads were queued. Positions are counted in 32-bit words,
            /// hence the factors of 4 for byte addresses and lengths; the data is parsed later in
            /// MessageBufferReadCompleted, with the older part of a wrapped buffer queued first.
            /// </summary>
            public override bool UpdateLogMessages()
            {
                if (device.ConnectionType == Device.CommInterfaceType.Offline)
                {
                    return false;
                }
                // Start and size come from the values fetched once by the constructor; they are
                // taken only while the start address is still 0.
                if (_LogMessageBufferStartAdress == 0)
                {
                    _LogMessageBufferStartAdress = Convert.ToUInt32(((object[])_device.Parameters[130].Data)[0]);
                    _LogMessageBufferSize = Convert.ToUInt32(((object[])_device.Parameters[131].Data)[0]);
                }
                // Write position and overflow counter arrive cyclically through the transfer list
                // set up by UpdateCyclicTransferList.
                uint newBufferPosition = Convert.ToUInt32(_device.Parameters[132].Value(0));
                uint newOverflowCounter = Convert.ToUInt32(_device.Parameters[133].Value(0));

                // Nothing is read unless the write position or the overflow counter moved since
                // the last queued read.
                if (processedLogMessageBufferPosition != newBufferPosition || processedLogMessageOverflowCounter != newOverflowCounter)
                {
                    // First read of this device. Without overflow the buffer holds everything from
                    // its start to the write position. With overflow it has wrapped: the part
                    // after the write position is queued first, then the part from the start.
                    // Example: size 4096 bytes and write position 100 words give a tail read at
                    // start+404 of 3692 bytes and a head read of 400 bytes; the word at the write
                    // position itself is not read.
                    if (actualMessageCount == 0 && processedLogMessageBufferPosition == 0)
                    {
                        if (newOverflowCounter == 0)
                        {
                            MemoryArea CompleteMessageBuffer = new MemoryArea(LogMessageBufferStartAdress, newBufferPosition * 4, _device);
                            CompleteMessageBuffer.ReadCompleted += new EventHandler(MessageBufferReadCompleted);
                            ParaInterface.TransferListAddMemoryAreaOnce(CompleteMessageBuffer);
                        }
                        else
                        {
                            // The device reports an overflow, so the window adds a system line
                            // saying that older messages are lost.
                            parentLogfenster.logmeldung("Message Memory full -> old Messages lost", this);
                            MemoryArea NewMessageBuffer = new MemoryArea(LogMessageBufferStartAdress + (newBufferPosition + 1) * 4, _LogMessageBufferSize - (newBufferPosition + 1) * 4, _device);
                            NewMessageBuffer.ReadCompleted += new EventHandler(MessageBufferReadCompleted);
                            ParaInterface.TransferListAddMemoryAreaOnce(NewMessageBuffer);
                            MemoryArea OldMessageBuffer = new MemoryArea(LogMessageBufferStartAdress, newBufferPosition * 4, _device);
                            OldMessageBuffer.ReadCompleted += new EventHandler(MessageBufferReadCompleted);
                            ParaInterface.TransferListAddMemoryAreaOnce(OldMessageBuffer);
                        }
                    }
                    else if (newBufferPosition > processedLogMessageBufferPosition)
                    {
                        MemoryArea NewMessageBuffer = new MemoryArea(LogMessageBufferStartAdress + processedLogMessageBufferPosition * 4, (newBufferPosition - processedLogMessageBufferPosition) * 4, _device);
                        NewMessageBuffer.ReadCompleted += new EventHandler(MessageBufferReadCompleted);
                        ParaInterface.TransferListAddMemoryAreaOnce(NewMessageBuffer);
                    }
                    else
                    {
                        MemoryArea NewMessageBuffer = new MemoryArea(LogMessageBufferStartAdress + processedLogMessageBufferPosition * 4, _LogMessageBufferSize - processedLogMessageBufferPosition * 4, _device);
                        NewMessageBuffer.ReadCompleted += new EventHandler(MessageBufferReadCompleted);
                        ParaInterface.TransferListAddMemoryAreaOnce(NewMessageBuffer);
                        MemoryArea OldMessageBuffer = new MemoryArea(LogMessageBufferStartAdress, newBufferPosition * 4, _device);
                        OldMessageBuffer.ReadCompleted += new EventHandler(MessageBufferReadCompleted);
                        ParaInterface.TransferListAddMemoryAreaOnce(OldMessageBuffer);
                    }
                    // Positions advance as soon as the reads are queued, so the next poll only
                    // asks for what comes after them.
                    processedLogMessageBufferPosition = newBufferPosition;
                    processedLogMessageOverflowCounter = newOverflowCounter;
                    return true;
                }
                else
                {
                    // No new words: if the newest records were repeats, re-read the first repeat's
                    // two words, header and count, so a changed count reaches the last message.
                    if (LastRepeatedMessageStartAddress != 0)
                    {
                        MemoryArea NewMessageBuffer = new MemoryArea(LastRepeatedMessageStartAddress, 4 + 4, _device);
                        NewMessageBuffer.ReadCompleted += new EventHandler(MessageBufferReadCompleted);
                        ParaInterface.TransferListAddMemoryAreaOnce(NewMessageBuffer);
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// Completion callback for buffer reads: parses the bytes with the area's own address
            /// so record offsets can be computed, and refreshes the device list counters when
            /// something was added.
            /// </summary>
            private void MessageBufferReadCompleted(object sender, EventArgs e)
            {
                if (sender.GetType() != typeof(MemoryArea))
                    return;
                MemoryArea ActionedMemArea = (MemoryArea)sender;
                if (ParseMessageMemoryArea(ActionedMemArea.Data, ActionedMemArea.length, ActionedMemArea.MemoryAddress))
                {
                    parentLogfenster.UpdateDeviceList();
                }
            }

            /// <summary>
            /// Tests the Debug option bit; such messages get the DebugMessage state and show only
            /// while Show Debug Messages is checked.
            /// </summary>
            private bool IsDebugMessage(byte optionsByte)
            {
                return (optionsByte & ((byte)Options.Debug)) > 0;
            }

            /// <summary>
            /// True when count bytes exist from position on; null data never has enough.
            /// </summary>
            private static bool HasBytes(byte[] Data, int position, long count)
            {
                return Data != null && position >= 0 && position + count <= Data.Length;
            }

            /// <summary>
            /// True when at least length more bytes remain in the stream; used before trusting
            /// lengths read from a file header.
            /// </summary>
            private static bool FitsInStream(BinaryReader reader, long length)
            {
                return length <= reader.BaseStream.Length - reader.BaseStream.Position;
            }

            /// <summary>
            /// Walks the data one record at a time and returns whether any message or error was
            /// added or updated. Words whose byte 3 is neither header are skipped one word at a
            /// time. Each message becomes a uint array whose element 0 is the record's byte offset
            /// from the buffer start, used later as stack position, followed by the raw words. A
            /// record cut off at the end of the data ends the parse there.
            /// </summary>
            private bool ParseMessageMemoryArea(byte[] Data, uint length, uint MemoryAddress)
            {
                int actualPosition = 0;
                byte options;
                bool NewMessageAdded = false;
                // Once one message has to wait for its string, every later message of this batch
                // waits too, so messages never appear out of buffer order.
                bool LastMessageSuccessful = true;
                uint[] MessageArea;
                while (actualPosition < length)
                {
                    if (!HasBytes(Data, actualPosition, 4))
                        break;
                    if (Data != null && Data[actualPosition + 3] == MessageHeader)
                    {
                        options = Data[actualPosition + 1];
                        switch (Data[actualPosition + 2])
                        {
                            case (byte)MessageType.ConstString:
                                // A timestamped constant string is four words (header, string
                                // address, seconds, nanoseconds); without a timestamp it is only
                                // header and string address, two words, and the array's timestamp
                                // slots stay 0, so data words always follow from index 5.
                                if ((options & (byte)Options.Timestamp) > 0)
                                {
                                    if (!HasBytes(Data, actualPosition, 16))
                                        return NewMessageAdded;
                                    MessageArea = new uint[5];
                                    // Offset relative to the buffer start; for file data both
                                    // addresses are 0, so it is the position within the file's
                                    // message section.
                                    MessageArea[0] = (uint)(MemoryAddress + actualPosition - LogMessageBufferStartAdress);
                                    MessageArea[1] = BitConverter.ToUInt32(Data, actualPosition);
                                    MessageArea[2] = BitConverter.ToUInt32(Data, actualPosition + 4);
                                    MessageArea[3] = BitConverter.ToUInt32(Data, actualPosition + 8);
                                    MessageArea[4] = BitConverter.ToUInt32(Data, actualPosition + 12);
                                    actualPosition += 16;
                                }
                                else
                                {
                                    if (!HasBytes(Data, actualPosition, 8))
                                        return NewMessageAdded;
                                    MessageArea = new uint[5];
                                    MessageArea[0] = (uint)(MemoryAddress + actualPosition - LogMessageBufferStartAdress);
                                    MessageArea[1] = BitConverter.ToUInt32(Data, actualPosition);
                                    MessageArea[2] = BitConverter.ToUInt32(Data, actualPosition + 4);
                                    actualPosition += 8;
                                }

                                // Held instead of shown; a second such record arriving before its
                                // Data record replaces the first.
                                if ((options & (byte)Options.ContainsData) > 0)
                                {
                                    waitingMessageWithData = MessageArea;
                                }
                                else
                                {
                                    LastMessageSuccessful = AddMessage(MessageArea, LastMessageSuccessful);
                                    if (LastMessageSuccessful) NewMessageAdded = true;
                                }
                                // Any record other than a repeat ends a run of repeats, so the
                                // repeat re-reading stops.
                                LastRepeatedMessageStartAddress = 0;
                                break;
                            // Repeats: header word and repeat count. Element 2 is the count
                            // AddMessage hands to the last message. Only the first repeat of a run
                            // records its address, as an absolute address for the re-read in
                            // UpdateLogMessages.
                            case (byte)MessageType.Repeats:
                                if (!HasBytes(Data, actualPosition, 8))
                                    return NewMessageAdded;
                                MessageArea = new uint[3];
                                MessageArea[0] = (uint)(MemoryAddress + actualPosition - LogMessageBufferStartAdress);
                                MessageArea[1] = BitConverter.ToUInt32(Data, actualPosition);
                                MessageArea[2] = BitConverter.ToUInt32(Data, actualPosition + 4);
                                if (LastRepeatedMessageStartAddress == 0)
                                    LastRepeatedMessageStartAddress = (uint)(MemoryAddress + actualPosition);
                                LastMessageSuccessful = AddMessage(MessageArea, LastMessageSuccessful);
                                if (LastMessageSuccessful) NewMessageAdded = true;
                                actualPosition += 8;
                                break;
                            case (byte)MessageType.DynamicString:
                                // Dynamic string: byte 0 of the header counts the text words that
                                // follow, and a timestamp adds two more words. Example: three text
                                // words with timestamp read 1+3+2 words, 24 bytes, into an array
                                // of 7 with the offset in slot 0.
                                uint additionalDataPackages = Data[actualPosition];
                                if ((options & (byte)Options.Timestamp) > 0)
                                {
                                    if (!HasBytes(Data, actualPosition, ((long)additionalDataPackages + 1 + 2) * 4))
                                        return NewMessageAdded;
                                    MessageArea = new uint[additionalDataPackages + 1u + 2u + 1u];
                                    MessageArea[0] = (uint)(MemoryAddress + actualPosition - LogMessageBufferStartAdress);
                                    for (int i = 0; i < additionalDataPackages + 1u + 2u; i++)
                                    {
                                        MessageArea[i + 1] = BitConverter.ToUInt32(Data, actualPosition);
                                        actualPosition += 4;
                                    }
                                }
                                else
                                {
                                    if (!HasBytes(Data, actualPosition, ((long)additionalDataPackages + 1) * 4))
                                        return NewMessageAdded;
                                    MessageArea = new uint[additionalDataPackages + 1u + 1u];
                                    MessageArea[0] = (uint)(MemoryAddress + actualPosition - LogMessageBufferStartAdress);
                                    for (int i = 0; i < additionalDataPackages + 1u; i++)
                                    {
                                        MessageArea[i + 1] = BitConverter.ToUInt32(Data, actualPosition);
                                        actualPosition += 4;
                                    }
                                }
                                LastMessageSuccessful = AddMessage(MessageArea, LastMessageSuccessful);
                                if (LastMessageSuccessful) NewMessageAdded = true;
                                LastRepeatedMessageStartAddress = 0;
                                break;
                            case (byte)MessageType.Data:

                                // Data: byte 0 counts the data words after this header. With no
                                // constant-string record waiting the whole record is skipped;
                                // otherwise the words are appended to the waiting array. Example:
                                // a waiting array of 5 and two data words grows to 7, filling
                                // slots 5 and 6.
                                int dataPackages = Data[actualPosition];
                                if (waitingMessageWithData == null)
                                {
                                    actualPosition += (4 + dataPackages * 4);
                                    // keine WaitingMessage vorhanden !?!
                                }
                                else
                                {
                                    // The length is checked only on the branch that copies the
                                    // words; the skip branch relies on the loop bound and the
                                    // check of the next record.
                                    if (!HasBytes(Data, actualPosition, 4 + (long)dataPackages * 4))
                                        return NewMessageAdded;
                                    int actualMessageSize = waitingMessageWithData.Length;
                                    actualPosition += 4;
                                    // Growing the array keeps the waiting record's header and
                                    // timestamp slots and puts the data after them.
                                    Array.Resize<uint>(ref waitingMessageWithData, waitingMessageWithData.Length + dataPackages);
                                    for (int i = 0; i < dataPackages; i++)
                                    {
                                        waitingMessageWithData[actualMessageSize + i] = BitConverter.ToUInt32(Data, actualPosition);
                                        actualPosition += 4;
                                    }
                                    LastMessageSuccessful = AddMessage(waitingMessageWithData, LastMessageSuccessful);
                                    // Cleared so a later Data record without its own string record
                                    // is skipped.
                                    waitingMessageWithData = null;
                                    if (LastMessageSuccessful) NewMessageAdded = true;
                                }
                                LastRepeatedMessageStartAddress = 0;
                                break;
                            // The overflow marker ends the parse; later words in this area are
                            // ignored.
                            case (byte)MessageType.Overflow:
                                return NewMessageAdded;
                            default:
                                // Unknown type: logged and skipped one word, so parsing picks up
                                // again at the next header.
                                logger.Error("Unknown Message Type 0x" + Data[actualPosition + 2].ToString("X8") + " in Message Buffer");
                                actualPosition += 4;
                                break;
                        }
                    }
                    else if (Data != null && Data[actualPosition + 3] == ErrorHeader)
                    {
                        // Error records written into the message buffer; byte 1 carries the
                        // error's stack position and byte 2 the ErrorType.
                        options = Data[actualPosition + 1];
                        switch (Data[actualPosition + 2])
                        {
                            // Error: five words (header, definition pointer, source pointer,
                            // seconds, nanoseconds), then as many extra data words as byte 0 of
                            // the header says. The entry is kept only if its definition is already
                            // cached, since this constructor never reads from the device, and only
                            // once by Equals.
                            case (byte)ErrorType.Error:
                                if (!HasBytes(Data, actualPosition, 20))
                                    return NewMessageAdded;
                                MessageArea = new uint[6];
                                MessageArea[0] = BitConverter.ToUInt32(Data, actualPosition);
                                MessageArea[1] = BitConverter.ToUInt32(Data, actualPosition + 4);
                                MessageArea[2] = BitConverter.ToUInt32(Data, actualPosition + 8);
                                MessageArea[3] = BitConverter.ToUInt32(Data, actualPosition + 12);
                                MessageArea[4] = BitConverter.ToUInt32(Data, actualPosition + 16);

                                actualPosition += 20;
                                //create errorObject

                                uint StringSize = BitConverter.GetBytes(MessageArea[0])[0];
                                byte[] additionalData = null;
                                // All extra words must be present before the entry is built.
                                if (!HasBytes(Data, actualPosition, (long)StringSize * 4))
                                    return NewMessageAdded;

                                // Extra words are copied as bytes; the constructor uses them as
                                // the error's data when its definition expects data.
                                if (StringSize > 0)
                                {
                                    additionalData = new byte[(int)StringSize * 4];

                                    for (int i = 0; i < (StringSize) * 4; i++)
                                    {
                                        additionalData[i] = Data[actualPosition + i];
                                    }
                                }

                                actualPosition += (int)StringSize * 4;
                                var ErrorEntry = new LogLineError(MessageArea, additionalData, this);
                                if (ErrorEntry.IsValid && !ErrorsWaitingForData.Contains(ErrorEntry))
                                    ErrorsWaitingForData.Add(ErrorEntry);
                                // Reported as a change even when the entry was not kept.
                                NewMessageAdded = true;
                                break;
                            // ErrorReset: five words (header, definition pointer, seconds,
                            // nanoseconds, count). It matches errors by stack position and
                            // definition pointer: a displayed pending one moves to the not-pending
                            // list, a waiting one is marked not pending and takes the reset time
                            // as last timestamp and the count.
                            case (byte)ErrorType.ErrorReset:
                                if (!HasBytes(Data, actualPosition, 20))
                                    return NewMessageAdded;
                                MessageArea = new uint[5];
                                MessageArea[0] = BitConverter.ToUInt32(Data, actualPosition);
                                MessageArea[1] = BitConverter.ToUInt32(Data, actualPosition + 4);
                                MessageArea[2] = BitConverter.ToUInt32(Data, actualPosition + 8);
                                MessageArea[3] = BitConverter.ToUInt32(Data, actualPosition + 12);
                                MessageArea[4] = BitConverter.ToUInt32(Data, actualPosition + 16);

                                actualPosition += 20;

                                // Byte 1 of the header is the stack position the reset refers to.
                                int stackPosition = BitConverter.GetBytes(MessageArea[0])[1];
                                //look for errors with this stack position
                                foreach (LogLineError entry in ErrorsDisplayedPending)
                                {
                                    if (entry.StackPosition == stackPosition && entry.ErrorPointer == MessageArea[1])
                                    {
                                        entry.UpdatePending(false);
                                        ErrorsDisplayedPending.Remove(entry);
                                        ErrorsDisplayedNotPending.Add(entry);
                                        NewMessageAdded = true;
                                        // Leaving the loop right after changing the list keeps
                                        // foreach from continuing over a modified collection,
                                        // which would throw.
                                        break;
                                    }
                                }
                                // Waiting errors get the reset data in place; they are placed in
                                // the display lists later by UpdateErrorList.
                                foreach (LogLineError entry in ErrorsWaitingForData)
                                {
                                    if (entry.StackPosition == stackPosition && entry.ErrorPointer == MessageArea[1])
                                    {
                                        entry.UpdatePending(false);
                                        entry.UpdateTSLast(new TimeStamp(MessageArea[2], MessageArea[3], (uint)stackPosition));
                                        entry.UpdateCount(MessageArea[4]);
                                        NewMessageAdded = true;
                                        break;
                                    }
                                }
                                break;
                            default:
                                //should never be reached
                                logger.Error("Unknown Error Type 0x" + Data[actualPosition + 2].ToString("X8") + " in Message Buffer");
                                actualPosition += 4;
                                break;
                        }
                    }
                    else
                    {
                        // Word without a header byte: skip it.
                        actualPosition += 4;
                    }
                }
                return NewMessageAdded;
            }

            /// <summary>
            /// Returns true when the record was shown or applied, false when it was queued in
            /// MessagesWaitingForData. With LastMessageSuccessful false it queues the record to
            /// keep buffer order but still starts the read of its own string. List.Contains on
            /// arrays compares references, so replaying a queued array does not add it a second
            /// time.
            /// </summary>
            private bool AddMessage(uint[] Message, bool LastMessageSuccessful)
            {
                string meldung = "";

                if (LastMessageSuccessful == false)
                {
                    if (MessagesWaitingForData.Contains(Message) == false)
                    {
                        MessagesWaitingForData.Add(Message);
                    }

                    RetrieveMessageDataIfNeccessary(Message);
                    return false;
                }

                // Constant strings whose text is not cached start a read and wait.
                if (RetrieveMessageDataIfNeccessary(Message))
                {
                    // we have to wait for the data
                    if (MessagesWaitingForData.Contains(Message) == false)
                    {
                        MessagesWaitingForData.Add(Message);
                    }
                    return false;
                }

                // Element 1 is the header word; element 0 is the buffer offset.
                byte[] header = BitConverter.GetBytes(Message[1]);

                switch (header[2])
                {
                    case (byte)MessageType.ConstString:
                        // Data words start at index 5; each is copied as four bytes in array order
                        // and handed with the cached format string to FormatMessageWithData.
                        // Example: an array of length 7 gives 8 bytes, enough for two
                        // placeholders.
                        if ((header[1] & (byte)Options.ContainsData) > 0)
                        {
                            byte[] MessageData = new byte[(Message.Length - 5) * 4];

                            for (int i = 5; i < Message.Length; i++)
                            {
                                Buffer.BlockCopy(BitConverter.GetBytes(Message[i]), 0, MessageData, (i - 5) * 4, 4);
                            }
                            meldung = FormatMessageWithData(knownMessageStrings[Message[2]], MessageData);
                        }
                        else
                        {
                            meldung = knownMessageStrings[Message[2]];
                        }
                        logger.Debug("Message add:" + meldung);
                        // A timestamped record starts a new grid line with the buffer offset as
                        // stack position. An untimestamped one is appended as a further text line
                        // to the last message, or dropped when there is none; both count as
                        // messages.
                        if ((header[1] & (byte)Options.Timestamp) > 0)
                        {
                            LogLineMessage NewMessage = new LogLineMessage(meldung, this, Message[3], Message[4], Message[0], IsDebugMessage(header[1]));
                            lastMessageEntry = NewMessage;
                            if (parentLogfenster != null)
                            {
                                parentLogfenster.logmeldung(NewMessage);
                            }
                            else
                            {
                                // Without a window, as for an entry not attached to one, the line
                                // is kept in the offline list.
                                OfflineLogLineMessageList.Add(NewMessage);
                            }
                        }
                        else if (lastMessageEntry != null)
                        {
                            lastMessageEntry.AddText(meldung);
                        }
                        actualMessageCount++;
                        break;
                    case (byte)MessageType.DynamicString:
                        // Byte 0 of the header gives the number of text words from index 2; each
                        // word adds its four bytes decoded as UTF-8, and the timestamp words
                        // follow the text. Example: length 3 uses slots 2 to 4 and takes the
                        // timestamp from 5 and 6.
                        uint length = ((Message[1]) & 0xff);
                        uint TimestampStart = 2;
                        for (int i = 0; i < length; i++)
                        {
                            meldung += Encoding.UTF8.GetString(BitConverter.GetBytes(Message[2 + i]));
                            TimestampStart++;
                        }
                        // Padding after the text is cut at the first NUL; a NUL at position 0 is
                        // not cut.
                        var SubStringPos = meldung.IndexOf('\0');
                        if (SubStringPos > 0)
                        {
                            meldung = meldung.Substring(0, SubStringPos);
                        }

                        logger.Debug("DynMessage add:" + meldung);
                        // Bit 8 of the header word is the Timestamp option bit in byte 1.
                        if ((Message[1] & 0x0100) > 0 /* has timestamp*/)
                        {
                            LogLineMessage NewMessage = new LogLineMessage(meldung, this, Message[(int)TimestampStart],
                                Message[TimestampStart + 1], Message[0], IsDebugMessage(header[1]));
                            lastMessageEntry = NewMessage;
                            if (parentLogfenster != null)
                            {
                                parentLogfenster.logmeldung(NewMessage);
                            }
                            else
                            {
                                OfflineLogLineMessageList.Add(NewMessage);
                            }
                        }
                        else if (lastMessageEntry != null)
                        {
                            lastMessageEntry.AddText(meldung);
                        }
                        actualMessageCount++;
                        break;
                    // Repeats set the count of the last message. Without one, the record waits and
                    // returns false, which also makes the rest of this batch wait.
                    case (byte)MessageType.Repeats:

                        logger.Debug("Message repeated " + Message[2] + " times");
                        if (lastMessageEntry != null)
                        {
                            // Applies the count from this record; the cell, if the row exists,
                            // shows it plus one.
                            lastMessageEntry.updateCounter(Message[2]);
                        }
                        else
                        {
                            if (MessagesWaitingForData.Contains(Message) == false)
                            {
                                MessagesWaitingForData.Add(Message);
                            }
                            return false;
                        }
                        break;
                }

                return true;
            }

            /// <summary>
            /// If a Adress for a Message is not known, the Area will be read from Device
            /// </summary>
            /// <param name="Message"></param>
            /// <returns>false if Adress is known and data is the Messagedata</returns>
            private bool RetrieveMessageDataIfNeccessary(uint[] Message)
            {
                // Only constant strings refer to their text by address; other types never wait
                // here. For an unknown address an offline device caches a placeholder so the
                // message can be shown at once; otherwise a read is queued once per address and
                // the caller waits.
                byte[] header = BitConverter.GetBytes(Message[1]);
                if (header[2] == (uint)MessageType.ConstString)
                {
                    if (knownMessageStrings.ContainsKey(Message[2]) == false)
                    {
                        if (device.ConnectionType == Device.CommInterfaceType.Offline)
                        {
                            knownMessageStrings.Add(Message[2], "unknown String");
                            return false;
                        }
                        if (RequestedMessageAdresses.Contains(Message[2]) == false)
                        {
                            RequestedMessageAdresses.Add(Message[2]);
                            // Header byte 0 gives the number of bytes of string to read.
                            MemoryArea StringData = new MemoryArea(Message[2], header[0], _device);
                            StringData.ReadCompleted += new EventHandler(StringDataReadCompleted);
                            StringData.ReadError += new EventHandler(StringDataReadError);
                            ParaInterface.TransferListAddMemoryAreaOnce(StringData);
                        }
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Caches the text, decoded with the system default code page, then replays waiting
            /// records from the front. A record needing another unknown string queues that read and
            /// stops the replay; that read's completion resumes it. Device counters are refreshed
            /// when at least one record went through and the queue emptied.
            /// </summary>
            private void StringDataReadCompleted(object sender, EventArgs e)
            {
                var refresh = false;
                if (sender.GetType() != typeof(MemoryArea))
                    return;
                MemoryArea ActionedMemArea = (MemoryArea)sender;
                RequestedMessageAdresses.Remove(ActionedMemArea.MemoryAddress);
                string meldung = System.Text.Encoding.Default.GetString(ActionedMemArea.Data);
                if (knownMessageStrings.ContainsKey(ActionedMemArea.MemoryAddress) == false)
                {
                    knownMessageStrings.Add(ActionedMemArea.MemoryAddress, meldung);
                }
                while (MessagesWaitingForData.Count > 0)
                {
                    if (AddMessage(MessagesWaitingForData[0], true))
                    {
                        MessagesWaitingForData.RemoveAt(0);
                        refresh = true;
                    }
                    else
                    {
                        return;
                    }
                }
                if (refresh)
                    parentLogfenster.UpdateDeviceList();
            }
            /// <summary>
            /// Same as StringDataReadCompleted, but the cached text is an error note with the
            /// address, so waiting records are shown with it instead of staying queued.
            /// </summary>
            void StringDataReadError(object sender, EventArgs e)
            {
                var refresh = false;
                if (sender.GetType() != typeof(MemoryArea))
                    return;
                MemoryArea ActionedMemArea = (MemoryArea)sender;
                RequestedMessageAdresses.Remove(ActionedMemArea.MemoryAddress);
                string meldung = "Error: Cannot Read String from Device on Address 0x" + ActionedMemArea.MemoryAddress.ToString("x8");
                if (knownMessageStrings.ContainsKey(ActionedMemArea.MemoryAddress) == false)
                {
                    knownMessageStrings.Add(ActionedMemArea.MemoryAddress, meldung);
                }
                while (MessagesWaitingForData.Count > 0)
                {
                    if (AddMessage(MessagesWaitingForData[0], true))
                    {
                        MessagesWaitingForData.RemoveAt(0);
                        refresh = true;
                    }
                    else
                    {
                        return;
                    }
                }
                if (refresh)
                    parentLogfenster.UpdateDeviceList();
            }

            /// <summary>
            /// printf-like formatting: each placeholder, a percent sign followed by characters
            /// other than percent, space or angle brackets and then a conversion letter, consumes
            /// the next four data bytes. Placeholders containing f, g, e or a in any case read a
            /// float, all others a uint, and User_printf.sprintf renders the value with the
            /// placeholder. Example: "T=%d V=%.1f" with 8 bytes takes a uint from bytes 0 to 3 and
            /// a float from bytes 4 to 7; with only 4 bytes the second shows " no data ".
            /// </summary>
            static public string FormatMessageWithData(string format, byte[] Data)
            {
                Regex re = new Regex(@"[%][^% <>]*[diuoxfegacpn]", RegexOptions.IgnoreCase);
                int previousStartPos = 0;
                int actualDataPos = 0;
                StringBuilder formattedString = new StringBuilder();

                foreach (Match m in re.Matches(format))
                {
                    StringBuilder placeholderText = new StringBuilder(256);
                    int capstart = m.Index;
                    int caplength = m.Length;
                    formattedString.Append(format.Substring(previousStartPos, (capstart - previousStartPos)));
                    previousStartPos += capstart - previousStartPos + caplength;
                    if (Data.Length <= actualDataPos)
                    {
                        formattedString.Append(" no data ");
                    }
                    else
                    {
                        if (Regex.IsMatch(m.Value, "(.*[fgea])", RegexOptions.IgnoreCase))
                        {
                            float actualData = BitConverter.ToSingle(Data, actualDataPos);
                            User_printf.sprintf(placeholderText, m.Value, actualData);
                        }
                        else
                        {
                            uint actualData = BitConverter.ToUInt32(Data, actualDataPos);
                            User_printf.sprintf(placeholderText, m.Value, actualData);
                        }
                        formattedString.Append(placeholderText.ToString());
                    }
                    // The data position advances even after the data ran out, so every later
                    // placeholder also shows no data.
                    actualDataPos += 4;
                }
                // Text after the last placeholder is copied unchanged.
                formattedString.Append(format.Substring(previousStartPos, format.Length - previousStartPos));
                return formattedString.ToString();
            }
            /// <summary>
            /// Reads a binary log file into this fresh entry. Layout in 32-bit words: version (1 or
            /// 2), four skipped words, string table start address and length; version 2 adds start
            /// and length of the error source, reaction and definition tables and the device name
            /// length, then the name. After that come the string table, the three tables (version
            /// 2) and, filling the rest of the file, the raw message buffer. Returns false for an
            /// entry that already has a device, and after a message box for an unknown version or a
            /// file shorter than its lengths.
            /// </summary>
            public bool LoadFromFile(string filename)
            {

                // Code page 28591 maps each byte to exactly one char, so ReadChars counts bytes
                // and string offsets match device address offsets.
                Encoding encoding = Encoding.GetEncoding(28591);
                BinaryReader fileToBeRead = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), encoding);
                uint fileVersion = 0;
                uint MessageStartPosition = 0;
                uint MessagesLength = 0;
                uint ErrorListStart = 0;
                uint ErrorListLength = 0;
                uint ErrorSourceStart = 0;
                uint ErrorSourceLength = 0;
                uint ErrorReactionStart = 0;
                uint ErrorReactionsLength = 0;
                uint DevNameLen = 0;
                // Created before anything else so AddMessage and SaveToCSV find a list for file
                // messages.
                OfflineLogLineMessageList = new List<LogLineMessage>();
                // Loading is only for a fresh entry without a device.
                if (_device != null)
                {
                    return false;
                }

                fileVersion = fileToBeRead.ReadUInt32();
                if (fileVersion < 1 || fileVersion > 2)
                {
                    System.Windows.Forms.MessageBox.Show("File Version is not compatible.", "Error while reading binary Log File");
                    fileToBeRead.Close();
                    return false;
                }

                // Seeks are relative, past the words the loader does not use.
                fileToBeRead.BaseStream.Seek(3 * 4, SeekOrigin.Current); //skip Versionsinformation
                fileToBeRead.BaseStream.Seek(1 * 4, SeekOrigin.Current); //skip Messages
                MessageStartPosition = fileToBeRead.ReadUInt32();
                MessagesLength = fileToBeRead.ReadUInt32();

                if (fileVersion >= 2)
                {
                    ErrorSourceStart = fileToBeRead.ReadUInt32();
                    ErrorSourceLength = fileToBeRead.ReadUInt32();
                    ErrorReactionStart = fileToBeRead.ReadUInt32();
                    ErrorReactionsLength = fileToBeRead.ReadUInt32();
                    ErrorListStart = fileToBeRead.ReadUInt32();
                    ErrorListLength = fileToBeRead.ReadUInt32();
                    DevNameLen = fileToBeRead.ReadUInt32();
                    // The name length is checked against the rest of the file before reading, so a
                    // damaged header is reported instead of reading past the end.
                    if (!FitsInStream(fileToBeRead, DevNameLen))
                    {
                        System.Windows.Forms.MessageBox.Show("File is damaged or incomplete.", "Error while reading binary Log File");
                        fileToBeRead.Close();
                        return false;
                    }
                    char[] DevNameChar = fileToBeRead.ReadChars((int)DevNameLen);
                    // The device is created from its stored name; version 1 files get a device
                    // without an interface.
                    _device = new Device(new string(DevNameChar));
                }
                else
                {
                    //default, unknown
                    _device = new Device((TALTEDEXParaInterface)null);
                }

                // Adding as long keeps the sum of the four uint lengths from wrapping.
                if (!FitsInStream(fileToBeRead, (long)MessagesLength + ErrorSourceLength + ErrorReactionsLength + ErrorListLength))
                {
                    System.Windows.Forms.MessageBox.Show("File is damaged or incomplete.", "Error while reading binary Log File");
                    fileToBeRead.Close();
                    return false;
                }

                //helpTexts and Strings
                char[] Strings = fileToBeRead.ReadChars((int)MessagesLength);
                // The string table is split at NUL characters; each string is keyed by table start
                // plus its offset, the address records point to. Strings of zero or one character
                // are skipped. Example: table start 0x1000 holding A B NUL C D E NUL gives 0x1000
                // -> AB and 0x1003 -> CDE.
                uint i = 0, start = 0;
                for (i = 0; i < MessagesLength; i++)
                {
                    if (Strings[i] == 0)
                    {
                        var length = (int)(i - (start));
                        if (length > 1)
                        {
                            var s = new string(Strings, (int)start, length);
                            if (knownMessageStrings.ContainsKey(start + MessageStartPosition) == false)
                            {
                                knownMessageStrings.Add(start + MessageStartPosition, s);
                            }
                        }
                        start = i + 1;
                    }
                }

                if (fileVersion >= 2)
                {
                    //ErrorSource
                    byte[] Data;
                    // Fixed-size records keyed by table start plus offset: sources 12 bytes,
                    // reactions 20, definitions 32. Strings are loaded first and reactions before
                    // definitions, because the record parsers look these up in the caches and
                    // would otherwise queue device reads.
                    Data = fileToBeRead.ReadBytes((int)ErrorSourceLength);
                    i = 0;
                    while (i < ErrorSourceLength)
                    {
                        ErrorSource errorSource = new ErrorSource(Data, (int)i, this);
                        knownErrorSources.Add(i + ErrorSourceStart, errorSource);
                        i += (uint)ErrorSource.SizeErrorSource;
                    }

                    //ErrorReaction
                    Data = fileToBeRead.ReadBytes((int)ErrorReactionsLength);
                    i = 0;
                    while (i < ErrorReactionsLength)
                    {
                        ErrorReaction errorReaction = new ErrorReaction(Data, (int)i, this);
                        knownErrorReactions.Add(i + ErrorReactionStart, errorReaction);
                        i += (uint)ErrorReaction.SizeErrorReaction;
                    }

                    //Error Definitions
                    byte[] ErrorData = fileToBeRead.ReadBytes((int)ErrorListLength);
                    i = 0;
                    while (i < ErrorListLength)
                    {
                        ErrorDefinition errorDefinition = new ErrorDefinition(ErrorData, (int)i, this);
                        knownErrorDefinitions.Add(i + ErrorListStart, errorDefinition);
                        i += (uint)ErrorDefinition.SizeErrorDefinition;
                    }
                }
                //Messages
                int dataLength = (int)(fileToBeRead.BaseStream.Length - fileToBeRead.BaseStream.Position);
                Byte[] data = fileToBeRead.ReadBytes(dataLength);
                ParseMessageMemoryArea(data, (uint)dataLength, 0);
                fileToBeRead.Close();
                return true;
            }
            /// <summary>
            /// Writes the errors still in ErrorsWaitingForData (marker E) and the file messages
            /// (marker W) as semicolon-separated lines under a header matching ExportText.
            /// </summary>
            public void SaveToCSV(string filename)
            {
                StreamWriter file = new StreamWriter(filename, false, Encoding.UTF8);
                file.WriteLine("Error/Warning; Device; DeviceID; Time; ErrorID; Text; SourceFile; Line; Timestamp_s; Timestamp_ns; StackPosition; TimestampUTC; DeviceGUID; last_s; last_ns; last_utc; Count; State; ");
                foreach (LogLineError errorLine in ErrorsWaitingForData)
                {
                    file.Write("E; ");
                    file.WriteLine(errorLine.ExportText());
                }

                foreach (LogLineMessage messageLine in this.OfflineLogLineMessageList)
                {
                    file.Write("W; ");
                    file.WriteLine(messageLine.ExportText());
                }
                file.Close();
            }

            /// <summary>
            /// On the first call it takes error memory start, size and version from the values
            /// fetched by the constructor and forces one read. Afterwards each change of counter
            /// 315 reloads the pending mask 319 and queues either a read of the whole error memory
            /// (version 1) or a request for the per-slot counters 340. It always ends with
            /// UpdateErrorList, which returns whether the display lists changed; offline devices
            /// only run that last step.
            /// </summary>
            public override bool UpdateErrorMessages()
            {
                bool newEntriesAdded = false;
                if (_device.ConnectionType != Device.CommInterfaceType.Offline)
                {
                    if (ErrorMemStartAdress == 0)
                    {
                        // Values requested once by the constructor; Data holds each as an object
                        // array.
                        ErrorMemStartAdress = Convert.ToUInt32(((object[])_device.Parameters[316].Data)[0]);
                        ErrorMemSize = Convert.ToUInt32(((object[])_device.Parameters[317].Data)[0]);
                        ErrorSystemVersion = Convert.ToUInt32(((object[])_device.Parameters[318].Data)[0]);
                        newEntriesAdded = true;
                    }
                    uint newModifiedCounter = Convert.ToUInt32(_device.Parameters[315].Value(0));
                    if (newModifiedCounter != LastErrorModifiedCounter || newEntriesAdded)
                    {
                        LastErrorModifiedCounter = newModifiedCounter;
                        // Pending mask read together with the counter; UpdateErrorList applies it
                        // to every complete error.
                        ErrorsPending = Convert.ToUInt32(_device.Parameters[319].Value(0));

                        if (ErrorSystemVersion == 1)
                        {
                            MemoryArea CompleteErrorBuffer = new MemoryArea(ErrorMemStartAdress, ErrorMemSize, _device);
                            CompleteErrorBuffer.ReadCompleted += new EventHandler(ErrorMemReadCompleted);
                            CompleteErrorBuffer.ReadError += new EventHandler(ErrorMemReadError);
                            ParaInterface.TransferListAddMemoryAreaOnce(CompleteErrorBuffer);
                        }
                        else
                        {
                            // The handler detaches itself on its first call, so each request of
                            // parameter 340 is evaluated once.
                            _device.Parameters[340].ParameterUpdated += ErrorsChangedReadCompleted;
                            ParaInterface.TransferListAddParameterOnce(_device.Parameters[340]);
                        }
                    }
                }

                return UpdateErrorList();
            }

            /// <summary>
            /// Compares each slot's change counter in parameter 340 with the stored one and reads
            /// only changed slots; the error memory is divided evenly among the slots. Example: 256
            /// bytes and 8 counters give 32-byte slots, and a change in slot 3 reads 32 bytes at
            /// start+96. The stored list starts with zeros, so on the first call every slot with a
            /// nonzero counter is read.
            /// </summary>
            void ErrorsChangedReadCompleted(object sender, EventArgs e)
            {
                byte ErrorListPosition = 0;
                // Delegates compare by target and method, so removing a new delegate instance
                // detaches the handler added earlier.
                _device.Parameters[340].ParameterUpdated -= new EventHandler(ErrorsChangedReadCompleted);
                foreach (var oneArrayPosition in (object[])((Parameter)sender).Data)
                {
                    byte ModifiedCounter = Convert.ToByte(oneArrayPosition);
                    if (ErrorsChangedList.Count < ErrorListPosition + 1)
                    {
                        ErrorsChangedList.Add(0);
                    }
                    if (ErrorsChangedList[ErrorListPosition] != ModifiedCounter)
                    {
                        uint size = ErrorMemSize / (uint)((object[])((Parameter)sender).Data).Length;
                        MemoryArea CompleteErrorBuffer = new MemoryArea(ErrorMemStartAdress + (uint)ErrorListPosition * size, size, _device);
                        CompleteErrorBuffer.ReadCompleted += new EventHandler(ErrorMemReadCompleted);
                        CompleteErrorBuffer.ReadError += new EventHandler(ErrorMemReadError);
                        ParaInterface.TransferListAddMemoryAreaOnce(CompleteErrorBuffer);
                        // Stored at once, so a slot is read only once per counter change.
                        ErrorsChangedList[ErrorListPosition] = ModifiedCounter;
                    }
                    ErrorListPosition++;
                }
            }

            /// <summary>
            /// The first entry's stack position is its offset in error memory divided by the entry
            /// size.
            /// </summary>
            void ErrorMemReadCompleted(object sender, EventArgs e)
            {
                if (sender.GetType() != typeof(MemoryArea))
                    return;
                MemoryArea ActionedMemArea = (MemoryArea)sender;
                ParseErrorMemoryArea(ActionedMemArea.Data, ActionedMemArea.length, (uint)((ActionedMemArea.MemoryAddress - ErrorMemStartAdress) / LogLineError.SizeErrorEntry));
            }

            /// <summary>
            /// A failed error memory read is reported in a message box with its address.
            /// </summary>
            void ErrorMemReadError(object sender, EventArgs e)
            {
                if (sender.GetType() != typeof(MemoryArea))
                    return;
                MemoryArea ActionedMemArea = (MemoryArea)sender;
                System.Windows.Forms.MessageBox.Show("Cannot Read Error from Device on Address 0x" + ActionedMemArea.MemoryAddress.ToString("x8"));
            }

            /// <summary>
            /// Cuts the data into 32-byte entries with consecutive stack positions. Entries with a
            /// zero definition pointer are empty slots and invalid; valid entries already waiting
            /// (by Equals) are not added twice.
            /// </summary>
            private void ParseErrorMemoryArea(byte[] Data, uint length, uint StartActualStackPosition)
            {
                int actualPosition = 0;
                uint actualStackPosition = StartActualStackPosition;
                while (actualPosition < length)
                {
                    var ErrorEntry = new LogLineError(Data, actualPosition, this, actualStackPosition);
                    actualPosition += LogLineError.SizeErrorEntry;
                    if (ErrorEntry.IsValid && !ErrorsWaitingForData.Contains(ErrorEntry))
                        ErrorsWaitingForData.Add(ErrorEntry);
                    actualStackPosition++;
                }
            }

            /// <summary>
            /// Moves complete errors from the waiting list to the display lists and returns whether
            /// anything visible changed. Each complete entry first takes its pending state from the
            /// mask, then is matched against the pending list, then the not-pending list; unmatched
            /// ones are new, are logged into the grid and join the list matching their state.
            /// Incomplete ones stay for a later poll.
            /// </summary>
            bool UpdateErrorList()
            {
                bool changed = false;

                int waitingIndex = 0;
                // The index only moves past incomplete entries, because removing a complete one
                // shifts the next entry into the same index.
                while (ErrorsWaitingForData.Count > waitingIndex)
                {
                    var entry = ErrorsWaitingForData[waitingIndex];
                    // if the entry is complete, display if it's new
                    if (entry.IsComplete == true)
                    {
                        bool found = false;
                        // Updating the entry with itself changes neither counter nor timestamp, so
                        // mainly the pending bit from ErrorsPending is applied.
                        entry.UpdateError(entry, ErrorsPending);
                        // check first if it's already updated in pending, to ensure the update with the latest pending-info before it's moved to the other list
                        foreach (var listEntry in ErrorsDisplayedPending)
                        {
                            if (entry.Equals(listEntry))
                            {
                                found = true;
                                // The displayed entry takes the fresh counter, time and pending
                                // state; if that made it not pending it moves lists.
                                if (listEntry.UpdateError(entry, ErrorsPending))
                                    changed = true;
                                if (!listEntry.IsPending)
                                {
                                    ErrorsDisplayedPending.Remove(listEntry);
                                    ErrorsDisplayedNotPending.Add(listEntry);
                                    changed = true;
                                }

                                break;
                            }

                            // If Stackposition is identically, it's for sure another error, and the other one is not pending anymore
                            if (entry.StackPosition == listEntry.StackPosition)
                            {
                                listEntry.UpdatePending(false);
                                ErrorsDisplayedPending.Remove(listEntry);
                                ErrorsDisplayedNotPending.Add(listEntry);
                                changed = true;
                                break;
                            }
                        }

                        // Now lookt for non pending errors:
                        if (found == false)
                        {
                            foreach (var listEntry in ErrorsDisplayedNotPending)
                            {
                                if (entry.Equals(listEntry))
                                {
                                    found = true;
                                    if (entry.IsPending == true)
                                    {
                                        // now it's pending again
                                        listEntry.UpdateError(entry, ErrorsPending);
                                        ErrorsDisplayedNotPending.Remove(listEntry);
                                        ErrorsDisplayedPending.Add(listEntry);
                                        changed = true;
                                    }

                                    break;
                                }
                            }
                        }

                        if (found == false)
                        {
                            // new
                            entry.UpdateError(entry, ErrorsPending);
                            // Queued for the grid; timer1_Tick adds the row and sets entry.Row,
                            // after which updates reach the cells.
                            parentLogfenster.logmeldung(entry);
                            if (entry.IsPending)
                            {
                                ErrorsDisplayedPending.Add(entry);
                            }
                            else
                            {
                                ErrorsDisplayedNotPending.Add(entry);
                            }

                            changed = true;
                        }

                        // Placed entries leave the waiting list; a matched one is dropped in
                        // favour of the displayed object, whose grid row stays linked.
                        ErrorsWaitingForData.Remove(entry);
                    }
                    else
                    {
                        waitingIndex++;
                    }
                }

                return changed;
            }

            /// <summary>
            /// The device list shows errors currently pending, not all errors seen.
            /// </summary>
            public override int getErrorCount()
            {
                return this.ErrorsDisplayedPending.Count;
            }

            /// <summary>
            /// Message line of the memory-buffer kind. Unlike the other row types the Device cell
            /// holds the line itself, whose ToString gives the device name. repeated counts extra
            /// occurrences reported by Repeats records.
            /// </summary>
            public class LogLineMessage : LogLine
            {
                DeviceEntryLogmessage parent;
                uint timestamp_s;
                uint timestamp_ns;
                uint stack_position;
                bool DebugMessage;
                string meldung;
                uint repeated;

                public LogLineMessage(string _meldung, DeviceEntryLogmessage _devE, uint _timestamp_s, uint _timestamp_ns,
                    uint _stack_position, bool _DebugMessage)
                {
                    parent = _devE;
                    timestamp_s = _timestamp_s;
                    timestamp_ns = _timestamp_ns;
                    stack_position = _stack_position;
                    DebugMessage = _DebugMessage;
                    meldung = _meldung;
                    repeated = 0;
                    // Row stays null until timer1_Tick links the grid row.
                    Row = null;
                }

                public override object[] GetRow()
                {
                    var Row = new object[Enum.GetNames(typeof(LogColums)).Length];
                    Row[(int)LogColums.Device] = this;
                    if (parent.device != null)
                    {
                        Row[(int)LogColums.DeviceID] = parent.device.Adress.ToString();
                        Row[(int)LogColums.GUID] = parent;
                    }
                    else
                    {
                        Row[(int)LogColums.DeviceID] = "";
                        Row[(int)LogColums.GUID] = null;
                    }

                    // The stack position is the record's buffer offset, so messages with the same
                    // time keep their buffer order when sorted.
                    Row[(int)LogColums.Time] = new TimeStamp(timestamp_s, timestamp_ns, parent.TimeOffset, stack_position);
                    Row[(int)LogColums.Text] = meldung;
                    Row[(int)LogColums.Timestamp_s] = timestamp_s;
                    Row[(int)LogColums.Timestamp_ns] = timestamp_ns.ToString("D9");
                    Row[(int)LogColums.StackPosition] = stack_position;
                    Row[(int)LogColums.TimestampUTC] = new TimeStamp(timestamp_s, timestamp_ns, stack_position);
                    // Count shows occurrences: the repeats plus the original.
                    Row[(int)LogColums.ErrorsCount] = repeated + 1;
                    if (DebugMessage)
                    {
                        Row[(int)LogColums.State] = LogentryStates.DebugMessage;
                    }
                    else
                    {
                        Row[(int)LogColums.State] = LogentryStates.Message;
                    }

                    return Row;
                }

                public override string ToString()
                {
                    if (parent.device != null)
                    {
                        return GetName(parent.device);
                    }
                    return "unbek.";
                }

                /// <summary>
                /// One CSV line without the leading marker, in the column order of SaveToCSV's
                /// header; empty fields stand for columns a message has no value for.
                /// </summary>
                public string ExportText()
                {
                    String text = "";
                    if (parent.device != null)
                    {
                        text += GetName(parent.device) + "; " +
                                parent.device.Adress.ToString();
                    }
                    else
                    {
                        text += "; ";
                    }

                    // Export time includes the clock offset as the Time column does; no stack
                    // position is needed here.
                    TimeStamp _time = new TimeStamp(timestamp_s, timestamp_ns, parent.TimeOffset, 0);

                    text += "; " + _time.ToString();
                    text += "; ";
                    text += "; " + meldung;
                    text += "; ";
                    text += "; ";
                    text += "; " + timestamp_s.ToString();
                    text += "; " + timestamp_ns.ToString("D9");
                    text += "; " + stack_position.ToString();
                    text += "; " + _time.ToString();
                    text += "; " + parent.ToString();
                    text += "; ";
                    text += "; ";
                    text += "; ";
                    text += "; " + (repeated + 1).ToString();
                    if (DebugMessage)
                    {
                        text += "; " + LogentryStates.DebugMessage.ToString();
                    }
                    else
                    {
                        text += "; " + LogentryStates.Message.ToString();
                    }
                    return text;
                }

                private delegate void AddText_Delegate(string text);

                /// <summary>
                /// Appends text as a further line. A call from another thread is re-run on the
                /// grid's UI thread through Invoke, because the live cell is changed as well.
                /// Without a window the text is joined with a space instead.
                /// </summary>
                public void AddText(string text)
                {
                    AddText_Delegate addTextDelegate = new AddText_Delegate(AddText);
                    if (parent.parentLogfenster != null)
                    {
                        if (parent.parentLogfenster.dataGridView1.InvokeRequired)
                        {
                            parent.parentLogfenster.dataGridView1.Invoke(addTextDelegate, new object[] { text });
                            return;
                        }
                        meldung = meldung + Environment.NewLine + text;
                        if (Row != null)
                        {
                            Row.Cells[(int)LogColums.Text].Value = meldung;
                        }
                    }
                    else
                    {
                        meldung = meldung + " " + text;
                    }
                }

                private delegate void UpdateCounter_Delegate(uint repeats);

                /// <summary>
                /// Sets, rather than adds to, the repeat count using the latest Repeats record; the
                /// Count cell shows it plus one. Marshalled to the UI thread like AddText.
                /// </summary>
                public void updateCounter(uint repeats)
                {
                    UpdateCounter_Delegate updateCounterDelegate = new UpdateCounter_Delegate(updateCounter);
                    if (parent != null && parent.parentLogfenster != null && parent.parentLogfenster.dataGridView1 != null)
                    {
                        if (parent.parentLogfenster.dataGridView1.InvokeRequired)
                        {
                            parent.parentLogfenster.dataGridView1.Invoke(updateCounterDelegate, new object[] { repeats });
                            return;
                        }
                        repeated = repeats;
                        if (Row != null)
                        {
                            Row.Cells[(int)LogColums.ErrorsCount].Value = repeated + 1;
                        }
                    }
                    else
                    {
                        repeated = repeats;
                    }
                }
            }

            /// <summary>
            /// Error definition record of 32 bytes: ErrorID and DataCount as 16-bit values, flags,
            /// pointer and length of description and help text, and pointers to the error and reset
            /// reactions. One object per address is shared by every error using it;
            /// usedinErrorEntries lists them so each gets its data read once the definition says
            /// how many words there are.
            /// </summary>
            public class ErrorDefinition : IComparable
            {
                public UInt16 ErrorID;
                public string Description;
                public UInt16 DataCount;
                uint _Flags;
                uint _DescriptionPointer;
                uint _DescriptionLength;
                uint _HelpPointer;
                uint _HelpLength;
                uint _OnErrorPointer;
                uint _OnErrorResetPointer;
                List<LogLineError> usedinErrorEntries;
                public string HelpText;
                ErrorReaction _OnError;
                ErrorReaction _OnErrorReset;
                DeviceEntryLogmessage _DevEntry;

                public event EventHandler ErrorIsCompleted;

                /// <summary>
                /// Registers the first error using it and queues a read of the 32-byte record; the
                /// result arrives in ErrorDefinitionReadCompleted.
                /// </summary>
                public ErrorDefinition(LogLineError _parent, uint ErrorPointer, DeviceEntryLogmessage DevEntry)
                {
                    _DevEntry = DevEntry;
                    usedinErrorEntries = new List<LogLineError>();
                    usedinErrorEntries.Add(_parent);
                    ErrorID = 0;
                    DataCount = 0;
                    _Flags = 0;
                    _DescriptionPointer = 0;
                    _DescriptionLength = 0;
                    _HelpPointer = 0;
                    _HelpLength = 0;
                    _OnErrorPointer = 0;
                    _OnErrorResetPointer = 0;
                    Description = null;
                    HelpText = null;
                    _OnError = null;
                    _OnErrorReset = null;
                    MemoryArea ErrorArea = new MemoryArea(ErrorPointer, (uint)(ErrorDefinition.SizeErrorDefinition), _DevEntry.device);
                    ErrorArea.ReadCompleted += new EventHandler(ErrorDefinitionReadCompleted);
                    ErrorArea.ReadError += new EventHandler(ErrorDefinitionReadError);
                    _DevEntry.ParaInterface.TransferListAddMemoryAreaOnce(ErrorArea);
                }

                /// <summary>
                /// Builds the definition from bytes already loaded, such as a log file table; no
                /// error is registered yet.
                /// </summary>
                public ErrorDefinition(byte[] Data, int start, DeviceEntryLogmessage DevEntry)
                {
                    _DevEntry = DevEntry;
                    usedinErrorEntries = new List<LogLineError>();
                    ErrorID = 0;
                    DataCount = 0;
                    _Flags = 0;
                    _DescriptionPointer = 0;
                    _DescriptionLength = 0;
                    _HelpPointer = 0;
                    _HelpLength = 0;
                    _OnErrorPointer = 0;
                    _OnErrorResetPointer = 0;
                    Description = null;
                    HelpText = null;
                    _OnError = null;
                    _OnErrorReset = null;
                    parseErrorDefinition(Data, start);
                }

                public ErrorDefinition()
                {
                    _DevEntry = null;
                    usedinErrorEntries = new List<LogLineError>();
                    ErrorID = 0;
                    DataCount = 0;
                    _Flags = 0;
                    _DescriptionPointer = 0;
                    _DescriptionLength = 0;
                    _HelpPointer = 0;
                    _HelpLength = 0;
                    _OnErrorPointer = 0;
                    _OnErrorResetPointer = 0;
                    Description = null;
                    HelpText = null;
                    _OnError = null;
                    _OnErrorReset = null;
                }

                /// <summary>
                /// Placeholder text until the reaction object exists.
                /// </summary>
                public string ErrorReaction
                {
                    get
                    {
                        if (_OnError == null)
                        {
                            return "Undefined Error Reaction";
                        }
                        else
                        {
                            return _OnError.ToString();
                        }
                    }
                }

                public string ErrorReactionHelptext
                {
                    get
                    {
                        if (_OnError == null)
                        {
                            return "Undefined Error Reaction";
                        }
                        else
                        {
                            return _OnError.Helptext;
                        }
                    }
                }

                public string ErrorResetReaction
                {
                    get
                    {
                        if (_OnErrorReset == null)
                        {
                            return "Undefined Error Reaction";
                        }
                        else
                        {
                            return _OnErrorReset.ToString();
                        }
                    }
                }

                public string ErrorResetReactionHelptext
                {
                    get
                    {
                        if (_OnErrorReset == null)
                        {
                            return "Undefined Error Reaction";
                        }
                        else
                        {
                            return _OnErrorReset.Helptext;
                        }
                    }
                }

                public void AddParent(LogLineError parent)
                {
                    this.usedinErrorEntries.Add(parent);
                }

                /// <summary>
                /// Eight 32-bit words.
                /// </summary>
                public static int SizeErrorDefinition { get => 8 * 4; }

                /// <summary>
                /// ErrorID 0 means not parsed yet; both texts and both reactions must be present,
                /// and the reactions complete.
                /// </summary>
                public bool IsComplete { get => ErrorID != 0 && Description != null && HelpText != null && _OnError != null && _OnError.IsComplete && _OnErrorReset != null && _OnErrorReset.IsComplete; }

                /// <summary>
                /// Fills the fields from the record and resolves everything it points to: texts
                /// from the string cache or by a queued read, reactions from the reaction cache or
                /// as new objects that read themselves and call checkCompleted when done. Data
                /// shorter than one record leaves the definition unchanged and so incomplete.
                /// </summary>
                public void parseErrorDefinition(byte[] Data, int start)
                {
                    if (Data.Length - start < ErrorDefinition.SizeErrorDefinition)
                    {
                        return;
                    }

                    ErrorID = BitConverter.ToUInt16(Data, start);
                    DataCount = BitConverter.ToUInt16(Data, start + 2);
                    _Flags = BitConverter.ToUInt32(Data, start + 4);
                    _DescriptionPointer = BitConverter.ToUInt32(Data, start + 8);
                    _DescriptionLength = BitConverter.ToUInt32(Data, start + 12);
                    _HelpPointer = BitConverter.ToUInt32(Data, start + 16);
                    _HelpLength = BitConverter.ToUInt32(Data, start + 20);
                    _OnErrorPointer = BitConverter.ToUInt32(Data, start + 24);
                    _OnErrorResetPointer = BitConverter.ToUInt32(Data, start + 28);
                    // Description and help text are looked up separately; each missing one queues
                    // its own read.
                    if (_DevEntry.knownMessageStrings.ContainsKey(_DescriptionPointer) == false)
                    {
                        MemoryArea StringData = new MemoryArea(_DescriptionPointer, _DescriptionLength, _DevEntry.device);
                        StringData.ReadCompleted += new EventHandler(ErrorStringReadCompleted);
                        StringData.ReadError += new EventHandler(ErrorStringReadError);
                        _DevEntry.ParaInterface.TransferListAddMemoryAreaOnce(StringData);
                    }
                    else
                    {
                        Description = _DevEntry.knownMessageStrings[_DescriptionPointer];
                    }

                    if (_DevEntry.knownMessageStrings.ContainsKey(_HelpPointer) == false)
                    {
                        MemoryArea StringData = new MemoryArea(_HelpPointer, _HelpLength, _DevEntry.device);
                        StringData.ReadCompleted += new EventHandler(ErrorStringReadCompleted);
                        StringData.ReadError += new EventHandler(ErrorStringReadError);
                        _DevEntry.ParaInterface.TransferListAddMemoryAreaOnce(StringData);
                    }
                    else
                    {
                        HelpText = _DevEntry.knownMessageStrings[_HelpPointer];
                    }

                    // Reactions are shared by pointer; new ones register checkCompleted so this
                    // definition can report completion when their texts arrive.
                    if (_DevEntry.knownErrorReactions.ContainsKey(_OnErrorPointer))
                    {
                        _OnError = _DevEntry.knownErrorReactions[_OnErrorPointer];
                    }
                    else
                    {
                        _OnError = new ErrorReaction(this._DevEntry, _OnErrorPointer);
                        _OnError.ReactionIsCompleted += this.checkCompleted;
                        _DevEntry.knownErrorReactions.Add(_OnErrorPointer, _OnError);
                    }

                    if (_DevEntry.knownErrorReactions.ContainsKey(_OnErrorResetPointer))
                    {
                        _OnErrorReset = _DevEntry.knownErrorReactions[_OnErrorResetPointer];
                    }
                    else
                    {
                        _OnErrorReset = new ErrorReaction(this._DevEntry, _OnErrorResetPointer);
                        _OnErrorReset.ReactionIsCompleted += this.checkCompleted;
                        _DevEntry.knownErrorReactions.Add(_OnErrorResetPointer, _OnErrorReset);
                    }

                    // Now that the word count is known, every error registered so far gets its
                    // data area of DataCount*4 bytes read from its own data pointer.
                    if (DataCount > 0)
                    {
                        //retrieve Data
                        foreach (LogLineError entry in this.usedinErrorEntries)
                        {
                            MemoryArea DataArea = new MemoryArea(entry.DataPointer, (uint)DataCount * 4, _DevEntry.device);
                            DataArea.ReadCompleted += new EventHandler(entry.DataReadCompleted);
                            DataArea.ReadError += new EventHandler(entry.DataReadError);
                            _DevEntry.ParaInterface.TransferListAddMemoryAreaOnce(DataArea);
                        }
                    }
                }

                public void ErrorDefinitionReadCompleted(object sender, EventArgs e)
                {
                    if (sender.GetType() != typeof(MemoryArea))
                        return;
                    MemoryArea ActionedMemArea = (MemoryArea)sender;

                    // After parsing, checkCompleted reports completion at once if everything was
                    // already cached.
                    parseErrorDefinition(ActionedMemArea.Data, 0);
                    checkCompleted(null, null);
                }

                public void ErrorDefinitionReadError(object sender, EventArgs e)
                {
                    if (sender.GetType() != typeof(MemoryArea))
                        return;
                    MemoryArea ActionedMemArea = (MemoryArea)sender;

                    // A failed read sets ErrorID 1, error texts and fixed reactions so the
                    // definition counts as read and complete.
                    ErrorID = 1;
                    DataCount = 0;
                    _Flags = 0;
                    _DescriptionPointer = 0;
                    _DescriptionLength = 0;
                    _HelpPointer = 0;
                    _HelpLength = 0;
                    _OnErrorPointer = 0;
                    _OnErrorResetPointer = 0;
                    Description = "Error: Cannot read Error from Device on Address 0x" + ActionedMemArea.MemoryAddress.ToString("x8");
                    HelpText = "Error: Cannot read Error from Device on Address 0x" + ActionedMemArea.MemoryAddress.ToString("x8");
                    // The placeholder reaction constructor sets its texts immediately, so both
                    // reactions count as complete.
                    _OnError = new ErrorReaction(this._DevEntry);
                    _OnErrorReset = new ErrorReaction(this._DevEntry);
                }

                /// <summary>
                /// Accepts the bytes as UTF-8 only if every byte above 0x7F starts a valid two- or
                /// three-byte sequence; anything else, including four-byte sequences and stray
                /// continuation bytes, falls back to Latin-1 (code page 28591). Example: C3 A4
                /// passes as UTF-8, while E4 followed by an ASCII letter selects Latin-1. Pure
                /// ASCII is treated as UTF-8.
                /// </summary>
                private static Encoding DetectEncoding(byte[] bytes)
                {
                    var i = 0;
                    while (i < bytes.Length)
                    {
                        if (bytes[i] <= 0x7F) /* 0xxxxxxx */
                        {
                            i += 1;
                            continue;
                        }

                        if ((bytes[i] & 0xE0) == 0xC0) /* 110xxxxx */
                        {
                            if ((i + 1) >= bytes.Length || (bytes[i + 1] & 0xC0) != 0x80) /* 10xxxxxx */
                            {     //not utf8
                                return Encoding.GetEncoding(28591);

                            }

                            i += 2;
                            continue;
                        }

                        if ((bytes[i] & 0xF0) == 0xE0) /* 1110xxxx */
                        {
                            if ((i + 2) >= bytes.Length ||
                                (bytes[i + 1] & 0xC0) != 0x80 ||
                                (bytes[i + 2] & 0xC0) != 0x80)
                            {
                                //not utf8
                                return Encoding.GetEncoding(28591);
                            }

                            i += 3;
                            continue;
                        }

                        // Not utf8
                        return Encoding.GetEncoding(28591);
                    }

                    // is utf8
                    return Encoding.UTF8;
                }

                /// <summary>
                /// Caches the decoded text, assigns it to description or help by comparing
                /// addresses, then checks whether the definition is now complete.
                /// </summary>
                public void ErrorStringReadCompleted(object sender, EventArgs e)
                {
                    if (sender.GetType() != typeof(MemoryArea))
                        return;
                    MemoryArea ActionedMemArea = (MemoryArea)sender;
                    string meldung = DetectEncoding(ActionedMemArea.Data).GetString(ActionedMemArea.Data);
                    if (_DevEntry.knownMessageStrings.ContainsKey(ActionedMemArea.MemoryAddress) == false)
                    {
                        _DevEntry.knownMessageStrings.Add(ActionedMemArea.MemoryAddress, meldung);
                    }
                    // The definition learns which text arrived by comparing the area address with
                    // its stored pointers.
                    if (ActionedMemArea.MemoryAddress == _DescriptionPointer)
                    {
                        Description = meldung;
                    }
                    else if (ActionedMemArea.MemoryAddress == _HelpPointer)
                    {
                        HelpText = meldung;
                    }
                    checkCompleted(null, null);
                }

                /// <summary>
                /// A failed read caches an error note under the address and uses it as the text.
                /// </summary>
                public void ErrorStringReadError(object sender, EventArgs e)
                {
                    if (sender.GetType() != typeof(MemoryArea))
                        return;
                    MemoryArea ActionedMemArea = (MemoryArea)sender;
                    string meldung = "Error: Cannot read String from Device on Address 0x" + ActionedMemArea.MemoryAddress.ToString("x8");
                    if (_DevEntry.knownMessageStrings.ContainsKey(ActionedMemArea.MemoryAddress) == false)
                    {
                        _DevEntry.knownMessageStrings.Add(ActionedMemArea.MemoryAddress, meldung);
                    }
                    if (ActionedMemArea.MemoryAddress == _DescriptionPointer)
                    {
                        Description = meldung;
                    }
                    else if (ActionedMemArea.MemoryAddress == _HelpPointer)
                    {
                        HelpText = meldung;
                    }
                }

                /// <summary>
                /// Writes the ErrorID, clears SubID, Comment and Severity, which this kind does not
                /// fill, and lets the error reaction fill its column.
                /// </summary>
                public void FillRow(ref object[] row)
                {
                    row[(int)LogColums.ErrorID] = this.ErrorID;
                    row[(int)LogColums.SubID] = null;
                    row[(int)LogColums.Comment] = null;
                    row[(int)LogColums.Severity] = null;
                    this._OnError.FillRow(ref row);
                }

                /// <summary>
                /// Splits the help text at tokens starting with DOC_; the capture group keeps the
                /// tokens in the result, so text and tokens alternate. Example: "intro DOC_A body
                /// DOC_B end" gives intro, DOC_A, body, DOC_B, end, with text at even indices.
                /// </summary>
                public string[] HelptextArray
                {
                    get
                    {
                        Regex re = new Regex(@"(DOC_\S+)");
                        return re.Split(HelpText);
                    }
                }

                public override string ToString()
                {
                    return Description;
                }

                public uint Flags { get => _Flags; }

                /// <summary>
                /// Orders definitions by ErrorID only.
                /// </summary>
                int IComparable.CompareTo(Object obj)
                {
                    ErrorDefinition ed = (ErrorDefinition)obj;
                    if (ed.ErrorID < this.ErrorID)
                        return 1;
                    if (ed.ErrorID > this.ErrorID)
                        return -1;
                    return 0;
                }

                /// <summary>
                /// Raises ErrorIsCompleted each time it finds the definition complete; reactions
                /// call it when their texts arrive.
                /// </summary>
                private void checkCompleted(object sender, EventArgs e)
                {
                    if (IsComplete && this.ErrorIsCompleted != null)
                    {
                        ErrorIsCompleted.Invoke(this, null);
                    }
                }

                /// <summary>
                /// HTML text is produced by ErrorDescription for this definition and its device.
                /// </summary>
                public string toHTML(string TwoLetterLanguageName)
                {
                    return new ErrorDescription(_DevEntry.device, this).toHTML(TwoLetterLanguageName);
                }
            }

            /// <summary>
            /// Error source record of 12 bytes: line number, then pointer and length of the file
            /// name. Complete once the file name text is known.
            /// </summary>
            public class ErrorSource
            {
                uint _Line;
                string _FileString;
                uint _FilePointer;
                uint _FileLength;
                DeviceEntryLogmessage parent;

                public bool IsComplete { get => _FileString != null; }

                public static int SizeErrorSource { get => 3 * 4; }

                /// <summary>
                /// Queues a read of the record; parsing happens in ErrorSourceReadCompleted.
                /// </summary>
                public ErrorSource(DeviceEntryLogmessage _parent, uint ErrorSourcePointer)
                {
                    _Line = 0;
                    _FileString = null;
                    _FilePointer = 0;
                    _FileLength = 0;
                    this.parent = _parent;
                    MemoryArea ErrorSourceArea = new MemoryArea(ErrorSourcePointer, (uint)(ErrorSource.SizeErrorSource), parent.device);
                    ErrorSourceArea.ReadCompleted += new EventHandler(ErrorSourceReadCompleted);
                    ErrorSourceArea.ReadError += new EventHandler(ErrorSourceReadError);
                    parent.ParaInterface.TransferListAddMemoryAreaOnce(ErrorSourceArea);
                }

                public ErrorSource(byte[] Data, int start, DeviceEntryLogmessage DevEntry)
                {
                    _Line = 0;
                    _FileString = null;
                    _FilePointer = 0;
                    _FileLength = 0;
                    this.parent = DevEntry;

                    parseErrorSource(Data, start);
                }

                public void ErrorSourceReadCompleted(object sender, EventArgs e)
                {
                    if (sender.GetType() != typeof(MemoryArea))
                        return;
                    MemoryArea ActionedMemArea = (MemoryArea)sender;
                    parseErrorSource(ActionedMemArea.Data, 0);
                }

                /// <summary>
                /// A failed read sets placeholder values and an error note as file name, which
                /// makes the source complete so its errors can still be shown.
                /// </summary>
                public void ErrorSourceReadError(object sender, EventArgs e)
                {
                    if (sender.GetType() != typeof(MemoryArea))
                        return;
                    MemoryArea ActionedMemArea = (MemoryArea)sender;
                    _Line = 1;
                    _FilePointer = 1;
                    _FileLength = 1;
                    _FileString = "Error: Cannot read String at Address 0x" + ActionedMemArea.MemoryAddress.ToString("x8");
                }

                /// <summary>
                /// Short data is ignored, leaving the source incomplete. The file name comes from
                /// the string cache or a queued read.
                /// </summary>
                public void parseErrorSource(byte[] Data, int start)
                {
                    if (Data.Length - start < SizeErrorSource)
                    {
                        return;
                    }

                    _Line = BitConverter.ToUInt32(Data, start);
                    _FilePointer = BitConverter.ToUInt32(Data, start + 4);
                    _FileLength = BitConverter.ToUInt32(Data, start + 8);
                    if (parent.knownMessageStrings.ContainsKey(_FilePointer) == false)
                    {
                        MemoryArea StringData = new MemoryArea(_FilePointer, _FileLength, parent.device);
                        StringData.ReadCompleted += new EventHandler(FilenameStringReadCompleted);
                        StringData.ReadError += new EventHandler(FilenameStringReadError);
                        parent.ParaInterface.TransferListAddMemoryAreaOnce(StringData);
                    }
                    else
                    {
                        _FileString = parent.knownMessageStrings[_FilePointer];
                    }
                }

                public void FilenameStringReadCompleted(object sender, EventArgs e)
                {
                    if (sender.GetType() != typeof(MemoryArea))
                        return;
                    MemoryArea ActionedMemArea = (MemoryArea)sender;
                    // Decoded with the system default code page, unlike definition texts, which go
                    // through DetectEncoding.
                    string meldung = System.Text.Encoding.Default.GetString(ActionedMemArea.Data);
                    if (parent.knownMessageStrings.ContainsKey(ActionedMemArea.MemoryAddress) == false)
                    {
                        parent.knownMessageStrings.Add(ActionedMemArea.MemoryAddress, meldung);
                    }
                    _FileString = meldung;
                }

                public void FilenameStringReadError(object sender, EventArgs e)
                {
                    if (sender.GetType() != typeof(MemoryArea))
                        return;
                    MemoryArea ActionedMemArea = (MemoryArea)sender;
                    string meldung = "Error: Cannot read String at Address 0x" + ActionedMemArea.MemoryAddress.ToString("x8");
                    if (parent.knownMessageStrings.ContainsKey(ActionedMemArea.MemoryAddress) == false)
                    {
                        parent.knownMessageStrings.Add(ActionedMemArea.MemoryAddress, meldung);
                    }
                    _FileString = meldung;
                }

                /// <summary>
                /// The SourceFile cell holds this object, displayed through ToString as the file
                /// name.
                /// </summary>
                public void FillRow(ref object[] row)
                {
                    row[(int)LogColums.SourceFile] = this;
                    row[(int)LogColums.Line] = this._Line;
                }

                public string File { get => _FileString; }
                public string Line { get => _Line.ToString(); }

                public override string ToString()
                {
                    return _FileString;
                }
            }

            /// <summary>
            /// Error reaction record of 20 bytes; the first word is not read, then come name
            /// pointer and length, help pointer and length. Complete when both texts are known;
            /// ReactionIsCompleted then informs the definitions that created it.
            /// </summary>
            public class ErrorReaction
            {
                uint _NamePointer;
                uint _NameLength;
                string _Name;
                uint _HelpPointer;
                uint _HelpLength;
                string _Help;
                DeviceEntryLogmessage parent;

                public event EventHandler ReactionIsCompleted;

                public bool IsComplete { get => (_Name != null && _Help != null); }
                public static int SizeErrorReaction { get => 5 * 4; }

                public ErrorReaction(DeviceEntryLogmessage _parent, uint ErrorReactionPointer)
                {
                    _NamePointer = 0;
                    _NameLength = 0;
                    _Name = null;
                    _HelpPointer = 0;
                    _HelpLength = 0;
                    _Help = null;
                    this.parent = _parent;
                    MemoryArea ErrorReactionArea = new MemoryArea(ErrorReactionPointer, (uint)(ErrorReaction.SizeErrorReaction), parent.device);
                    ErrorReactionArea.ReadCompleted += new EventHandler(ErrorReactionReadCompleted);
                    ErrorReactionArea.ReadError += new EventHandler(ErrorReactionReadError);
                    parent.ParaInterface.TransferListAddMemoryAreaOnce(ErrorReactionArea);
                }

                /// <summary>
                /// Placeholder reaction, complete at once; used when a definition could not be
                /// read.
                /// </summary>
                public ErrorReaction(DeviceEntryLogmessage _parent)
                {
                    _NamePointer = 0;
                    _NameLength = 0;
                    _HelpPointer = 0;
                    _HelpLength = 0;
                    this.parent = _parent;
                    _Name = "Error on Read from Device";
                    _Help = "Error on Read from Device";
                }

                /// <summary>
                /// Starts with the placeholder texts, which parsing replaces with cached strings,
                /// or for uncached addresses leaves until the queued reads complete.
                /// </summary>
                public ErrorReaction(byte[] Data, int start, DeviceEntryLogmessage DevEntry)
                {
                    _NamePointer = 0;
                    _NameLength = 0;
                    _HelpPointer = 0;
                    _HelpLength = 0;
                    this.parent = DevEntry;
                    _Name = "Error on Read from Device";
                    _Help = "Error on Read from Device";
                    parseErrorReaction(Data, start);
                }

                public void ErrorReactionReadCompleted(object sender, EventArgs e)
                {
                    if (sender.GetType() != typeof(MemoryArea))
                        return;
                    MemoryArea ActionedMemArea = (MemoryArea)sender;

                    parseErrorReaction(ActionedMemArea.Data, 0);
                    if (this.IsComplete && this.ReactionIsCompleted != null)
                    {
                        this.ReactionIsCompleted.Invoke(this, null);
                    }
                }

                public void ErrorReactionReadError(object sender, EventArgs e)
                {
                    if (sender.GetType() != typeof(MemoryArea))
                        return;
                    MemoryArea ActionedMemArea = (MemoryArea)sender;

                    _NamePointer = 1;
                    _NameLength = 1;
                    _HelpPointer = 1;
                    _HelpLength = 1;
                    _Name = "Error: Cannot read Error-Reaction from Device on Address 0x" + ActionedMemArea.MemoryAddress.ToString("x8"); ;
                    _Help = "Error: Cannot read Error-Reaction from Device on Address 0x" + ActionedMemArea.MemoryAddress.ToString("x8"); ;
                }

                public void parseErrorReaction(byte[] Data, int start)
                {
                    if (Data.Length - start < SizeErrorReaction)
                    {
                        return;
                    }

                    // Offsets start at 4, skipping the first word of the record.
                    _NamePointer = BitConverter.ToUInt32(Data, start + 4);
                    _NameLength = BitConverter.ToUInt32(Data, start + 8);
                    _HelpPointer = BitConverter.ToUInt32(Data, start + 12);
                    _HelpLength = BitConverter.ToUInt32(Data, start + 16);

                    if (parent.knownMessageStrings.ContainsKey(_NamePointer) == false)
                    {
                        MemoryArea StringData = new MemoryArea(_NamePointer, _NameLength, parent.device);
                        StringData.ReadCompleted += new EventHandler(StringsReadCompleted);
                        StringData.ReadError += new EventHandler(StringsReadError);
                        parent.ParaInterface.TransferListAddMemoryAreaOnce(StringData);
                    }
                    else
                    {
                        _Name = parent.knownMessageStrings[_NamePointer];
                    }

                    if (parent.knownMessageStrings.ContainsKey(_HelpPointer) == false)
                    {
                        MemoryArea StringData = new MemoryArea(_HelpPointer, _HelpLength, parent.device);
                        StringData.ReadCompleted += new EventHandler(StringsReadCompleted);
                        StringData.ReadError += new EventHandler(StringsReadError);
                        parent.ParaInterface.TransferListAddMemoryAreaOnce(StringData);
                    }
                    else
                    {
                        _Help = parent.knownMessageStrings[_HelpPointer];
                    }
                }

                /// <summary>
                /// Assigns the text by address and raises ReactionIsCompleted once both texts are
                /// there.
                /// </summary>
                public void StringsReadCompleted(object sender, EventArgs e)
                {
                    if (sender.GetType() != typeof(MemoryArea))
                        return;
                    MemoryArea ActionedMemArea = (MemoryArea)sender;
                    string meldung = System.Text.Encoding.Default.GetString(ActionedMemArea.Data);
                    if (parent.knownMessageStrings.ContainsKey(ActionedMemArea.MemoryAddress) == false)
                    {
                        parent.knownMessageStrings.Add(ActionedMemArea.MemoryAddress, meldung);
                    }
                    if (ActionedMemArea.MemoryAddress == _NamePointer)
                    {
                        _Name = meldung;
                    }
                    else if (ActionedMemArea.MemoryAddress == _HelpPointer)
                    {
                        _Help = meldung;
                    }
                    if (this.IsComplete && this.ReactionIsCompleted != null)
                    {
                        this.ReactionIsCompleted.Invoke(this, null);
                    }
                }

                public void StringsReadError(object sender, EventArgs e)
                {
                    if (sender.GetType() != typeof(MemoryArea))
                        return;
                    MemoryArea ActionedMemArea = (MemoryArea)sender;
                    string meldung = "Error: Cannot read String from Device at Address " + ActionedMemArea.MemoryAddress;
                    if (parent.knownMessageStrings.ContainsKey(ActionedMemArea.MemoryAddress) == false)
                    {
                        parent.knownMessageStrings.Add(ActionedMemArea.MemoryAddress, meldung);
                    }
                    if (ActionedMemArea.MemoryAddress == _NamePointer)
                    {
                        _Name = meldung;
                    }
                    else if (ActionedMemArea.MemoryAddress == _HelpPointer)
                    {
                        _Help = meldung;
                    }
                }

                public void FillRow(ref object[] row)
                {
                    row[(int)LogColums.ErrorReaction] = this;
                }

                public override string ToString()
                {
                    return _Name;
                }

                public string Helptext { get => _Help; }
            }

            /// <summary>
            /// An error of the memory-buffer kind, built from a 32-byte error memory entry or from
            /// an error record in the message buffer. It points to a shared definition and source;
            /// IsComplete waits for both and, if the definition expects data, for the data read.
            /// Equality uses a sum of pointers and stack position plus the first timestamp, so the
            /// same error read again is recognised.
            /// </summary>
            public class LogLineError : LogLine
            {
                uint _ErrorPointer;
                uint _SourcePointer;
                TimeStamp _TSFirst;
                TimeStamp _TSLast;
                uint _Counter;
                uint _DataPointer;
                public ErrorDefinition _ErrorDefinition;
                ErrorSource _ErrorSource;
                uint _StackPosition;
                bool _IsPending;
                byte[] _Data;
                bool _DataError;
                public DeviceEntryLogmessage parent;
                bool UpdateDataRequested;

                public event EventHandler ErrorValuesChanged;

                public static int SizeErrorEntry { get => (8 * 4); }

                /// <summary>
                /// Error memory entry: definition pointer, source pointer, first and last timestamp
                /// (8 bytes each), counter and data pointer. A zero definition pointer marks an
                /// empty slot and leaves the entry invalid.
                /// </summary>
                public LogLineError(byte[] Data, int start, DeviceEntryLogmessage _parent, uint StackPosition)
                {
                    this.parent = _parent;
                    Row = null;
                    _Data = null;
                    _DataError = false;
                    UpdateDataRequested = false;

                    if (Data != null && Data.Length - start >= LogLineError.SizeErrorEntry)
                    {
                        _ErrorPointer = BitConverter.ToUInt32(Data, start);
                        if (_ErrorPointer != 0)
                        {
                            _SourcePointer = BitConverter.ToUInt32(Data, start + 4);
                            _TSFirst = new TimeStamp(Data, start + 8);
                            _TSLast = new TimeStamp(Data, start + 16);
                            _Counter = BitConverter.ToUInt32(Data, start + 24);
                            _DataPointer = BitConverter.ToUInt32(Data, start + 28);
                            _StackPosition = StackPosition;

                            if (parent.knownErrorDefinitions.ContainsKey(_ErrorPointer))
                            {
                                _ErrorDefinition = parent.knownErrorDefinitions[_ErrorPointer];
                                _ErrorDefinition.AddParent(this);
                                // A known definition already holds DataCount, so this entry's data
                                // read is queued here; an unknown one is created below and reads
                                // the data for all its users after parsing.
                                if (_ErrorDefinition.DataCount > 0)
                                {
                                    MemoryArea DataArea = new MemoryArea(DataPointer, (uint)_ErrorDefinition.DataCount * 4, parent.device);
                                    DataArea.ReadCompleted += new EventHandler(DataReadCompleted);
                                    DataArea.ReadError += new EventHandler(DataReadError);
                                    parent.ParaInterface.TransferListAddMemoryAreaOnce(DataArea);

                                }
                            }
                            else
                            {
                                _ErrorDefinition = new ErrorDefinition(this, _ErrorPointer, parent);
                                parent.knownErrorDefinitions.Add(_ErrorPointer, _ErrorDefinition);
                            }

                            // Sources are cached the same way; a new one reads its record and then
                            // its file name.
                            if (parent.knownErrorSources.ContainsKey(_SourcePointer))
                            {
                                _ErrorSource = parent.knownErrorSources[_SourcePointer];
                            }
                            else
                            {
                                _ErrorSource = new ErrorSource(parent, _SourcePointer);
                                parent.knownErrorSources.Add(_SourcePointer, _ErrorSource);
                            }
                        }
                        else
                        {
                            _SourcePointer = 0;
                            _TSFirst = null;
                            _TSLast = null;
                            _Counter = 0;
                            _DataPointer = 0;
                            _ErrorDefinition = null;
                            _StackPosition = 0;
                        }
                    }
                }

                /// <summary>
                /// Error record from the message buffer: word 1 definition pointer, word 2 source
                /// pointer, words 3 and 4 the first timestamp, header byte 1 the stack position.
                /// The entry starts pending and is resolved only from the caches; with an uncached
                /// definition it stays invalid.
                /// </summary>
                public LogLineError(uint[] Data, byte[] ErrorData, DeviceEntryLogmessage _parent)
                {
                    this.parent = _parent;
                    _SourcePointer = 0;
                    _TSFirst = null;
                    _TSLast = null;
                    _Counter = 0;
                    _DataPointer = 0;
                    _ErrorPointer = 0;
                    _ErrorDefinition = null;
                    _StackPosition = 0;
                    Row = null;
                    _Data = null;
                    _DataError = false;
                    UpdateDataRequested = false;

                    if (Data != null)
                    {
                        _ErrorPointer = Data[1];
                        _SourcePointer = Data[2];
                        byte[] header = BitConverter.GetBytes(Data[0]);
                        // The stack position also goes into the timestamp, so equal times sort by
                        // it.
                        _TSFirst = new TimeStamp(Data[3], Data[4], (uint)header[1]);
                        _StackPosition = header[1];
                        // Now, new errors are pending
                        _IsPending = true;

                        if (parent.knownErrorDefinitions.ContainsKey(_ErrorPointer))
                        {
                            _ErrorDefinition = parent.knownErrorDefinitions[_ErrorPointer];
                            _ErrorDefinition.AddParent(this);

                            // Extra words copied from the buffer record serve as data, so no read
                            // is needed.
                            if (_ErrorDefinition.DataCount > 0)
                            {
                                // Data is appended to the memory area
                                _Data = ErrorData;
                            }
                        }

                        if (parent.knownErrorSources.ContainsKey(_SourcePointer))
                        {
                            _ErrorSource = parent.knownErrorSources[_SourcePointer];
                        }
                    }
                }

                /// <summary>
                /// Stores the data read for this error; IsComplete and Errortext use it.
                /// </summary>
                public void DataReadCompleted(object sender, EventArgs e)
                {
                    if (sender.GetType() != typeof(MemoryArea))
                        return;
                    MemoryArea ActionedMemArea = (MemoryArea)sender;
                    _Data = ActionedMemArea.Data;
                }

                /// <summary>
                /// Marks the data as failed so IsComplete does not wait for it.
                /// </summary>
                public void DataReadError(object sender, EventArgs e)
                {
                    if (sender.GetType() != typeof(MemoryArea))
                        return;
                    MemoryArea ActionedMemArea = (MemoryArea)sender;
                    _Data = null;
                    _DataError = true;
                }

                /// <summary>
                /// Result of the re-read started by UpdateError. A different array instance counts
                /// as new data and sets a flag that the next UpdateError reports as a change.
                /// </summary>
                public void DataUpdateCompleted(object sender, EventArgs e)
                {
                    if (sender.GetType() != typeof(MemoryArea))
                        return;
                    MemoryArea ActionedMemArea = (MemoryArea)sender;
                    if (this._Data != ActionedMemArea.Data)
                    {
                        this._Data = ActionedMemArea.Data;
                        this.UpdateDataRequested = true;
                    }
                }

                /// <summary>
                /// The Errorobject has all necessesary data to show the error
                /// WARNING: The object can be completed without all necessary data to display it correct.
                /// </summary>
                /// <returns></returns>
                public bool IsValid { get => (_ErrorDefinition != null); }

                /// <summary>
                /// The Error is complete, and all necessary data is obtained.
                /// </summary>
                /// <returns></returns>
                public bool IsComplete
                {
                    get
                    {
                        if (_ErrorDefinition == null)
                        {
                            return false;
                        }

                        if (_ErrorSource == null)
                        {
                            return false;
                        }

                        if (_ErrorDefinition.DataCount > 0)
                        {
                            return _ErrorDefinition.IsComplete && _ErrorSource.IsComplete && (_Data != null || _DataError == true);
                        }
                        else
                        {
                            return _ErrorDefinition.IsComplete && _ErrorSource.IsComplete;
                        }
                    }
                }

                /// <summary>
                /// An incomplete error yields only a note in Text. A complete one puts itself in
                /// the Device cell, which dataGridView1_SelectionChanged uses to show its
                /// description, and fills the definition, source and reaction columns through their
                /// FillRow methods.
                /// </summary>
                public override object[] GetRow()
                {
                    var Row = new object[Enum.GetNames(typeof(LogColums)).Length];

                    if (!IsComplete)
                    {
                        // Error not complete
                        Row[(int)LogColums.Text] = "Error not complete";
                    }
                    else
                    {
                        Row[(int)LogColums.Device] = (this);
                        if (parent.device != null)
                        {
                            Row[(int)LogColums.DeviceID] = parent.device.Adress.ToString();
                            Row[(int)LogColums.GUID] = parent;
                        }
                        else
                        {
                            Row[(int)LogColums.DeviceID] = "";
                            Row[(int)LogColums.GUID] = null;
                        }

                        // Time adds the clock offset to the first timestamp, with stack position
                        // 0.
                        Row[(int)LogColums.Time] = new TimeStamp(this._TSFirst.GetSeconds, this._TSFirst.GetNanoseconds, parent.TimeOffset, 0); // Time = Timestamp
                        this._ErrorDefinition.FillRow(ref Row);
                        Row[(int)LogColums.Text] = this.Errortext;
                        this._ErrorSource.FillRow(ref Row);
                        Row[(int)LogColums.Timestamp_s] = this._TSFirst.GetSeconds;
                        Row[(int)LogColums.Timestamp_ns] = this._TSFirst.GetNanoseconds.ToString("D9");
                        Row[(int)LogColums.TimestampUTC] = this._TSFirst;
                        if (this.TSLast != null)
                        {
                            Row[(int)LogColums.Timestamp_last_ns] = this.TSLast.GetNanoseconds.ToString("D9");
                            Row[(int)LogColums.Timestamp_last_s] = this.TSLast.GetSeconds;
                            Row[(int)LogColums.Timestamp_last_UTC] = this.TSLast;
                        }
                        else
                        {
                            Row[(int)LogColums.Timestamp_last_ns] = "";
                            Row[(int)LogColums.Timestamp_last_s] = "";
                            Row[(int)LogColums.Timestamp_last_UTC] = "";
                        }
                        // A zero counter shows as an empty cell.
                        if (this._Counter == 0)
                        {
                            Row[(int)LogColums.ErrorsCount] = "";
                        }
                        else
                        {
                            Row[(int)LogColums.ErrorsCount] = this._Counter;
                        }

                        Row[(int)LogColums.StackPosition] = _StackPosition;
                        if (this._IsPending)
                        {
                            Row[(int)LogColums.State] = LogentryStates.ErrorPending;
                        }
                        else
                        {
                            Row[(int)LogColums.State] = LogentryStates.ErrorNotPending;
                        }
                    }
                    return Row;
                }

                /// <summary>
                /// CSV text in the column order of SaveToCSV's header; the state field is written
                /// as ErrorPending.
                /// </summary>
                public string ExportText()
                {
                    String text = "";
                    if (parent.device != null)
                    {
                        text += GetName(parent.device) + "; " +
                                parent.device.Adress.ToString();
                    }
                    else
                    {
                        text += "; ";
                    }

                    TimeStamp _time = new TimeStamp(this._TSFirst.GetSeconds, this._TSFirst.GetNanoseconds, parent.TimeOffset, 0); // Time = Timestamp

                    text += "; " + _time.ToString();
                    text += "; " + this._ErrorDefinition.ErrorID.ToString();
                    text += "; " + Errortext;
                    text += "; " + this._ErrorSource.ToString();
                    text += "; " + this._ErrorSource.Line.ToString();
                    text += "; " + this._TSFirst.GetSeconds.ToString();
                    text += "; " + this._TSFirst.GetNanoseconds.ToString("D9").ToString();
                    text += "; " + this._StackPosition.ToString();
                    text += "; " + this._TSFirst.ToString();
                    text += "; " + parent.ToString();

                    if (this.TSLast != null)
                    {
                        text += "; " + this.TSLast.GetSeconds.ToString();
                        text += "; " + this.TSLast.GetNanoseconds.ToString("D9").ToString();
                        text += "; " + this.TSLast.ToString();
                    }
                    else
                    {
                        text += "; ";
                        text += "; ";
                        text += "; ";
                    }
                    text += "; " + this._Counter.ToString();
                    text += "; " + LogentryStates.ErrorPending.ToString();
                    return text;
                }

                public override string ToString()
                {
                    if (parent.device != null)
                    {
                        return GetName(parent.device);
                    }
                    return "unbek.";
                }

                /// <summary>
                /// Error text with data placeholders filled. Data must be exactly DataCount*4
                /// bytes, otherwise the raw text gets a note. Example: DataCount 2 needs 8 bytes.
                /// </summary>
                public string Errortext
                {
                    get
                    {
                        if (_ErrorDefinition == null)
                        {
                            return "Undefined Error";
                        }
                        else if (_ErrorDefinition.DataCount == 0)
                        {
                            return _ErrorDefinition.ToString();
                        }
                        else if (Data == null || Data.Length != _ErrorDefinition.DataCount * 4)
                        {
                            //wrong Data-Length
                            return _ErrorDefinition.ToString() + "(Data not complete)";
                        }
                        else
                        {
                            return DeviceEntryLogmessage.FormatMessageWithData(_ErrorDefinition.ToString(), Data);
                        }
                    }
                }

                /// <summary>
                /// Help text split at DOC_ tokens, with the text parts from index 2 on formatted
                /// with this error's data; each part starts again at the first data word.
                /// HelptextArray returns a new array on each call, so the definition's own text
                /// stays unchanged.
                /// </summary>
                public string[] Helptext
                {
                    get
                    {
                        if (_ErrorDefinition == null)
                        {
                            return new string[] { "DOC_E", "Undefined Error" };
                        }
                        if (_ErrorDefinition.DataCount == 0)
                        {
                            return _ErrorDefinition.HelptextArray;
                        }
                        var helptext = _ErrorDefinition.HelptextArray;
                        if (Data == null || Data.Length != _ErrorDefinition.DataCount * 4)
                        {
                            return helptext; //wrong Data-Length
                        }

                        //formatted String
                        for (var i = 2; i < helptext.Length; i += 2)
                        {
                            helptext[i] = DeviceEntryLogmessage.FormatMessageWithData(helptext[i], Data);
                        }
                        return helptext;
                    }
                }

                public string ErrorID
                {
                    get
                    {
                        if (_ErrorDefinition == null)
                        {
                            return "Undefined Error";
                        }
                        else
                        {
                            return _ErrorDefinition.ErrorID.ToString();
                        }
                    }
                }

                public string TimestampFirst
                {
                    get
                    {
                        if (_TSFirst != null)
                        {
                            return _TSFirst.ToStringNanoseconds();
                        }
                        else
                        {
                            return "unknown Timestamp";
                        }
                    }
                }

                public string TimestampLast
                {
                    get
                    {
                        if (TSLast != null)
                        {
                            return TSLast.ToStringNanoseconds();
                        }
                        else
                        {
                            return "unknown Timestamp";
                        }
                    }
                }

                public TimeStamp TSLast { get => _TSLast; }

                public uint Counter { get => _Counter; }

                public string SourceFile
                {
                    get
                    {
                        if (_ErrorSource != null)
                        {
                            return _ErrorSource.File;
                        }
                        else
                        {
                            return "unknown Filename";
                        }
                    }
                }

                public string SourceLine
                {
                    get
                    {
                        if (_ErrorSource != null)
                        {
                            return _ErrorSource.Line;
                        }
                        else
                        {
                            return "unknown Linenumber";
                        }
                    }
                }

                public uint StackPosition { get => this._StackPosition; }

                public uint DataPointer { get => this._DataPointer; }

                public uint ErrorPointer { get => this._ErrorPointer; }

                public byte[] Data { get => this._Data; }

                public bool IsPending { get => _IsPending; }

                private delegate bool UpdateError_Delegate(LogLineError E, uint pending);

                /// <summary>
                /// Takes counter, last timestamp and pending state from E into this error and
                /// returns true if any changed, raising ErrorValuesChanged. It runs on the UI
                /// thread because it writes grid cells. Pending comes from bit StackPosition of the
                /// mask: mask 0b0100 makes the error at position 2 pending and clears it for the
                /// others.
                /// </summary>
                public bool UpdateError(LogLineError E, uint pending)
                {
                    UpdateError_Delegate updateErrorDelegatge = new UpdateError_Delegate(UpdateError);
                    if (parent.parentLogfenster.dataGridView1.InvokeRequired)
                    {
                        return (bool)(parent.parentLogfenster.dataGridView1.Invoke(updateErrorDelegatge, new object[] { E, pending }));
                    }
                    // Errors of a device on a log file interface are never updated.
                    if (parent.device.PInterfaceHandler.GetType() == typeof(LogFileParaInterface))
                        return false;
                    bool changedError = false;
                    if (E.Counter != this.Counter)
                    {
                        this._Counter = E.Counter;
                        if (Row != null)
                        {
                            Row.Cells[(int)LogColums.ErrorsCount].Value = this._Counter.ToString();
                        }
                        changedError = true;
                    }

                    // Last timestamps are compared as formatted text with nanoseconds, not as
                    // object references.
                    if (E.TimestampLast != this.TimestampLast)
                    {
                        this._TSLast = E.TSLast;
                        if (Row != null)
                        {
                            Row.Cells[(int)LogColums.Timestamp_last_ns].Value = this._TSLast.GetNanoseconds.ToString("D9");
                            Row.Cells[(int)LogColums.Timestamp_last_s].Value = this._TSLast.GetSeconds;
                            Row.Cells[(int)LogColums.Timestamp_last_UTC].Value = this._TSLast;
                        }

                        // A new last time also re-reads the data words; the answer arrives in
                        // DataUpdateCompleted.
                        if (_ErrorDefinition.DataCount > 0)
                        {
                            // Retrieve data again
                            MemoryArea DataArea = new MemoryArea(DataPointer, (uint)_ErrorDefinition.DataCount * 4, parent.device);
                            DataArea.ReadCompleted += new EventHandler(DataUpdateCompleted);
                            parent.ParaInterface.TransferListAddMemoryAreaOnce(DataArea);
                        }
                        changedError = true;
                    }

                    // Data replaced by DataUpdateCompleted since the last call counts as a change
                    // once.
                    if (UpdateDataRequested == true)
                    {
                        UpdateDataRequested = false;
                        changedError = true;
                    }

                    // The shift count is an int, which C# masks to five bits, so stack positions 0
                    // to 31 map to bits 0 to 31.
                    if ((pending & (1 << (int)_StackPosition)) > 0)
                    {
                        if (_IsPending == false)
                        {
                            UpdatePending(true);
                            changedError = true;
                        }
                    }
                    else
                    {
                        if (_IsPending == true)
                        {
                            UpdatePending(false);
                            changedError = true;
                        }
                    }

                    if (changedError && this.ErrorValuesChanged != null)
                    {
                        this.ErrorValuesChanged.Invoke(this, null);
                    }

                    return changedError;
                }

                /// <summary>
                /// Used for ErrorReset records; sets the last timestamp and updates the live cells
                /// if the row exists.
                /// </summary>
                public void UpdateTSLast(TimeStamp TS)
                {
                    this._TSLast = TS;
                    if (Row != null)
                    {
                        Row.Cells[(int)LogColums.Timestamp_last_ns].Value = this._TSLast.GetNanoseconds.ToString("D9");
                        Row.Cells[(int)LogColums.Timestamp_last_s].Value = this._TSLast.GetSeconds;
                        Row.Cells[(int)LogColums.Timestamp_last_UTC].Value = this._TSLast;
                    }
                }

                public void UpdateCount(uint counter)
                {
                    this._Counter = counter;
                    if (Row != null)
                    {
                        Row.Cells[(int)LogColums.ErrorsCount].Value = this._Counter.ToString();
                    }
                }

                /// <summary>
                /// Without a grid row only the field changes. With one, the State cell and the
                /// row's visibility follow, using the device's filter flags: pending rows need
                /// showErrors, not-pending rows also showNotPendingErrors. Setting the same state
                /// again changes nothing.
                /// </summary>
                public void UpdatePending(bool pending)
                {
                    if (Row == null)
                    {
                        this._IsPending = pending;
                    }
                    else
                    {
                        if ((pending == true) && (this._IsPending == false))
                        {
                            this._IsPending = true;
                            Row.Cells[(int)LogColums.State].Value = LogentryStates.ErrorPending;
                            Row.Visible = ((DeviceEntry)Row.Cells[(int)LogColums.GUID].Value).showErrors;
                        }
                        else if ((pending == false) && (this._IsPending == true))
                        {
                            this._IsPending = false;
                            Row.Cells[(int)LogColums.State].Value = LogentryStates.ErrorNotPending;
                            Row.Visible = ((DeviceEntry)Row.Cells[(int)LogColums.GUID].Value).showErrors && ((DeviceEntry)Row.Cells[(int)LogColums.GUID].Value).showNotPendingErrors;
                        }
                    }
                }

                /// <summary>
                /// Sum of the four identifying values; the uint sum may wrap, which only affects
                /// the hash. Equals also compares the first timestamp text.
                /// </summary>
                public override int GetHashCode()
                {
                    return (_ErrorPointer + _SourcePointer + _DataPointer + _StackPosition).GetHashCode();
                }

                public bool Equals(LogLineError other)
                {
                    if (other == null)
                        return false;
                    return (GetHashCode() == other.GetHashCode() && TimestampFirst == other.TimestampFirst);
                }

                public override bool Equals(object obj)
                {
                    var objAsLogLine = obj as LogLineError;
                    return objAsLogLine != null && Equals(objAsLogLine);
                }
            }
        }
        #endregion

        /// <summary>
        /// Point in time as nanoseconds since 2020-01-01, the epoch DateTime uses, plus a stack
        /// position that orders entries with equal time. Example: 10 s and 500 ns give 10 000 000
        /// 500. CompareTo orders by nanoseconds, then by stack position.
        /// </summary>
        public class TimeStamp : IComparable, IFormattable
        {
            public readonly long NanoSeconds;
            public readonly uint StackPosition;

            public TimeStamp(uint Sec, uint NanoSec, uint StackPos)
            {
                // Seconds are widened to long before multiplying, so large second counts do not
                // overflow 32 bits.
                NanoSeconds = Convert.ToInt64(Sec) * 1000000000 + NanoSec;
                StackPosition = StackPos;
            }

            public TimeStamp(uint Sec, uint NanoSec, TimeSpan Offset, uint StackPos)
            {
                // The clock offset is added in nanoseconds: an offset of 5 s adds 5 000 000 000.
                NanoSeconds = Convert.ToInt64(Sec) * 1000000000 + NanoSec + Convert.ToInt64(Offset.TotalMilliseconds * 1e6);
                StackPosition = StackPos;
            }

            /// <summary>
            /// Converts a DateTime to the same epoch; earlier dates give negative values.
            /// </summary>
            public TimeStamp(DateTime DateTime, uint StackPos)
            {
                TimeSpan TimeDiff = DateTime - new System.DateTime(2020, 1, 1, 0, 0, 0, 0);
                NanoSeconds = Convert.ToInt64(TimeDiff.TotalMilliseconds * 1e6);
                StackPosition = StackPos;
            }

            /// <summary>
            /// Eight bytes: seconds, then nanoseconds.
            /// </summary>
            public TimeStamp(byte[] Data, int start)
            {
                UInt32 Sec = BitConverter.ToUInt32(Data, start);
                UInt32 NanoSec = BitConverter.ToUInt32(Data, start + 4);
                NanoSeconds = Convert.ToInt64(Sec) * 1000000000 + NanoSec;
                StackPosition = 0;
            }

            public DateTime DateTime
            {
                get
                {
                    System.DateTime date = new System.DateTime(2020, 1, 1, 0, 0, 0, 0);
                    // Whole milliseconds only; integer division drops the rest.
                    return date.AddMilliseconds((double)(NanoSeconds / 1000000L));
                }
            }

            public override string ToString()
            {
                return DateTime.ToString();
            }

            public string ToString(string format)
            {
                return DateTime.ToString(format);
            }

            public string ToString(string format, IFormatProvider formatProvider)
            {
                return DateTime.ToString(format, formatProvider);
            }

            /// <summary>
            /// Used where times must match exactly, such as LogLineError.Equals and UpdateError,
            /// since ToString alone shows only the DateTime text.
            /// </summary>
            public string ToStringNanoseconds()
            {
                return ToString() + "," + (NanoSeconds % 1000000000).ToString("D9");
            }

            /// <summary>
            /// Expects another TimeStamp; the cast fails for other types.
            /// </summary>
            public int CompareTo(object Other)
            {
                TimeStamp Ots = (TimeStamp)Other;
                if (this.NanoSeconds > Ots.NanoSeconds)
                {
                    return 1;
                }

                if (this.NanoSeconds < Ots.NanoSeconds)
                {
                    return -1;
                }

                // Equal times: the stack position decides, which keeps buffer or table order.
                if (StackPosition > Ots.StackPosition)
                {
                    return 1;
                }

                if (StackPosition < Ots.StackPosition)
                {
                    return -1;
                }

                else
                {
                    return 0;
                }
            }

            /// <summary>
            /// Splits the value back into whole seconds and the nanosecond remainder.
            /// </summary>
            public uint GetSeconds { get => Convert.ToUInt32(NanoSeconds / 1000000000); }

            public uint GetNanoseconds { get => Convert.ToUInt32(NanoSeconds % 1000000000); }
        }

        /// <summary>
        /// Cell indices of dataGridView1. data_grid_ueberschriften_erstellen adds the columns in
        /// exactly this order and GetRow sizes its arrays by the member count, so the values must
        /// stay contiguous from 0.
        /// </summary>
        private enum LogColums
        {
            Device = 0,
            DeviceID = 1,
            Time = 2,
            ErrorID = 3,
            SubID = 4,
            Text = 5,
            Comment = 6,
            SourceFile = 7,
            Line = 8,
            Severity = 9,
            Timestamp_s = 10,
            Timestamp_ns = 11,
            StackPosition = 12,
            TimestampUTC = 13,
            TimeDifference = 14,
            GUID = 15,
            Timestamp_last_s = 16,
            Timestamp_last_ns = 17,
            Timestamp_last_UTC = 18,
            ErrorsCount = 19,
            ErrorReaction = 20,
            State = 21,
        }

        /// <summary>
        /// Stored in the hidden State column. dataGridView1_RowPrePaint colours rows by it,
        /// NachrichtFiltern decides visibility by it, and ParaInterface_DeviceLost switches a lost
        /// device's rows to the Inactive variants.
        /// </summary>
        private enum LogentryStates
        {
            ErrorPending = 0,
            ErrorPendingInactive = 1,
            ErrorNotPending = 2,
            ErrorNotPendingInactive = 3,
            Message = 4,
            MessageInactive = 5,
            DebugMessage = 6,
            DebugMessageInactive = 7,
        }

        /// <summary>
        /// Signature shared by the interface event handlers so they can re-invoke themselves on the
        /// UI thread.
        /// </summary>
        private delegate void ParaInterface_Event_Delegate(object sender, EventArgs arg);

        #region Member-Variables
        /// <summary>
        /// Interface whose devices and events feed this window.
        /// </summary>
        public TALTEDEXParaInterface ParaInterface;
        /// <summary>
        /// Every device entry, live or loaded from a file; all are polled on each background read.
        /// </summary>
        List<DeviceEntry> LogDevices;
        /// <summary>
        /// Lines waiting for the grid. Producers may run on other threads and add under lock;
        /// timer1_Tick removes them on the UI thread.
        /// </summary>
        List<LogLine> newLines;
        /// <summary>
        /// How timer1_Tick scrolls after adding rows: not at all, to the top or to the bottom.
        /// </summary>
        private enum ScrollPos
        {
            Manual = 0,
            AutoUp = 1,
            AutoDown = 2,
        }

        /// <summary>
        /// False while the constructor sets up the window, so TrackWindowState does not store
        /// intermediate bounds.
        /// </summary>
        private bool windowInitialized = false;
        public ErrorDescription ErrDescription;
        /// <summary>
        /// Full path of the CSV file every logged line is appended to; also the lock object for
        /// writing it.
        /// </summary>
        string automatic_save_data_filename;

        public event EventHandler LabNotification;
        #endregion

        #region MemberFunctions
        /// <summary>
        /// Order matters: position and size are restored before windowInitialized is set, the grid
        /// columns exist before automatic_save_init writes their names as CSV header, and the
        /// Filter menu items are set before any device entry copies them. Row 0 of the device list
        /// is the all-devices row the filter code relies on. Existing devices are added, then the
        /// timer starts draining lines.
        /// </summary>
        public Logfenster(TALTEDEXParaInterface PInterface, EventHandler LabNotificationHandler)
        {
            InitializeComponent();

            // show Window on last used Monitor
            if (Properties.Settings.Default.WindowPosition != Rectangle.Empty &&
                IsVisibleOnAnyScreen(Properties.Settings.Default.WindowPosition))
            {
                StartPosition = FormStartPosition.Manual;
                DesktopBounds = Properties.Settings.Default.WindowPosition;
                WindowState = Properties.Settings.Default.WindowState;
            }
            else
            {
                // Saved bounds that overlap no screen: let Windows place the window, keeping only
                // the saved size.
                this.StartPosition = FormStartPosition.WindowsDefaultLocation;
                this.WindowState = FormWindowState.Normal;
                if (Properties.Settings.Default.WindowPosition != Rectangle.Empty)
                {
                    this.Size = Properties.Settings.Default.WindowPosition.Size;
                }
            }

            windowInitialized = true;

            LabNotification = LabNotificationHandler;
            LogDevices = new List<DeviceEntry>();
            // Splitter positions come from settings saved when the window last closed.
            this.splitContainer1.SplitterDistance = Properties.Settings.Default.splitDistance;
            this.splitContainer2.SplitterDistance = Properties.Settings.Default.splitDistance2;
            this.ShowOldToolStripMenuItem.Checked = Properties.Settings.Default.ShowOldErrors;
            this.ShowDebugMessagesToolStripMenuItem.Checked = Properties.Settings.Default.ShowDebugMessages;
            new DataGridViewColumnSelector(this.dataGridView1);
            this.ErrDescription = new ErrorDescription(this, LabNotification);
            this.ParaInterface = PInterface;
            data_grid_ueberschriften_erstellen();
            automatic_save_init();

            this.ParaInterface.DeviceFound += this.ParaInterface_DeviceFound;
            this.ParaInterface.DeviceLost += this.ParaInterface_DeviceLost;
            this.ParaInterface.DeviceReconnect += this.ParaInterface_DeviceReconnect;
            ParaInterface.ReadParameterListDone += ParaInterface_BackgroundReadDone;
            ParaInterface.OfflineDevicesRemoved += ParaInterface_OfflineRemoved;
            // One checkable menu item per column with a header; the hidden GUID and State columns
            // get none. Tag holds the column index for Item_CheckedChanged.
            foreach (DataGridViewColumn column in this.dataGridView1.Columns)
            {
                if (column.HeaderText != "")
                {
                    System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem();
                    item.Size = new System.Drawing.Size(122, 22);
                    item.CheckOnClick = true;
                    item.Checked = column.Visible;
                    item.Text = column.HeaderText;
                    item.Tag = column.Index;
                    item.CheckedChanged += Item_CheckedChanged;
                    ColumnsToolStripMenuItem.DropDownItems.Add(item);
                }
            }

            this.newLines = new List<LogLine>();

            // Row 0 aggregates all devices: its check cells hold 1, 0 or 2 for mixed, and its last
            // cell is null, so code checking for a DeviceEntry skips it.
            this.dataGridView2.Rows.Add("all Devices", Properties.Settings.Default.ShowErrors, 0,
                Properties.Settings.Default.ShowMessages, 0, null);
            this.dataGridView2.Columns[(int)DataGridView2Columns.DeviceColumn].Width =
                Properties.Settings.Default.Breite_Devlist1;
            this.dataGridView2.Columns[(int)DataGridView2Columns.ErrorsCounterColumn].Width =
                Properties.Settings.Default.Breite_Devlist2;
            this.dataGridView2.Columns[(int)DataGridView2Columns.MessageCounterColumn].Width =
                Properties.Settings.Default.Breite_Devlist3;
            this.dataGridView2.Columns[(int)DataGridView2Columns.DevEntryColumn].Width = this.DevEntry.MinimumWidth;
            this.dataGridView2.CellContentClick += datagridView2Cell_Click;
            // Parameter 38 is read first on devices that have it; a device that throws
            // ParaInterfaceException is left out.
            foreach (Device dev in PInterface.Devices.Values)
            {
                try
                {
                    if (dev.ParameterExists(38))
                    {
                        dev.ReadFromDevice(38);
                    }
                    addToDeviceList(dev);
                }
                catch (ParaInterfaceException)
                {
                }
            }

            this.timer1.Enabled = true;
            dataGridView1.RowPrePaint += dataGridView1_RowPrePaint;
            logger.Info("LogWindow opened");
        }

        /// <summary>
        /// Shows the data error and its context, marks the cell for a ConstraintException, then
        /// ends the application in every case.
        /// </summary>
        private void DataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs anError)
        {
            MessageBox.Show("Error in Data Grid happened " + anError.Context.ToString() + anError.Exception.ToString());
            if (anError.Context == DataGridViewDataErrorContexts.Commit)
            {
                MessageBox.Show("Commit error");
            }

            if (anError.Context == DataGridViewDataErrorContexts.CurrentCellChange)
            {
                MessageBox.Show("Cell change");
            }

            if (anError.Context == DataGridViewDataErrorContexts.Parsing)
            {
                MessageBox.Show("parsing error");
            }

            if (anError.Context == DataGridViewDataErrorContexts.LeaveControl)
            {
                MessageBox.Show("leave control error");
            }

            if (anError.Exception is ConstraintException)
            {
                DataGridView view = (DataGridView)sender;
                view.Rows[anError.RowIndex].ErrorText = "an error";
                view.Rows[anError.RowIndex].Cells[anError.ColumnIndex].ErrorText = "an error";
                anError.ThrowException = false;
            }

            Application.Exit();
        }

        /// <summary>
        /// Any overlap with a screen's working area counts, so a window partly off screen is still
        /// restored where it was.
        /// </summary>
        bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.WorkingArea.IntersectsWith(rect))
                {
                    return true;
                }
            }

            return false;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            TrackWindowState();
        }

        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);
            TrackWindowState();
        }

        /// <summary>
        /// Only normal-state bounds are stored, so the restore size survives maximising and
        /// minimising.
        /// </summary>
        void TrackWindowState()
        {
            // don't record window setup
            if (!windowInitialized)
                return;
            // record current window state
            if (WindowState == FormWindowState.Normal)
                Properties.Settings.Default.WindowPosition = DesktopBounds;
        }

        private void webView2Control_CoreWebView2InitializationCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs e)
        {
            return;
        }

        /// <summary>
        /// Chooses the entry kind by the parameters present: 130 to 133 give a memory-buffer entry,
        /// otherwise 306 and 91 an indexed one; other devices only get a note. The new entry takes
        /// over the all-devices filter state and is inserted into the device list by name.
        /// </summary>
        void addToDeviceList(Device dev)
        {
            DeviceEntry newDeviceEntry;
            if (dev.ParameterExists(130) && dev.ParameterExists(131) && dev.ParameterExists(132) &&
                dev.ParameterExists(133))
            {
                newDeviceEntry = new DeviceEntryLogmessage(dev, ParaInterface, this);
                logmeldung("Device found", newDeviceEntry);
                LogDevices.Add(newDeviceEntry);
            }
            else if (dev.ParameterExists(306) && dev.ParameterExists(91))
            {
                newDeviceEntry = new DeviceEntrySysmessage(dev, ParaInterface, this);
                logmeldung("Device found", newDeviceEntry);
                // Indexed devices must also carry the expected parameter names; on a mismatch the
                // problem is logged as a line and the entry is not listed.
                if (dev.Parameters[306].Name != "ErrorCounter")
                {
                    logger.Error("Parameter Error Counter (" + 306 + ") has the wrong name");
                    logmeldung("Parameter Error Counter (" + 306 + ") has the wrong name", newDeviceEntry);
                    return;
                }

                if (dev.Parameters[91].Name != "SysMsgIndex")
                {
                    logger.Error("Parameter SysMsgCounter (" + 91 + ") has the wrong name");
                    logmeldung("Parameter SysMsgCounter (" + 91 + ") has the wrong name", newDeviceEntry);
                    return;
                }

                LogDevices.Add(newDeviceEntry);
            }
            else
            {
                // this Type of Devices don't know 
                logmeldung("not compatible Device found", null);
                return;
            }

            // 0 in the all-devices row means that filter is off for all; a mixed state (2) leaves
            // the new device showing.
            if ((int)dataGridView2.Rows[0].Cells[(int)DataGridView2Columns.ShowErrorsColumn].Value == 0)
            {
                newDeviceEntry.showErrors = false;
            }

            if ((int)dataGridView2.Rows[0].Cells[(int)DataGridView2Columns.ShowMessagesColumn].Value == 0)
            {
                newDeviceEntry.showMessages = false;
            }

            newDeviceEntry.showNotPendingErrors = ShowOldToolStripMenuItem.Checked;
            newDeviceEntry.showDebugMessages = ShowDebugMessagesToolStripMenuItem.Checked;

            // Linear insertion by name starting after row 0, so the all-devices row stays on top;
            // the entry goes before the first row whose name sorts after it.
            var insertIndex = 1;
            for (; insertIndex < this.dataGridView2.RowCount; insertIndex++)
            {
                if ((dataGridView2.Rows[insertIndex].Cells[(int)DataGridView2Columns.DeviceColumn].Value != null) &&
                    (dataGridView2.Rows[insertIndex].Cells[(int)DataGridView2Columns.DeviceColumn].Value.ToString()
                         .CompareTo(newDeviceEntry.DeviceZeile()[(int)DataGridView2Columns.DeviceColumn].ToString()) > 0))
                {
                    break;
                }
            }

            dataGridView2.Rows.Insert(insertIndex, newDeviceEntry.DeviceZeile());
        }

        /// <summary>
        /// Matches by reference, so only the Device object the entry was created with is found.
        /// </summary>
        DeviceEntry GetDevEntry(Device dev)
        {
            foreach (var entry in LogDevices)
            {
                if (entry.device == dev)
                {
                    return entry;
                }
            }

            return null;
        }

        /// <summary>
        /// Runs on the UI thread, re-invoking itself if needed. It marks the entry offline,
        /// switches the device's rows to their Inactive states with Offline as DeviceID, and
        /// removes its polled parameters; failures while logging or unregistering are ignored.
        /// </summary>
        private void ParaInterface_DeviceLost(object sender, EventArgs e)
        {
            ParaInterface_Event_Delegate paraInterface_Event_Delegate = ParaInterface_DeviceLost;
            if (this.InvokeRequired)
            {
                this.Invoke(paraInterface_Event_Delegate, new object[] { sender, e });
                return;
            }

            var args = (DeviceEventArg)e;
            try
            {
                logmeldung("Device lost", GetDevEntry(args.Device));
            }
            catch
            {
            }

            DeviceEntry devEntry = GetDevEntry(args.Device);
            if (devEntry == null)
            {
                return;
            }

            devEntry.offline = true;
            dataGridView1.SuspendLayout();
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (row.Cells[(int)LogColums.GUID].Value != null)
                {
                    // Rows are matched by DeviceId rather than by entry, so rows of every entry
                    // for this device are switched.
                    if (args.Device.DeviceId.CompareTo(((DeviceEntry)row.Cells[(int)LogColums.GUID].Value).device.DeviceId) == 0)
                    {
                        if ((LogentryStates)row.Cells[(int)LogColums.State].Value == LogentryStates.ErrorPending)
                        {
                            row.Cells[(int)LogColums.State].Value = LogentryStates.ErrorPendingInactive;
                        }
                        else if ((LogentryStates)row.Cells[(int)LogColums.State].Value == LogentryStates.ErrorNotPending)
                        {
                            row.Cells[(int)LogColums.State].Value = LogentryStates.ErrorNotPendingInactive;
                        }
                        else if ((LogentryStates)row.Cells[(int)LogColums.State].Value == LogentryStates.Message)
                        {
                            row.Cells[(int)LogColums.State].Value = LogentryStates.MessageInactive;
                        }
                        else if ((LogentryStates)row.Cells[(int)LogColums.State].Value == LogentryStates.DebugMessage)
                        {
                            row.Cells[(int)LogColums.State].Value = LogentryStates.DebugMessageInactive;
                        }

                        row.Cells[(int)LogColums.DeviceID].Value = "Offline";
                        row.Cells[(int)LogColums.Device].Value = GetName(args.Device);
                    }
                }
            }

            dataGridView1.ResumeLayout();
            try
            {
                devEntry.UpdateCyclicTransferList(false);
            }
            catch
            {
            }

            UpdateDeviceList();
        }

        /// <summary>
        /// A device that has not been initialized is first initialized with the interface's
        /// licenses; if that fails it is not added.
        /// </summary>
        private void ParaInterface_DeviceFound(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                var paraInterface_Event_Delegate = new ParaInterface_Event_Delegate(this.ParaInterface_DeviceFound);
                this.Invoke(paraInterface_Event_Delegate, new object[] { sender, e });
                return;
            }

            var args = (DeviceEventArg)e;
            if ((args.Device.isInitialized == false))
            {
                if (args.Device.DeviceInitialize(true, ParaInterface.Licenses) == false)
                {
                    Console.WriteLine("Error while initialising device");
                    return;
                }
            }

            addToDeviceList(args.Device);
        }

        /// <summary>
        /// A known device gets its polling back, a fresh clock offset and a reset for reloading
        /// errors and messages; its rows get address and name back, while their states stay
        /// Inactive. Filters are re-applied and counters refreshed. An unknown device is added as
        /// new.
        /// </summary>
        private void ParaInterface_DeviceReconnect(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                var paraInterface_Event_Delegate = new ParaInterface_Event_Delegate(this.ParaInterface_DeviceReconnect);
                this.Invoke(paraInterface_Event_Delegate, new object[] { sender, e });
                return;
            }

            var args = (DeviceEventArg)e;
            bool added = false;
            foreach (DeviceEntry devEntry in LogDevices)
            {
                if (devEntry.device == args.Device) // reconnect a known device
                {
                    added = true;
                    devEntry.offline = false;
                    devEntry.UpdateCyclicTransferList(true);
                    devEntry.CalculateTimeOffset();
                    devEntry.DeviceReloadErrorsMessages();
                    logmeldung("Device reconnected", devEntry);
                    dataGridView1.SuspendLayout();
                    foreach (DataGridViewRow row in dataGridView1.Rows)
                    {
                        if (row.Cells[(int)LogColums.GUID].Value != null)
                        {
                            if (args.Device.DeviceId.CompareTo(((DeviceEntry)row.Cells[(int)LogColums.GUID].Value).device.DeviceId) == 0)
                            {
                                row.Cells[(int)LogColums.DeviceID].Value = args.Device.Adress.ToString();
                                row.Cells[(int)LogColums.Device].Value = GetName(args.Device);
                            }
                        }
                    }

                    dataGridView1.ResumeLayout();
                    NachrichtenFiltern();
                    UpdateDeviceList();
                }
            }

            if (!added)
            {
                addToDeviceList(args.Device);
            }
        }

        /// <summary>
        /// Removes device list rows whose device is now offline, together with their log rows. The
        /// index only advances when nothing was removed, because RemoveAt shifts the next row into
        /// place.
        /// </summary>
        private void ParaInterface_OfflineRemoved(object sender, EventArgs e)
        {
            int i = 0;
            while (this.dataGridView2.Rows.Count > i)
            {
                if ((dataGridView2.Rows[i].Cells[(int)DataGridView2Columns.DevEntryColumn].Value != null) &&
                    (((DeviceEntry)dataGridView2.Rows[i].Cells[(int)DataGridView2Columns.DevEntryColumn].Value).device.ConnectionType == Device.CommInterfaceType.Offline))
                {
                    RemoveEntriesFromDevice((DeviceEntry)dataGridView2.Rows[i]
                        .Cells[(int)DataGridView2Columns.DevEntryColumn].Value);
                    dataGridView2.Rows.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            UpdateDeviceList();
        }

        /// <summary>
        /// Called after each background read cycle; polls every entry and refreshes the counters if
        /// any changed. A ParaInterfaceException drops the device named in it; other exceptions are
        /// only logged.
        /// </summary>
        private void ParaInterface_BackgroundReadDone(object sender, EventArgs e)
        {
            try
            {
                var Changed = false;
                foreach (DeviceEntry LogDev in LogDevices)
                {
                    if (Update_DataGrid(LogDev))
                    {
                        Changed = true;
                    }
                }

                if (Changed)
                {
                    UpdateDeviceList();
                }
            }
            catch (ParaInterfaceException Uebergabe)
            {
                logger.Error("Error while Background read done: ", Uebergabe);
                ParaInterface.DropDevice(Uebergabe.device);
            }
            catch (Exception Error)
            {
                logger.Error("Error while Background read done: ", Error);
            }
        }

        delegate bool UpdateDatagridDelegate(DeviceEntry devEntry);
        /// <summary>
        /// Polls one entry on the UI thread, since polling can add rows and write cells. Errors are
        /// polled before messages, and both run every time.
        /// </summary>
        bool Update_DataGrid(DeviceEntry devEntry)
        {
            bool Changed = false;

            if (dataGridView1 == null)
                return false;

            if (devEntry == null)
                return false;

            if (dataGridView1.InvokeRequired)
                return (bool)(dataGridView1.Invoke(
                    new UpdateDatagridDelegate(Update_DataGrid), new object[] { devEntry }));

            if (devEntry.UpdateErrorMessages())
            {
                Changed = true;
            }

            if (devEntry.UpdateLogMessages())
            {
                Changed = true;
            }

            return Changed;
        }

        /// <summary>
        /// Recomputes name and counters for every device row from its entry and writes the sums
        /// into row 0. Only rows whose entry's direct base type is DeviceEntry count, which both
        /// entry kinds satisfy. Exceptions are ignored.
        /// </summary>
        void UpdateDeviceList()
        {
            uint ErrorsPending = 0;
            uint Messages = 0;
            try
            {
                foreach (DataGridViewRow row in dataGridView2.Rows)
                {
                    if (row.Cells[(int)DataGridView2Columns.DevEntryColumn].Value != null && row.Cells[(int)DataGridView2Columns.DevEntryColumn].Value.GetType().BaseType == typeof(DeviceEntry))
                    {
                        row.Cells[(int)DataGridView2Columns.DeviceColumn].Value =
                            ((DeviceEntry)row.Cells[(int)DataGridView2Columns.DevEntryColumn].Value).DeviceZeile()[(int)DataGridView2Columns.DeviceColumn]
                            .ToString();
                        row.Cells[(int)DataGridView2Columns.ErrorsCounterColumn].Value =
                            ((DeviceEntry)row.Cells[(int)DataGridView2Columns.DevEntryColumn].Value).DeviceZeile()[(int)DataGridView2Columns.ErrorsCounterColumn]
                            .ToString();
                        row.Cells[(int)DataGridView2Columns.MessageCounterColumn].Value =
                            ((DeviceEntry)row.Cells[(int)DataGridView2Columns.DevEntryColumn].Value).DeviceZeile()[(int)DataGridView2Columns.MessageCounterColumn]
                            .ToString();
                        ErrorsPending += (uint)((DeviceEntry)row.Cells[(int)DataGridView2Columns.DevEntryColumn].Value).getErrorCount();
                        Messages += ((DeviceEntry)row.Cells[(int)DataGridView2Columns.DevEntryColumn].Value).actualMessageCount;
                    }
                }

                dataGridView2.Rows[0].Cells[(int)DataGridView2Columns.ErrorsCounterColumn].Value =
                    ErrorsPending.ToString();
                dataGridView2.Rows[0].Cells[(int)DataGridView2Columns.MessageCounterColumn].Value =
                    Messages.ToString();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Check if an error is still pending after reconnecting to device. This will only remove 
        /// pending messages or message which will be resent. Checking for number of errors is not
        /// done if there is a device reset
        /// </summary>
        /// <param name="devEntry"></param>
        void UpdateErrors(DeviceEntry devEntry)
        {
            // Used by the indexed device kind after fresh error tables arrived. Red rows of this
            // device are compared in grid order with table index errorIndex: a match of ID, sub-ID
            // and seconds keeps the row pending and moves to the next index, a mismatch turns the
            // row not pending. Indices from errorIndex up to the error count become new rows.
            // Example: red rows matching indices 0 and 1, a third not matching, and count 4 add
            // rows for indices 2 and 3.
            byte errorIndex = 0;
            // Remove not pending Errors which show still pending if reconnect to device
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (row.Cells[(int)LogColums.DeviceID].Value.ToString() == devEntry.device.Adress &&
                    row.DefaultCellStyle.BackColor == Color.Red)
                { 
                    var idEquals = row.Cells[(int)LogColums.ErrorID].Value.ToString()
                        .Equals(devEntry.device.Parameters[300].Value(errorIndex));
                    var subIdEquals = row.Cells[(int)LogColums.SubID].Value.ToString()
                        .Equals(devEntry.device.Parameters[314].Value(errorIndex));
                    var timeEquals = row.Cells[(int)LogColums.Timestamp_s].Value.ToString()
                        .Equals(devEntry.device.Parameters[310].Value(errorIndex));
                    if (idEquals && subIdEquals && timeEquals)
                    {
                        // nothing changed -> error still pending
                        errorIndex++;
                    }
                    else
                    {
                        // Something changed -> error not pending anymore
                        row.Cells[(int)LogColums.State].Value = LogentryStates.ErrorNotPending;
                    }
                }
            }

            // Read all "Not removed" errors and also add them to list
            for (; errorIndex < devEntry.actualErrorCount; errorIndex++)
            {
                // The table index doubles as stack position; parameter 311 is scaled by 1000 into
                // nanoseconds.
                var newEntry = new DeviceEntrySysmessage.LogLineError(devEntry.device.Parameters[301].Value(errorIndex), devEntry,
                    Convert.ToUInt16(devEntry.device.Parameters[300].Value(errorIndex)),
                    Convert.ToUInt16(devEntry.device.Parameters[314].Value(errorIndex)), devEntry.device.Parameters[303].Value(errorIndex),
                    devEntry.device.Parameters[304].Value(errorIndex), Convert.ToUInt16(devEntry.device.Parameters[302].Value(errorIndex)),
                    Convert.ToUInt32(devEntry.device.Parameters[305].Value(errorIndex)),
                    Convert.ToUInt32(devEntry.device.Parameters[310].Value(errorIndex)),
                    Convert.ToUInt32(devEntry.device.Parameters[311].Value(errorIndex)) * 1000, errorIndex);
                logmeldung(newEntry);
            }
        }

        #region addToLog
        /// <summary>
        /// Window-generated text: queued for the grid and appended to the CSV file with the W
        /// marker.
        /// </summary>
        void logmeldung(string meldung, DeviceEntry devE)
        {
            var newLogline = new LogLineSystem(meldung, devE);
            lock (newLines)
                newLines.Add(newLogline);
            save_row(newLogline, false);
        }

        /// <summary>
        /// Device lines: queued and appended to the CSV file with the E marker, messages included.
        /// </summary>
        void logmeldung(LogLine Entry)
        {
            lock (newLines)
                newLines.Add(Entry);
            save_row(Entry, true);
        }
        #endregion

        /// <summary>
        /// Every 500 ms: notes whether the view follows the newest rows, moves all queued lines
        /// into the grid, links each line to its row, applies the filters, then re-sorts by the
        /// current column and scrolls. SortOrder minus 1 maps Ascending (1) and Descending (2) onto
        /// ListSortDirection 0 and 1.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            var ChangedList = false;
            ScrollPos AutoScroll = ScrollPosition();
            int newRow = 0;
            this.dataGridView1.SuspendLayout();
            // Count is read outside the lock; taking the first line out is locked against
            // producers.
            while (newLines.Count > 0)
            {
                LogLine line;
                lock (newLines)
                {
                    line = newLines.First();
                    newLines.Remove(line);
                }

                if (line != null)
                {
                    newRow = dataGridView1.Rows.Add(line.GetRow());
                    // The line keeps its row so later updates write straight into the cells.
                    line.Row = dataGridView1.Rows[newRow];
                    NachrichtFiltern(dataGridView1.Rows[newRow]);
                    ChangedList = true;
                }
            }

            if (ChangedList != false)
            {
                // Re-sorting keeps the chosen order as rows arrive, and the Sorted event then
                // recomputes the Difference column.
                dataGridView1.Sort(dataGridView1.SortedColumn, (ListSortDirection)(dataGridView1.SortOrder - 1));
                ScrollTo(newRow, AutoScroll);
            }

            this.dataGridView1.ResumeLayout();
        }

        /// <summary>
        /// Descending with the first row on top follows the newest at the top; ascending with the
        /// last visible row in view follows at the bottom; anything else means the user scrolled
        /// away, and the view is left alone.
        /// </summary>
        ScrollPos ScrollPosition()
        {
            if (dataGridView1.SortOrder == SortOrder.Descending && dataGridView1.FirstDisplayedScrollingRowIndex == 0)
            {
                return (ScrollPos.AutoUp);
            }
            else if (dataGridView1.SortOrder == SortOrder.Ascending)
            {
                // Visible rows are counted, because hidden rows take no space in the view.
                if (dataGridView1.DisplayedRowCount(false) + dataGridView1.FirstDisplayedScrollingRowIndex >=
                    dataGridView1.Rows.Cast<DataGridViewRow>().Count(row => row.Visible))
                {
                    return (ScrollPos.AutoDown);
                }
            }

            return (ScrollPos.Manual);
        }

        /// <summary>
        /// Does nothing for hidden rows or in manual mode; otherwise it scrolls only when position
        /// is the first row (top mode) or the last row (bottom mode).
        /// </summary>
        void ScrollTo(int position, ScrollPos Scroll)
        {
            if (dataGridView1.Rows[position].Visible == false)
            {
                return;
            }
            if (Scroll == ScrollPos.Manual)
            {
                return;
            }
            else if (Scroll == ScrollPos.AutoUp)
            {
                if (position == 0)
                {
                    dataGridView1.FirstDisplayedScrollingRowIndex = 0;
                }
            }
            else if (position == dataGridView1.Rows.Count - 1)
            {
                dataGridView1.FirstDisplayedScrollingRowIndex = position;
            }
        }

        #endregion

        /// <summary>
        /// Creates the 22 columns in LogColums order, with width and visibility from the breite and
        /// visible settings. Only Time and TimestampUTC can be sorted; GUID and State are always
        /// hidden. Finally restores the saved sort.
        /// </summary>
        void data_grid_ueberschriften_erstellen()
        {
            dataGridView1.SuspendLayout();
            dataGridView1.Columns.Clear();
            dataGridView1.ColumnHeadersVisible = true;

            var headerCellStyle = new DataGridViewCellStyle();
            headerCellStyle.BackColor = Color.Beige;
            dataGridView1.ColumnHeadersDefaultCellStyle = headerCellStyle;

            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.AllowUserToOrderColumns = false;
            dataGridView1.Columns.Add("Device", "Device");
            dataGridView1.Columns[(int)LogColums.Device].ReadOnly = true;
            dataGridView1.Columns[(int)LogColums.Device].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns[(int)LogColums.Device].Width = Properties.Settings.Default.breite0;
            dataGridView1.Columns[(int)LogColums.Device].Visible = Properties.Settings.Default.visible0;
            dataGridView1.Columns.Add("DeviceID", "Device ID");
            dataGridView1.Columns[(int)LogColums.DeviceID].ReadOnly = true;
            dataGridView1.Columns[(int)LogColums.DeviceID].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns[(int)LogColums.DeviceID].Width = Properties.Settings.Default.breite1;
            dataGridView1.Columns[(int)LogColums.DeviceID].Visible = Properties.Settings.Default.visible1;
            dataGridView1.Columns.Add("Time", "Time");
            dataGridView1.Columns[(int)LogColums.Time].ReadOnly = true;
            dataGridView1.Columns[(int)LogColums.Time].SortMode = DataGridViewColumnSortMode.Automatic;
            // Time cells hold TimeStamp objects; the column shows hours, minutes and seconds.
            dataGridView1.Columns[(int)LogColums.Time].DefaultCellStyle.Format = "HH:mm:ss";
            dataGridView1.Columns[(int)LogColums.Time].AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            dataGridView1.Columns[(int)LogColums.Time].Width = Properties.Settings.Default.breite2;
            dataGridView1.Columns[(int)LogColums.Time].Visible = Properties.Settings.Default.visible2;
            dataGridView1.Columns.Add("ErrorID", "Error ID");
            dataGridView1.Columns[(int)LogColums.ErrorID].ReadOnly = true;
            dataGridView1.Columns[(int)LogColums.ErrorID].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns[(int)LogColums.ErrorID].Width = Properties.Settings.Default.breite3;
            dataGridView1.Columns[(int)LogColums.ErrorID].Visible = Properties.Settings.Default.visible3;
            dataGridView1.Columns.Add("SubID", "Sub-ID");
            dataGridView1.Columns[(int)LogColums.SubID].ReadOnly = true;
            dataGridView1.Columns[(int)LogColums.SubID].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns[(int)LogColums.SubID].Width = Properties.Settings.Default.breite4;
            dataGridView1.Columns[(int)LogColums.SubID].Visible = Properties.Settings.Default.visible4;
            dataGridView1.Columns.Add("Text", "Text");
            dataGridView1.Columns[(int)LogColums.Text].ReadOnly = true;
            dataGridView1.Columns[(int)LogColums.Text].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns[(int)LogColums.Text].Width = Properties.Settings.Default.breite5;
            dataGridView1.Columns[(int)LogColums.Text].Visible = Properties.Settings.Default.visible5;
            dataGridView1.Columns[(int)LogColums.Text].DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            dataGridView1.Columns.Add("Comment", "Comment");
            dataGridView1.Columns[(int)LogColums.Comment].ReadOnly = true;
            dataGridView1.Columns[(int)LogColums.Comment].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns[(int)LogColums.Comment].Width = Properties.Settings.Default.breite6;
            dataGridView1.Columns[(int)LogColums.Comment].Visible = Properties.Settings.Default.visible6;
            dataGridView1.Columns.Add("SourceFile", "Source File");
            dataGridView1.Columns[(int)LogColums.SourceFile].ReadOnly = true;
            dataGridView1.Columns[(int)LogColums.SourceFile].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns[(int)LogColums.SourceFile].Width = Properties.Settings.Default.breite7;
            dataGridView1.Columns[(int)LogColums.SourceFile].Visible = Properties.Settings.Default.visible7;
            dataGridView1.Columns.Add("Line", "Line");
            dataGridView1.Columns[(int)LogColums.Line].ReadOnly = true;
            dataGridView1.Columns[(int)LogColums.Line].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns[(int)LogColums.Line].Width = Properties.Settings.Default.breite8;
            dataGridView1.Columns[(int)LogColums.Line].Visible = Properties.Settings.Default.visible8;
            dataGridView1.Columns.Add("Severity", "Severity");
            dataGridView1.Columns[(int)LogColums.Severity].ReadOnly = true;
            dataGridView1.Columns[(int)LogColums.Severity].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns[(int)LogColums.Severity].Width = Properties.Settings.Default.breite9;
            dataGridView1.Columns[(int)LogColums.Severity].Visible = Properties.Settings.Default.visible9;
            dataGridView1.Columns.Add("Timestamp_s", "Timestamp s");
            dataGridView1.Columns[(int)LogColums.Timestamp_s].ReadOnly = true;
            dataGridView1.Columns[(int)LogColums.Timestamp_s].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns[(int)LogColums.Timestamp_s].Width = Properties.Settings.Default.breite10;
            dataGridView1.Columns[(int)LogColums.Timestamp_s].Visible = Properties.Settings.Default.visible10;
            dataGridView1.Columns.Add("Timestamp_ns", "Timestamp ns");
            dataGridView1.Columns[(int)LogColums.Timestamp_ns].ReadOnly = true;
            dataGridView1.Columns[(int)LogColums.Timestamp_ns].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns[(int)LogColums.Timestamp_ns].Width = Properties.Settings.Default.breite11;
            dataGridView1.Columns[(int)LogColums.Timestamp_ns].Visible = Properties.Settings.Default.visible11;
            dataGridView1.Columns.Add("StackPosition", "Stack Position");
            dataGridView1.Columns[(int)LogColums.StackPosition].ReadOnly = true;
            dataGridView1.Columns[(int)LogColums.StackPosition].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns[(int)LogColums.StackPosition].Width = Properties.Settings.Default.breite12;
            dataGridView1.Columns[(int)LogColums.StackPosition].Visible = Properties.Settings.Default.visible12;
            dataGridView1.Columns.Add("TimestampUTC", "Timestamp UTC");
            dataGridView1.Columns[(int)LogColums.TimestampUTC].ReadOnly = true;
            dataGridView1.Columns[(int)LogColums.TimestampUTC].SortMode = DataGridViewColumnSortMode.Automatic;
            dataGridView1.Columns[(int)LogColums.TimestampUTC].AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            dataGridView1.Columns[(int)LogColums.TimestampUTC].Width = Properties.Settings.Default.breite13;
            dataGridView1.Columns[(int)LogColums.TimestampUTC].Visible = Properties.Settings.Default.visible13;
            dataGridView1.Columns.Add("Difference", "Difference");
            dataGridView1.Columns[(int)LogColums.TimeDifference].ReadOnly = true;
            dataGridView1.Columns[(int)LogColums.TimeDifference].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns[(int)LogColums.TimeDifference].Width = Properties.Settings.Default.breite14;
            dataGridView1.Columns[(int)LogColums.TimeDifference].Visible = Properties.Settings.Default.visible14;
            // Hidden column carrying each row's DeviceEntry, used by the filters and device
            // handlers.
            dataGridView1.Columns.Add("DeviceGUID", "");
            dataGridView1.Columns[(int)LogColums.GUID].ReadOnly = true;
            dataGridView1.Columns[(int)LogColums.GUID].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns[(int)LogColums.GUID].Visible = false;
            dataGridView1.Columns.Add("last_s", "last s");
            dataGridView1.Columns[(int)LogColums.Timestamp_last_s].ReadOnly = true;
            dataGridView1.Columns[(int)LogColums.Timestamp_last_s].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns[(int)LogColums.Timestamp_last_s].Width = Properties.Settings.Default.breite15;
            dataGridView1.Columns[(int)LogColums.Timestamp_last_s].Visible = Properties.Settings.Default.visible15;
            dataGridView1.Columns.Add("last_ns", "last ns");
            dataGridView1.Columns[(int)LogColums.Timestamp_last_ns].ReadOnly = true;
            dataGridView1.Columns[(int)LogColums.Timestamp_last_ns].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns[(int)LogColums.Timestamp_last_ns].Width = Properties.Settings.Default.breite16;
            dataGridView1.Columns[(int)LogColums.Timestamp_last_ns].Visible = Properties.Settings.Default.visible16;
            dataGridView1.Columns.Add("last_utc", "last UTC");
            dataGridView1.Columns[(int)LogColums.Timestamp_last_UTC].ReadOnly = true;
            dataGridView1.Columns[(int)LogColums.Timestamp_last_UTC].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns[(int)LogColums.Timestamp_last_UTC].Width = Properties.Settings.Default.breite17;
            dataGridView1.Columns[(int)LogColums.Timestamp_last_UTC].Visible = Properties.Settings.Default.visible17;
            dataGridView1.Columns.Add("Count", "Count");
            dataGridView1.Columns[(int)LogColums.ErrorsCount].ReadOnly = true;
            dataGridView1.Columns[(int)LogColums.ErrorsCount].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns[(int)LogColums.ErrorsCount].Width = Properties.Settings.Default.breite18;
            dataGridView1.Columns[(int)LogColums.ErrorsCount].Visible = Properties.Settings.Default.visible18;
            dataGridView1.Columns.Add("Reaction", "Reaction");
            dataGridView1.Columns[(int)LogColums.ErrorReaction].ReadOnly = true;
            dataGridView1.Columns[(int)LogColums.ErrorReaction].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns[(int)LogColums.ErrorReaction].Width = Properties.Settings.Default.breite19;
            dataGridView1.Columns[(int)LogColums.ErrorReaction].Visible = Properties.Settings.Default.visible19;
            dataGridView1.Columns.Add("State", "");
            dataGridView1.Columns[(int)LogColums.State].ReadOnly = true;
            dataGridView1.Columns[(int)LogColums.State].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns[(int)LogColums.State].Visible = false;

            dataGridView1.Sort(dataGridView1.Columns[Properties.Settings.Default.SortedColumn],
                Properties.Settings.Default.SortDirection);
            this.dataGridView1.ResumeLayout();
        }

        /// <summary>
        /// Saves column, splitter, sort, filter and window settings, detaches from the interface
        /// device events and lets every entry remove its polled parameters. A minimised window is
        /// stored as Normal.
        /// </summary>
        private void Logfenster_FormClosing(object sender, FormClosingEventArgs e)
        {
            Properties.Settings.Default.visible0 = this.dataGridView1.Columns[(int)LogColums.Device].Visible;
            Properties.Settings.Default.visible1 = this.dataGridView1.Columns[(int)LogColums.DeviceID].Visible;
            Properties.Settings.Default.visible2 = this.dataGridView1.Columns[(int)LogColums.Time].Visible;
            Properties.Settings.Default.visible3 = this.dataGridView1.Columns[(int)LogColums.ErrorID].Visible;
            Properties.Settings.Default.visible4 = this.dataGridView1.Columns[(int)LogColums.SubID].Visible;
            Properties.Settings.Default.visible5 = this.dataGridView1.Columns[(int)LogColums.Text].Visible;
            Properties.Settings.Default.visible6 = this.dataGridView1.Columns[(int)LogColums.Comment].Visible;
            Properties.Settings.Default.visible7 = this.dataGridView1.Columns[(int)LogColums.SourceFile].Visible;
            Properties.Settings.Default.visible8 = this.dataGridView1.Columns[(int)LogColums.Line].Visible;
            Properties.Settings.Default.visible9 = this.dataGridView1.Columns[(int)LogColums.Severity].Visible;
            Properties.Settings.Default.visible10 = this.dataGridView1.Columns[(int)LogColums.Timestamp_s].Visible;
            Properties.Settings.Default.visible11 = this.dataGridView1.Columns[(int)LogColums.Timestamp_ns].Visible;
            Properties.Settings.Default.visible12 = this.dataGridView1.Columns[(int)LogColums.StackPosition].Visible;
            Properties.Settings.Default.visible13 = this.dataGridView1.Columns[(int)LogColums.TimestampUTC].Visible;
            Properties.Settings.Default.visible14 = this.dataGridView1.Columns[(int)LogColums.TimeDifference].Visible;
            Properties.Settings.Default.visible15 =
                this.dataGridView1.Columns[(int)LogColums.Timestamp_last_s].Visible;
            Properties.Settings.Default.visible16 =
                this.dataGridView1.Columns[(int)LogColums.Timestamp_last_ns].Visible;
            Properties.Settings.Default.visible17 =
                this.dataGridView1.Columns[(int)LogColums.Timestamp_last_UTC].Visible;
            Properties.Settings.Default.visible18 = this.dataGridView1.Columns[(int)LogColums.ErrorsCount].Visible;
            Properties.Settings.Default.visible19 = this.dataGridView1.Columns[(int)LogColums.ErrorReaction].Visible;
            Properties.Settings.Default.breite0 = this.dataGridView1.Columns[(int)LogColums.Device].Width;
            Properties.Settings.Default.breite1 = this.dataGridView1.Columns[(int)LogColums.DeviceID].Width;
            Properties.Settings.Default.breite2 = this.dataGridView1.Columns[(int)LogColums.Time].Width;
            Properties.Settings.Default.breite3 = this.dataGridView1.Columns[(int)LogColums.ErrorID].Width;
            Properties.Settings.Default.breite4 = this.dataGridView1.Columns[(int)LogColums.SubID].Width;
            Properties.Settings.Default.breite5 = this.dataGridView1.Columns[(int)LogColums.Text].Width;
            Properties.Settings.Default.breite6 = this.dataGridView1.Columns[(int)LogColums.Comment].Width;
            Properties.Settings.Default.breite7 = this.dataGridView1.Columns[(int)LogColums.SourceFile].Width;
            Properties.Settings.Default.breite8 = this.dataGridView1.Columns[(int)LogColums.Line].Width;
            Properties.Settings.Default.breite9 = this.dataGridView1.Columns[(int)LogColums.Severity].Width;
            Properties.Settings.Default.breite10 = this.dataGridView1.Columns[(int)LogColums.Timestamp_s].Width;
            Properties.Settings.Default.breite11 = this.dataGridView1.Columns[(int)LogColums.Timestamp_ns].Width;
            Properties.Settings.Default.breite12 = this.dataGridView1.Columns[(int)LogColums.StackPosition].Width;
            Properties.Settings.Default.breite13 = this.dataGridView1.Columns[(int)LogColums.TimestampUTC].Width;
            Properties.Settings.Default.breite14 = this.dataGridView1.Columns[(int)LogColums.TimeDifference].Width;
            Properties.Settings.Default.breite15 =
                this.dataGridView1.Columns[(int)LogColums.Timestamp_last_s].Width;
            Properties.Settings.Default.breite16 =
                this.dataGridView1.Columns[(int)LogColums.Timestamp_last_ns].Width;
            Properties.Settings.Default.breite17 =
                this.dataGridView1.Columns[(int)LogColums.Timestamp_last_UTC].Width;
            Properties.Settings.Default.breite18 = this.dataGridView1.Columns[(int)LogColums.ErrorsCount].Width;
            Properties.Settings.Default.breite19 = this.dataGridView1.Columns[(int)LogColums.ErrorReaction].Width;
            Properties.Settings.Default.splitDistance = this.splitContainer1.SplitterDistance;
            Properties.Settings.Default.splitDistance2 = this.splitContainer2.SplitterDistance;
            Properties.Settings.Default.Breite_Devlist1 =
                this.dataGridView2.Columns[(int)DataGridView2Columns.DeviceColumn].Width;
            Properties.Settings.Default.Breite_Devlist2 =
                this.dataGridView2.Columns[(int)DataGridView2Columns.ErrorsCounterColumn].Width;
            Properties.Settings.Default.Breite_Devlist3 =
                this.dataGridView2.Columns[(int)DataGridView2Columns.MessageCounterColumn].Width;
            Properties.Settings.Default.SortedColumn = dataGridView1.SortedColumn.Index;
            Properties.Settings.Default.SortDirection = (ListSortDirection)(dataGridView1.SortOrder - 1);
            Properties.Settings.Default.ShowErrors =
                (int)dataGridView2.Rows[0].Cells[(int)DataGridView2Columns.ShowErrorsColumn].Value;
            Properties.Settings.Default.ShowMessages =
                (int)dataGridView2.Rows[0].Cells[(int)DataGridView2Columns.ShowMessagesColumn].Value;
            Properties.Settings.Default.ShowOldErrors = ShowOldToolStripMenuItem.Checked;
            Properties.Settings.Default.ShowDebugMessages = ShowDebugMessagesToolStripMenuItem.Checked;
            // don't set the size to zero and accidentally disappear
            switch (this.WindowState)
            {
                case FormWindowState.Normal:
                case FormWindowState.Maximized:
                    Properties.Settings.Default.WindowState = WindowState;
                    break;
                default:
                    Properties.Settings.Default.WindowState = FormWindowState.Normal;
                    break;
            }

            Properties.Settings.Default.Save();

            ParaInterface.DeviceFound -= this.ParaInterface_DeviceFound;
            ParaInterface.DeviceReconnect -= this.ParaInterface_DeviceReconnect;
            ParaInterface.DeviceLost -= this.ParaInterface_DeviceLost;
            ParaInterface.OfflineDevicesRemoved -= this.ParaInterface_OfflineRemoved;
            foreach (DeviceEntry LogDev in LogDevices)
            {
                LogDev.DeviceLost();
            }

            LogDevices.Clear();
        }

        /// <summary>
        /// Toggles a show-errors or show-messages check cell: 1 becomes 0, anything else 1. In row
        /// 0 it sets the cell of every row and entry, otherwise only that device's. After
        /// filtering, row 0 is set to 1 when all devices show, 0 when none and 2 when mixed.
        /// Example: three devices with two showing errors give 2.
        /// </summary>
        private void datagridView2Cell_Click(object sender, DataGridViewCellEventArgs e)
        {
            int newValue;
            int devicesShowingErrors = 0;
            int devicesShowingMessages = 0;
            if ((e.ColumnIndex == (int)DataGridView2Columns.ShowErrorsColumn) ||
                (e.ColumnIndex == (int)DataGridView2Columns.ShowMessagesColumn))
            {
                if ((int)dataGridView2.Rows[e.RowIndex].Cells[e.ColumnIndex].Value == 1)
                {
                    newValue = 0;
                }
                else
                {
                    newValue = 1;
                }

                if (e.RowIndex == 0)
                {
                    foreach (DataGridViewRow item in dataGridView2.Rows)
                    {
                        item.Cells[e.ColumnIndex].Value = newValue;
                        if (item.Cells[(int)DataGridView2Columns.DevEntryColumn]
                            .Value is DeviceEntry) // only valida rows
                        {
                            if (e.ColumnIndex == (int)DataGridView2Columns.ShowErrorsColumn)
                            {
                                ((DeviceEntry)item.Cells[(int)DataGridView2Columns.DevEntryColumn].Value)
                                    .showErrors = (newValue == 1);
                            }
                            else
                            {
                                ((DeviceEntry)item.Cells[(int)DataGridView2Columns.DevEntryColumn].Value).showMessages =
                                    (newValue == 1);
                            }
                        }
                    }
                }
                else
                {
                    dataGridView2.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = newValue;
                    if (dataGridView2.Rows[e.RowIndex].Cells[(int)DataGridView2Columns.DevEntryColumn]
                        .Value is DeviceEntry) // only valid rows
                    {
                        if (e.ColumnIndex == (int)DataGridView2Columns.ShowErrorsColumn)
                        {
                            ((DeviceEntry)dataGridView2.Rows[e.RowIndex].Cells[(int)DataGridView2Columns.DevEntryColumn]
                                .Value).showErrors = (newValue == 1);
                        }
                        else
                        {
                            ((DeviceEntry)dataGridView2.Rows[e.RowIndex].Cells[(int)DataGridView2Columns.DevEntryColumn]
                                .Value).showMessages = (newValue == 1);
                        }
                    }
                }

                NachrichtenFiltern();

                foreach (DataGridViewRow item in dataGridView2.Rows)
                {
                    // Device rows are told apart from row 0 by its fixed text.
                    if ((string)item.Cells[(int)DataGridView2Columns.DeviceColumn].Value != "all Devices")
                    {
                        if ((int)item.Cells[(int)DataGridView2Columns.ShowErrorsColumn].Value == 1)
                        {
                            devicesShowingErrors++;
                        }

                        if ((int)item.Cells[(int)DataGridView2Columns.ShowMessagesColumn].Value == 1)
                        {
                            devicesShowingMessages++;
                        }
                    }
                }

                // RowCount minus 1 leaves out row 0.
                if (devicesShowingErrors == (this.dataGridView2.RowCount - 1))
                {
                    dataGridView2.Rows[0].Cells[(int)DataGridView2Columns.ShowErrorsColumn].Value = 1;
                }
                else if (devicesShowingErrors == 0)
                {
                    dataGridView2.Rows[0].Cells[(int)DataGridView2Columns.ShowErrorsColumn].Value = 0;
                }
                else
                {
                    dataGridView2.Rows[0].Cells[(int)DataGridView2Columns.ShowErrorsColumn].Value = 2;
                }

                if (devicesShowingMessages == (this.dataGridView2.RowCount - 1))
                {
                    dataGridView2.Rows[0].Cells[(int)DataGridView2Columns.ShowMessagesColumn].Value = 1;
                }
                else if (devicesShowingMessages == 0)
                {
                    dataGridView2.Rows[0].Cells[(int)DataGridView2Columns.ShowMessagesColumn].Value = 0;
                }
                else
                {
                    dataGridView2.Rows[0].Cells[(int)DataGridView2Columns.ShowMessagesColumn].Value = 2;
                }
            }
        }

        /// <summary>
        /// Sets one row's visibility from its state and the device's flags: pending errors need
        /// showErrors, old or inactive errors also Show Old, debug messages Show Debug Messages,
        /// inactive messages Show Old. Rows without a device entry keep their visibility.
        /// </summary>
        void NachrichtFiltern(DataGridViewRow row)
        {
            if (row.Cells[(int)LogColums.GUID].Value != null)
            {
                switch ((LogentryStates)row.Cells[(int)LogColums.State].Value)
                {
                    case (LogentryStates.ErrorPending):
                        row.Visible = ((DeviceEntry)row.Cells[(int)LogColums.GUID].Value).showErrors;
                        break;
                    case (LogentryStates.ErrorPendingInactive):
                    case (LogentryStates.ErrorNotPending):
                    case (LogentryStates.ErrorNotPendingInactive):
                        row.Visible = ((DeviceEntry)row.Cells[(int)LogColums.GUID].Value).showErrors && (ShowOldToolStripMenuItem.Checked);
                        break;
                    case (LogentryStates.DebugMessage):
                        row.Visible = ((DeviceEntry)row.Cells[(int)LogColums.GUID].Value).showMessages && (ShowDebugMessagesToolStripMenuItem.Checked);
                        break;
                    case (LogentryStates.DebugMessageInactive):
                        row.Visible = ((DeviceEntry)row.Cells[(int)LogColums.GUID].Value).showMessages && (ShowDebugMessagesToolStripMenuItem.Checked) && (ShowOldToolStripMenuItem.Checked);
                        break;
                    case (LogentryStates.Message):
                        row.Visible = ((DeviceEntry)row.Cells[(int)LogColums.GUID].Value).showMessages;
                        break;
                    case (LogentryStates.MessageInactive):
                        row.Visible = ((DeviceEntry)row.Cells[(int)LogColums.GUID].Value).showMessages && (ShowOldToolStripMenuItem.Checked);
                        break;
                }
            }
        }

        /// <summary>
        /// Applies NachrichtFiltern to every row with layout suspended.
        /// </summary>
        void NachrichtenFiltern()
        {
            this.dataGridView1.SuspendLayout();
            foreach (DataGridViewRow row in this.dataGridView1.Rows)
            {
                NachrichtFiltern(row);
            }

            this.dataGridView1.ResumeLayout();
        }

        /// <summary>
        /// Collects first and removes afterwards, since removing inside the foreach would change
        /// the collection being enumerated.
        /// </summary>
        void RemoveEntriesFromDevice(DeviceEntry entry)
        {
            List<DataGridViewRow> rowsToDelete = new List<DataGridViewRow>();
            foreach (DataGridViewRow row in this.dataGridView1.Rows)
            {
                if ((DeviceEntry)row.Cells[(int)LogColums.GUID].Value == entry)
                {
                    rowsToDelete.Add(row);
                }
            }

            foreach (var row in rowsToDelete)
            {
                dataGridView1.Rows.RemoveAt(row.Index);
            }
        }

        #region HandleWindowEvents


        private void removeOfflineToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ParaInterface.RemoveOfflineDevices();
        }

        /// <summary>
        /// Copies the menu state into each entry, where UpdatePending reads it, and re-filters all
        /// rows.
        /// </summary>
        private void ShowOldErrorsToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            foreach (DeviceEntry LogDev in LogDevices)
            {
                LogDev.showNotPendingErrors = ShowOldToolStripMenuItem.Checked;
            }

            NachrichtenFiltern();
        }

        private void ShowDebugMessagesToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            foreach (DeviceEntry LogDev in LogDevices)
            {
                LogDev.showDebugMessages = ShowDebugMessagesToolStripMenuItem.Checked;
            }

            NachrichtenFiltern();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Loads a .lg file into a new entry; messages reach the grid during loading through
        /// logmeldung. On success the entry is listed like a device, inserted by name after row 0,
        /// and Update_DataGrid runs once for it.
        /// </summary>
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog fd = new OpenFileDialog();
            fd.Filter = "Binary Log File (*.lg)|*.lg";
            if (System.IO.Directory.Exists(Properties.Settings.Default.DefaultLogFolder))
            {
                fd.InitialDirectory = Properties.Settings.Default.DefaultLogFolder;
            }

            if (fd.ShowDialog() == DialogResult.OK)
            {
                // Update initial directory
                Properties.Settings.Default.DefaultLogFolder = System.IO.Path.GetDirectoryName(fd.FileName);
                Properties.Settings.Default.Save();

                var newLogDevice = new DeviceEntryLogmessage(this);
                if (newLogDevice.LoadFromFile(fd.FileName))
                {
                    logmeldung("Device loaded from File " + fd.FileName, newLogDevice);
                    LogDevices.Add(newLogDevice);
                    if ((int)dataGridView2.Rows[0].Cells[(int)DataGridView2Columns.ShowErrorsColumn].Value == 0)
                    {
                        newLogDevice.showErrors = false;
                    }

                    if ((int)dataGridView2.Rows[0].Cells[(int)DataGridView2Columns.ShowMessagesColumn].Value == 0)
                    {
                        newLogDevice.showMessages = false;
                    }

                    // j counts rows before the first device name that sorts after the new one; row
                    // 0 is counted but never compared.
                    int j = 0;
                    foreach (DataGridViewRow item in dataGridView2.Rows)
                    {
                        if (item.Index > 0 && item.Cells[(int)DataGridView2Columns.DeviceColumn].Value != null && item.Cells[(int)DataGridView2Columns.DeviceColumn].Value.ToString()
                                .CompareTo(newLogDevice.DeviceZeile()[(int)DataGridView2Columns.DeviceColumn].ToString()) > 0
                           ) // Checked that first Value is not empty; row 0 is the "all Devices" row
                        {
                            break;
                        }

                        j++;
                    }

                    if (j > dataGridView2.RowCount)
                    {
                        dataGridView2.Rows.Insert(j - 1, newLogDevice.DeviceZeile());
                    }
                    else
                    {
                        dataGridView2.Rows.Insert(j, newLogDevice.DeviceZeile());
                    }

                    Update_DataGrid(newLogDevice);
                }
                else
                {
                    logmeldung("Cannot load from File " + fd.FileName, null);
                }
            }
        }

        /// <summary>
        /// Exports every grid row, hidden ones too, with E for rows painted red and W otherwise,
        /// writing each cell's ToString.
        /// </summary>
        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            saveFileDialog1.Filter = "csv-Files|*.csv|All Files|*.*";
            saveFileDialog1.DefaultExt = "csv";
            // The text NULL in this setting stands for no folder saved yet.
            if (Properties.Settings.Default.ExportinitialDir != "NULL")
            {
                this.saveFileDialog1.InitialDirectory = Properties.Settings.Default.ExportinitialDir;
            }

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                Properties.Settings.Default.ExportinitialDir =
                    System.IO.Path.GetDirectoryName(saveFileDialog1.FileName);
                Properties.Settings.Default.Save();

                StreamWriter file = new StreamWriter(saveFileDialog1.FileName, false, Encoding.UTF8);

                file.Write("Error/Warning; ");
                foreach (DataGridViewColumn Spalte in this.dataGridView1.Columns)
                {
                    file.Write(Spalte.Name.ToString() + "; ");
                }

                file.WriteLine();
                foreach (DataGridViewRow row in this.dataGridView1.Rows)
                {
                    if (row.DefaultCellStyle.BackColor == Color.Red)
                    {
                        file.Write("E; ");
                    }
                    else
                    {
                        file.Write("W; ");
                    }

                    foreach (DataGridViewCell Zellen in row.Cells)
                    {
                        if (Zellen.Value != null)
                        {
                            file.Write(Zellen.Value.ToString() + "; ");
                        }
                        else
                        {
                            file.Write("; ");
                        }
                    }

                    file.WriteLine();
                }

                file.Close();
            }
        }

        /// <summary>
        /// Sends an error reset to every device, choosing the method by what the device offers:
        /// parameter 307 at sub-index 0 or 1 depending on parameters 40 and 2, parameter 1038, or
        /// for devices on a CAN interface a raw frame with ID 0x201 and data byte 0x07.
        /// </summary>
        private void errorResetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            foreach (Device dev in this.ParaInterface.Devices.Values)
            {
                if (dev.ParameterExists(40) && dev.Parameters[40].ReadFromDevice<uint>(0) >= (0x229) &&
                    dev.ParameterExists(307)) //old devices
                {
                    // Firmware 2.25 defined Id 307 (was not used before) to clear Error-List
                    dev.Parameters[307].WriteToDevice<byte>(3, 0); // 0x01 feheler, 0x02 meldung, 3 fehler undd meldungen
                }
                else if (dev.ParameterExists(2) && dev.Parameters[2].SubIDCount > 1 &&
                         dev.ParameterExists(307))
                {
                    // Firmware v4.00 changed 307 from SubIndex 0 to 1
                    dev.Parameters[307].WriteToDevice<byte>(3, 1); // 0x01 feheler, 0x02 meldung, 3 fehler und meldungen
                }
                else if (dev.ParameterExists(1038)) // OpenSIB
                {
                    dev.Parameters[1038].WriteToDevice<byte>(0x00, 0); // 0x00 clear messages and errors
                }
                else if (dev.PInterfaceHandler.GetType() == typeof(CANParaInterface))
                {
                    //Send special string to clear errors
                    //Fehlermeldungen löschen 0x01 0x07
                    //Fehlermeldungen stumm 0x01 0x21 "SILENT"
                    //Fehlermeldungen mitteilen 0x01 0x22 "VERBOSE"

                    byte Handle = ((CANParaInterface)(dev.PInterfaceHandler)).CAN_Hardware.CAN_Handle;
                    Peak.Can.Basic.TPCANMsg CANMsg = new Peak.Can.Basic.TPCANMsg();

                    CANMsg.ID = 0x201;
                    CANMsg.LEN = 1;
                    CANMsg.DATA = new byte[8];
                    CANMsg.DATA[0] = 0x07;
                    // The frame is sent twice, 100 ms apart, blocking the UI thread meanwhile; a
                    // failed first send shows the status and leaves the whole method, so later
                    // devices get no reset.
                    Peak.Can.Basic.TPCANStatus stsResult = Peak.Can.Basic.PCANBasic.Write(Handle, ref CANMsg);
                    if (stsResult != Peak.Can.Basic.TPCANStatus.PCAN_ERROR_OK)
                    {
                        System.Windows.Forms.MessageBox.Show("CAN Fehler beim Command A " + stsResult.ToString());
                        return;
                    }
                    else
                    {

                        System.Threading.Thread.Sleep(100);
                        CANMsg.DATA[0] = 0x07; //Fehlermeldung löschen
                        stsResult = Peak.Can.Basic.PCANBasic.Write(Handle, ref CANMsg);
                        if (stsResult != Peak.Can.Basic.TPCANStatus.PCAN_ERROR_OK)
                        {
                            System.Windows.Forms.MessageBox.Show("CAN Fehler beim Command A " + stsResult.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds LogData\yyyy_MM_dd\ErrorList.csv two directories above the local user application
        /// data path, creating the folders as needed, and writes the header if the file is new.
        /// </summary>
        void automatic_save_init()
        {
            automatic_save_data_filename = System.Windows.Forms.Application.LocalUserAppDataPath + @"\..\..\LogData";

            //Create error-/log-dir if not exists
            if (!System.IO.Directory.Exists(automatic_save_data_filename))
            {
                System.IO.Directory.CreateDirectory(automatic_save_data_filename);
            }

            //Create day-dir if not exists
            automatic_save_data_filename += "\\" + System.DateTime.Today.ToString("yyyy_MM_dd");
            if (!System.IO.Directory.Exists(automatic_save_data_filename))
            {
                System.IO.Directory.CreateDirectory(automatic_save_data_filename);
            }

            //file name
            automatic_save_data_filename += "\\" + "ErrorList.csv";

            save_header();
        }

        /// <summary>
        /// Writes the column names as header only when the file does not exist yet, so reopening
        /// the window on the same day appends to the same file.
        /// </summary>
        void save_header()
        {
            lock (automatic_save_data_filename)
            {
                StreamWriter file = null;
                if (System.IO.File.Exists(automatic_save_data_filename))
                {
                    //File already exists, header is already written to log-file!
                    return;
                }

                file = new StreamWriter(automatic_save_data_filename, true, Encoding.UTF8);
                file.Write("Error/Warning; ");
                for (ushort i = 0; i < (ushort)Enum.GetNames(typeof(LogColums)).Length; i++)
                {
                    file.Write(dataGridView1.Columns[i].Name + "; ");
                }

                file.Write(file.NewLine);
                file.Close();
            }
        }

        /// <summary>
        /// Opens, appends one line and closes the file each time, so the file is complete after
        /// every line. If the file has vanished it is recreated, header first, under today's date.
        /// </summary>
        void save_row(LogLine Entry, bool isError)
        {
            lock (automatic_save_data_filename)
            {
                if (!System.IO.File.Exists(automatic_save_data_filename))
                {
                    //Header will be written too!
                    automatic_save_init();
                }

                StreamWriter file = new StreamWriter(automatic_save_data_filename, true, Encoding.UTF8);
                if (isError == true)
                {
                    file.Write("E; ");
                }
                else
                {
                    file.Write("W; ");
                }

                for (ushort i = 0; i < (ushort)Enum.GetNames(typeof(LogColums)).Length; i++)
                {
                    // GetRow builds a fresh array on every call, up to twice per column here.
                    if (Entry.GetRow()[i] == null)
                    {
                        file.Write("; ");
                    }
                    else
                    {
                        file.Write(Entry.GetRow()[i] + "; ");
                    }
                }

                file.Write(file.NewLine);
                file.Close();
            }
        }
        #endregion

        #region helperFunctions

        /// <summary>
        /// Display name: without a user name, device name and address joined by a colon; with one,
        /// the user name, marked (Offline) for offline devices.
        /// </summary>
        public static string GetName(Device dev)
        {
            if (dev.UserName == "")
            {
                return (dev.Name + ": " + dev.Adress);
            }
            else if (dev.ConnectionType == Device.CommInterfaceType.Offline)
            {
                return (dev.UserName + " (Offline)");
            }
            else
            {
                return (dev.UserName);
            }
        }

        private void Logfenster_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            TALTEDEX.Interface.OnlineHelp.OpenDocument("Logwindow.html");
        }

        private void dataGridView1_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            TALTEDEX.Interface.OnlineHelp.OpenDocument("Logwindow.html");
        }

        #endregion

        private void helpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TALTEDEX.Interface.OnlineHelp.OpenDocument("Logwindow.html");
        }

        /// <summary>
        /// Splits nanoseconds into days, hours, minutes, seconds, milliseconds and microseconds.
        /// Leading zero units are left out, but once a unit is shown all smaller ones are too, and
        /// nanoseconds always are. Example: 61 000 000 500 ns gives 1min 1s 0ms 0µs 500ns.
        /// </summary>
        string TimeDiffToText(long TimeDiffNanoSec)
        {
            long days = TimeDiffNanoSec / (1000000000L * 60 * 60 * 24);
            TimeDiffNanoSec = TimeDiffNanoSec % (1000000000L * 60 * 60 * 24);
            long hours = TimeDiffNanoSec / (1000000000L * 60 * 60);
            TimeDiffNanoSec = TimeDiffNanoSec % (1000000000L * 60 * 60);
            long minutes = TimeDiffNanoSec / (1000000000L * 60);
            TimeDiffNanoSec = TimeDiffNanoSec % (1000000000L * 60);
            long seconds = TimeDiffNanoSec / (1000000000L);
            TimeDiffNanoSec = TimeDiffNanoSec % (1000000000L);
            long millis = TimeDiffNanoSec / (1000000L);
            TimeDiffNanoSec = TimeDiffNanoSec % (1000000L);
            long micros = TimeDiffNanoSec / (1000L);
            TimeDiffNanoSec = TimeDiffNanoSec % (1000L);
            string Str = "";

            bool largerUnitShown = false;
            if (days != 0)
            {
                Str += days.ToString() + "d ";
                largerUnitShown = true;
            }

            if (hours != 0 || largerUnitShown)
            {
                Str += hours.ToString() + "h ";
                largerUnitShown = true;
            }

            if (minutes != 0 || largerUnitShown)
            {
                Str += minutes.ToString() + "min ";
                largerUnitShown = true;
            }

            if (seconds != 0 || largerUnitShown)
            {
                Str += seconds.ToString() + "s ";
                largerUnitShown = true;
            }

            if (millis != 0 || largerUnitShown)
            {
                Str += millis.ToString() + "ms ";
                largerUnitShown = true;
            }

            if (micros != 0 || largerUnitShown)
            {
                Str += micros.ToString() + "µs ";
                largerUnitShown = true;
            }

            Str += TimeDiffNanoSec.ToString() + "ns";

            return Str;
        }

        /// <summary>
        /// Shows the description of an error in the last selected row, or clears it. Keeps at most
        /// two selected rows and shows their timestamp difference in the status bar; rows without
        /// second and nanosecond cells make the parse fail and show --.
        /// </summary>
        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            // Show Errorhelptext
            if (dataGridView1.SelectedRows.Count > 0 && dataGridView1.SelectedRows[dataGridView1.SelectedRows.Count - 1].Cells[(int)LogColums.Device].Value is DeviceEntryLogmessage.LogLineError)
            {
                DeviceEntryLogmessage.LogLineError Error = (DeviceEntryLogmessage.LogLineError)dataGridView1.SelectedRows[dataGridView1.SelectedRows.Count - 1].Cells[(int)LogColums.Device].Value;
                this.ErrDescription.Show(Error);
            }
            else
            {
                this.ErrDescription.Clear();
            }

            //remove more than 2 selected rows for timestamp difference calculation
            if (dataGridView1.SelectedRows.Count > 2)
            {
                // Deselecting shrinks SelectedRows, so the loop runs until only two rows remain.
                int row = 1;
                while (dataGridView1.SelectedRows.Count > 2)
                {
                    dataGridView1.SelectedRows[row].Selected = false;
                    row++;
                }
            }

            //calculate time difference between selected rows
            if (dataGridView1.SelectedRows.Count > 1)
            {
                try
                {
                    // Seconds come from the uint cell and nanoseconds from the nine-digit text;
                    // the absolute difference is formatted by TimeDiffToText.
                    Int64 timeDiff = (Convert.ToInt64((uint)(dataGridView1.SelectedRows[0].Cells[(int)LogColums.Timestamp_s].Value)) - Convert.ToInt64((uint)(dataGridView1.SelectedRows[1].Cells[(int)LogColums.Timestamp_s].Value))) * (Int64)(1e9);
                    timeDiff += Convert.ToInt64((string)(dataGridView1.SelectedRows[0].Cells[(int)LogColums.Timestamp_ns].Value)) -
                         Convert.ToInt64((string)(dataGridView1.SelectedRows[1].Cells[(int)LogColums.Timestamp_ns].Value));
                    timeDiff = Math.Abs(timeDiff);
                    toolStripStatusLabelTimeDiff.Text = "Time difference: " + TimeDiffToText(timeDiff);
                }
                catch
                {
                    toolStripStatusLabelTimeDiff.Text = "Timestamp difference: --";
                }
            }
            else
            {
                toolStripStatusLabelTimeDiff.Text = "Timestamp difference: Select two lines via STRG + left mouse click";
            }
        }

        /// <summary>
        /// Pending errors red, old or inactive errors light coral, inactive messages grey text.
        /// UpdateErrors and the CSV export recognise pending errors by this red.
        /// </summary>
        private void dataGridView1_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            LogentryStates State = (LogentryStates)dataGridView1.Rows[e.RowIndex].Cells[(int)LogColums.State].Value;
            if (State == LogentryStates.ErrorPending)
            {
                dataGridView1.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.Red;
            }
            else if (State == LogentryStates.ErrorNotPending || State == LogentryStates.ErrorNotPendingInactive || State == LogentryStates.ErrorPendingInactive)
            {
                dataGridView1.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.LightCoral;
            }
            else if (State == LogentryStates.DebugMessageInactive || State == LogentryStates.MessageInactive)
            {
                dataGridView1.Rows[e.RowIndex].DefaultCellStyle.ForeColor = Color.Gray;
            }
            else
            {
                dataGridView1.Rows[e.RowIndex].DefaultCellStyle.ForeColor = Color.Black;
            }
        }

        /// <summary>
        /// Clears any selection at once, so the device list never shows a selected cell.
        /// </summary>
        private void dataGridView2_SelectionChanged(object sender, EventArgs e)
        {
            dataGridView2.ClearSelection();
        }

        /// <summary>
        /// Fills the Difference column for visible rows with timestamps: the first gets --, each
        /// other the time since the previous visible one, multiplied by the sort direction so it
        /// reads positive in time order. Hidden rows and rows without timestamps keep their old
        /// value.
        /// </summary>
        private void dataGridView1_Sorted(object sender, EventArgs e)
        {
            Int64 lastTimestamp = 0;
            bool firstRow = true;
            int Sortdirection = -1;
            if (dataGridView1.SortOrder == SortOrder.Ascending)
            {
                Sortdirection = 1;
            }

            foreach (DataGridViewRow Row in dataGridView1.Rows)
            {
                if (Row.Visible)
                {
                    if (Row.Cells[(int)LogColums.Timestamp_s].Value != null && Row.Cells[(int)LogColums.Timestamp_ns].Value != null)
                    {
                        // Same seconds-plus-nanoseconds value as the selection handler, from the
                        // raw device time cells.
                        var actualTimestamp = Convert.ToInt64((uint)(Row.Cells[(int)LogColums.Timestamp_s].Value)) * (Int64)(1e9) +
                            Convert.ToInt64((string)Row.Cells[(int)LogColums.Timestamp_ns].Value);
                        if (firstRow == false)
                        {
                            Row.Cells[(int)LogColums.TimeDifference].Value = TimeDiffToText((actualTimestamp - lastTimestamp) * Sortdirection);
                        }
                        else // first value in List, there is no Difference!
                        {
                            Row.Cells[(int)LogColums.TimeDifference].Value = "--";
                            firstRow = false;
                        }
                        lastTimestamp = actualTimestamp;
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides the column whose index is in the menu item's Tag.
        /// </summary>
        private void Item_CheckedChanged(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            dataGridView1.Columns[(int)item.Tag].Visible = item.Checked;
        }

        /// <summary>
        /// Removes offline and log file devices from the interface's device collection, selects a
        /// device (directly if only one remains, otherwise through DeviceSelector) and opens
        /// DescriptionExport for its memory-buffer entry; for other devices nothing opens.
        /// </summary>
        private void exportErrorDescriptionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TALTEDEXParaInterface Interface = ParaInterface;
            foreach (var device in Interface.Devices.Values)
            {
                if(device.ConnectionType == Device.CommInterfaceType.Offline || device.ConnectionType == Device.CommInterfaceType.LogFile)
                {
                    Device value;
                    Interface.Devices.TryRemove(device.DeviceId,out value);
                }
            }

            Device selectedDev;
            if (Interface.Devices.Count == 1 )
            {
                 selectedDev = Interface.Devices.ElementAt(0).Value;
            }
            else
            {
                selectedDev = DeviceSelector.ShowSelector(Interface);
            }
            if (selectedDev == null)
            {
                return;
            }

            foreach (var entry in this.LogDevices)
            {
                if (entry.GetType() == typeof(DeviceEntryLogmessage) && selectedDev == entry.device)
                {
                    new DescriptionExport((DeviceEntryLogmessage)entry,ParaInterface).ShowDialog();
                    return;
                }
            }
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: device list on the left, log grid above a WebView2 control on the
        /// right, and a status strip with the time difference label below. timer1 ticks every 500
        /// ms once the constructor enables it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Logfenster));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportErrorDescriptionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ColumnsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.errorResetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeOfflineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FilterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ShowOldToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ShowDebugMessagesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.dataGridView2 = new System.Windows.Forms.DataGridView();
            this.ColDevice = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ErrorButton = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColErr = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MsgButton = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColMessage = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DevEntry = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.webView2Control = new Microsoft.Web.WebView2.WinForms.WebView2();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelTimeDiff = new System.Windows.Forms.ToolStripStatusLabel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.menuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.webView2Control)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView1.DefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 0);
            this.dataGridView1.Margin = new System.Windows.Forms.Padding(9, 8, 9, 8);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowHeadersWidth = 4;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new System.Drawing.Size(1957, 652);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
            this.dataGridView1.Sorted += new System.EventHandler(this.dataGridView1_Sorted);
            this.dataGridView1.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.dataGridView1_HelpRequested);
            // 
            // menuStrip1
            // 
            this.menuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.ColumnsToolStripMenuItem,
            this.errorResetToolStripMenuItem,
            this.removeOfflineToolStripMenuItem,
            this.FilterToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Padding = new System.Windows.Forms.Padding(10, 5, 0, 5);
            this.menuStrip1.Size = new System.Drawing.Size(2310, 34);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.exportErrorDescriptionsToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(46, 24);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(259, 26);
            this.openToolStripMenuItem.Text = "&Open";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Size = new System.Drawing.Size(259, 26);
            this.saveToolStripMenuItem.Text = "&Save";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // exportErrorDescriptionsToolStripMenuItem
            // 
            this.exportErrorDescriptionsToolStripMenuItem.Name = "exportErrorDescriptionsToolStripMenuItem";
            this.exportErrorDescriptionsToolStripMenuItem.Size = new System.Drawing.Size(259, 26);
            this.exportErrorDescriptionsToolStripMenuItem.Text = "Export Error-Descriptions";
            this.exportErrorDescriptionsToolStripMenuItem.Click += new System.EventHandler(this.exportErrorDescriptionsToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(256, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(259, 26);
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // ColumnsToolStripMenuItem
            // 
            this.ColumnsToolStripMenuItem.Name = "ColumnsToolStripMenuItem";
            this.ColumnsToolStripMenuItem.Size = new System.Drawing.Size(80, 24);
            this.ColumnsToolStripMenuItem.Text = "&Columns";
            // 
            // errorResetToolStripMenuItem
            // 
            this.errorResetToolStripMenuItem.Name = "errorResetToolStripMenuItem";
            this.errorResetToolStripMenuItem.Size = new System.Drawing.Size(95, 24);
            this.errorResetToolStripMenuItem.Text = "Error &Reset";
            this.errorResetToolStripMenuItem.Click += new System.EventHandler(this.errorResetToolStripMenuItem_Click);
            // 
            // removeOfflineToolStripMenuItem
            // 
            this.removeOfflineToolStripMenuItem.Name = "removeOfflineToolStripMenuItem";
            this.removeOfflineToolStripMenuItem.Size = new System.Drawing.Size(181, 24);
            this.removeOfflineToolStripMenuItem.Text = "Remove &Offline Devices";
            this.removeOfflineToolStripMenuItem.Click += new System.EventHandler(this.removeOfflineToolStripMenuItem_Click);
            // 
            // FilterToolStripMenuItem
            // 
            this.FilterToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ShowOldToolStripMenuItem,
            this.ShowDebugMessagesToolStripMenuItem});
            this.FilterToolStripMenuItem.Name = "FilterToolStripMenuItem";
            this.FilterToolStripMenuItem.Size = new System.Drawing.Size(56, 24);
            this.FilterToolStripMenuItem.Text = "&Filter";
            // 
            // ShowOldToolStripMenuItem
            // 
            this.ShowOldToolStripMenuItem.CheckOnClick = true;
            this.ShowOldToolStripMenuItem.Name = "ShowOldToolStripMenuItem";
            this.ShowOldToolStripMenuItem.Size = new System.Drawing.Size(290, 26);
            this.ShowOldToolStripMenuItem.Text = "Show Old Erros and Messages";
            this.ShowOldToolStripMenuItem.CheckedChanged += new System.EventHandler(this.ShowOldErrorsToolStripMenuItem_CheckedChanged);
            // 
            // ShowDebugMessagesToolStripMenuItem
            // 
            this.ShowDebugMessagesToolStripMenuItem.CheckOnClick = true;
            this.ShowDebugMessagesToolStripMenuItem.Name = "ShowDebugMessagesToolStripMenuItem";
            this.ShowDebugMessagesToolStripMenuItem.Size = new System.Drawing.Size(290, 26);
            this.ShowDebugMessagesToolStripMenuItem.Text = "Show Debug Messages";
            this.ShowDebugMessagesToolStripMenuItem.CheckedChanged += new System.EventHandler(this.ShowDebugMessagesToolStripMenuItem_CheckedChanged);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(55, 24);
            this.helpToolStripMenuItem.Text = "Help";
            this.helpToolStripMenuItem.Click += new System.EventHandler(this.helpToolStripMenuItem_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 34);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(6, 5, 6, 5);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.dataGridView2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Panel2.Controls.Add(this.statusStrip1);
            this.splitContainer1.Size = new System.Drawing.Size(2310, 817);
            this.splitContainer1.SplitterDistance = 347;
            this.splitContainer1.SplitterWidth = 6;
            this.splitContainer1.TabIndex = 2;
            // 
            // dataGridView2
            // 
            this.dataGridView2.AllowUserToAddRows = false;
            this.dataGridView2.AllowUserToDeleteRows = false;
            this.dataGridView2.AllowUserToResizeRows = false;
            this.dataGridView2.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView2.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColDevice,
            this.ErrorButton,
            this.ColErr,
            this.MsgButton,
            this.ColMessage,
            this.DevEntry});
            this.dataGridView2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView2.Location = new System.Drawing.Point(0, 0);
            this.dataGridView2.Margin = new System.Windows.Forms.Padding(6, 5, 6, 5);
            this.dataGridView2.Name = "dataGridView2";
            this.dataGridView2.ReadOnly = true;
            this.dataGridView2.RowHeadersVisible = false;
            this.dataGridView2.RowHeadersWidth = 4;
            this.dataGridView2.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView2.Size = new System.Drawing.Size(347, 817);
            this.dataGridView2.TabIndex = 0;
            this.dataGridView2.SelectionChanged += new System.EventHandler(this.dataGridView2_SelectionChanged);
            // 
            // ColDevice
            // 
            this.ColDevice.HeaderText = "Device";
            this.ColDevice.MinimumWidth = 6;
            this.ColDevice.Name = "ColDevice";
            this.ColDevice.ReadOnly = true;
            this.ColDevice.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColDevice.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.ColDevice.Width = 150;
            // 
            // ErrorButton
            // 
            this.ErrorButton.FalseValue = "0";
            this.ErrorButton.HeaderText = "";
            this.ErrorButton.IndeterminateValue = "2";
            this.ErrorButton.MinimumWidth = 6;
            this.ErrorButton.Name = "ErrorButton";
            this.ErrorButton.ReadOnly = true;
            this.ErrorButton.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ErrorButton.ThreeState = true;
            this.ErrorButton.TrueValue = "1";
            this.ErrorButton.Width = 20;
            // 
            // ColErr
            // 
            this.ColErr.HeaderText = "Err";
            this.ColErr.MinimumWidth = 6;
            this.ColErr.Name = "ColErr";
            this.ColErr.ReadOnly = true;
            this.ColErr.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.ColErr.Width = 40;
            // 
            // MsgButton
            // 
            this.MsgButton.FalseValue = "0";
            this.MsgButton.HeaderText = "";
            this.MsgButton.IndeterminateValue = "2";
            this.MsgButton.MinimumWidth = 6;
            this.MsgButton.Name = "MsgButton";
            this.MsgButton.ReadOnly = true;
            this.MsgButton.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.MsgButton.ThreeState = true;
            this.MsgButton.TrueValue = "1";
            this.MsgButton.Width = 20;
            // 
            // ColMessage
            // 
            this.ColMessage.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColMessage.HeaderText = "Msg";
            this.ColMessage.MinimumWidth = 6;
            this.ColMessage.Name = "ColMessage";
            this.ColMessage.ReadOnly = true;
            this.ColMessage.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColMessage.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // DevEntry
            // 
            this.DevEntry.HeaderText = "DevEntry";
            this.DevEntry.MinimumWidth = 6;
            this.DevEntry.Name = "DevEntry";
            this.DevEntry.ReadOnly = true;
            this.DevEntry.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.DevEntry.Visible = false;
            this.DevEntry.Width = 125;
            // 
            // statusStrip1
            // 
            this.statusStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelTimeDiff});
            this.statusStrip1.Location = new System.Drawing.Point(0, 791);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Padding = new System.Windows.Forms.Padding(3, 0, 26, 0);
            this.statusStrip1.Size = new System.Drawing.Size(1957, 26);
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabelTimeDiff
            // 
            this.toolStripStatusLabelTimeDiff.Name = "toolStripStatusLabelTimeDiff";
            this.toolStripStatusLabelTimeDiff.Size = new System.Drawing.Size(447, 20);
            this.toolStripStatusLabelTimeDiff.Text = "Timestamp difference: Select two lines via STRG + left mouse click";
            // 
            // timer1
            // 
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // webView2Control
            // 
            this.webView2Control.AllowExternalDrop = false;
            this.webView2Control.CreationProperties = null;
            this.webView2Control.DefaultBackgroundColor = System.Drawing.Color.Transparent;
            this.webView2Control.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webView2Control.Location = new System.Drawing.Point(0, 0);
            this.webView2Control.Margin = new System.Windows.Forms.Padding(0);
            this.webView2Control.Name = "webView2Control";
            this.webView2Control.Size = new System.Drawing.Size(1237, 97);
            this.webView2Control.Source = new System.Uri("about:blank", System.UriKind.Absolute);
            this.webView2Control.TabIndex = 8;
            this.webView2Control.ZoomFactor = 1D;
            this.webView2Control.CoreWebView2InitializationCompleted += new System.EventHandler<Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs>(this.webView2Control_CoreWebView2InitializationCompleted);
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.dataGridView1);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.webView2Control);
            this.splitContainer2.Size = new System.Drawing.Size(1957, 791);
            this.splitContainer2.SplitterDistance = 652;
            this.splitContainer2.SplitterWidth = 6;
            this.splitContainer2.TabIndex = 3;
            // 
            // Logfenster
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(16F, 31F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(2310, 851);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = new System.Drawing.Point(702, 395);
            this.MainMenuStrip = this.menuStrip1;
            this.Margin = new System.Windows.Forms.Padding(9, 8, 9, 8);
            this.Name = "Logfenster";
            this.Text = "Error Log";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Logfenster_FormClosing);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Logfenster_HelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).EndInit();
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.webView2Control)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem ColumnsToolStripMenuItem;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem errorResetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeOfflineToolStripMenuItem;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.DataGridView dataGridView2;
        /// <summary>
        /// Drives timer1_Tick, which drains newLines into the grid.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColDevice;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ErrorButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColErr;
        private System.Windows.Forms.DataGridViewCheckBoxColumn MsgButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColMessage;
        /// <summary>
        /// Hidden column holding each device row's DeviceEntry.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn DevEntry;
        private System.Windows.Forms.ToolStripMenuItem FilterToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelTimeDiff;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportErrorDescriptionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ShowOldToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ShowDebugMessagesToolStripMenuItem;
        private System.Windows.Forms.SplitContainer splitContainer2;
        public Microsoft.Web.WebView2.WinForms.WebView2 webView2Control;

        #endregion
    }
}
