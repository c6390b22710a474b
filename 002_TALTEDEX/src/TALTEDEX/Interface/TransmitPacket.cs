/*
 * Builds the byte frames sent to devices over the serial line. Each packet class keeps the fields
 * given to its constructor, and toStream writes a new frame into a fixed-size MemoryStream. The
 * frame holds the device address, the command or function code, the command's fields, the running
 * counter, and then a CRC-16 over every byte before it. The stream is rewound to position 0 before
 * it is returned. The first group of classes passes the CRC through MathCRC16.RotateEndianess,
 * while the later function-code group writes it as computed. The bootloader data packet reads its
 * payload from a caller's stream and moves that stream's position.
 */
using System;
using System.Linq;
using System.IO;



namespace TALTEDEX.Interface
{
    /// <summary>
    /// Callers get the target address and the serialized frame without knowing the concrete
    /// command. BinaryWriter writes multi-byte fields little-endian, which fixes the byte order of
    /// every field below.
    /// </summary>
    public abstract class SerialTransmitPacket
    {
        /// <summary>
        /// Byte widths of frame fields; the literal buffer sizes and CRC lengths in the toStream
        /// methods match these widths.
        /// </summary>
        public const byte SERIAL_LENGTH_DevAddress = 1;
        public const byte SERIAL_LENGTH_FuncCode = 1;

        public const byte SERIAL_LENGTH_MessageCounter = 2;
        public const byte SERIAL_LENGTH_BoostBaudrate = 4;

        public const byte SERIAL_LENGTH_CRC = 2;
        public const byte SERIAL_LENGTH_ParaID = 2;
        public const byte SERIAL_LENGTH_ParaSubID = 2;
        public const byte SERIAL_LENGTH_BLStartindex = 4;
        public const byte SERIAL_LENGTH_BLBlockLength = 2;
        public const byte SERIAL_LENGTH_BLTotalLength = 4;


        /// <summary>
        /// Builds a new frame on each call; the counter is written just ahead of the CRC.
        /// </summary>
        public abstract MemoryStream toStream(ushort runningCounter);
        public abstract byte Address { get; }
    }

    public class SerialPacketPing : SerialTransmitPacket
    {
        /// <summary>
        /// PacketLength is the number of bytes the CRC covers: address 1 + command 1 + baud rate 4
        /// + counter 2 = 8. With the 2-byte CRC, the frame is 10 bytes, the size of the backing
        /// array.
        /// </summary>
        private const int PacketLength = 8;
        private const byte command = 0x60;
        private byte DeviceAddress;

        private int _burstBaudrate;
        private byte _InterfaceVersion;

        public override byte Address
        {
            get
            {
                return DeviceAddress;
            }
        }

        public SerialPacketPing(byte Address, int burstBaudrate)
            : base()
        {
            DeviceAddress = Address;
            _burstBaudrate = burstBaudrate;
        }

        public override MemoryStream toStream(ushort runningCounter)
        {
            // A MemoryStream over a fixed array cannot grow, so the array size must equal the
            // frame length. Writing more throws, and a shorter frame would leave zero bytes at the
            // end.
            MemoryStream stream = new MemoryStream(new byte[10]);
            BinaryWriter writer = new BinaryWriter(stream);


            writer.Write(DeviceAddress);
            writer.Write(command);

            // _burstBaudrate is an int, so it takes four bytes.
            writer.Write(_burstBaudrate);
            writer.Write(runningCounter);


            // ToArray returns the whole backing array, including the two still-zero CRC bytes, so
            // Calc is limited to the first PacketLength bytes.
            ushort crc16 = MathCRC16.Calc(0, stream.ToArray(), PacketLength, 0);
            // The CRC goes through RotateEndianess before filling the last two bytes; the
            // function-code packets further down write it unchanged.
            writer.Write(MathCRC16.RotateEndianess(crc16));

            writer.Flush();
            // Rewound so that a caller reading the stream gets the frame from its first byte.
            stream.Seek(0, SeekOrigin.Begin);

            return stream;
        }
    }

    public class SerialPacketReadPara : SerialTransmitPacket
    {
        /// <summary>
        /// Address 1 + command 1 + ParaID 2 + SubID 2 + counter 2 = 8 covered bytes, plus the CRC
        /// for 10.
        /// </summary>
        private const int PacketLength = 8;
        private const byte command = 0x62;
        private byte DeviceAddress;

        private UInt16 _ParaID;
        private UInt16 _SubID;

        public override byte Address
        {
            get
            {
                return DeviceAddress;
            }
        }

