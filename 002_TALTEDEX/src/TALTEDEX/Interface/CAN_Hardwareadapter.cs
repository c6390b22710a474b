/*
 * Opens and closes one PCAN-Basic CAN channel and hands every received frame to a caller-supplied
 * delegate on a dedicated receiver thread. connect initializes the channel from a
 * CAN_HardwareSettings, sets up a dated log folder for the driver's log and a Debug trace file,
 * then starts or resumes the receiver. disconnect pauses that thread through a manual-reset event
 * and releases the channel, so connect and disconnect can alternate while one thread lives on. The
 * driver signals an auto-reset event when frames arrive, and the thread then drains the queue.
 * AktivesTelegram holds the buffer and progress of a telegram being assembled.
 */
using System;
using System.Threading;

using Peak.Can.Basic;
using TPCANHandle = System.Byte;

namespace TALTEDEX.Interface
{
    public class CAN_Hardwareadapter
    {
        /// <summary>
        /// Holds the values passed to PCANBasic.Initialize; the handle in it is also used for every
        /// later Read, Reset and SetValue on the channel.
        /// </summary>
        private CAN_HardwareSettings settings;
        /// <summary>
        /// Counted up by AddDevice only while connected, counted down by RemoveDevice, and set back
        /// to zero by disconnect.
        /// </summary>
        private UInt16 connected_devices;

        public static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public Boolean is_initalized;
       
        /// <summary>
        /// The driver signals this event when frames arrive. Being auto-reset, each wait consumes
        /// one signal, so the receiver must drain the whole queue after waking.
        /// </summary>
        private AutoResetEvent m_ReceiveEvent;
        /// <summary>
        /// Gate for the receiver loop: connect sets it and disconnect resets it. Because it is
        /// manual-reset, it stays open for every pass of the loop until disconnect closes it.
        /// </summary>
        private ManualResetEvent m_ConnectedEvent;

        public Thread Receiver_Worker;
        /// <summary>
        /// Called on the receiver thread for each frame whose ID is non-zero; null means frames are
        /// only logged.
        /// </summary>
        public CAN_Message_Receive_delegate CAN_Message_Receive;

        public CAN_Hardwareadapter(CAN_HardwareSettings _settings)
        {
            settings = _settings;
            m_ReceiveEvent = new AutoResetEvent(false);
            m_ConnectedEvent = new ManualResetEvent(false);
            CAN_Message_Receive = null;
            Receiver_Worker = null;
            connected_devices = 0;
        }
        /// <summary>
        /// When the object is collected, the finalizer resets and releases the channel through the
        /// same path as an explicit disconnect.
        /// </summary>
        ~CAN_Hardwareadapter()
        {
            disconnect();
        }

        /// <summary>
        /// Returns false and counts nothing while no channel is initialized, i.e. before connect
        /// succeeds or after disconnect.
        /// </summary>
        public bool AddDevice()
        {
            if (is_initalized)
            {
                connected_devices++;
                return true;
            }
            else
                return false;
        }

        public void RemoveDevice()
        {
            connected_devices--;
        }

