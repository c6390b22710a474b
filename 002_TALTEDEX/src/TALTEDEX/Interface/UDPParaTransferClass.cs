/*
 * Runs the UDP request and answer exchange with one device endpoint. Senders call sendObject and
 * then WaitForAnswer on their own threads. A background thread started by the constructor receives
 * datagrams, parses each one in ReceiveAnswer and ends the matching transfer through Finish, which
 * wakes the waiters and reports success to the interface. The pending map, the running id counter
 * and the dropped and discover flags are all guarded by syncObject, which is also the Monitor that
 * waiters sleep on. DropDevice fails every pending transfer and closes the socket, which ends the
 * receive thread; Close ends it without failing them.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// Sends the transfer objects of one UDP device and matches the answers to them by their
    /// running id (the low 24 bits of the id word). Every answer echoes version, command and
    /// running id; its byte 5 is the fragment number. A transfer that gets no complete answer is
    /// resent by its own timer, and after the retries the device is dropped.
    /// </summary>
    public class UDPParaTransferClass
    {
        public static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private UDPParaInterface _interface;
        private IPEndPoint DevEndPoint;
        /// <summary>
        /// One socket on a system-chosen local port both sends the requests and receives the
        /// answers.
        /// </summary>
        private UdpClient client;
        private Thread receiveThread;
        private byte UDP_Data_Version;
        private long Timeout;
        private uint MaxRetries;

        private object syncObject = new object();
        private uint lastRunningID;
        /// <summary>
        /// Transfers sent and not yet finished, keyed by their 24-bit running id; entries leave
        /// only through Finish or DropDevice.
        /// </summary>
        private Dictionary<uint, Parameter_TransferObject> pending = new Dictionary<uint, Parameter_TransferObject>();
        /// <summary>
        /// Set by DropDevice or Close and never reset; once true, sendObject refuses every object
        /// and the receive loop exits on socket errors.
        /// </summary>
        private bool dropped;
        private bool discoverAnswered;

        public UDPParaTransferClass(UDPParaInterface udpInterface, IPEndPoint endPoint, int timeout, int maxRetries, byte version)
        {
            _interface = udpInterface;
            DevEndPoint = endPoint;
            Timeout = timeout;
            MaxRetries = (uint)maxRetries;
            UDP_Data_Version = version;

            // Port 0 lets the system pick a free local port.
            client = new UdpClient(0);
            receiveThread = new Thread(ReceiveLoop);
            // A background thread does not keep the process alive, and it starts here, before any
            // send.
            receiveThread.IsBackground = true;
            receiveThread.Name = "UDP " + endPoint.ToString();
            receiveThread.Start();
        }

        /// <summary>
        /// The first call gives the object its running id and starts its timer; a call for an
        /// object that is still pending is a resend. Each send carries the number of sends before
        /// it in its retry byte and counts one up, so the timer drops the device after the first
        /// send and maxRetries resends. Objects that are no longer pending (answered, or their
        /// device dropped) are not sent again.
        /// </summary>
        public void sendObject(Parameter_TransferObject o)
        {
            lock (syncObject)
            {
                // The object is never added to pending, so WaitForAnswer returns false at once.
                if (dropped)
                {
                    o.error_id = UDPErrorException.UDPTransferErrors.TIMEOUT_ERROR;
                    return;
                }
                if (o.runningID == 0)
                {
                    // Counts 1, 2, ... 0xFFFFFF and wraps to 1, so an id is never 0 (0 marks an
                    // unsent object) and always fits 24 bits; from 0xFFFFFF, 0xFFFFFF % 0xFFFFFF =
                    // 0 gives 1.
                    lastRunningID = (lastRunningID % 0xFFFFFF) + 1;
                    o.runningID = lastRunningID;
                    // After a wrap, this replaces any object still pending under the same id.
                    pending[o.runningID] = o;
                    o.StartTimeoutTimer(Timeout, MaxRetries);
                }
                else if (!pending.ContainsKey(o.runningID))
                {
                    // A resend from the timer for a transfer already finished or dropped is
                    // skipped here.
                    return;
                }
                byte[] data = o.toStream(UDP_Data_Version).ToArray();
                client.Send(data, data.Length, DevEndPoint);
                o.retries++;
            }
        }

        /// <summary>
        /// Waits until the object is answered or its device dropped. Returns false when the device
        /// was dropped, and throws UDPErrorException when the device answered with an error.
        /// </summary>
        public bool WaitForAnswer(Parameter_TransferObject o)
        {
            lock (syncObject)
            {
                // The identity check ends the wait for an object whose id entry was replaced after
                // a wrap, not only for one that was removed.
                while (pending.ContainsKey(o.runningID) && pending[o.runningID] == o)
                {
                    // Wait releases syncObject so the receive thread can finish transfers. The
                    // waiter is woken by PulseAll in Finish, DropDevice or a discovery answer, and
                    // the loop re-checks after every wake.
                    Monitor.Wait(syncObject);
                }
            }
            // A drop and an error answer are both read from error_id, after the lock is released.
            if (o.error_id == UDPErrorException.UDPTransferErrors.TIMEOUT_ERROR)
            {
                return false;
            }
            if (o.error_id != UDPErrorException.UDPTransferErrors.OK)
            {
                throw new UDPErrorException(o.error_id);
            }
            return true;
        }

        /// <summary>
        /// Asks the address whether a device answers: a BROADCAST_SEND header, resent after each
        /// timeout up to the retry count, until a BROADCAST_ANSWER arrives.
        /// </summary>
        public bool Discover()
        {
            lock (syncObject)
            {
                discoverAnswered = false;
                // With MaxRetries 3 this sends at most 4 requests and waits up to 4 × Timeout ms
                // in all. It stops early once the receive thread sets discoverAnswered.
                for (uint retry = 0; retry <= MaxRetries && !discoverAnswered; retry++)
                {
                    byte[] request = new byte[] { UDP_Data_Version, (byte)Parameter_TransferObject.PARA_CMD.BROADCAST_SEND, 0, 0, 0, (byte)retry };
                    client.Send(request, request.Length, DevEndPoint);
                    // Waiting releases syncObject, so ReceiveAnswer can take it, set the flag and
                    // pulse before the timeout runs out.
                    Monitor.Wait(syncObject, (int)Timeout);
                }
                return discoverAnswered;
            }
        }

        /// <summary>
        /// Every pending transfer fails with a timeout, the socket is closed and the interface
        /// reports the device as removed before the waiting calls return.
        /// </summary>
        public void DropDevice()
        {
            lock (syncObject)
            {
                // A second call, for example from a later timer, does nothing.
                if (dropped)
                {
                    return;
                }
                dropped = true;
                foreach (Parameter_TransferObject o in pending.Values)
                {
                    o.StopTimeoutTimer();
                    o.error_id = UDPErrorException.UDPTransferErrors.TIMEOUT_ERROR;
                }
                pending.Clear();
                // Closing makes the blocking Receive on the receive thread throw; because dropped
                // is already true, the loop then returns.
                client.Close();
            }
            // The log and the callback run without syncObject held.
            logger.Error("UDP Device " + ToString() + " dropped");
            _interface.TransferDeviceDropped();
            lock (syncObject)
            {
                // PulseAll must be called while holding the lock, or Monitor throws
                // SynchronizationLockException.
                Monitor.PulseAll(syncObject);
            }
        }

        public void Close()
        {
            // Unlike DropDevice, this neither fails the pending transfers nor calls the interface.
            // It only stops later sends and ends the receive loop.
            lock (syncObject)
            {
                dropped = true;
                client.Close();
            }
        }

        /// <summary>
        /// Ends a transfer whose answer is complete or failed. Only successful ones go to
        /// TransferCompleted, outside the lock; failures reach the caller only through
        /// WaitForAnswer.
        /// </summary>
        private void Finish(Parameter_TransferObject o, Parameter_TransferObject.PARA_CMD answer)
        {
            lock (syncObject)
            {
                o.StopTimeoutTimer();
                // Removing the entry is what lets WaitForAnswer leave its loop.
                pending.Remove(o.runningID);
                Monitor.PulseAll(syncObject);
            }
            if (o.error_id == UDPErrorException.UDPTransferErrors.OK)
            {
                _interface.TransferCompleted(o, answer);
            }
        }

        private void ReceiveLoop()
        {
            while (true)
            {
                // Receive overwrites remote with the sender's address and port.
                IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                byte[] data;
                try
                {
                    data = client.Receive(ref remote);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    // Other socket errors do not end the thread while the device is still active.
                    if (dropped) return;
                    continue;
                }
                // IPEndPoint equality compares both address and port, so datagrams from any other
                // sender are ignored.
                if (!remote.Equals(DevEndPoint))
                {
                    continue;
                }
                if (data.Length < Parameter_TransferObject.cLengthHeader)
                {
                    logger.Warn(new UDPErrorException(UDPErrorException.UDPTransferErrors.TELEGRAM_TOO_SHORT).Message);
                    continue;
                }
                try
                {
                    ReceiveAnswer(data);
                }
                catch (Exception ex)
                {
                    // The transfer stays pending and is resent, so a bad answer ends in its retries.
                    logger.Error("UDP answer from " + ToString() + " could not be handled", ex);
                }
            }
        }

        private void ReceiveAnswer(byte[] data)
        {
            Parameter_TransferObject.PARA_CMD command = (Parameter_TransferObject.PARA_CMD)data[Parameter_TransferObject.cPositionType];
            // Four bytes are read in machine byte order and the top byte is masked; on
            // little-endian, the bytes 05 00 00 7F give 0x7F000005 & 0xFFFFFF = 5.
            uint id = BitConverter.ToUInt32(data, Parameter_TransferObject.cPositionRunningID) & 0xFFFFFF;
            int fragment = data[Parameter_TransferObject.cPositionRetry];

            Parameter_TransferObject o;
            lock (syncObject)
            {
                // A discovery answer is taken before the id lookup, so its running id is never
                // checked.
                if (command == Parameter_TransferObject.PARA_CMD.BROADCAST_ANSWER)
                {
                    discoverAnswered = true;
                    Monitor.PulseAll(syncObject);
                    return;
                }
                // Answers for an id that is not pending are only logged, for example one arriving
                // after its transfer finished.
                if (!pending.TryGetValue(id, out o))
                {
                    logger.Warn("UDP answer for unknown Packet id " + id.ToString() + " from " + ToString());
                    return;
                }
            }

            // Parsing runs outside the lock. The reader covers only the bytes after the header and
            // decodes text as ISO-8859-1.
            BinaryReader reader = new BinaryReader(new MemoryStream(data, Parameter_TransferObject.cLengthHeader, data.Length - Parameter_TransferObject.cLengthHeader), Encoding.GetEncoding(28591));
            try
            {
                switch (command)
                {
                    case Parameter_TransferObject.PARA_CMD.PARAMETER_ERROR:
                        // Two 16-bit fields are skipped; the third is the device's error code,
                        // which makes WaitForAnswer throw.
                        reader.ReadUInt16();
                        reader.ReadUInt16();
                        o.error_id = (UDPErrorException.UDPTransferErrors)reader.ReadUInt16();
                        break;
                    case Parameter_TransferObject.PARA_CMD.PARAMETER_WRITE_ANSWER:
                        break;
                    case Parameter_TransferObject.PARA_CMD.PARAMETER_READ_ANSWER:
                        Parameter_TransferObjectSingle single = (Parameter_TransferObjectSingle)o;
                        reader.ReadUInt16();
                        reader.ReadUInt16();
                        ushort count = reader.ReadUInt16();
                        ushort length = reader.ReadUInt16();
                        // A false result means more fragments are expected. The timer is reloaded
                        // and the transfer stays pending, because Finish is not reached.
                        if (!single.ReceiveData(reader, fragment, length, count))
                        {
                            o.ReloadTimeoutTimer();
                            return;
                        }
                        single.para.UpdateParameterFromStream(single.ReceivedDataStream(), single.SubID, single.SubIDCount);
                        break;
                    case Parameter_TransferObject.PARA_CMD.PARAMETER_READ_BURST_ANSWER:
                        Parameter_TransferObjectBurst burst = (Parameter_TransferObjectBurst)o;
                        reader.ReadUInt16();
                        // The 16-bit length field may not exceed the bytes present after
                        // cPositionData.
                        if (reader.ReadUInt16() > data.Length - Parameter_TransferObjectBurst.cPositionData)
                        {
                            o.error_id = UDPErrorException.UDPTransferErrors.TELEGRAM_TOO_SHORT_BURST;
                            break;
                        }
                        foreach (Parameter p in burst.list)
                        {
                            // On a mismatch the parameters before it are already updated.
                            if (reader.ReadUInt16() != p.ParaID)
                            {
                                o.error_id = UDPErrorException.UDPTransferErrors.PARA_ID_NOT_FOUND;
                                // This break leaves only the foreach; the next break ends the
                                // case.
                                break;
                            }
                            p.UpdateParameterFromStream(reader, 0, p.SubIDCount);
                        }
                        break;
                    case Parameter_TransferObject.PARA_CMD.PARAMETER_READ_MEMORY_RESPONSE:
                        Parameter_TransferObjectMemory memory = (Parameter_TransferObjectMemory)o;
                        reader.ReadUInt16();
                        reader.ReadUInt32();
                        // The area index comes from the telegram. An index the list does not hold
                        // throws out to ReceiveLoop, which leaves the transfer pending until its
                        // retries run out.
                        MemoryArea area = memory.list[reader.ReadUInt16()];
                        int offset = (int)reader.ReadUInt32();
                        // The area data is taken from the raw buffer from cLengthRequest on, not
                        // through the reader.
                        area.ReceiveData(data, offset, Parameter_TransferObjectMemory.cLengthRequest, data.Length - Parameter_TransferObjectMemory.cLengthRequest);
                        if (!memory.isComplete)
                        {
                            o.ReloadTimeoutTimer();
                            return;
                        }
                        break;
                    default:
                        o.error_id = UDPErrorException.UDPTransferErrors.UNKNOWN_PACKET_TYPE;
                        break;
                }
            }
            catch (EndOfStreamException)
            {
                // The payload was shorter than the fields read from it.
                o.error_id = UDPErrorException.UDPTransferErrors.TELEGRAM_TOO_SHORT;
            }
            catch (UDPErrorException)
            {
                o.error_id = UDPErrorException.UDPTransferErrors.TOO_MUCH_DATA;
            }
            // Every path that did not return above ends the transfer here, with or without an
            // error. An exception not caught above, such as an InvalidCastException when the
            // answer type does not fit the object's class, skips Finish.
            Finish(o, command);
        }

        public override string ToString()
        {
            // Names the device in the log messages.
            return "UDP: " + DevEndPoint.ToString();
        }
    }
}