        public SerialPacketReadPara(byte Address, UInt16 ParaID, UInt16 SubID)
            : base()
        {
            DeviceAddress = Address;
            _ParaID = ParaID;
            _SubID = SubID;
        }

        public override MemoryStream toStream(ushort runningCounter)
        {
            MemoryStream stream = new MemoryStream(new byte[10]);
            BinaryWriter writer = new BinaryWriter(stream);


            writer.Write(DeviceAddress);
            writer.Write(command);

            writer.Write(_ParaID);
            writer.Write(_SubID);

            writer.Write(runningCounter);


            ushort crc16 = MathCRC16.Calc(0, stream.ToArray(), PacketLength, 0);
            writer.Write(MathCRC16.RotateEndianess(crc16));

            writer.Flush();
            stream.Seek(0, SeekOrigin.Begin);

            return stream;
        }
    }

    public class SerialPacketReadParaAll : SerialTransmitPacket
    {
        /// <summary>
        /// Address, command, ParaID and counter make 6 covered bytes; the frame is 8 with the CRC.
        /// </summary>
        private const int PacketLength = 6;
        private const byte command = 0x68;
        private byte DeviceAddress;

        private UInt16 _ParaID;

        public override byte Address
        {
            get
            {
                return DeviceAddress;
            }
        }

        public SerialPacketReadParaAll(byte Address, UInt16 ParaID)
            : base()
        {
            DeviceAddress = Address;
            _ParaID = ParaID;
        }

        public override MemoryStream toStream(ushort runningCounter)
        {
            MemoryStream stream = new MemoryStream(new byte[8]);
            BinaryWriter writer = new BinaryWriter(stream);


            writer.Write(DeviceAddress);
            writer.Write(command);

            writer.Write(_ParaID);

            writer.Write(runningCounter);


            ushort crc16 = MathCRC16.Calc(0, stream.ToArray(), PacketLength, 0);
            writer.Write(MathCRC16.RotateEndianess(crc16));

            writer.Flush();
            stream.Seek(0, SeekOrigin.Begin);

            return stream;
        }
    }


    public class SerialPacketWritePara : SerialTransmitPacket
    {
        public const byte SERIAL_LENGTH_WriteLength = 1;

        /// <summary>
        /// The fixed part comes to 9 bytes: address, command, ParaID, SubID, a one-byte data length
        /// and the counter. The data follows the length byte. For 4 data bytes, the CRC covers 13
        /// bytes and the frame is 15, matching the 11 + 4 buffer.
        /// </summary>
        private const int PacketLength = 9;
        private const byte command = 0x64;
        private byte DeviceAddress;

        private UInt16 _ParaID;
        private UInt16 _SubID;
        private byte[] transmitdata;


        public override byte Address
        {
            get
            {
                return DeviceAddress;
            }
        }

        public SerialPacketWritePara(byte Address, Parameter p, UInt16 SubID, byte[] val)
            : base()
        {
            DeviceAddress = Address;
            // Only ParaID is taken from p. val is kept by reference, so changes to that array
            // before toStream show up in the frame.
            _ParaID = p.ParaID;
            _SubID = SubID;

            transmitdata = val;
        }

        public override MemoryStream toStream(ushort runningCounter)
        {
            MemoryStream stream = new MemoryStream(new byte[11 + transmitdata.Length]);
            BinaryWriter writer = new BinaryWriter(stream);


            writer.Write(DeviceAddress);
            writer.Write(command);

            writer.Write(_ParaID);
            writer.Write(_SubID);
            // The data length goes out as one byte, ahead of the data itself.
            writer.Write((byte)transmitdata.Length);
            writer.Write(transmitdata);

            writer.Write(runningCounter);


            ushort crc16 = MathCRC16.Calc(0, stream.ToArray(), PacketLength + transmitdata.Length, 0);
            writer.Write(MathCRC16.RotateEndianess(crc16));

            writer.Flush();
            stream.Seek(0, SeekOrigin.Begin);

            return stream;
        }
    }


    public class SerialPacketReadMem : SerialTransmitPacket
    {
        public const byte SERIAL_LENGTH_MEM_ADDRESS = 4;
        public const byte SERIAL_LENGTH_MEM_Length = 2;

        /// <summary>
        /// The 12-byte buffer and the 10 covered bytes leave four bytes for MemoryAddress. It sits
        /// after address and command and before the 2-byte length and the counter.
        /// </summary>
        private const int PacketLength = 10;
        private const byte command = 0x66;
        private byte DeviceAddress;