        public bool connect()
        {


            TPCANStatus stsResult;

            // Connects a selected PCAN-Basic channel
            //
            stsResult = PCANBasic.Initialize(settings.CANHandle, settings.Baud, settings.Hw, settings.io_n, settings.int_n);

            if (stsResult != TPCANStatus.PCAN_ERROR_OK)
            {
                // For the initialize error the channel is also reset and released before returning
                // false; other errors return false without touching it.
                logger.Error("CAN: Cannot connect. Status: " + stsResult);
                if (stsResult == TPCANStatus.PCAN_ERROR_INITIALIZE)
                {
                    PCANBasic.Reset(settings.CANHandle);
                    PCANBasic.Uninitialize(settings.CANHandle);
                    return false;
                }
                return false;
            }

            /// Logger starten
            if (System.Diagnostics.Debug.Listeners.Count == 1)
            {
                /// CAN-Modul
                String LogFilePath = System.Windows.Forms.Application.LocalUserAppDataPath + "\\" + System.DateTime.Today.ToString("yyyy_MM_dd");
                if (!System.IO.Directory.Exists(LogFilePath))
                {
                    System.IO.Directory.CreateDirectory(LogFilePath);
                }
                var tmp_ci = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("nl-NL");
                LogFilePath += "\\canlog.txt";
                Thread.CurrentThread.CurrentCulture = tmp_ci;

                // The file listener is added only while exactly one listener is registered.
                // Afterwards the count is two, so later connects skip this block and the same
                // canlog.txt keeps being appended to.
                System.Diagnostics.TextWriterTraceListener myTextListenerCAN = new System.Diagnostics.TextWriterTraceListener(new System.IO.FileStream(LogFilePath, System.IO.FileMode.Append));
                System.Diagnostics.Debug.Listeners.Add(myTextListenerCAN);
                System.Diagnostics.Debug.AutoFlush = true;
            }


            // Always true here, because every failed Initialize has already returned above.
            if (stsResult == TPCANStatus.PCAN_ERROR_OK)
            {
                // From here on AddDevice accepts devices until disconnect clears this flag.
                is_initalized = true;

                UInt32 iBuffer;
                // Resets the Client of the PCAN-ISA Bus
                PCANBasic.Reset(settings.CANHandle);
                iBuffer = PCANBasic.PCAN_PARAMETER_ON;
                // Enables automatic reset after bus-off, so the channel recovers without another
                // connect.
                PCANBasic.SetValue(settings.CANHandle, TPCANParameter.PCAN_BUSOFF_AUTORESET, ref iBuffer, sizeof(UInt32));
                /// Writing Files
                String LogFilePath = System.Windows.Forms.Application.LocalUserAppDataPath + "\\" + System.DateTime.Today.ToString("yyyy_MM_dd");
                if (!System.IO.Directory.Exists(LogFilePath))
                {
                    System.IO.Directory.CreateDirectory(LogFilePath);
                }

                // Log settings go to PCAN_NONEBUS, i.e. they are set globally rather than on this
                // channel. The folder is named by today's date in year_month_day form.
                PCANBasic.SetValue(PCANBasic.PCAN_NONEBUS, TPCANParameter.PCAN_LOG_LOCATION, LogFilePath, (UInt32)LogFilePath.Length);
                // iBuffer still holds PCAN_PARAMETER_ON from the bus-off setting above, so this
                // switches driver logging on.
                PCANBasic.SetValue(PCANBasic.PCAN_NONEBUS, TPCANParameter.PCAN_LOG_STATUS, ref iBuffer, 4);
                String TextBuffer = "Systemstart";
                PCANBasic.SetValue(PCANBasic.PCAN_NONEBUS, TPCANParameter.PCAN_LOG_TEXT, TextBuffer, (UInt32)TextBuffer.Length);
                iBuffer = 0x00;
                PCANBasic.SetValue(PCANBasic.PCAN_NONEBUS, TPCANParameter.PCAN_LOG_CONFIGURE, ref iBuffer, 4);

                // The receiver thread is created once (again only if it has ended); later
                // connects register the receive event with the new channel and let the thread
                // that disconnect paused continue.
                if (Receiver_Worker == null || !Receiver_Worker.IsAlive)
                {
                    // Thread name, priority and background flag are set just after Start. As a
                    // background thread it does not keep the process alive on exit.
                    Receiver_Worker = new Thread(Receiver);
                    Receiver_Worker.Start();
                    Receiver_Worker.Name = "CAN Receiver";
                    Receiver_Worker.Priority = ThreadPriority.Highest;
                    Receiver_Worker.IsBackground = true;
                }
                else
                {
                    // The same event object is registered again because disconnect released the
                    // channel that had it; the running thread keeps waiting on it unchanged.
                    iBuffer = unchecked((UInt32)m_ReceiveEvent.SafeWaitHandle.DangerousGetHandle().ToInt64());
                    PCANBasic.SetValue(settings.CANHandle, TPCANParameter.PCAN_RECEIVE_EVENT, ref iBuffer, sizeof(UInt32));
                }
                // Opens the gate so the receiver thread, whether new or paused, passes its first
                // wait.
                m_ConnectedEvent.Set();

                logger.Info("CAN Device Connected:" + stsResult);
                return true;
            }
            else
                return false;
        }
        public void disconnect()
        {
            // Cleared first, so AddDevice refuses new devices from this point on.
            is_initalized = false;

            if (Receiver_Worker != null && Receiver_Worker.IsAlive)
            {
                // The thread is paused, not ended: it waits at the top of its receive loop, where
                // it holds no lock, and continues from there on the next connect.
                m_ConnectedEvent.Reset();
            }

            PCANBasic.Reset(settings.CANHandle);  // Releases a PCAN Channel
            PCANBasic.Uninitialize(settings.CANHandle); // Releases a current connected PCAN-Basic channel
            // All counted devices are dropped with the channel, whatever RemoveDevice calls came
            // before.
            connected_devices = 0;
            logger.Info("CAN Device disconnect");
        }
        public byte CAN_Handle
        {
            get
            {
                return settings.CANHandle;
            }
        }
        private void Receiver()
        {
            try
            {
                TPCANStatus stsResult;
                TPCANMsg CANMsg;
                Boolean MessagesReadSuccessfully;


                // The event's native handle is given to the driver as a 32-bit value, so the
                // driver can signal it when frames are queued.
                UInt32 iBuffer = unchecked((UInt32)m_ReceiveEvent.SafeWaitHandle.DangerousGetHandle().ToInt64());
                stsResult = PCANBasic.SetValue(settings.CANHandle, TPCANParameter.PCAN_RECEIVE_EVENT, ref iBuffer, sizeof(UInt32));






                if (stsResult != TPCANStatus.PCAN_ERROR_OK)
                {
                    // If the event cannot be registered, an error box is shown until it is closed
                    // and the thread ends without receiving anything.
                    Forms.InfoBox errorbox = new Forms.InfoBox("Error!", CANParaInterface.GetFormatedError(stsResult), "", "", Forms.InfoBox.InfoBoxButtons.OK, Forms.InfoBox.InfoBoxIcons.ERROR);
                    errorbox.ShowDialog();
                    logger.Error("CAN-Error on Receive: " + CANParaInterface.GetFormatedError(stsResult));
                }
                else
                {
                    while (true)
                    {
                        MessagesReadSuccessfully = true;
                        // While disconnected the thread waits here until connect lets it continue.
                        m_ConnectedEvent.WaitOne();
                        // The 10000 ms timeout makes the loop read the queue at least every 10
                        // seconds, even if a signal is missed or never comes.
                        m_ReceiveEvent.WaitOne(10000);
                        // Reading continues until the queue reports empty, since one signal can
                        // stand for several queued messages; any other error also ends it until
                        // the next signal.
                        while (MessagesReadSuccessfully)
                        {
                            stsResult = PCANBasic.Read(settings.CANHandle, out CANMsg);
                            if (stsResult == TPCANStatus.PCAN_ERROR_OK)
                            {
                                // Bytes 0 to 7 are always formatted, whatever LEN is, with the
                                // read status appended.
                                logger.DebugFormat("CAN Receive\t{0:X4} {1:D}:\t{2:X2}{3:X2}{4:X2}{5:X2} {6:X2}{7:X2}{8:X2}{9:X2} " + stsResult, CANMsg.ID, CANMsg.LEN,
                                     CANMsg.DATA[0], CANMsg.DATA[1], CANMsg.DATA[2], CANMsg.DATA[3],
                                    CANMsg.DATA[4], CANMsg.DATA[5], CANMsg.DATA[6], CANMsg.DATA[7]);



                                // A frame with ID 0 is logged but never passed to the handler.
                                if ((CANMsg.ID != 0) && CAN_Message_Receive != null)
                                {
                                    // The handler runs on the receiver thread at highest priority,
                                    // so slow handlers delay reading the bus; a handler's error is
                                    // logged and the next message is read.
                                    try
                                    {
                                        CAN_Message_Receive(CANMsg);
                                    }
                                    catch (Exception e)
                                    {
                                        logger.Error("CAN-Error in receive handler: ", e);
                                    }
                                }

                            }

                            // Die Queue wurde geleert. Da das Ereignis sehr oft ausgelöst wird und die Anwendung 
                            // extrem schnell ist, sollte der folgende Fehler nur selten auftreten.
                            else if (stsResult == TPCANStatus.PCAN_ERROR_QRCVEMPTY)
                                MessagesReadSuccessfully = false;

                            else  // wenn Statusmelung
                            if (CANMsg.MSGTYPE == TPCANMessageType.PCAN_MESSAGE_STATUS)
                            {
                                // A status frame is only logged; reading stops until the next
                                // signal or timeout.
                                logger.Warn("CAN Bus Status Message: " + stsResult);
                                MessagesReadSuccessfully = false;
                            }

                            else
                            {
                                // For any other status, the frame as Read left it is logged with
                                // that status and passed to the handler if its ID is non-zero.
                                // Reading then stops until the next signal or timeout.
                                logger.DebugFormat("CAN Receive\t{0:X4} {1:D}:\t{2:X2}{3:X2}{4:X2}{5:X2} {6:X2}{7:X2}{8:X2}{9:X2} " + stsResult, CANMsg.ID, CANMsg.LEN,
                                    CANMsg.DATA[0], CANMsg.DATA[1], CANMsg.DATA[2], CANMsg.DATA[3],
                                    CANMsg.DATA[4], CANMsg.DATA[5], CANMsg.DATA[6], CANMsg.DATA[7]);
                                if ((CANMsg.ID != 0) && CAN_Message_Receive != null)
                                {
                                    try
                                    {
                                        CAN_Message_Receive(CANMsg);
                                    }
                                    catch (Exception e)
                                    {
                                        logger.Error("CAN-Error in receive handler: ", e);
                                    }
                                }
                                MessagesReadSuccessfully = false;
                            }
                        }
                    }
                }
            }
            catch (ThreadAbortException e)
            {
                // An abort ends the thread after logging; connect then starts a new one, since
                // IsAlive is false.
                logger.Error("CAN-Error Thread Abort Receiver: ", e);
            }

        }

    }
    /// <summary>
    /// Read-only set of values fixed at construction; io_n and int_n are passed to
    /// PCANBasic.Initialize as its fourth and fifth arguments.
    /// </summary>
    public class CAN_HardwareSettings
    {
        private TPCANType _Hw;
        private TPCANBaudrate _Baud;
        private TPCANHandle _CANHandle;
        private UInt16 _int_n;
        private UInt32 _io_n;

