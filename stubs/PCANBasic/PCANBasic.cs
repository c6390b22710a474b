// Stand-in for the PEAK PCAN-Basic .NET wrapper (namespace Peak.Can.Basic, the old byte-handle API)
// and its native driver, which can't be had here. Only the members the project calls; the numeric
// values are this stand-in's own. A channel is a loopback UDP socket to the device stand-in
// (stubs/DeviceSim --can-udp), found through the environment variable TALTEDEX_CAN_BRIDGE
// (default 127.0.0.1:47304). Each frame is one 14-byte datagram: u32 ID | u8 MSGTYPE | u8 LEN | 8 data
// bytes; an empty datagram tells the bridge that this channel is on the bus.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Peak.Can.Basic
{
    public enum TPCANStatus : uint
    {
        PCAN_ERROR_OK = 0x00000,
        PCAN_ERROR_QRCVEMPTY = 0x00020,
        PCAN_ERROR_INITIALIZE = 0x40000,
    }

    public enum TPCANParameter : byte
    {
        PCAN_DEVICE_NUMBER = 0x01,
        PCAN_RECEIVE_EVENT = 0x03,
        PCAN_BUSOFF_AUTORESET = 0x07,
        PCAN_LOG_LOCATION = 0x0A,
        PCAN_LOG_STATUS = 0x0B,
        PCAN_LOG_CONFIGURE = 0x0C,
        PCAN_LOG_TEXT = 0x0D,
    }

    public enum TPCANMessageType : byte
    {
        PCAN_MESSAGE_STANDARD = 0x00,
        PCAN_MESSAGE_EXTENDED = 0x02,
        PCAN_MESSAGE_STATUS = 0x80,
    }

    public enum TPCANBaudrate : ushort
    {
        PCAN_BAUD_500K = 0x001C,
        PCAN_BAUD_125K = 0x031C,
    }

    public enum TPCANType : byte
    {
        PCAN_NONE = 0x00,
        PCAN_TYPE_ISA = 0x01,
    }

    public struct TPCANMsg
    {
        public uint ID;
        public TPCANMessageType MSGTYPE;
        public byte LEN;
        public byte[] DATA;
    }

    public static class PCANBasic
    {
        public const byte PCAN_NONEBUS = 0x00;
        public const byte PCAN_USBBUS1 = 0x51;
        public const byte PCAN_USBBUS2 = 0x52;
        public const byte PCAN_USBBUS3 = 0x53;
        public const byte PCAN_USBBUS4 = 0x54;
        public const byte PCAN_USBBUS5 = 0x55;
        public const byte PCAN_USBBUS6 = 0x56;
        public const byte PCAN_USBBUS7 = 0x57;
        public const byte PCAN_USBBUS8 = 0x58;
        public const int PCAN_PARAMETER_ON = 0x01;

        private const int FrameSize = 14;

        private class Channel
        {
            public Socket socket;
            public IPEndPoint bridge;
            public DateTime lastSent;
        }

        private static readonly Dictionary<byte, Channel> channels = new Dictionary<byte, Channel>();
        private static readonly Dictionary<int, uint> numericValues = new Dictionary<int, uint>();
        private static readonly Dictionary<int, string> stringValues = new Dictionary<int, string>();

        private static IPEndPoint BridgeEndPoint()
        {
            string s = Environment.GetEnvironmentVariable("TALTEDEX_CAN_BRIDGE");
            if (string.IsNullOrEmpty(s))
                s = "127.0.0.1:47304";
            int colon = s.LastIndexOf(':');
            return new IPEndPoint(IPAddress.Parse(s.Substring(0, colon)), int.Parse(s.Substring(colon + 1)));
        }

        private static Channel GetChannel(byte handle)
        {
            lock (channels)
            {
                Channel ch;
                channels.TryGetValue(handle, out ch);
                return ch;
            }
        }

        private static void Send(Channel ch, byte[] datagram)
        {
            ch.lastSent = DateTime.Now;
            try
            {
                ch.socket.SendTo(datagram, ch.bridge);
            }
            catch (SocketException)
            {
                // nothing listens on the bridge: the frame is lost on the bus
            }
        }

        /// <summary>
        /// Opens a channel; a channel that is already open gives PCAN_ERROR_INITIALIZE.
        /// </summary>
        public static TPCANStatus Initialize(byte Channel, TPCANBaudrate Btr0Btr1, TPCANType HwType, UInt32 IOPort, UInt16 Interrupt)
        {
            lock (channels)
            {
                if (Channel == PCAN_NONEBUS || channels.ContainsKey(Channel))
                    return TPCANStatus.PCAN_ERROR_INITIALIZE;
                Channel ch = new Channel();
                ch.bridge = BridgeEndPoint();
                ch.socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                ch.socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                channels[Channel] = ch;
                Send(ch, new byte[0]);
            }
            return TPCANStatus.PCAN_ERROR_OK;
        }

        public static TPCANStatus Uninitialize(byte Channel)
        {
            lock (channels)
            {
                Channel ch;
                if (!channels.TryGetValue(Channel, out ch))
                    return TPCANStatus.PCAN_ERROR_INITIALIZE;
                channels.Remove(Channel);
                ch.socket.Close();
            }
            // a released channel forgets its settings, such as the receive event
            lock (numericValues)
                foreach (TPCANParameter parameter in Enum.GetValues(typeof(TPCANParameter)))
                    numericValues.Remove(Channel << 8 | (byte)parameter);
            return TPCANStatus.PCAN_ERROR_OK;
        }

        /// <summary>
        /// Drops the frames waiting in the receive queue.
        /// </summary>
        public static TPCANStatus Reset(byte Channel)
        {
            Channel ch = GetChannel(Channel);
            if (ch == null)
                return TPCANStatus.PCAN_ERROR_INITIALIZE;
            byte[] buffer = new byte[FrameSize];
            EndPoint from = new IPEndPoint(IPAddress.Any, 0);
            try
            {
                while (ch.socket.Available > 0)
                    ch.socket.ReceiveFrom(buffer, ref from);
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            return TPCANStatus.PCAN_ERROR_OK;
        }

        /// <summary>
        /// The receive event can't be signalled from here (the handle is a 32-bit value), so Read
        /// waits for the next frame as long as the channel is open, and gives PCAN_ERROR_INITIALIZE
        /// once it is released, as the driver does for a channel that is not initialized. DATA is
        /// always a new byte[8].
        /// </summary>
        public static TPCANStatus Read(byte Channel, out TPCANMsg MessageBuffer)
        {
            MessageBuffer = new TPCANMsg();
            MessageBuffer.DATA = new byte[8];
            byte[] buffer = new byte[64];
            while (true)
            {
                Channel ch = GetChannel(Channel);
                if (ch == null)
                    return TPCANStatus.PCAN_ERROR_INITIALIZE;
                try
                {
                    // the bridge learns that the channel is still on the bus
                    if ((DateTime.Now - ch.lastSent).TotalMilliseconds > 1000)
                        Send(ch, new byte[0]);
                    if (!ch.socket.Poll(100000, SelectMode.SelectRead))
                        continue;
                    EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    int n = ch.socket.ReceiveFrom(buffer, ref from);
                    if (n != FrameSize)
                        continue;
                }
                catch (SocketException)
                {
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    continue;
                }
                MessageBuffer.ID = BitConverter.ToUInt32(buffer, 0);
                MessageBuffer.MSGTYPE = (TPCANMessageType)buffer[4];
                MessageBuffer.LEN = Math.Min(buffer[5], (byte)8);
                Array.Copy(buffer, 6, MessageBuffer.DATA, 0, 8);
                return TPCANStatus.PCAN_ERROR_OK;
            }
        }

        public static TPCANStatus Write(byte Channel, ref TPCANMsg MessageBuffer)
        {
            Channel ch = GetChannel(Channel);
            if (ch == null)
                return TPCANStatus.PCAN_ERROR_INITIALIZE;
            byte[] datagram = new byte[FrameSize];
            BitConverter.GetBytes(MessageBuffer.ID).CopyTo(datagram, 0);
            datagram[4] = (byte)MessageBuffer.MSGTYPE;
            datagram[5] = Math.Min(MessageBuffer.LEN, (byte)8);
            if (MessageBuffer.DATA != null)
                Array.Copy(MessageBuffer.DATA, 0, datagram, 6, Math.Min(MessageBuffer.DATA.Length, 8));
            Send(ch, datagram);
            return TPCANStatus.PCAN_ERROR_OK;
        }

        public static TPCANStatus SetValue(byte Channel, TPCANParameter Parameter, ref UInt32 NumericBuffer, UInt32 BufferLength)
        {
            if (Channel != PCAN_NONEBUS && GetChannel(Channel) == null)
                return TPCANStatus.PCAN_ERROR_INITIALIZE;
            lock (numericValues)
                numericValues[Channel << 8 | (byte)Parameter] = NumericBuffer;
            return TPCANStatus.PCAN_ERROR_OK;
        }

        public static TPCANStatus SetValue(byte Channel, TPCANParameter Parameter, string StringBuffer, UInt32 BufferLength)
        {
            if (Channel != PCAN_NONEBUS && GetChannel(Channel) == null)
                return TPCANStatus.PCAN_ERROR_INITIALIZE;
            lock (stringValues)
                stringValues[Channel << 8 | (byte)Parameter] = StringBuffer;
            return TPCANStatus.PCAN_ERROR_OK;
        }

        public static TPCANStatus GetValue(byte Channel, TPCANParameter Parameter, out UInt32 NumericBuffer, UInt32 BufferLength)
        {
            NumericBuffer = 0;
            if (Channel != PCAN_NONEBUS && GetChannel(Channel) == null)
                return TPCANStatus.PCAN_ERROR_INITIALIZE;
            lock (numericValues)
                numericValues.TryGetValue(Channel << 8 | (byte)Parameter, out NumericBuffer);
            return TPCANStatus.PCAN_ERROR_OK;
        }
    }
}