        private MemoryArea _area;
        public override byte Address
        {
            get
            {
                return DeviceAddress;
            }
        }
        public SerialPacketReadMem(byte Address, MemoryArea area)
        {
            DeviceAddress = Address;
            _area = area;
        }

        public override MemoryStream toStream(ushort runningCounter)
        {
            MemoryStream stream = new MemoryStream(new byte[12]);
            BinaryWriter writer = new BinaryWriter(stream);

            writer.Write(DeviceAddress);
            writer.Write(command);

            writer.Write(_area.MemoryAddress);
            writer.Write((UInt16)_area.length);

            writer.Write(runningCounter);


            ushort crc16 = MathCRC16.Calc(0, stream.ToArray(), PacketLength, 0);
            writer.Write(MathCRC16.RotateEndianess(crc16));
            writer.Flush();
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }
    }


    public class SerialPacketBootloaderConnect : SerialTransmitPacket
    {
        /// <summary>
        /// Address 1 + command 1 + total length 4 + baud rate 4 + counter 2 = 12 covered bytes, 14
        /// with the CRC.
        /// </summary>
        private const int PacketLength = 12;
        private const byte command = 0xFE;
        private byte DeviceAddress;

        private UInt32 _total_length;
        private int _BoostBaudrate;

        public override byte Address
        {
            get
            {
                return DeviceAddress;
            }
        }

        public SerialPacketBootloaderConnect(UInt32 total_length, int BoostBaudrate)
            :base()
        {
            // The address is fixed at 0xFE rather than passed in, the same value
            // SerialPacketBootloaderData uses.
            DeviceAddress = 0xFE;
            _total_length = total_length;
            _BoostBaudrate = BoostBaudrate;
        }

        public override MemoryStream toStream(ushort runningCounter)
        {
            MemoryStream stream = new MemoryStream(new byte[14]);
            BinaryWriter writer = new BinaryWriter(stream);


            writer.Write(DeviceAddress);
            writer.Write(command);

            writer.Write(_total_length);
            writer.Write(_BoostBaudrate);

            writer.Write(runningCounter);


            ushort crc16 = MathCRC16.Calc(0, stream.ToArray(), PacketLength, 0);
            writer.Write(MathCRC16.RotateEndianess(crc16));

            writer.Flush();
            stream.Seek(0, SeekOrigin.Begin);

            return stream;
        }
    }

    public class SerialPacketBootloaderData : SerialTransmitPacket
    {
        /// <summary>
        /// PacketLength counts only the fixed part: address, command, 4-byte start index, 2-byte
        /// length and counter, 10 bytes. The CRC covers that plus the data bytes.
        /// </summary>
        private const int PacketLength = 10;
        private const byte command = 0xFC;
        private byte DeviceAddress;
        /// <summary>
        /// The caller's stream, shared with it: toStream seeks it, so after a call its position is
        /// past the bytes just read.
        /// </summary>
        private Stream stream;
        private int maxPacketLength;

        private Int32 _startindex;
        /// <summary>
        /// Number of data bytes placed in the most recent frame; 0 until toStream runs, and
        /// recomputed on every call.
        /// </summary>
        private int length;

        public override byte Address
        {
            get
            {
                return DeviceAddress;
            }
        }

        /// <summary>
        /// Set the Max Packet Length!
        /// </summary>
        public SerialPacketBootloaderData(Stream fileStream, int startindex, int maxLength)
            : base()
        {
            DeviceAddress = 0xFE;
            stream = fileStream;
            _startindex = startindex;
            maxPacketLength = maxLength;
        }

        public override MemoryStream toStream(ushort runningCounter)
        {
            // Always reads from _startindex, so calling toStream again rebuilds the same block
            // rather than the next one.
            stream.Seek(_startindex, SeekOrigin.Begin);
            BinaryReader reader = new BinaryReader(stream);
            byte[] byteArray = new byte[maxPacketLength];

            // The bytes left from the start index to the end, capped at maxPacketLength. Example:
            // a 1000-byte stream, start index 960 and a limit of 64 leave 40 bytes, so the frame
            // is 12 + 40 = 52 bytes and the CRC covers 50.
            length = (int)(reader.BaseStream.Length - reader.BaseStream.Position);
            if (length > maxPacketLength)
            {
                length = maxPacketLength;
            }

            // Read may return fewer bytes than requested. length takes the actual count, so the
            // buffer size, the length field and the CRC range all agree with the data written.
            length = reader.Read(byteArray, 0, length);
            MemoryStream memoryStream = new MemoryStream(new byte[12 + length]);
            BinaryWriter writer = new BinaryWriter(memoryStream);

            writer.Write(DeviceAddress);
            writer.Write(command);

            writer.Write(_startindex);

            writer.Write((UInt16)length);
            writer.Write(byteArray, 0, length);



            writer.Write(runningCounter);

            ushort crc16 = MathCRC16.Calc(0, memoryStream.ToArray(), PacketLength + length, 0);
            writer.Write(MathCRC16.RotateEndianess(crc16));
            writer.Flush();
            memoryStream.Seek(0, SeekOrigin.Begin);
            return memoryStream;
        }

