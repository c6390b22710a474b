using System;
using System.IO;
using System.IO.Ports;
using System.Diagnostics;

using log4net;
using System.Reflection;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// One serial port, shared by every device (address) on it. TransceivePacket writes a frame and
    /// reads the answer synchronously, since Mono never raises SerialPort.DataReceived. The running
    /// counter is owned here and echoed by the device.
    /// </summary>
    public class SerialHardwarePort
    {
        public static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A frame whose length no field tells (user-defined replies) ends after this pause.
        /// </summary>
        private const int InterCharTimeout = 20;

        private SerialPort Port;
        private int Baudrate;
        private int BurstBaudrate;
        private int Timeout;
        private uint Retries;
        private ushort RunningCounter;
        private object syncObject = new object();

        public string ComPort
        {
            get { return Port.PortName; }
        }

        /// <summary>
        /// burstBaudrate is the rate that the ping asks the device to use for parameter and memory
        /// frames (TransceivePacket with burst true).
        /// </summary>
        public SerialHardwarePort(string port, int baudrate, Parity parity, int timeout, uint retries, int burstBaudrate)
        {
            Port = new SerialPort(port, baudrate, parity, 8, StopBits.One);
            Baudrate = baudrate;
            BurstBaudrate = burstBaudrate;
            Timeout = timeout;
            Retries = retries;
        }

        /// <summary>
        /// Sends the packet and returns the answer, checked by its setComplete (whose exceptions
        /// reach the caller). No answer within the timeout is retried; after the last retry, or when
        /// the port fails, it throws ParaInterfaceTimeoutException.
        /// </summary>
        public SerialReceivePacket TransceivePacket(Device dev, SerialTransmitPacket packet, bool burst)
        {
            lock (syncObject)
            {
                Open(dev);
                int baudrate = burst ? BurstBaudrate : Baudrate;
                if (Port.BaudRate != baudrate)
                    Port.BaudRate = baudrate;
                for (uint attempt = 0; ; attempt++)
                {
                    byte[] frame = packet.toStream(++RunningCounter).ToArray();
                    SerialReceivePacket rx;
                    try
                    {
                        Port.DiscardInBuffer();
                        Port.Write(frame, 0, frame.Length);
                        rx = Receive(dev);
                    }
                    catch (IOException ex)
                    {
                        // The other end is gone (a pty whose device ended): no answer can come. The port
                        // is closed, so that the next transfer opens it again.
                        logger.Warn("No answer from address " + packet.Address.ToString() + " on " + ComPort + ": " + ex.Message);
                        Port.Close();
                        throw new ParaInterfaceTimeoutException(dev);
                    }
                    if (rx != null)
                    {
                        rx.setComplete(RunningCounter);
                        return rx;
                    }
                    logger.Warn("No answer from address " + packet.Address.ToString() + " on " + ComPort);
                    if (attempt >= Retries)
                        throw new ParaInterfaceTimeoutException(dev);
                }
            }
        }

        private void Open(Device dev)
        {
            if (Port.IsOpen)
                return;
            try
            {
                Port.Open();
            }
            catch (Exception ex)
            {
                if (!(ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException))
                    throw;
                logger.Error("Cannot open " + ComPort, ex);
                throw new ParaInterfaceException(dev, "Cannot open " + ComPort + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Reads one answer: the function code picks the receive class, the length fields tell where
        /// the frame ends. Null when nothing complete arrives within the timeout.
        /// </summary>
        private SerialReceivePacket Receive(Device dev)
        {
            Stopwatch watch = Stopwatch.StartNew();
            byte[] head = new byte[5];
            SerialReceivePacket rx = null;
            int count = 0;
            int length = int.MaxValue;
            while (count < length)
            {
                int wait = (int)(Timeout - watch.ElapsedMilliseconds);
                if (rx is ReceiveUserDefinedPacket && count > 2)
                    wait = InterCharTimeout;
                if (wait <= 0)
                    return null;
                Port.ReadTimeout = wait;
                int b;
                try
                {
                    b = Port.ReadByte();
                }
                catch (TimeoutException)
                {
                    return rx is ReceiveUserDefinedPacket ? rx : null;
                }
                if (count < head.Length)
                    head[count] = (byte)b;
                count++;
                if (count == 2)
                {
                    rx = NewPacket(head[1]);
                    rx.addChar(head[0]);
                }
                if (rx != null && !rx.addChar((byte)b))
                    throw new SerialParaInterfaceException_RxBufferOverflow();
                length = FrameLength(head, count);
            }
            return rx;
        }

        private static SerialReceivePacket NewPacket(byte function)
        {
            switch (function)
            {
                case 0x61: return new ReceivePacketPingResponse();
                case 0x63: return new ReceivePacketReadParaResponse();
                case 0x65: return new ReceivePacketWriteParaResponse();
                case 0x67: return new ReceivePacketReadMemoryResponse();
                case 0x69: return new ReceivePacketReadAllResponse();
                case 0x6A: return new ReceivePacketError();
                default: return new ReceiveUserDefinedPacket();
            }
        }

        /// <summary>
        /// The whole frame length as far as the bytes so far tell it (address, function, payload,
        /// running counter, CRC); int.MaxValue while unknown.
        /// </summary>
        private static int FrameLength(byte[] head, int count)
        {
            if (count < 2)
                return int.MaxValue;
            switch (head[1])
            {
                case 0x61: return count > 3 ? 8 + head[3] : int.MaxValue;
                case 0x63:
                    if (count < 3) return int.MaxValue;
                    if (head[2] < 0x80) return 7 + head[2];
                    return count > 3 ? 8 + ((head[3] << 7) | (head[2] & 0x7F)) : int.MaxValue;
                case 0x65: return 6;
                case 0x67: return count > 3 ? 8 + BitConverter.ToUInt16(head, 2) : int.MaxValue;
                case 0x69: return count > 4 ? 9 + BitConverter.ToUInt16(head, 3) * Parameter.DataTypeSize((Parameter.DataTypes)head[2]) : int.MaxValue;
                case 0x6A: return 7;
                default: return int.MaxValue;
            }
        }
    }
}
