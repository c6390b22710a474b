/*
 * Runs the master side of a framed request/response protocol over a serial line. HespSerialPort
 * owns the port and two background workers: the transmitter sends the packet a caller has staged
 * in NextTransmitPacket, and the receiver rebuilds frames from escaped bytes and releases the
 * waiting caller through shared flags and AutoResetEvents. HespPacket converts packet fields to
 * and from bytes, with a 24-bit header and a CRC. HespInterface turns parameter, string and scope
 * memory transfers into sequences of staged requests with retries under a per-instance lock. A
 * request is staged, handed over by TransmitPacket, then awaited by WaitForNextResponsePacket, in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;
using System.IO.Ports;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// Talks to the device at SerialAddress through the given HespSerialPort. Every public transfer
    /// locks syncObject and the private helpers lock it again; C# locks are reentrant, so this
    /// nesting on one thread does not block.
    /// </summary>
    internal class HespInterface : iParaInterface
    {
        /// <summary>
        /// Owns the SerialPort and two BackgroundWorker loops. The transmitter and receiver
        /// coordinate through public flags and AutoResetEvents that HespInterface also sets and
        /// reads from the caller's thread.
        /// </summary>
        internal class HespSerialPort
        {
			#region members

            /// <summary>
            /// A frame on the wire is EOT, the packet bytes, then ENQ; inside a frame any byte
            /// equal to one of these three values is sent as EMPTY followed by its bitwise
            /// complement, so 0x04 becomes 0x55 0xFB.
            /// </summary>
            public const byte EOT = 0x04;       //end of transmission
            public const byte ENQ = 0x05;       //wake up message
            public const byte EMPTY = 0x55;     //Null

            /// <summary>
            /// Set by TransmitPacket when a request is staged and cleared by SendPacket once it has
            /// been written, so each staged packet is sent once.
            /// </summary>
            public bool NextTransmitPacketAvailable;

            /// <summary>
            /// Set together with NextTransmitPacketAvailable so the transmitter, which waits on it
            /// for up to 100 ms in single-master mode, can send without waiting out the full
            /// period.
            /// </summary>
            public AutoResetEvent NextTransmitPacketAvailableEvent;
            public bool WaitingForNextResponsePacket;
            /// <summary>
            /// Result flag the requesting thread reads after WaitingForNextPaketEvent fires: true
            /// only when the receiver copied a complete reply frame, false when the waiter was
            /// released by the receive timeout.
            /// </summary>
            public bool NextReceivePacketAvailable;
            /// <summary>
            /// Released both after a reply is decoded and when the receiver gives up waiting, so a
            /// waiter has to check NextReceivePacketAvailable to tell the two apart.
            /// </summary>
            public AutoResetEvent WaitingForNextPaketEvent;
            /// <summary>
            /// Armed by SendPacket before the request is written; the receiver decodes a completed
            /// frame into LastReceivedPacket only while it is true and clears it once used.
            /// </summary>
            public bool ReceiverCopyNextPacket;

            /// <summary>
            /// Set from the port's DataReceived handler, which runs on a thread other than the
            /// receiver worker, to wake the receiver loop.
            /// </summary>
            private AutoResetEvent DataReceivedEvent;
            public SerialPort SerialPort;
            private bool IsOpen;
            private BackgroundWorker Receiver_Worker;
            private BackgroundWorker Transmitter_Worker;
            private HespPacket _LastReceivedPacket;
            private HespPacket _NextTransmitPacket;
            public uint Timeout;
            public const uint TimeoutDefault = 250;
            private uint NumberOfPacketsSent;
            private uint NumberOfPacketsReceived;
            private long LastReceiveLength;
            /// <summary>
            /// Signalled once per complete frame; the transmitter waits on it to pace its next
            /// cycle.
            /// </summary>
            private AutoResetEvent PacketReceivedEvent;
            /// <summary>
            /// Round-robin position used by Arbiter in multi-master mode; 0 stands for this
            /// master's own turn.
            /// </summary>
            private ushort ActualAddress;
            private bool isArbiter;
            public bool isSingleMaster;
            /// <summary>
            /// Highest address that Arbiter grants a token to.
            /// </summary>
            private ushort MaximumAddress;
            #endregion
            #region Properties
            /// <summary>
            /// Replaced with a new object by the receiver thread on each decode, so callers read it
            /// after their wait returns rather than keeping an earlier reference and expecting it
            /// to change.
            /// </summary>
            public HespPacket LastReceivedPacket
            {
                get { return _LastReceivedPacket; }
            }
            public HespPacket NextTransmitPacket
            {
                get { return _NextTransmitPacket; }
                set { _NextTransmitPacket = value; }
            }
            public string PortName
            {
                get { return SerialPort.PortName; }
            }
            
            #endregion
            #region Debug properties
            public bool EnableReceiver = true;
            #endregion
            #region Receiver/ Transmitter
            public event EventHandler OnPacketReceived;
            #endregion
            /// <summary>
            /// Fixed 256-byte store behind the receive MemoryStream; such a stream cannot grow, so
            /// a frame longer than 256 bytes makes the write throw NotSupportedException, which the
            /// receiver's catch absorbs before it carries on.
            /// </summary>
            private byte[] ReceiveBuffer = new byte[256];

            /// <summary>
            /// The events are created before OpenPort because OpenPort attaches the DataReceived
            /// handler that sets DataReceivedEvent. If the port fails to open, the exception leaves
            /// the constructor before either worker is started.
            /// </summary>
            public HespSerialPort(string port, int baudrate)
            {
                PacketReceivedEvent = new AutoResetEvent(false);
                WaitingForNextPaketEvent = new AutoResetEvent(false);
                NextTransmitPacketAvailableEvent = new AutoResetEvent(false);
                DataReceivedEvent = new AutoResetEvent(false);
                IsOpen = false;
                OpenPort(port, baudrate);
                NextTransmitPacket = new HespPacket();
                _LastReceivedPacket = new HespPacket();
                Receiver_Worker = new BackgroundWorker();
                Receiver_Worker.DoWork += new DoWorkEventHandler(Receiver);
                Receiver_Worker.WorkerSupportsCancellation = true;

                Transmitter_Worker = new BackgroundWorker();
                Transmitter_Worker.DoWork += new DoWorkEventHandler(Transmitter);
                Transmitter_Worker.WorkerSupportsCancellation = true;

                Receiver_Worker.RunWorkerAsync();
                Transmitter_Worker.RunWorkerAsync();
            
                isArbiter = true;
                isSingleMaster = true;
                MaximumAddress = 1;
            }
            /// <summary>
            /// Cancellation is only requested here; neither worker loop checks CancellationPending,
            /// so they stop when the port closes, as ShutDown does.
            /// </summary>
            public void Dispose()
            {
                Receiver_Worker.CancelAsync();
                Receiver_Worker.Dispose();
                Transmitter_Worker.CancelAsync();
                Transmitter_Worker.Dispose();
            }

            

            private int last_rx_byte;
            /// <summary>
            /// Reassembles frames byte by byte into ReceiveBuffer through a writer and a reader
            /// that share one stream position. A frame completed by ENQ is decoded from position 0,
            /// counted, signalled on PacketReceivedEvent, handed to a waiting request if one is
            /// armed, and announced to OnPacketReceived subscribers. Read timeouts are ignored, and
            /// any other exception ends the loop only when the port is closed.
            /// </summary>
            private void Receiver(object sender, DoWorkEventArgs e)
            {
                try
                {
                    using (MemoryStream Stream = new MemoryStream(ReceiveBuffer))
                    {
                        BinaryWriter ReceiveWriter = new BinaryWriter(Stream);
                        BinaryReader ReceiveReader = new BinaryReader(Stream);
                        while (true)
                        {
                            try
                            {
                                // If no byte arrives within 500 ms while a reply is expected since
                                // before the wait and nothing is buffered, the waiter is released
                                // anyway, with NextReceivePacketAvailable still false so it sees a
                                // failure, and whatever sits in the buffer is decoded.
                                bool replyExpected = ReceiverCopyNextPacket;
                                if (!DataReceivedEvent.WaitOne(500))
                                {
                                    if (replyExpected && ReceiverCopyNextPacket && (SerialPort.BytesToRead == 0))
                                    {
                                        LastReceiveLength = Stream.Position;
                                        ReceiverCopyNextPacket = false;
                                        WaitingForNextPaketEvent.Set();
                                    }
                                    Stream.Seek(0, SeekOrigin.Begin);
                                    _LastReceivedPacket = HespPacket.FromStream(ReceiveReader);
                                }
                                // Drains every byte the port has already buffered, so several
                                // frames can be handled for one wake-up.
                                do
                                {
                                    if (ReadByteToStream(ReceiveWriter))
                                    {
                                        NumberOfPacketsReceived++;
                                        // Rewinds so FromStream starts at the first header byte;
                                        // the next EOT resets the write position in any case.
                                        Stream.Seek(0, SeekOrigin.Begin);
                                        PacketReceivedEvent.Set();

                                        // Only a frame that completes while a request is armed is
                                        // copied; frames arriving at other times are counted and
                                        // signalled but do not replace LastReceivedPacket.
                                        if (this.ReceiverCopyNextPacket)
                                        {
                                            _LastReceivedPacket = HespPacket.FromStream(ReceiveReader);
                                            this.ReceiverCopyNextPacket = false;
                                            this.NextReceivePacketAvailable = true;
                                            WaitingForNextPaketEvent.Set();
                                            last_rx_byte = 777;
                                        }

                                        // Handlers run synchronously on the receiver thread, so no
                                        // further bytes are read until they return; the argument
                                        // carries LastReceivedPacket as it stands, which is the
                                        // new frame only when it was just copied.
                                        if (this.OnPacketReceived != null)
                                        {
                                            EnableReceiver = false;
                                            HespInterface.HespEventArg p = new HespEventArg();
                                            p.Packet = this._LastReceivedPacket;
                                            this.OnPacketReceived(this, p);
                                        }
                                    }
                                } while (SerialPort.BytesToRead != 0);
                                DataReceivedEvent.Reset();
                            }
                            catch (TimeoutException) { }
                            catch (Exception) { if (!SerialPort.IsOpen) return; }
                        }
                    }
                }
                catch (ThreadAbortException) { }
            }
            /// <summary>
            /// Loops while the port is open: when Arbiter grants this master a turn and SendPacket
            /// wrote a staged request, it waits up to 500 ms for a frame; otherwise it waits for
            /// bus traffic. Exceptions are swallowed unless the port has closed, which ends the
            /// loop.
            /// </summary>
            private void Transmitter(object sender, DoWorkEventArgs e)
            {
                while (SerialPort.IsOpen)
                {
                    try
                    {
                        if (Arbiter())
                        {
                            if (SendPacket())
                            {
                                ReceiverCopyNextPacket = true;
                                // Gives the reply up to 500 ms to arrive before the next cycle can
                                // send again.
                                PacketReceivedEvent.WaitOne(500);
                                this.WaitingForNextResponsePacket = false;
                            }
                        }
                        else
                            if (PacketReceivedEvent.WaitOne(500))
                            {
                                // Reached when it is not this master's turn and a frame was seen;
                                // it then waits up to 500 ms more for another one.
                                PacketReceivedEvent.WaitOne(500);
                            }
                    }
                    catch
                    {
                        if (!SerialPort.IsOpen)
                            break;
                    }
                }
            }
            /// <summary>
            /// Decides whether this master may send now. Single-master mode always allows it.
            /// Otherwise ActualAddress cycles through 0..MaximumAddress: 0 is the own turn, and any
            /// other address is sent a GRANT token instead. With MaximumAddress 1 and a start at 0,
            /// the calls alternate: grant to 1, own turn, grant to 1, and so on.
            /// </summary>
            private bool Arbiter()
            {
                
                if (isArbiter)
                {
                    if (isSingleMaster)
                        return true;
                    ActualAddress = (ushort)((ActualAddress + 1) % (MaximumAddress + 1));
                    if (ActualAddress == 0)
                        return true;
                    WriteToken(ActualAddress);
                    return false;
                }
                return false;
            }
            /// <summary>
            /// Writes the staged packet if there is one and reports whether it did.
            /// </summary>
            private bool SendPacket()
            {
                // In single-master mode this blocks up to 100 ms for a staged request so the loop
                // does not spin; in multi-master mode the flag is checked without waiting.
                if (isSingleMaster) NextTransmitPacketAvailableEvent.WaitOne(100);
                if (NextTransmitPacketAvailable)
                {
                    // Armed before the bytes go out so a reply that arrives while WritePacket is
                    // still running is still copied.
                    ReceiverCopyNextPacket = true;
                    WritePacket(NextTransmitPacket);
                    NextTransmitPacketAvailable = false;
                    NextTransmitPacketAvailableEvent.Reset();
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Only Chars events wake the receiver; Eof notifications are ignored.
            /// </summary>
            private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
            {
                if (e.EventType == SerialData.Chars)
                {
                    DataReceivedEvent.Set();
                }
            }
            /// <summary>
            /// Reads one byte and applies the framing: EOT rewinds and zeroes the buffer to start a
            /// new frame, ENQ is stored and ends the frame (the only true result), EMPTY is
            /// followed by a byte stored as its complement, and other bytes are stored as they are.
            /// The escape branch blocks on a second ReadByte, which throws TimeoutException after
            /// the 500 ms ReadTimeout if no byte comes.
            /// </summary>
            private bool ReadByteToStream(BinaryWriter ReceiveWriter)
            {
                if (SerialPort.BytesToRead == 0) return false;
                int rxbyte = last_rx_byte = SerialPort.ReadByte();

                switch (rxbyte)
                {
                    case EOT:
                        ReceiveWriter.Seek(0, SeekOrigin.Begin);
                        // Zeroing means a later decode of a short or incomplete frame sees zeros
                        // past the bytes actually received.
                        for (int i = 0; i < ReceiveBuffer.Length; i++)
                            ReceiveBuffer[i] = 0;
                        return false;
                    case ENQ:
                        ReceiveWriter.Write((byte)rxbyte);
                        return true;
                    case EMPTY:
                        rxbyte = last_rx_byte = SerialPort.ReadByte();
                        last_rx_byte += 1000;
                        ReceiveWriter.Write((byte)~rxbyte);
                        return false;
                    default:
                        ReceiveWriter.Write((byte)rxbyte);
                        return false;
                }
            }
            /// <summary>
            /// lock(this) keeps two WritePacket calls from interleaving their bytes on the port.
            /// </summary>
            public bool WritePacket(HespInterface.HespPacket packet)
            {
                lock (this)
                {
                    using (MemoryStream packetStream = packet.ToStream())
                    {
                        TransmitStream(packetStream);
                        NumberOfPacketsSent++;
                    }
                }
                return false;
            }

            /// <summary>
            /// Frames and escapes the packet; ToArray returns the full length of the packet's
            /// stream. Example: packet bytes 01 05 02 go out as 04 01 55 FA 02 05.
            /// </summary>
            private void TransmitStream(MemoryStream stream)
            {
                byte[] packetArray = stream.ToArray();

                SerialPort.Write(new byte[] { EOT }, 0, 1);
                foreach (byte b in packetArray)
                {
                    if (b == EOT || b == ENQ || b == EMPTY)
                    {
                        SerialPort.Write(new byte[] { EMPTY, (byte)~b }, 0, 2);
                    }
                    else
                        SerialPort.Write(new byte[] { b }, 0, 1);
                }
                SerialPort.Write(new byte[] { ENQ }, 0, 1);
            }
            /// <summary>
            /// Frames and sends a 5-byte GRANT packet addressed to ReceiverAdr from sender 0.
            /// </summary>
            public bool WriteToken(ushort ReceiverAdr)
            {
                using (MemoryStream TokenPacket = HespPacket.GrantTokenPacket(ReceiverAdr))
                {
                    TransmitStream(TokenPacket);
                }
                return true;
            }
            
            #region Initialize/ Shutdown
            /// <summary>
            /// Closing the port is what ends both workers: the transmitter loop tests IsOpen, and
            /// the receiver returns from its catch once port access fails on the closed port.
            /// </summary>
            public void ShutDown()
            {
                Receiver_Worker.Dispose();
                Transmitter_Worker.Dispose();
                SerialPort.Close();
                IsOpen = false;
            }
            /// <summary>
            /// Opens the port once as 8 data bits, no parity and one stop bit; a second call while
            /// open does nothing. The 500 ms ReadTimeout bounds the blocking ReadByte after an
            /// EMPTY escape byte.
            /// </summary>
            public void OpenPort(string port, int baudrate)
            {
                if (IsOpen == false)
                {
                    SerialPort = new SerialPort();

                    SerialPort.BaudRate = baudrate;
                    SerialPort.DataBits = 8;
                    SerialPort.StopBits = StopBits.One;
                    SerialPort.Parity = Parity.None;
                    SerialPort.PortName = port;

                    SerialPort.ReadTimeout = 500;
	
                    SerialPort.Open();//open port after all set
                    
                    IsOpen = true;
                    SerialPort.DataReceived += new SerialDataReceivedEventHandler(SerialPort_DataReceived);
                }
            }
            #endregion
        }

        /// <summary>
        /// Holds the fields of one packet and converts them to and from bytes. Every layout starts
        /// with a 3-byte header: the low byte of a 24-bit value, then its upper 16 bits
        /// little-endian, with the type in bits 0-3, the sender in bits 4-13 and the receiver in
        /// bits 14-23, so both addresses must be below 1024.
        /// </summary>
        internal class HespPacket
        {
			#region members

            public PacketType Type;
            public ushort SenderAdr;
            public ushort ReceiverAdr;
            public ushort ParaId;
            public ushort SubId;
            public Parameter.DataTypes DataType;
            public ushort Length;
            public uint Data;
            public ushort Crc;
            /// <summary>
            /// Set only by FromStream from the received bytes; packets built for sending keep it at
            /// 0, so IsCrcCorrect is meaningful only on decoded packets.
            /// </summary>
            public ushort CalculatedCrc;
            public byte DataLength;
            public byte[] BulkData;

            public ushort PacketID;
			#endregion
            public bool IsCrcCorrect
            {
                get
                {
                    return CalculatedCrc == Crc;
                }
            }

            /// <summary>
            /// Values must fit the 4-bit type field of the header.
            /// </summary>
            public enum PacketType : byte
            {
                READ = 0x00,
                WRITE = 0x01,
                READ_ACK = 0x02,
                WRITE_ACK = 0x03,
                Error = 0x04,
                NAK = 0x05,
                GRANT = 0x06,
                CLEAR = 0x07,
                READ_STRING = 0x08,
                READ_STRING_ACK = 0x09,
                READ_SCOPE = 0x0A,
                READ_SCOPE_ACK = 0x0B,
            }

            /// <summary>
            /// Decodes one packet starting at the reader's position, which the receiver sets to the
            /// frame start, and returns a new object. The layout after the header depends on the
            /// type; each branch recomputes the CRC from the stream's bytes over the fields the
            /// sender covered, then rewinds the stream to 0. The base stream must be a
            /// MemoryStream.
            /// </summary>
            public static HespPacket FromStream(BinaryReader ReceiveReader)
            {
                HespPacket Packet = new HespPacket();
                // Example: header bytes 00 40 00 give temp 0x00 and a word of 0x0040, so header is
                // 0x4000: type 0 (READ), sender 0, receiver 1.
                int temp = ReceiveReader.ReadByte();
                int header = ReceiveReader.ReadUInt16();
                header = header << 8 | temp; 

                Packet.Type = (PacketType)(header & 0x0F);
                Packet.SenderAdr = (ushort)((header >> 4) & 0x03FF);
                Packet.ReceiverAdr = (ushort)((header >>14) & 0x03FF);
                // GRANT carries only the header and a CRC over its 3 bytes.
                if (Packet.Type == PacketType.GRANT)
                {
                    Packet.Crc = ReceiveReader.ReadUInt16();
                    MemoryStream stream = ReceiveReader.BaseStream as MemoryStream;
                    stream.Seek(0, SeekOrigin.Begin);
                    Packet.CalculatedCrc = MathCrc16.Calc(0xFFFF, stream.ToArray(), 3, 0);
                }
                else
                if (Packet.Type == PacketType.READ_STRING_ACK)
                {
                    // READ_STRING_ACK: ParaId, SubId, the type byte and DataLength fill bytes 3-8,
                    // the CRC sits at bytes 9-10 and the bulk text follows from byte 11; the CRC
                    // is chained over the first 9 bytes and then the DataLength bulk bytes at
                    // offset 11, skipping the stored CRC.
                    Packet.ParaId = ReceiveReader.ReadUInt16();
                    Packet.SubId = ReceiveReader.ReadUInt16();
                    temp = ReceiveReader.ReadByte();
                    Packet.DataType = (Parameter.DataTypes)(temp & 0x0F);
                    Packet.Length = (ushort)(temp >> 4);
                    Packet.DataLength = ReceiveReader.ReadByte();
                    Packet.Crc = ReceiveReader.ReadUInt16();
                    // ReadBytes returns fewer than DataLength bytes when the buffer ends, which is
                    // why callers compare DataLength with BulkData.Length.
                    Packet.BulkData = ReceiveReader.ReadBytes(Packet.DataLength);
                    MemoryStream stream = ReceiveReader.BaseStream as MemoryStream;
                    stream.Seek(0, SeekOrigin.Begin);
                    Packet.CalculatedCrc = MathCrc16.Calc(0xFFFF, stream.ToArray(), 9, 0);
                    Packet.CalculatedCrc = MathCrc16.Calc(Packet.CalculatedCrc, stream.ToArray(), Packet.DataLength,11);
                }
                else
                    if( Packet.Type == PacketType.READ_SCOPE_ACK)
                    {
                        // READ_SCOPE_ACK: PacketID and DataLength fill bytes 3-5, the bulk data
                        // follows and the CRC comes last, covering the 6 + DataLength bytes before
                        // it.
                        Packet.PacketID = ReceiveReader.ReadUInt16();
                        Packet.DataLength = ReceiveReader.ReadByte();
                        Packet.BulkData = ReceiveReader.ReadBytes(Packet.DataLength);
                        Packet.Crc = ReceiveReader.ReadUInt16();
                        MemoryStream stream = ReceiveReader.BaseStream as MemoryStream;
                        stream.Seek(0, SeekOrigin.Begin);
                        Packet.CalculatedCrc = MathCrc16.Calc(0xFFFF, stream.ToArray(), (uint)(6 + Packet.DataLength), 0);
                    }
                    else
                {
                    // All other types: ParaId, SubId, the type byte and 4 data bytes fill bytes
                    // 3-11, followed by the CRC over those 12 bytes, the same layout
                    // DataPacketToStream writes.
                    Packet.ParaId = ReceiveReader.ReadUInt16();
                    Packet.SubId = ReceiveReader.ReadUInt16();
                    // The low nibble is the data type and the high nibble the length, so 0x43
                    // gives type 3 and length 4.
                    temp = ReceiveReader.ReadByte();
                    Packet.DataType = (Parameter.DataTypes)(temp & 0x0F);
                    Packet.Length = (ushort)(temp >> 4);
                    
                    
                    Packet.Data = ReceiveReader.ReadUInt32();
                    Packet.Crc = ReceiveReader.ReadUInt16();
                    MemoryStream stream = ReceiveReader.BaseStream as MemoryStream;
                    stream.Seek(0, SeekOrigin.Begin);
                    Packet.CalculatedCrc = MathCrc16.Calc(0xFFFF, stream.ToArray(), 12, 0);
                }
                return Packet;
            }
            /// <summary>
            /// GRANT and READ_SCOPE have their own layouts; every other type, including READ, WRITE
            /// and READ_STRING, uses the 14-byte data layout. Each stream comes back rewound to 0.
            /// </summary>
            public MemoryStream ToStream()
            {
                if (this.Type == PacketType.GRANT)
                    return TokenPacketToStream();
                if (Type == PacketType.READ_SCOPE)
                    return ScopePacketToStream();
                return DataPacketToStream();
            }

            /// <summary>
            /// Writes the header, the 2-byte PacketID and a CRC over those first 5 bytes into a
            /// 14-byte buffer.
            /// </summary>
            private MemoryStream ScopePacketToStream()
            {
                MemoryStream s = new MemoryStream(new byte[14]);
                BinaryWriter TransmitWriter = new BinaryWriter(s);

                // Example: receiver 1, sender 0 and type READ_SCOPE (0x0A) give header 0x400A,
                // written as 0A 40 00.
                int header = (this.ReceiverAdr << 10 | this.SenderAdr) << 4 | (byte)this.Type;

                byte Byte_0 = (byte)(header & 0xFF);
                ushort Word = (ushort)(header >> 8);
                TransmitWriter.Write(Byte_0);
                TransmitWriter.Write(Word);

                TransmitWriter.Write(this.PacketID);
                this.Crc = MathCrc16.Calc(0xFFFF, s.ToArray(), 5, 0);
                TransmitWriter.Write(this.Crc);
                TransmitWriter.Flush();
                s.Seek(0, SeekOrigin.Begin);
                return s;
            }
            
            /// <summary>
            /// Fills exactly 14 bytes: 3 header bytes, ParaId, SubId, the length/type byte, 4 data
            /// bytes (all little-endian) and a CRC over the first 12.
            /// </summary>
            private MemoryStream DataPacketToStream()
            {
                MemoryStream p = new MemoryStream(new byte[14]);
                BinaryWriter TransmitWriter = new BinaryWriter(p);

                int header = (this.ReceiverAdr << 10 | this.SenderAdr) << 4 | (byte)this.Type;

                byte Byte_0 = (byte)(header & 0xFF);
                ushort Word = (ushort)(header >> 8);
                TransmitWriter.Write(Byte_0);
                TransmitWriter.Write(Word);

                TransmitWriter.Write(this.ParaId);
                TransmitWriter.Write(this.SubId);
                // Length goes in the high nibble and DataType in the low one, so both must be
                // below 16; Length 4 with DataType 3 gives 0x43.
                byte lengthAndType = (byte)this.Length;
                lengthAndType <<= 4;
                lengthAndType |= (byte)this.DataType;
                TransmitWriter.Write(lengthAndType);
                TransmitWriter.Write(this.Data);
                this.Crc = MathCrc16.Calc(0xFFFF, p.ToArray(), 12, 0);
                TransmitWriter.Write(this.Crc);
                TransmitWriter.Flush();
                p.Seek(0, SeekOrigin.Begin);
                return p;
            }
            /// <summary>
            /// 5 bytes: the header plus a CRC over it.
            /// </summary>
            private MemoryStream TokenPacketToStream()
            {
                MemoryStream s = new MemoryStream(new byte[5]);
                BinaryWriter TransmitWriter = new BinaryWriter(s);

                int header = (this.ReceiverAdr << 10 | this.SenderAdr) << 4 | (byte)this.Type;
                
                byte Byte_0 = (byte)(header & 0xFF);
                ushort Word = (ushort)(header >> 8);
                TransmitWriter.Write(Byte_0);
                TransmitWriter.Write(Word);

                this.Crc = MathCrc16.Calc(0xFFFF, s.ToArray(), 3, 0);
                TransmitWriter.Write(this.Crc);
                TransmitWriter.Flush();
                s.Seek(0, SeekOrigin.Begin);
                return s;
            }
            /// <summary>
            /// Exposes Data as its 4 little-endian bytes, so 0x12345678 becomes 78 56 34 12;
            /// callers write or read these bytes and convert them back.
            /// </summary>
            public MemoryStream GetDataAsStream()
            {
                MemoryStream ms = new MemoryStream(new byte[4]);
                BinaryWriter writer = new BinaryWriter(ms);

                writer.Write(this.Data);
                writer.Flush();
                ms.Seek(0, SeekOrigin.Begin);
                return ms;
            }
            /// <summary>
            /// Builds the GRANT packet body that WriteToken sends, from sender 0.
            /// </summary>
            public static MemoryStream GrantTokenPacket(ushort ReceiverAdr)
            {
                HespPacket packet = new HespPacket();
                packet.Type = PacketType.GRANT;
                packet.SenderAdr = 0;
                packet.ReceiverAdr = ReceiverAdr;

                return packet.ToStream();
            }
        }

        /// <summary>
        /// Carries the packet reference current when OnPacketReceived is raised.
        /// </summary>
        internal class HespEventArg : EventArgs
        {
            public HespPacket Packet;
        }

        #region members
        public event EventHandler DeviceRemoved;
        public event EventHandler ParameterRead;
        public event EventHandler ParameterWritten;

        /// <summary>
        /// Serialises the transfers of this instance only; being private, it does not coordinate
        /// with any other object using the same HespSerialPort.
        /// </summary>
        private object syncObject;
        public Device Device;
        public string Address { get { return "Adr: " + SerialAddress.ToString(); } }
        public string DeviceName { get { return "Hesp"; } }

        /// <summary>
        /// Receiver address put into each request header by GenerateTransmitPacket; it must be
        /// below 1024 to fit the 10-bit field.
        /// </summary>
        public UInt16 SerialAddress;
        public HespInterface.HespSerialPort SerialPort;
        #endregion

        #region public methods

        /// <summary>
        /// Subscribes OnPacketReceived, so from then on the receiver thread raises the port event
        /// for every complete frame.
        /// </summary>
        public HespInterface(HespInterface.HespSerialPort port, ushort Address)
        {
            this.SerialPort = port;
            this.SerialAddress = Address;
            syncObject = new Object();

            port.OnPacketReceived += new EventHandler(OnPacketReceived);
        }
        /// <summary>
        /// Forwards to the port; false switches the transmitter to round-robin token granting
        /// through Arbiter.
        /// </summary>
        public bool IsSingleMaster
        {
            get { return SerialPort.isSingleMaster; }
            set { SerialPort.isSingleMaster = value; }
        }

        /// <summary>
        /// Writes values[i] to SubID i; &amp;= still makes every call, so all values are attempted
        /// and the result is false if any of them failed.
        /// </summary>
        public bool WriteToDevice(Parameter p, string[] values)
        {
            bool result = true;
            for (int i = 0; i < values.Length; i++)
            {
                result &= this.WriteToDevice(p, (ushort)i, values[i]);
            }
            return result;
        }
        /// <summary>
        /// Non-string values are converted by Generic.GetValueData and placed in the 4-byte Data
        /// field of the staged packet before the WRITE request is sent.
        /// </summary>
        public bool WriteToDevice(Parameter p, UInt16 SubID, string value)
        {
            lock (syncObject)
            {
                if (p.DataType == Parameter.DataTypes.TYPE_string)
                    return WriteStringParameter(p, SubID, value);

                byte[] data = Generic.GetValueData(p, value);
                using (MemoryStream ms = this.SerialPort.NextTransmitPacket.GetDataAsStream())
                {
                    BinaryWriter TransmitWriter = new BinaryWriter(ms);
                    BinaryReader TransmitReader = new BinaryReader(ms);
                    int i = 0;
                    // At most the first 4 bytes are copied; the field is then read back as a
                    // little-endian uint.
                    while (i < (data.Length > 4 ? 4 : data.Length))
                    {
                        TransmitWriter.Write(data[i]);
                        i++;
                    }
                    ms.Seek(0, SeekOrigin.Begin);
                    SerialPort.NextTransmitPacket.Data = TransmitReader.ReadUInt32();
                }

                // Data is set before this call because GenerateTransmitPacket, which it runs,
                // leaves Data untouched.
                return SendAndReceiveResponsePacket(p, SubID, HespPacket.PacketType.WRITE);
            }
        }
        /// <summary>
        /// Strings are read per SubID through ReadStringParameter; other types read every SubID
        /// from 0 to SubIDCount - 1 into p._Data. ParameterRead is raised once after all reads, and
        /// a failed read throws ParameterTransferException before the event.
        /// </summary>
        public string[] ReadFromDevice(Parameter p)
        {
            lock (syncObject)
            {
                if (p.DataType == Parameter.DataTypes.TYPE_string)
                {
                    string[] result;
                    result = ReadStringParameter(p);
                    if (ParameterRead != null)
                        ParameterRead(this, new ParameterEventArg(p));

                    
                    return result;
                }
                for (int i = 0; i < p.SubIDCount; i++)
                    _ReadFromDeviceToDataObject(p, (ushort)i);

                if (ParameterRead != null)
                    ParameterRead(this, new ParameterEventArg(p));

                return p.Values;
            }
        }
        /// <summary>
        /// Same as the overload above for a single SubID, returning p.Values[SubID].
        /// </summary>
        public string ReadFromDevice(Parameter p, ushort SubID)
        {
            lock (syncObject)
            {
                if (p.DataType == Parameter.DataTypes.TYPE_string)
                {
                    string result = ReadStringParameter(p, SubID);
                    if (ParameterRead != null)
                        ParameterRead(this, new ParameterEventArg(p));

                    return result;
                }

                _ReadFromDeviceToDataObject(p, SubID);

                if (ParameterRead != null)
                    ParameterRead(this, new ParameterEventArg(p));

                return p.Values[SubID];
            }
        }
        public bool ReadFromDeviceBurst(List<Parameter> list)
        {
            lock (syncObject)
            {

            }
            return false;
        }
        public bool ReadParameterListBurst(ref Dictionary<ushort,Parameter> list, uint ParameterCount,
            ushort actual_access_level)
        {
            lock (syncObject)
            {

            }
            return false;
        }
        
        /// <summary>
        /// Downloads the device's scope memory in numbered READ_SCOPE packets, each tried up to 3
        /// times. The first reply starts with a little-endian uint total size; later replies carry
        /// only data. Chunks are appended to ScopeBuffer, and the progress bar and label are
        /// updated after each. An Error reply, or 3 unusable replies for one packet, ends with
        /// false.
        /// </summary>
        public bool ReadScopeMemoryBurst(ref List<byte> ScopeBuffer, ref ProgressBar progress, ref Label TimeLabel)
        {
            lock (syncObject)
            {
                ushort packet_count = 0;
                byte retries = 3;
                bool terminate = false;
                // Starting at 1 lets the loop run until the first reply gives the real size.
                uint size = 1;
                uint received_data = 0;
                Stopwatch timer = new Stopwatch();

                progress.Value = 0;
                timer.Reset();
                timer.Start();
                TimeLabel.Text = "0s";
                while (received_data < size)
                {
                    retries = 3;
                    terminate = false;
                    while ((retries > 0) && (terminate == false))
                    {
                            
                        retries--;
                        // Only Type and PacketID are set here; the header addresses come from
                        // whatever NextTransmitPacket already holds.
                        SerialPort.NextTransmitPacket.Type = HespPacket.PacketType.READ_SCOPE;
                        SerialPort.NextTransmitPacket.PacketID = packet_count;
                        this.TransmitPacket();
                        if (this.WaitForNextResponsePacket())
                        {
                            if ((SerialPort.LastReceivedPacket.IsCrcCorrect) &&
                                (SerialPort.LastReceivedPacket.Type != HespPacket.PacketType.NAK))
                            {
                                if (SerialPort.LastReceivedPacket.Type == HespPacket.PacketType.Error)
                                    return false;
                                // A reply is accepted only as a READ_SCOPE_ACK whose bulk data was
                                // fully read, and the first one must hold at least the 4 size
                                // bytes.
                                if ((SerialPort.LastReceivedPacket.Type == HespPacket.PacketType.READ_SCOPE_ACK) &&
                                    (SerialPort.LastReceivedPacket.BulkData != null) &&
                                    (SerialPort.LastReceivedPacket.DataLength <= SerialPort.LastReceivedPacket.BulkData.Length) &&
                                    ((packet_count != 0) || (SerialPort.LastReceivedPacket.DataLength >= 4)))
                                {
                                    terminate = true;
                                }
                            }
                        }
                    }
                    if (terminate)
                    {
                        BinaryReader scopeReader = new BinaryReader(new MemoryStream(SerialPort.LastReceivedPacket.BulkData));
                        int chunkLength = 0;
                        // Example: size 100 with a first DataLength of 20 gives 16 data bytes; a
                        // 60-byte chunk brings the total to 76 and the next one is clipped to 24,
                        // ending at exactly 100. A size of 0 clips the first chunk to 0 and ends
                        // the loop with true.
                        if (packet_count == 0)
                        {
                            size = scopeReader.ReadUInt32();
                            progress.Maximum = (int)size;
                            chunkLength = SerialPort.LastReceivedPacket.DataLength - 4;
                        }
                        else
                            chunkLength = SerialPort.LastReceivedPacket.DataLength;
                        if ((received_data + chunkLength) > size)
                            chunkLength = (int)(size - received_data);

                        byte[] bufByte;
                        bufByte = new byte[chunkLength];
                        scopeReader.Read(bufByte, 0, chunkLength);
                        received_data += (uint)chunkLength;
                        ScopeBuffer.AddRange(bufByte);
                        progress.Value = (int)received_data;
                        TimeLabel.Text = timer.Elapsed.Seconds.ToString() + "s";
                        packet_count++;
                    }
                    else
                        return false;
                }
                
                // Clipping makes received_data equal size, so this returns true once the loop ends
                // normally.
                if (size == received_data)
                    return true;
            }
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

        #region private methods
        /// <summary>
        /// Writes values[i] to each SubID below p.SubIDCount, attempting every one; values must
        /// hold at least SubIDCount elements.
        /// </summary>
        public bool WriteToDevice<T>(Parameter p, T[] values)
        {
            bool result = true;
            for (int i = 0; i < p.SubIDCount; i++)
            {
                if (!this.WriteToDevice<T>(p, (ushort)i, values[i]))
                {
                    result = false;
                }
            }
            return result;
        }
        /// <summary>
        /// Makes up to 3 attempts, each restaging the packet and encoding the value into Data
        /// through Generic.WriteDataToStream, and succeeds only on a CRC-valid WRITE_ACK. String
        /// parameters are passed on as value.ToString(), and WriteStringParameter takes the lock
        /// itself.
        /// </summary>
        public bool WriteToDevice<T>(Parameter p, UInt16 SubID, T value)
        {
            if (p.DataType == Parameter.DataTypes.TYPE_string)
                return WriteStringParameter(p, SubID, value.ToString());

                
            bool answerCorrect = false;

            lock (syncObject)
            {
                int retries = 3;
                while (!answerCorrect)
                {

                    GenerateTransmitPacket(p, SubID, HespPacket.PacketType.WRITE);
                    using (MemoryStream ms = this.SerialPort.NextTransmitPacket.GetDataAsStream())
                    {
                        BinaryWriter TransmitWriter = new BinaryWriter(ms);
                        BinaryReader TransmitReader = new BinaryReader(ms);
                        Generic.WriteDataToStream<T>(p, value, TransmitWriter);
                        ms.Seek(0, SeekOrigin.Begin);
                        SerialPort.NextTransmitPacket.Data = TransmitReader.ReadUInt32();
                    }
                    TransmitPacket();
                    if (WaitForNextResponsePacket())
                    {
                        if ((SerialPort.LastReceivedPacket.IsCrcCorrect) &&
                            (SerialPort.LastReceivedPacket.Type == HespPacket.PacketType.WRITE_ACK))
                        {
                            answerCorrect = true;
                        }
                    }
                    // Checked after every attempt, whether or not the wait succeeded; an Error
                    // reply stops the retries at once.
                    if (SerialPort.LastReceivedPacket.Type == HespPacket.PacketType.Error)
                        return false;
                    retries--;
                    if (!answerCorrect && retries == 0) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads one SubID like the non-generic overload, then casts the stored p._Data entry to T,
        /// so T must match the type the read stored.
        /// </summary>
        public T ReadFromDevice<T>(Parameter p, UInt16 SubID)
        {
            lock (syncObject)
            {
                if (p.DataType == Parameter.DataTypes.TYPE_string)
                {
                    ReadStringParameter(p, SubID);
                }
                else
                {
                    _ReadFromDeviceToDataObject(p, SubID);
                }

                if (ParameterRead != null)
                    ParameterRead(this, new ParameterEventArg(p));

              
                 return (T)p._Data[SubID];
                
            }
        }
        /// <summary>
        /// Reads every SubID in turn, casting each stored value to T, and raises ParameterRead once
        /// at the end; a failed read throws before the event.
        /// </summary>
        public T[] ReadFromDevice<T>(Parameter p)
        {
            lock (syncObject)
            {
                T[] values = new T[p.SubIDCount];
                for (int i = 0; i < p.SubIDCount; i++)
                {
                    if (p.DataType == Parameter.DataTypes.TYPE_string)
                    {
                        ReadStringParameter(p, (ushort)i);
                    }
                    else
                    {
                        _ReadFromDeviceToDataObject(p, (ushort)i);
                    }
                    values[i] = (T)p._Data[i];
                }

                if (ParameterRead != null)
                    ParameterRead(this, new ParameterEventArg(p));

                return values;
            }
        }
        /// <summary>
        /// Runs on the receiver worker thread for every complete frame.
        /// </summary>
        public void OnPacketReceived(object sender, EventArgs arg)
        {
            ushort DevAdr = (arg as HespEventArg).Packet.SenderAdr;
        }
        /// <summary>
        /// Sends the string one character per WRITE packet, with SubId SubID * 0x100 + i + 1 for
        /// character i (the block that ReadStringParameter reads for the sub-value), and ends with
        /// a Data value of 0 as the terminator. For example, "AB" takes three packets. Each packet
        /// gets up to 3 attempts.
        /// </summary>
        private bool WriteStringParameter(Parameter p, ushort SubID, string value)
        {

            lock (syncObject)
            {

                // Runs value.Length + 1 times; the last pass sends the 0 terminator.
                for (int i = 0; i <= value.Length; i++)
                {
                    bool answerCorrect = false;

                    int retries = 3;
                    while (!answerCorrect)
                    {

                        // For SubID 1 the characters go to SubIds 0x101, 0x102 and so on, with the
                        // terminator right after the last one.
                        this.GenerateTransmitPacket(p, (ushort)(SubID * 0x100 + i + 1), HespPacket.PacketType.WRITE);
                        // Otherwise Data holds the character's UTF-16 code, for example 65 for
                        // 'A'.
                        if (i == value.Length)
                            SerialPort.NextTransmitPacket.Data = 0;
                        else
                            SerialPort.NextTransmitPacket.Data = (uint)value[i];
                        this.TransmitPacket();
                        if (WaitForNextResponsePacket())
                        {
                            if ((SerialPort.LastReceivedPacket.IsCrcCorrect) &&
                                (SerialPort.LastReceivedPacket.Type == HespPacket.PacketType.WRITE_ACK))
                            {
                                answerCorrect = true;
                            }
                        }
                        // A failure on one character returns false at once, and the remaining
                        // characters are not sent.
                        if (SerialPort.LastReceivedPacket.Type == HespPacket.PacketType.Error)
                            return false;
                        retries--;
                        if (!answerCorrect && retries == 0) return false;

                    }
                }
            }
            return true;
        }

        private string[] ReadStringParameter(Parameter p)
        {
            for (int i = 0; i < p.SubIDCount; i++)
            {
                ReadStringParameter(p, (ushort)i);
            }
            return p.Values;
        }
        /// <summary>
        /// Sends up to 3 requests of the given type and returns true on the first CRC-valid reply
        /// that is the matching ACK (READ_ACK for READ, WRITE_ACK for WRITE). NAK, a bad CRC, no
        /// reply or another type lead to a retry; an Error reply returns false at once without
        /// raising DeviceRemoved.
        /// </summary>
        private bool SendAndReceiveResponsePacket(Parameter p, ushort SubId, HespPacket.PacketType type)
        {
            for (int i = 0; i < 3; i++)
            {
                GenerateTransmitPacket(p, SubId, type);

                if (type == HespPacket.PacketType.READ)
                {
                    // READ requests carry no value, so the data field is zeroed.
                    SerialPort.NextTransmitPacket.Data = 0;
                }

                TransmitPacket();

                if (this.WaitForNextResponsePacket())
                {

                    if ((SerialPort.LastReceivedPacket.IsCrcCorrect) &&
                            (SerialPort.LastReceivedPacket.Type !=  HespPacket.PacketType.NAK))
                    {
                        if (SerialPort.LastReceivedPacket.Type == HespPacket.PacketType.Error)
                            return false;
                        if ((type == HespPacket.PacketType.READ) &&
                            (SerialPort.LastReceivedPacket.Type == HespPacket.PacketType.READ_ACK))
                            return true;
                        if ((type == HespPacket.PacketType.WRITE) &&
                            (SerialPort.LastReceivedPacket.Type == HespPacket.PacketType.WRITE_ACK))
                            return true;    
                    }
                }
            }
            // Only reached after 3 failed attempts, which is reported as the device going away.
            if (DeviceRemoved != null)
                DeviceRemoved(this, new DeviceEventArg(this.Device));
            return false;
        }

        /// <summary>
        /// Reads a string sub-value in chunks with READ_STRING requests whose SubId starts at SubID
        /// * 0x100 and advances by each reply's bulk size. The first reply holds the total length
        /// in its first byte followed by text; later replies hold text only. Once the text reaches
        /// that length it is stored in p._Data[SubID] and returned. An Error reply or running out
        /// of attempts raises DeviceRemoved and throws.
        /// </summary>
        private string ReadStringParameter(Parameter p, ushort SubID)
        {
            byte length = 0x00;
            string result = "";
            ushort subID = (ushort)(SubID * 0x100); //erster foreign_parameter hat adresse 0x0100
            lock (syncObject)
            {
                for (int i = 0; i < 3; i++)
                {
                    GenerateTransmitPacket(p, subID, HespPacket.PacketType.READ_STRING);
                    SerialPort.NextTransmitPacket.Data = 0;
                    TransmitPacket();
                    if (this.WaitForNextResponsePacket())
                    {
                        if ((SerialPort.LastReceivedPacket.IsCrcCorrect) &&
                            (SerialPort.LastReceivedPacket.Type != HespPacket.PacketType.NAK))
                        {
                            if (SerialPort.LastReceivedPacket.Type == HespPacket.PacketType.Error)
                                break;
                            if (SerialPort.LastReceivedPacket.Type == HespPacket.PacketType.READ_STRING_ACK)
                            {
                                // BulkData is read with DataLength, so it cannot be longer; with
                                // this check the two are equal and at least 1, which keeps
                                // DataLength - 1 from going negative. A rejected reply uses up an
                                // attempt.
                                if ((SerialPort.LastReceivedPacket.BulkData == null) ||
                                    (SerialPort.LastReceivedPacket.BulkData.Length == 0) ||
                                    (SerialPort.LastReceivedPacket.DataLength > SerialPort.LastReceivedPacket.BulkData.Length))
                                    continue;
                                // The first accepted reply supplies the total length; a length
                                // byte of 0 ends the read with that reply's text.
                                if (length == 0)
                                {
                                    length = SerialPort.LastReceivedPacket.BulkData[0];
                                    byte[] sBuf;
                                    sBuf = new byte[SerialPort.LastReceivedPacket.DataLength - 1];
                                    Buffer.BlockCopy(SerialPort.LastReceivedPacket.BulkData, 1, sBuf, 0,
                                        SerialPort.LastReceivedPacket.DataLength - 1);
                                    // ASCII decoding turns any byte above 0x7F into '?'.
                                    result = System.Text.Encoding.ASCII.GetString(sBuf);
                                }
                                else
                                    result += System.Text.Encoding.ASCII.GetString(SerialPort.LastReceivedPacket.BulkData);
                                // Example: a first reply 0B 'H' 'E' 'L' 'L' 'O' (DataLength 6)
                                // sets length 11 and result "HELLO"; 11 > 5, so the SubId moves on
                                // by 6. A second reply " WORLD" makes 11 characters and the result
                                // is stored. Text beyond the length is kept, not trimmed.
                                if (length > result.Length)
                                {
                                    subID += (ushort)(SerialPort.LastReceivedPacket.BulkData.Length);
                                    // Resetting i keeps the retry loop going for the next chunk.
                                    i = 0;
                                }
                                else
                                {
                                    p._Data[SubID] = result;
                                    return result;
                                }
                            }
                        }
                    }
                }
                if(DeviceRemoved != null)
                    DeviceRemoved(this, new DeviceEventArg(this.Device));
                throw new ParameterTransferException(this.Device, p.ParaID, SubID, "no answer");
            }
        }

        /// <summary>
        /// Sends a READ for one SubID and decodes the 4 reply data bytes with
        /// Generic.ReadDataFromStream into p._Data[SubID]; any failure throws
        /// ParameterTransferException.
        /// </summary>
        private void _ReadFromDeviceToDataObject(Parameter p, ushort SubID)
        {
            lock (syncObject)
            {
                if (this.SendAndReceiveResponsePacket(p, SubID, HespPacket.PacketType.READ))
                {
                    using (MemoryStream ms = SerialPort.LastReceivedPacket.GetDataAsStream())
                    {
                        BinaryReader reader = new BinaryReader(ms);
                        p._Data[SubID] = Generic.ReadDataFromStream(p, reader);
                        return;
                    }
                }
                throw new ParameterTransferException(this.Device, p.ParaID, SubID, "no answer");
            }
        }
        #endregion

        #region SerialPort
        /// <summary>
        /// Waits up to 5000 ms; the receiver normally releases it sooner, either with a reply or
        /// when its 500 ms receive timeout passes with a request pending.
        /// </summary>
        private bool WaitForNextResponsePacket()
        {
            return WaitForNextResponsePacket(5000);
        }
        /// <summary>
        /// Returns the receiver's success flag, not the result of the wait, so a timed-out wait
        /// gives false as long as TransmitPacket cleared the flag.
        /// </summary>
        private bool WaitForNextResponsePacket(int time)
        {
            SerialPort.WaitingForNextPaketEvent.WaitOne(time);
            return SerialPort.NextReceivePacketAvailable;
        }
        /// <summary>
        /// Fills the staged packet's header and ids for this device with sender 0; Data and
        /// PacketID keep their previous values, so callers set Data afterwards as needed.
        /// </summary>
        private void GenerateTransmitPacket(Parameter p, ushort SubID, HespPacket.PacketType type)
        {
            SerialPort.NextTransmitPacket.Type = type;
            SerialPort.NextTransmitPacket.SenderAdr = 0x0000;
            SerialPort.NextTransmitPacket.ReceiverAdr = this.SerialAddress;
            SerialPort.NextTransmitPacket.ParaId = p.ParaID;
            SerialPort.NextTransmitPacket.SubId = SubID;
            SerialPort.NextTransmitPacket.DataType = p.DataType;
            SerialPort.NextTransmitPacket.Length = (ushort)Parameter.DataTypeSize(p.DataType);
        }
        /// <summary>
        /// Hands the staged packet to the transmitter thread and returns without waiting for it to
        /// be sent.
        /// </summary>
        private void TransmitPacket()
        {
            // Drops unread bytes first and clears the reply flag and event before marking the
            // packet available, so the following wait starts from a reset flag and event.
            SerialPort.SerialPort.DiscardInBuffer();
            SerialPort.WaitingForNextResponsePacket = true;
            SerialPort.NextReceivePacketAvailable = false;
            SerialPort.WaitingForNextPaketEvent.Reset();
            SerialPort.NextTransmitPacketAvailable = true;
            SerialPort.NextTransmitPacketAvailableEvent.Set();
        }

        #endregion
    }
}
