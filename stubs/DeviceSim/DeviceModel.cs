// Device stand-in: the device that every server of DeviceSim answers from. It holds the parameter
// table (params.csv) and a memory image (memory.txt); a write changes what the next read returns.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace DeviceSim
{
    /// <summary>An error the device answers with; Code is the serial error code (0x0B unknown ID, ...).</summary>
    public class DeviceError : Exception
    {
        public const byte UnknownCommand = 0x07, WrongCrc = 0x08, ParaIdNotFound = 0x0B, SubIdNotFound = 0x0E,
            MemoryNotAllowed = 0x11, AccessDenied = 0x17, WrongPacket = 0x18, NotConnected = 0x19;
        public readonly byte Code;
        public DeviceError(byte code) : base("device error 0x" + code.ToString("X2")) { Code = code; }
    }

    /// <summary>One row of params.csv. Numeric values are kept as little-endian bytes, strings as text.</summary>
    public class Param
    {
        public const byte TypeString = 11;
        public ushort Id, Group, SubIDs, Access;
        public byte Type;
        public string Name, Desc, ScaleUnit, Min, Max, Def;
        public byte[] Raw;
        public string[] Text;

        public bool IsString { get { return Type == TypeString; } }
        public int Size { get { return DeviceModel.TypeSize(Type); } }
        /// <summary>Write bits of all four access levels are clear: the device refuses writes.</summary>
        public bool ReadOnly { get { return (Access & 0xAA) == 0; } }
    }

    public class DeviceModel
    {
        /// <summary>The memory image covers 64 KiB from this address.</summary>
        public const uint MemoryBase = 0x20000000;
        /// <summary>P50 tells how many parameters the device has, P51 selects one, P52 holds its description record.</summary>
        public const ushort ParameterCountId = 50, ParameterInfoIndexId = 51, ParameterInfoId = 52;
        /// <summary>P312 is the device clock; a write to P307 clears errors (1) and log messages (2); P341 finds no error definition.</summary>
        public const ushort ClockId = 312, ErrorResetId = 307, ErrorLookupId = 341;
        /// <summary>P4 stores the settings (1) or restores the defaults (0x55AA, then 0xAA55), P28 restarts the device
        /// (336742804); both read 0 when done. P85 bit 0: a parameter was written since the last store.</summary>
        public const ushort MemoryCommandId = 4, ResetId = 28, UnsavedId = 85;
        static readonly string[] TypeNames = { "int8", "uint8", "int16", "uint16", "int32", "uint32", "int64", "uint64", "float32", "float64", "boolean", "string" };
        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        public string Name = "SIM1";
        public ushort UsbVendorId = 0x1cbe, UsbProductId = 0x0001;
        public readonly SortedDictionary<ushort, Param> Params = new SortedDictionary<ushort, Param>();
        public readonly byte[] Memory = new byte[0x10000];
        /// <summary>Every server locks this while it answers, so the device sees one request at a time.</summary>
        public readonly object Sync = new object();

        public static int TypeSize(byte type)
        {
            switch (type)
            {
                case 0: case 1: case Param.TypeString: return 1;
                case 2: case 3: return 2;
                case 4: case 5: case 8: return 4;
                case 6: case 7: case 9: return 8;
                default: throw new ArgumentException("no data type " + type);
            }
        }

        /// <summary>Loads params.csv and memory.txt from dir (default: the folder of DeviceSim.exe).</summary>
        public static DeviceModel Load(string dir = null)
        {
            dir = dir ?? Path.GetDirectoryName(typeof(DeviceModel).Assembly.Location);
            DeviceModel m = new DeviceModel();
            foreach (string line in File.ReadAllLines(Path.Combine(dir, "params.csv")).Skip(1))
            {
                if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                string[] f = line.Split(';');
                Param p = new Param
                {
                    Id = (ushort)ParseInt(f[0]), Group = (ushort)ParseInt(f[1]), Type = (byte)Array.IndexOf(TypeNames, f[2]),
                    SubIDs = (ushort)ParseInt(f[3]), Access = (ushort)ParseInt(f[4]), Name = f[5], Desc = f[6], ScaleUnit = f[7],
                    Min = f[8], Max = f[9], Def = f[10]
                };
                string[] values = f[11].Length > 0 ? f[11].Split('|') : new string[0];
                if (p.IsString)
                {
                    p.Text = new string[p.SubIDs];
                    for (int i = 0; i < p.SubIDs; i++) p.Text[i] = i < values.Length ? values[i] : "";
                }
                else
                {
                    p.Raw = new byte[p.SubIDs * p.Size];
                    for (int i = 0; i < p.SubIDs; i++)
                        Encode(p.Type, i < values.Length ? values[i] : p.Def).CopyTo(p.Raw, i * p.Size);
                }
                m.Params[p.Id] = p;
            }
            string mem = Path.Combine(dir, "memory.txt");
            if (File.Exists(mem)) m.LoadMemory(File.ReadAllLines(mem));
            return m;
        }

        /// <summary>memory.txt: "ADDRESS: hex bytes" or "ADDRESS: \"text\"" per line, addresses in hex.</summary>
        void LoadMemory(string[] lines)
        {
            foreach (string line in lines)
            {
                int colon = line.IndexOf(':');
                if (line.StartsWith("#") || colon < 0) continue;
                uint addr = uint.Parse(line.Substring(0, colon).Trim().Replace("0x", ""), NumberStyles.HexNumber) - MemoryBase;
                string rest = line.Substring(colon + 1).Trim();
                byte[] data = rest.StartsWith("\"") ? Latin1.GetBytes(rest.Trim('"'))
                    : rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(b => byte.Parse(b, NumberStyles.HexNumber)).ToArray();
                data.CopyTo(Memory, addr);
            }
        }

        static long ParseInt(string s)
        {
            s = s.Trim();
            if (s.StartsWith("0x")) return (long)ulong.Parse(s.Substring(2), NumberStyles.HexNumber);
            return long.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>The little-endian bytes of a value given as text (decimal, 0x hex or a float).</summary>
        public static byte[] Encode(byte type, string s)
        {
            if (string.IsNullOrEmpty(s)) s = "0";
            switch (type)
            {
                case 8: return BitConverter.GetBytes(float.Parse(s, CultureInfo.InvariantCulture));
                case 9: return BitConverter.GetBytes(double.Parse(s, CultureInfo.InvariantCulture));
                case 7: return BitConverter.GetBytes(s.StartsWith("0x") ? ulong.Parse(s.Substring(2), NumberStyles.HexNumber) : ulong.Parse(s, CultureInfo.InvariantCulture));
                default: return BitConverter.GetBytes(ParseInt(s)).Take(TypeSize(type)).ToArray();
            }
        }

        public Param Get(ushort id)
        {
            Param p;
            if (!Params.TryGetValue(id, out p)) throw new DeviceError(DeviceError.ParaIdNotFound);
            if (id == ParameterCountId) BitConverter.GetBytes((ushort)Params.Count).CopyTo(p.Raw, 0);
            if (id == ClockId) BitConverter.GetBytes((uint)(DateTime.UtcNow - new DateTime(2020, 1, 1)).TotalSeconds).CopyTo(p.Raw, 0);
            if (id == ParameterInfoId)
            {
                Array.Clear(p.Raw, 0, p.Raw.Length);
                int index = BitConverter.ToUInt16(Get(ParameterInfoIndexId).Raw, 0);
                if (index < Params.Count) InfoRecord(Params.Values.ElementAt(index)).CopyTo(p.Raw, 0);
            }
            return p;
        }

        /// <summary>
        /// One read or write request as the TCP and USB protocols carry it: up to count values from sub, at most maxBytes;
        /// a string is read in pieces (SubID = sub-value * 256 + byte offset into [length][characters]) and written from
        /// sent at offset. Returns the Count to answer: values or bytes done, 0xFFFF on error.
        /// </summary>
        public ushort Exchange(bool read, ushort id, ushort sub, ushort count, int maxBytes, byte[] sent, int offset, out byte[] data)
        {
            data = new byte[0];
            try
            {
                Param p = Get(id);
                if (read && p.IsString)
                {
                    byte[] all = StringBytes(ReadString(id, (ushort)(sub >> 8)));
                    int start = Math.Min(sub & 0xFF, all.Length);
                    data = new byte[Math.Min(Math.Min((int)count, maxBytes), all.Length - start)];
                    Array.Copy(all, start, data, 0, data.Length);
                    return (ushort)data.Length;
                }
                if (read)
                {
                    data = ReadValues(id, sub, count, maxBytes, out count);
                    return count;
                }
                if (!p.IsString)
                    return WriteValues(id, sub, sent, offset, count);
                WriteString(id, (ushort)(sub >> 8), ParseString(sent, offset));
                return count;
            }
            catch (DeviceError) { data = new byte[0]; return 0xFFFF; }
            catch (EndOfStreamException) { return 0xFFFF; }
        }

        /// <summary>Up to count values from sub on, at most maxBytes; n tells how many values came.</summary>
        public byte[] ReadValues(ushort id, ushort sub, int count, int maxBytes, out ushort n)
        {
            Param p = Get(id);
            if (p.IsString) throw new DeviceError(DeviceError.WrongPacket);
            if (sub >= p.SubIDs) throw new DeviceError(DeviceError.SubIdNotFound);
            n = (ushort)Math.Min(Math.Min(count, p.SubIDs - sub), maxBytes / p.Size);
            byte[] data = new byte[n * p.Size];
            Array.Copy(p.Raw, sub * p.Size, data, 0, data.Length);
            return data;
        }

        /// <summary>Writes up to count values from sub on, as many as data holds and the parameter has; returns how many.</summary>
        public ushort WriteValues(ushort id, ushort sub, byte[] data, int offset, int count)
        {
            Param p = Get(id);
            if (p.IsString) throw new DeviceError(DeviceError.WrongPacket);
            if (sub >= p.SubIDs) throw new DeviceError(DeviceError.SubIdNotFound);
            if (p.ReadOnly) throw new DeviceError(DeviceError.AccessDenied);
            int n = Math.Min(Math.Min(count, p.SubIDs - sub), (data.Length - offset) / p.Size);
            Array.Copy(data, offset, p.Raw, sub * p.Size, n * p.Size);
            if (id == ErrorLookupId) BitConverter.GetBytes(DeviceLog.FindDefinition(this, BitConverter.ToUInt32(p.Raw, 0))).CopyTo(p.Raw, 0);
            if (id == ErrorResetId && (p.Raw[sub] & 1) != 0) { Set(306, 0, "0"); Set(319, 0, "0"); Set(315, 0, (BitConverter.ToUInt32(Get(315).Raw, 0) + 1).ToString()); }
            if (id == ErrorResetId && (p.Raw[sub] & 2) != 0) { Set(132, 0, "0"); Set(133, 0, "0"); }
            if (id == MemoryCommandId) MemoryCommand(BitConverter.ToUInt32(p.Raw, 0));
            else if (id == ResetId) Array.Clear(p.Raw, 0, p.Raw.Length);
            else if (p.Group != 0 && Params.ContainsKey(UnsavedId)) Get(UnsavedId).Raw[0] |= 1;
            return (ushort)n;
        }

        bool factoryArmed;

        void MemoryCommand(uint command)
        {
            if (command == 0xAA55 && factoryArmed)
                foreach (Param q in Params.Values)
                    if (!q.ReadOnly && !q.IsString && q.Id != MemoryCommandId)
                        for (ushort s = 0; s < q.SubIDs; s++) Set(q.Id, s, q.Def);
            factoryArmed = command == 0x55AA;
            if (command == 1 || command == 0xAA55) { Set(UnsavedId, 0, "0"); Set(MemoryCommandId, 0, "0"); }
        }

        /// <summary>
        /// The device writes a line into its message ring (P90, times in P93/P94) and moves the ring
        /// index P91 on; a line starting with "!" is an alert.
        /// </summary>
        public void PostMessage(string text)
        {
            lock (Sync)
            {
                Param ring = Get(90);
                uint index = BitConverter.ToUInt32(Get(91).Raw, 0) % ring.SubIDs;
                TimeSpan now = DateTime.UtcNow - new DateTime(2020, 1, 1);
                ring.Text[index] = text;
                Set(93, (ushort)index, ((uint)now.TotalSeconds).ToString());
                Set(94, (ushort)index, now.Milliseconds.ToString());
                Set(91, 0, ((index + 1) % ring.SubIDs).ToString());
            }
        }

        /// <summary>Sets one numeric value from text, as the device itself would (no access check).</summary>
        public void Set(ushort id, ushort sub, string value)
        {
            Param p = Get(id);
            Encode(p.Type, value).CopyTo(p.Raw, sub * p.Size);
        }

        public string ReadString(ushort id, ushort sub)
        {
            Param p = Get(id);
            if (!p.IsString) throw new DeviceError(DeviceError.WrongPacket);
            if (sub >= p.SubIDs) throw new DeviceError(DeviceError.SubIdNotFound);
            return p.Text[sub];
        }

        public void WriteString(ushort id, ushort sub, string value)
        {
            Param p = Get(id);
            if (!p.IsString) throw new DeviceError(DeviceError.WrongPacket);
            if (sub >= p.SubIDs) throw new DeviceError(DeviceError.SubIdNotFound);
            if (p.ReadOnly) throw new DeviceError(DeviceError.AccessDenied);
            p.Text[sub] = value;
        }

        /// <summary>A string as BinaryWriter writes it: 7-bit length, then Latin-1 characters.</summary>
        public static byte[] StringBytes(string s)
        {
            MemoryStream ms = new MemoryStream();
            new BinaryWriter(ms, Latin1).Write(s);
            return ms.ToArray();
        }

        /// <summary>Reads a BinaryWriter string (UTF-8, as the client writes it) from data at offset.</summary>
        public static string ParseString(byte[] data, int offset)
        {
            return new BinaryReader(new MemoryStream(data, offset, data.Length - offset), Encoding.UTF8).ReadString();
        }

        /// <summary>
        /// The description record of one parameter, as the TCP parameter list sends it and P52 holds it:
        /// SubIDs, Group, ID, Access, DataType (u16 each), the lengths of name, description and "[scale]unit"
        /// (u8 each), those texts, then min, max and default: values of the parameter's type, for strings
        /// three u16 lengths.
        /// </summary>
        public byte[] InfoRecord(Param p)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(p.SubIDs); w.Write(p.Group); w.Write(p.Id); w.Write(p.Access); w.Write((ushort)p.Type);
            w.Write((byte)p.Name.Length); w.Write((byte)p.Desc.Length); w.Write((byte)p.ScaleUnit.Length);
            w.Write(Encoding.ASCII.GetBytes(p.Name + p.Desc + p.ScaleUnit));
            foreach (string v in new[] { p.Min, p.Max, p.Def })
                w.Write(p.IsString ? BitConverter.GetBytes((ushort)ParseInt(v)) : Encode(p.Type, v));
            return ms.ToArray();
        }

        public byte[] ReadMemory(uint address, int length)
        {
            if (address < MemoryBase || address - MemoryBase + (ulong)length > (ulong)Memory.Length)
                throw new DeviceError(DeviceError.MemoryNotAllowed);
            byte[] data = new byte[length];
            Array.Copy(Memory, address - MemoryBase, data, 0, length);
            return data;
        }
    }
}