        public int Length
        {
            get
            {
                return length;
            }
        }
    }


    /// <summary>
    /// Pelroro transmit packets
    /// </summary>
    public class SerialTransmitPelroro_UniversalIO : SerialTransmitPacket
    {
        public const byte SERIAL_LENGTH_WriteLength = 1;
        /// <summary>
        /// Address, function code, cmd 1, subcmd 2, output bits 2 and counter 2 make 9 covered
        /// bytes, 11 with the CRC.
        /// </summary>
        private const int PacketLength = 9;
        private const byte functionCode = 0x41;
        private byte DeviceAddress;
        private byte _cmd;
        private UInt16 _subcmd;
        private UInt16 _outbits;


        public override byte Address
        {
            get
            {
                return DeviceAddress;
            }
        }

        public SerialTransmitPelroro_UniversalIO(byte Address, byte cmd, UInt16 subcmd, UInt16 outputbits)
            : base()
        {
            DeviceAddress = Address;
            _cmd = cmd;
            _subcmd = subcmd;
            _outbits = outputbits;
        }

        public override MemoryStream toStream(ushort runningCounter)
        {
            MemoryStream stream = new MemoryStream(new byte[11]);
            BinaryWriter writer = new BinaryWriter(stream);


            writer.Write(DeviceAddress);
            writer.Write(functionCode);

            writer.Write(_cmd);
            writer.Write(_subcmd);
            writer.Write(_outbits);
            writer.Write(runningCounter);


            ushort crc16 = MathCRC16.Calc(0, stream.ToArray(), PacketLength, 0);
            // Written as computed, without the byte swap used by the packets above.
            writer.Write(crc16);

            writer.Flush();
            stream.Seek(0, SeekOrigin.Begin);

            return stream;
        }
    }

    /// <summary>
    /// CRC-16
    /// Read holding Register
    /// </summary>
    public class SerialPelroroTranceiveReadHoldingRegister : SerialTransmitPacket
    {
        public const byte SERIAL_LENGTH_WriteLength = 1;
        /// <summary>
        /// Address, function code, start register 2, register count 2 and counter 2 give 8 covered
        /// bytes, 10 in all.
        /// </summary>
        private const int PacketLength = 8;
        private const byte functionCode = 0x03;
        private byte DeviceAddress;

        private UInt16 _startreg;
        private UInt16 _numberOfRegisters;

        public override byte Address
        {
            get
            {
                return DeviceAddress;
            }
        }

        public SerialPelroroTranceiveReadHoldingRegister(byte Address, UInt16 startreg, UInt16 numberOfRegisters)
            : base()
        {
            DeviceAddress = Address;
            _startreg = startreg;
            _numberOfRegisters = numberOfRegisters;
        }

        public override MemoryStream toStream(ushort runningCounter)
        {
            MemoryStream stream = new MemoryStream(new byte[10]);
            BinaryWriter writer = new BinaryWriter(stream);


            writer.Write(DeviceAddress);
            writer.Write(functionCode);

            writer.Write(_startreg);
            writer.Write(_numberOfRegisters);

            writer.Write(runningCounter);


            ushort crc16 = MathCRC16.Calc(0, stream.ToArray(), PacketLength, 0);
            writer.Write(crc16);

            writer.Flush();
            stream.Seek(0, SeekOrigin.Begin);

            return stream;
        }
    }

    /// <summary>
    /// write a single register with CRC-16
    /// </summary>
    public class PelroroTranceiveWriteSingleRegister : SerialTransmitPacket
    {
        public const byte SERIAL_LENGTH_WriteLength = 1;
        /// <summary>
        /// Same 8 + 2 layout as the holding-register read, with register and value in place of
        /// start and count.
        /// </summary>
        private const int PacketLength = 8;
        private const byte functionCode = 0x06;
        private byte DeviceAddress;

        private UInt16 _register;
        private UInt16 _data;

