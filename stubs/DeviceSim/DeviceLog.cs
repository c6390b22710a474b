// Device stand-in: the device's message ring and error memory as the log window (001) reads them.
// Puts the error definitions, reactions, sources and their texts into the memory image, writes a few
// messages and two errors at start, then adds a message every period (every third a debug message with
// data) and every sixth period switches error 23 between pending and old; Post adds a line typed on the console.
// Layout: the README's wire formats; the ring ends where the memory image ends.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace DeviceSim
{
    public class DeviceLog : IDisposable
    {
        public const uint Ring = 0x2000F000, RingSize = 0x1000, Errors = 0x20002000, Definitions = 0x20003000,
            Reactions = 0x20003100, Sources = 0x20003200, Data = 0x20003300, Texts = 0x20003400;
        public const ushort Overtemperature = 17, SupplyLow = 23;

        readonly DeviceModel dev;
        readonly Timer timer;
        readonly Dictionary<string, uint> texts = new Dictionary<string, uint>();
        uint nextText = Texts;
        uint tick;

        public DeviceLog(DeviceModel device, int periodMs)
        {
            dev = device;
            lock (dev.Sync)
            {
                uint reactionStop = Reaction(0, "Stop motor", "The motor is stopped at once.");
                uint reactionNone = Reaction(1, "None", "Nothing happens.");
                Definition(0, Overtemperature, 1, "Overtemperature %d C",
                    "DOC_E The device is too hot. Let it cool down, then reset the error. DOC_D Das Gerät ist zu heiß. Abkühlen lassen, dann den Fehler zurücksetzen.",
                    reactionStop, reactionNone);
                Definition(1, SupplyLow, 0, "Supply voltage low", "DOC_E The supply voltage is below its minimum. DOC_D Die Versorgungsspannung ist zu niedrig.",
                    reactionNone, reactionNone);
                Source(0, 120, "sim/temperature.c");
                Source(1, 45, "sim/power.c");
                dev.Set(130, 0, Ring.ToString());
                dev.Set(131, 0, RingSize.ToString());
                dev.Set(316, 0, Errors.ToString());
                dev.Set(317, 0, "256");
                Message("Device started", false);
                Message("Temperature %d C, supply %.2f V", false, 25, Bits(24.1f));
                Message("Self test passed", true);
                Word(Data, 95);
                Error(0, Definitions, Sources, Data, true);
            }
            timer = new Timer(Produce, null, periodMs, periodMs);
        }

        public void Dispose()
        {
            timer.Dispose();
        }

        /// <summary>A line typed on the stand-in's console: a message the device writes into its ring.</summary>
        public void Post(string text)
        {
            lock (dev.Sync)
                Message(text, false);
        }

        /// <summary>The address of the definition of an error ID (parameter 341), 0 if there is none.</summary>
        public static uint FindDefinition(DeviceModel device, uint errorId)
        {
            for (uint a = Definitions; a < Reactions; a += 32)
            {
                if (errorId != 0 && BitConverter.ToUInt16(device.Memory, (int)(a - DeviceModel.MemoryBase)) == errorId)
                    return a;
            }
            return 0;
        }

        void Produce(object state)
        {
            lock (dev.Sync)
            {
                tick++;
                Message("Temperature %d C, supply %.2f V", false, 25 + tick % 10, Bits(24f - tick % 3 * 0.5f));
                if (tick % 3 == 0)
                    Message("Cycle %u done", true, tick);
                if (tick % 6 == 0)
                    Error(1, Definitions + 32, Sources + 12, 0, (Value(319) & 2) == 0);
            }
        }

        static uint Bits(float f)
        {
            return BitConverter.ToUInt32(BitConverter.GetBytes(f), 0);
        }

        uint Value(ushort id)
        {
            return BitConverter.ToUInt32(dev.Get(id).Raw, 0);
        }

        void Word(uint address, uint value)
        {
            BitConverter.GetBytes(value).CopyTo(dev.Memory, address - DeviceModel.MemoryBase);
        }

        /// <summary>A text's address; like a firmware's constant strings, each text is stored once.</summary>
        uint Text(string text, out uint length)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            length = (uint)bytes.Length;
            uint address;
            if (!texts.TryGetValue(text, out address))
            {
                address = nextText;
                bytes.CopyTo(dev.Memory, address - DeviceModel.MemoryBase);
                nextText += ((uint)bytes.Length + 4) & ~3u;
                texts[text] = address;
            }
            return address;
        }

        uint Reaction(uint index, string name, string help)
        {
            uint address = Reactions + index * 20, nameLength, helpLength;
            Word(address + 4, Text(name, out nameLength));
            Word(address + 8, nameLength);
            Word(address + 12, Text(help, out helpLength));
            Word(address + 16, helpLength);
            return address;
        }

        void Definition(uint index, ushort id, ushort dataCount, string description, string help, uint onError, uint onReset)
        {
            uint address = Definitions + index * 32, descriptionLength, helpLength;
            Word(address, id | (uint)dataCount << 16);
            Word(address + 8, Text(description, out descriptionLength));
            Word(address + 12, descriptionLength);
            Word(address + 16, Text(help, out helpLength));
            Word(address + 20, helpLength);
            Word(address + 24, onError);
            Word(address + 28, onReset);
        }

        void Source(uint index, uint line, string file)
        {
            uint address = Sources + index * 12, length;
            Word(address, line);
            Word(address + 4, Text(file, out length));
            Word(address + 8, length);
        }

        /// <summary>
        /// Appends a timestamped constant-string record (and a data record for data words) to the ring
        /// and moves the write position (P132).
        /// </summary>
        void Message(string text, bool debug, params uint[] data)
        {
            uint length;
            uint address = Text(text, out length);
            uint seconds = Value(312);
            uint options = 0x01u | (data.Length > 0 ? 0x02u : 0) | (debug ? 0x08u : 0);
            Wrap(4 + (data.Length > 0 ? 1 + data.Length : 0));
            Append(Math.Min(length, 255u) | options << 8 | 0x01u << 16 | 0xAAu << 24, address, seconds, (uint)DateTime.UtcNow.Millisecond * 1000000);
            if (data.Length > 0)
            {
                Append((uint)data.Length | 0x04u << 16 | 0xAAu << 24);
                Append(data);
            }
        }

        /// <summary>
        /// A record is never split at the ring's end, since the Log window parses the tail and the head of the ring
        /// on their own: when the next words do not fit in front of the end (with one word to spare), an Overflow
        /// record marks where writing stopped, the write position starts again at 0 and P133 counts the overflow.
        /// </summary>
        void Wrap(int words)
        {
            uint position = Value(132);
            if ((position + words) * 4 >= RingSize)
            {
                Word(Ring + position * 4, 0xFFu << 16 | 0xAAu << 24);
                dev.Set(132, 0, "0");
                dev.Set(133, 0, (Value(133) + 1).ToString());
            }
        }

        void Append(params uint[] words)
        {
            foreach (uint word in words)
            {
                uint position = Value(132);
                Word(Ring + position * 4, word);
                dev.Set(132, 0, (position + 1).ToString());
            }
        }

        /// <summary>
        /// Writes error slot n (definition, source, first/last time, count, data address), sets or clears
        /// its pending bit (P319) and counts the change (P315).
        /// </summary>
        void Error(uint slot, uint definition, uint source, uint data, bool pending)
        {
            uint address = Errors + slot * 32;
            uint seconds = Value(312);
            if (pending)
            {
                if (BitConverter.ToUInt32(dev.Memory, (int)(address - DeviceModel.MemoryBase)) == 0)
                {
                    Word(address + 8, seconds);
                    Word(address + 12, 0);
                }
                Word(address, definition);
                Word(address + 4, source);
                Word(address + 16, seconds);
                Word(address + 20, 0);
                Word(address + 24, BitConverter.ToUInt32(dev.Memory, (int)(address + 24 - DeviceModel.MemoryBase)) + 1);
                Word(address + 28, data);
            }
            uint mask = pending ? Value(319) | 1u << (int)slot : Value(319) & ~(1u << (int)slot);
            dev.Set(319, 0, mask.ToString());
            dev.Set(315, 0, (Value(315) + 1).ToString());
        }
    }
}
