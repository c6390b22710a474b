/*
 * Streams serial frames to a local TCP client in pcap format so that a capture tool can read them
 * live. The constructor binds a listener to the loopback address on port 19000 and starts an
 * asynchronous accept. When a client connects, the global pcap header is sent and a receive is
 * posted; any completion of that receive ends the session and starts a new accept, so one client
 * is served at a time. SendSerialPacket and SendSerialError write a record header followed by the
 * bytes, but only while a client socket is held, and send failures are dropped. The handler field
 * is shared between the accept callback and the senders.
 */
using log4net;
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace TALTEDEX.Interface
{
    public class WiresharkDebugInterface
    {
   
        public static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        // Incoming data from the client.
        private Socket handler = null;
        private Socket listener = null;

        /// <summary>
        /// Only tells whether the listener was set up; whether a client is attached is judged by
        /// handler being non-null.
        /// </summary>
        private bool connected = false;

        public WiresharkDebugInterface()
        {
            try
            {
                IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Loopback, 19000);            
                listener = new Socket(localEndPoint.AddressFamily, SocketType.Stream,
                   ProtocolType.Tcp);
                listener.Bind(localEndPoint);
                // The backlog is 100, but only one accept is pending at any time.
                listener.Listen(100);
                listener.BeginAccept(
                    new AsyncCallback(WiresharkAcceptCallback),
                    listener);
                connected = true;
            }
            catch (Exception e)
            {
                logger.Error("Cannot open Wireshark debug interface", e);
                connected = false;
            }
        }

        /// <summary>
        /// Sends the first length bytes of data, so length must not exceed data.Length.
        /// </summary>
        public void SendSerialPacket(uint length, byte[] data)
        {
            if (!connected)
                return;
            if (handler == null)
                return;

            try
            {
                uint datetime;
                uint us;
                System.DateTime cycleStart = System.DateTime.Now;
                // Truncates to whole seconds at 10,000,000 ticks per second; the remainder divided
                // by 10 gives microseconds, so a remainder of 2,500,000 ticks gives 250000.
                System.DateTime t = new System.DateTime(cycleStart.Ticks / 10000000 * 10000000);

                datetime = DateTimeToUnixTimestamp(cycleStart);
                us = (uint)((cycleStart.Ticks - t.Ticks) / 10);

                pcap_hdr_p p = new pcap_hdr_p(length, datetime, us);
                handler.Send(p.ToByteArray());
                handler.Send(data, (int)length, SocketFlags.None);
            }
            catch
            { }
        }

        public void SendSerialError(byte ErrorCode, ushort runningCounter)
        {
            if (!connected)
                return;
            if (handler == null)
                return;

            try
            {
                uint datetime;
                uint us;
                System.DateTime cycleStart = System.DateTime.Now;
                System.DateTime t = new System.DateTime(cycleStart.Ticks / 10000000 * 10000000);

                datetime = DateTimeToUnixTimestamp(cycleStart);
                us = (uint)((cycleStart.Ticks - t.Ticks) / 10);

                // The record length matches the 7 bytes built below.
                pcap_hdr_p p = new pcap_hdr_p(7, datetime, us);
                handler.Send(p.ToByteArray());
                byte[] error = new byte[7];
                error[0] = 0;  //channel
                error[1] = 0x6A; //error
                error[2] = ErrorCode; //error
                // The running counter goes out low byte first: 0x1234 is sent as 0x34 then 0x12.
                error[3] = (byte)(runningCounter); //error
                error[4] = (byte)(runningCounter>>8); //error
                error[5] = 0; //error
                error[6] = 0; //error
                handler.Send(error);
            }
            catch
            {
            }
        }

        void WiresharkAcceptCallback(IAsyncResult ar)
        {
            // Get the socket that handles the client request.   
            Socket listener = (Socket)ar.AsyncState;
            try
            {
                // handler is set before the global header is sent, so a send from another thread
                // can reach the socket before that header does.
                handler = listener.EndAccept(ar);
                // Snap length 65535 and link type 147, written once per connection ahead of all
                // records.
                pcap_hdr_g g = new pcap_hdr_g(65535, 147);
                handler.Send(g.ToByteArray());
                // Create the state object.   
                StateObject state = new StateObject();
                state.workSocket = handler;
                // The receive only detects when the client sends data or closes; the buffer is
                // never read.
                handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                    new AsyncCallback(ReadCallback), state);
            }
            catch (SocketException e)
            {
                // A client that drops at once is let go like one that leaves, and the next one is
                // accepted; on this thread-pool callback the exception would end the process.
                logger.Warn("Wireshark debug client dropped", e);
                listener.BeginAccept(new AsyncCallback(WiresharkAcceptCallback), listener);
            }
            catch (ObjectDisposedException e)
            {
                // The listener was closed, so no further client is accepted.
                logger.Warn("Wireshark debug interface closed", e);
            }
        }
        void ReadCallback(IAsyncResult ar)
        {
            // Retrieve the state object from the asynchronous state object.  
            StateObject state = (StateObject)ar.AsyncState;
            // No EndReceive call is made: any completion, data or close, disposes the client and
            // arms the next accept.
            state.workSocket.Dispose();
            listener.BeginAccept(
                    new AsyncCallback(WiresharkAcceptCallback),
                    listener);
        }

        private class StateObject
        {
            // Client  socket.  
            public Socket workSocket = null;
            // Size of receive buffer.  
            public const int BufferSize = 1024;
            // Receive buffer.  
            public byte[] buffer = new byte[BufferSize];
            // Received data string.  
            public StringBuilder sb = new StringBuilder();
        }

        private uint DateTimeToUnixTimestamp(DateTime dateTime)
        {
            // Seconds since the Unix epoch, truncated to fit an unsigned 32-bit field.
            return (uint)(dateTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        /// <summary>
        /// Sequential layout with Pack = 1 makes the marshalled bytes follow the field order with
        /// no padding: 4+2+2+4+4+4+4 = 24 bytes. The fields are written in host byte order, and the
        /// magic number lets a reader tell which order was used.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct pcap_hdr_g
        {
            uint magic_number;  /* magic number */
            ushort version_major;  /* major version number */
            ushort version_minor;  /* minor version number */
            int thiszone; /* GMT to local correction */
            uint sigfigs; /* accuracy of timestamps */
            uint snaplen;  /* max length of captured packets, in octets */
            uint network;  /* data link type */

            public pcap_hdr_g(uint snaplen, uint network)
            {
                this.magic_number = 0xA1B2C3D4;
                this.version_major = 2;
                this.version_minor = 4;
                this.thiszone = 0;
                this.sigfigs = 0;
                this.snaplen = snaplen;
                this.network = network;
            }

            public byte[] ToByteArray()
            {
                // Pins the buffer so StructureToPtr can copy the struct into it, then releases the
                // pin before returning.
                byte[] result = new byte[Marshal.SizeOf(this)];
                GCHandle handle = GCHandle.Alloc(result, GCHandleType.Pinned);
                IntPtr ptr = handle.AddrOfPinnedObject();
                Marshal.StructureToPtr(this, ptr, false);
                handle.Free();
                return result;
            }
        }

        /// <summary>
        /// The 16-byte header placed before each record; the captured and original lengths are
        /// equal because whole frames are sent.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct pcap_hdr_p
        {
            uint ts_sec;   /* timestamp seconds */
            uint ts_usec;  /* timestamp microseconds */
            uint incl_len; /* number of octets of packet saved in file */
            uint orig_len; /* actual length of packet */

            public pcap_hdr_p(uint lenght, uint datetime, uint microsecond)
            {
                this.incl_len = this.orig_len = lenght;
                this.ts_sec = datetime;
                this.ts_usec = microsecond;
            }

            public byte[] ToByteArray()
            {
                byte[] result = new byte[Marshal.SizeOf(this)];
                GCHandle handle = GCHandle.Alloc(result, GCHandleType.Pinned);
                IntPtr ptr = handle.AddrOfPinnedObject();
                Marshal.StructureToPtr(this, ptr, false);
                handle.Free();
                return result;
            }
        }
    }
}