        public TPCANType Hw
        {
            get { return _Hw; }
        }
        public TPCANBaudrate Baud
        {
            get { return _Baud; }
        }
        public TPCANHandle CANHandle
        {
            get { return _CANHandle; }
        }
        public UInt16 int_n
        {
            get { return _int_n; }
        }
        public UInt32 io_n
        {
            get { return _io_n; }
        }


        public CAN_HardwareSettings(TPCANType Hw, TPCANBaudrate Baud, TPCANHandle CANHandle, UInt16 int_n, UInt32 io_n)
        {
            _Hw = Hw;
            _Baud = Baud;
            _CANHandle = CANHandle;

            _int_n = int_n;
            _io_n = io_n;

        }

    }


    /// <summary>
    /// repräsentiert die aktuell bearbeitete Telegramme
    /// deren Buffer, Pos, Status
    /// </summary>
    public class AktivesTelegram
    {
        /// <summary>
        /// Allocated once with the length given to the constructor; bufferposition marks how far it
        /// has been filled.
        /// </summary>
        public Byte[] buffer;
        public UInt16 bufferposition;
        public Byte Packet_subnumber;  // PackeNummer, die an einem Schlag durch meherer Packetes übertragen wird
        public bool completed;
        public bool error; // Fehlernummern innehalb des Messages CANMessages.INVALID_DATA, CANMessages.INVALID_STARTADR .INVALID_DATALENGTH, CANMessages.INVALID_MEMORY_TYPE

        public MemoryArea MemArea;
        public byte error_number;

        /// <summary>
        /// error_number is not set here and starts at 0; MemArea stays null until assigned, and
        /// ToString then reports "Parameter".
        /// </summary>
        public AktivesTelegram(UInt32 laenge)
        {
            buffer = new Byte[laenge];
            bufferposition = 0;
            Packet_subnumber = 0;
            completed = false;
            error = false;
            MemArea = null;

        }
        /// <summary>
        /// Without a memory area the text is "Parameter"; otherwise MemArea's debug info followed
        /// by its data.
        /// </summary>
        public override string ToString()
        {
            if (MemArea == null)
            {
                return "Parameter";
            }
            return MemArea.DebugInfo() + " Data: " + MemArea.ToString();
        }

    }
}
