/*
 * Base class for one pending UDP parameter transfer. Each subclass turns itself into a request
 * packet in toStream and clears any partly received answer in PrepareResend. This class owns the
 * retry timer. After StartTimeoutTimer arms it, each elapse either resets and resends the object
 * through the parent, or, once retries exceeds the maximum, records a timeout error, stops the
 * timer and has the parent drop the device.
 */
using log4net;
using System;
using System.IO;
using System.Reflection;
using System.Timers;

namespace TALTEDEX.Interface
{
    public abstract class Parameter_TransferObject
    {
        #region Enum

        public enum PARA_CMD : byte
        {
            BROADCAST_SEND = 1,
            BROADCAST_ANSWER = 2,
            PARAMETER_READ_REQUEST = 3,
            PARAMETER_READ_ANSWER = 4,
            PARAMETER_WRITE_REQUEST = 5,
            PARAMETER_WRITE_ANSWER = 6,
            PARAMETER_ERROR = 7,
            PARAMETER_READ_BURST_REQUEST = 8,
            PARAMETER_READ_BURST_ANSWER = 9,
            PARAMETER_READ_MEMORY_REQUEST = 10,
            PARAMETER_READ_MEMORY_RESPONSE = 11,
        }
        #endregion

        #region public

        /// <summary>
        /// Header shared by all subclasses: byte 0 is the version, byte 1 the command, and bytes 2
        /// to 5 a uint id. BinaryWriter writes little-endian, so a retry count shifted left by 24
        /// lands in byte 5.
        /// </summary>
        public const int cLengthHeader = 6;
        public const int cPositionProtocolVersionNumber = 0;
        public const int cPositionType = 1;
        public const int cPositionRunningID = 2;
        public const int cPositionRetry = 5;

        //laufende Nummer des Transfers
        public uint runningID;
        //Kommandobyte
        protected PARA_CMD _command;

        /// <summary>
        /// Constructors set this to OK, and the timeout handler sets it to TIMEOUT_ERROR once
        /// retries run out.
        /// </summary>
        public UDPErrorException.UDPTransferErrors error_id;

        public bool isBackground;
        protected UDPParaTransferClass _parent;

        /// <summary>
        /// Replaced on every StartTimeoutTimer call. _TimeoutValue is kept so that
        /// ReloadTimeoutTimer can restore the interval.
        /// </summary>
        Timer retry_timer;
        uint _MaxRetries;
        long _TimeoutValue;
        /// <summary>
        /// The timeout handler compares this with the maximum, and each toStream packs it into the
        /// top byte of the id.
        /// </summary>
        public byte retries;
        #endregion

        public static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        //einzelnes Byte Array für UDP erstellen.
        public abstract MemoryStream toStream(byte UDP_Data_Version);
        public abstract void PrepareResend();

        /// <summary>
        /// Hashes by running ID cast to int, so ids above int.MaxValue become negative hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)runningID;
        }

        public void StartTimeoutTimer(long timeout_ms, uint maxRetries)
        {
            _TimeoutValue = timeout_ms;
            _MaxRetries = maxRetries;

            // The old timer is stopped and disposed first, so calling this again never leaves a
            // second timer firing.
            if (retry_timer != null)
            {
                retry_timer.Stop();
                retry_timer.Dispose();
            }
            // A System.Timers.Timer auto-resets by default, so Elapsed repeats every timeout_ms
            // until the timer is stopped.
            retry_timer = new Timer(timeout_ms);
            retry_timer.Elapsed += new ElapsedEventHandler(timeout_timer_Tick);
            retry_timer.Start();
        }

        /// <summary>
        /// StartTimeoutTimer must run first, because retry_timer is null until then.
        /// </summary>
        public void StopTimeoutTimer()
        {
            retry_timer.Stop();
        }

        public void ReloadTimeoutTimer()
        {
            // Assigning Interval on a running System.Timers.Timer restarts its countdown, which
            // pushes the next timeout a full period out.
            retry_timer.Interval = _TimeoutValue;
        }


        /// <summary>
        /// Runs on a thread-pool thread raised by the timer, not on the thread that started it.
        /// </summary>
        private void timeout_timer_Tick(object source, ElapsedEventArgs e)
        {
            logger.Warn("UDP Transfer with Object Packet id " + runningID.ToString() + " Has a Timeout. Retry Counter: " + retries.ToString());
            // The comparison is strict: with maxRetries 3, a retries value of 3 still resends, and
            // only 4 or more fails.
            if (retries > _MaxRetries)
            {
                if (isBackground)
                {
                    logger.Error("UDP Background Transfer with Object Packet id " + runningID.ToString() + " failed, Max Retries exceeded. Device: " + _parent.ToString());
                }
                else
                {
                    logger.Error("UDP Transfer with Object Packet id " + runningID.ToString() + " failed, Max Retries exceeded. Device: " + this._parent.ToString());
                }

                error_id = UDPErrorException.UDPTransferErrors.TIMEOUT_ERROR;

                // The timer is stopped before the device is dropped, so no later elapse can
                // trigger another resend.
                this.StopTimeoutTimer();
                _parent.DropDevice();

            }
            else
            {
                logger.Warn("Packet id " + runningID.ToString() + " resend requested: " + this.ToString());
                // Clears partial receive state first. The timer keeps running, so another elapse
                // follows if no answer arrives.
                PrepareResend();
                _parent.sendObject(this);
            }

        }


    }
}