        public override byte Address
        {
            get
            {
                return DeviceAddress;
            }
        }

        public PelroroTranceiveWriteSingleRegister(byte Address, UInt16 register, UInt16 data)
            : base()
        {
            DeviceAddress = Address;
            _register = register;
            _data = data;
        }

        public override MemoryStream toStream(ushort runningCounter)
        {
            MemoryStream stream = new MemoryStream(new byte[10]);
            BinaryWriter writer = new BinaryWriter(stream);


            writer.Write(DeviceAddress);
            writer.Write(functionCode);

            writer.Write(_register);
            writer.Write(_data);

            writer.Write(runningCounter);

            ushort crc16 = MathCRC16.Calc(0, stream.ToArray(), PacketLength, 0);
            writer.Write(crc16);

            writer.Flush();
            stream.Seek(0, SeekOrigin.Begin);

            return stream;
        }
    }

    /// <summary>
    /// write multiple register with CRC-16
    /// </summary>
    public class PelroroTranceiveWriteMultipletRegister : SerialTransmitPacket
    {
        public const byte SERIAL_LENGTH_WriteLength = 1;
        /// <summary>
        /// The fixed part is 7 bytes: address, function code, start register 2, one count byte and
        /// counter 2. Each register adds 2, so three registers give 6 data bytes, a 15-byte frame
        /// and a CRC over 13.
        /// </summary>
        private const int PacketLength = 7;
        private const byte functionCode = 0x10;
        private byte DeviceAddress;

        private UInt16 _startreg;
        private byte _numberOfRegisters;
        private byte _numberOfBytes;

        private UInt16[] _data;


        public override byte Address
        {
            get
            {
                return DeviceAddress;
            }
        }

        public PelroroTranceiveWriteMultipletRegister(byte Address, UInt16 startreg, byte numberOfRegisters, UInt16[] data)
            : base()
        {
            DeviceAddress = Address;
            _startreg = startreg;
            _numberOfRegisters = numberOfRegisters;
            // Convert.ToByte throws OverflowException when the product exceeds 255, so a
            // numberOfRegisters above 127 fails here in the constructor. Only the register count
            // goes into the frame; this byte count sizes the buffer and the CRC range.
            _numberOfBytes = Convert.ToByte(numberOfRegisters * 2);
            _data = data;
        }

        public override MemoryStream toStream(ushort runningCounter)
        {
            MemoryStream stream = new MemoryStream(new byte[9 + _numberOfBytes]);
            BinaryWriter writer = new BinaryWriter(stream);


            writer.Write(DeviceAddress);
            writer.Write(functionCode);

            writer.Write(_startreg);
            writer.Write(_numberOfRegisters);
            // Writes the first numberOfRegisters entries of data, two bytes each. data must hold
            // at least that many entries, or indexing throws.
            for(int i=0; i<_numberOfRegisters ; i++)
            {
                writer.Write(_data[i]);
            }

            writer.Write(runningCounter);

            ushort crc16 = MathCRC16.Calc(0, stream.ToArray(), PacketLength + _numberOfBytes, 0);
            writer.Write(crc16);

            writer.Flush();
            stream.Seek(0, SeekOrigin.Begin);

            return stream;
        }
    }

    /// <summary>
    /// see 4.2.5
    /// </summary>
    public class PelroroTranceiveReadParameterSet : SerialTransmitPacket
    {
        public const byte SERIAL_LENGTH_WriteLength = 1;
        /// <summary>
        /// Address, function code, parameter 2 and counter 2 give 6 covered bytes, 8 in all.
        /// </summary>
        private const int PacketLength = 6;
        private const byte functionCode = 0x45;
        private byte DeviceAddress;

        private UInt16 _parameter;

        public override byte Address
        {
            get
            {
                return DeviceAddress;
            }
        }

        public PelroroTranceiveReadParameterSet(byte Address, UInt16 parameter)
            : base()
        {
            DeviceAddress = Address;
            _parameter = parameter;            
        }

        public override MemoryStream toStream(ushort runningCounter)
        {
            MemoryStream stream = new MemoryStream(new byte[8]);
            BinaryWriter writer = new BinaryWriter(stream);


            writer.Write(DeviceAddress);
            writer.Write(functionCode);

            writer.Write(_parameter);
            
            writer.Write(runningCounter);

            ushort crc16 = MathCRC16.Calc(0, stream.ToArray(), PacketLength, 0);
            writer.Write(crc16);

            writer.Flush();
            stream.Seek(0, SeekOrigin.Begin);

            return stream;
        }
    }    
}
