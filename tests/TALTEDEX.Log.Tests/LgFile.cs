/*
 * Builds inputs for tests of the log window's file loading. Bytes assembles a version-2 .lg image
 * whose tables point into a shared string block, using Text for string offsets, Word for packed
 * record headers and Ring for the default messages. Write stores an image in a temp file.
 * AnswerDialogs runs code that opens modal dialogs and answers them from a timer, using All to
 * search each form's controls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace TALTEDEX.Log.Tests
{
    /// <summary>
    /// Writes a binary log file (.lg, version 2) as Logfenster.DeviceEntryLogmessage.LoadFromFile
    /// reads it: header, string block at device address 0x1000, error source (0x2000), error
    /// reaction (0x3000) and error definition (0x4000) tables, then a message ring image.
    /// </summary>
    static class LgFile
    {
        public const uint Strings = 0x1000, Sources = 0x2000, Reactions = 0x3000, Definitions = 0x4000;
        static readonly string[] texts =
        {
            "Temperature %d C, %.2f V", "Boot done", "Overtemp %d", "DOC_E Cool the device DOC_D Gerät kühlen",
            "Stop", "Motor stops", "None", "Nothing happens", "main.c",
        };

        public static uint Text(int index)
        {
            // A string's offset is the block address plus each preceding text's byte length and
            // one NUL terminator, so Text(1) = 0x1000 + 24 + 1 = 0x1019.
            return Strings + (uint)texts.Take(index).Sum(t => Encoding.GetEncoding(28591).GetByteCount(t) + 1);
        }

        public static uint Word(byte b0, byte b1, byte type, byte marker)
        {
            // Packs four bytes little-endian with b0 lowest and marker highest: Word(24, 3, 1,
            // 0xAA) = 0xAA010318.
            return (uint)(b0 | b1 << 8 | type << 16 | marker << 24);
        }

        /// <summary>
        /// Message ring: "Temperature" at 100 s with two data words, debug "Boot done" at
        /// 161.001 s, dynamic "dyn!text" at 170 s repeated 4 times, error 17 (data 95) at 200 s, reset at 230 s.
        /// </summary>
        public static uint[] Ring()
        {
            return new uint[]
            {
                Word(24, 0x03, 0x01, 0xAA), Text(0), 100, 0,
                Word(2, 0, 0x04, 0xAA), 42, BitConverter.ToUInt32(BitConverter.GetBytes(3.5f), 0),
                Word(9, 0x09, 0x01, 0xAA), Text(1), 161, 1000000,
                Word(2, 0x01, 0x03, 0xAA), BitConverter.ToUInt32(Encoding.UTF8.GetBytes("dyn!"), 0), BitConverter.ToUInt32(Encoding.UTF8.GetBytes("text"), 0), 170, 0,
                Word(0, 0, 0x02, 0xAA), 4,
                Word(1, 0, 0x01, 0xAB), Definitions, Sources, 200, 0, 95,
                Word(0, 0, 0x02, 0xAB), Definitions, 230, 0, 3,
            };
        }

        public static byte[] Bytes(int version = 2, uint[] ring = null, string name = "SIM")
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream, Encoding.GetEncoding(28591));
            // Joining with NUL and appending one more makes every text NUL-terminated, matching
            // the offsets Text computes.
            byte[] strings = Encoding.GetEncoding(28591).GetBytes(string.Join("\0", texts) + "\0");
            uint[] sources = { 42, Text(8), 6 };
            uint[] reactions = { 0, Text(4), 4, Text(5), 11, 0, Text(6), 4, Text(7), 15 };
            // Reactions + 20 addresses the second reaction entry, since each entry takes five
            // words (20 bytes).
            uint[] definitions = { 17 | 1 << 16, 0, Text(2), 11, Text(3), 40, Reactions, Reactions + 20 };
            w.Write((uint)version);
            w.Write(new byte[16]);
            w.Write(Strings);
            w.Write((uint)strings.Length);
            // Each table is given by its address and byte length, which must match the arrays
            // written below: 3, 10 and 8 words give 12, 40 and 32 bytes.
            foreach (uint[] block in new[] { new[] { Sources, 12u }, new[] { Reactions, 40u }, new[] { Definitions, 32u } })
                block.ToList().ForEach(w.Write);
            w.Write((uint)name.Length);
            // Write(char[]) adds no length prefix, so the count before it equals the byte count
            // only while each character encodes to one byte.
            w.Write(name.ToCharArray());
            w.Write(strings);
            foreach (uint word in sources.Concat(reactions).Concat(definitions).Concat(ring ?? Ring()))
                w.Write(word);
            return stream.ToArray();
        }

        public static string Write(byte[] bytes)
        {
            // A GUID in the name keeps files from different tests apart.
            string file = Path.Combine(Path.GetTempPath(), "log_" + Guid.NewGuid().ToString("N") + ".lg");
            File.WriteAllBytes(file, bytes);
            return file;
        }

        /// <summary>
        /// Runs action while a timer answers the dialogs it opens: a file dialog gets fileName
        /// and is confirmed, a message box is closed; returns the message boxes' captions.
        /// </summary>
        public static List<string> AnswerDialogs(Action action, string fileName = null)
        {
            var captions = new List<string>();
            // A Windows Forms timer ticks on the UI thread, so it fires every 300 ms while the
            // action's modal dialog pumps messages.
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                // The forms are copied to a list first because closing one changes
                // Application.OpenForms during enumeration.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (f.GetType().Name.Contains("MessageBox"))
                    {
                        captions.Add(f.Text);
                        f.Close();
                    }
                    else if (All(f).OfType<Button>().Any(b => b.Text == "Open" || b.Text == "Save"))
                    {
                        // The visible editable combo box is taken as the file-name field, and
                        // First throws if there is none.
                        All(f).OfType<ComboBox>().First(c => c.Visible && c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
                        All(f).OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                // Disposing in finally stops the timer even if the action throws, so it cannot
                // answer later dialogs.
                timer.Dispose();
            }
            return captions;
        }

        public static IEnumerable<Control> All(Control parent)
        {
            // Yields depth-first, each control before its descendants.
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in All(c))
                    yield return child;
            }
        }
    }
}
