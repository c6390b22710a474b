/*
 * Checks the reading of binary .lg files into DeviceEntryLogmessage. LgFile builds the file bytes
 * and writes them to a path that LoadFromFile reads. The tests then look at the parsed error
 * definitions, the CSV export, how damaged or wrong-version files are reported, how the message
 * ring is walked, and how message data fills printf-style placeholders. No test shares state with
 * another: each one builds its own entry and file.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using DeviceEntry = TALTEDEX.Log.Logfenster.DeviceEntryLogmessage;

namespace TALTEDEX.Log.Tests
{
    public class LogFileTests
    {
        [Fact]
        public void LgFile_MessagesErrorsAndDefinitionsAreReadAndExported()
        {
            var entry = new DeviceEntry();
            Assert.True(entry.LoadFromFile(LgFile.Write(LgFile.Bytes())));

            // Definitions are keyed by the value LgFile.Definitions; the looked-up entry must
            // carry every field.
            var definition = entry.knownErrorDefinitions[LgFile.Definitions];
            Assert.True(definition.IsComplete);
            Assert.Equal(17, definition.ErrorID);
            Assert.Equal("Stop", definition.ErrorReaction);
            Assert.Equal("Nothing happens", definition.ErrorResetReactionHelptext);
            string html = definition.toHTML("de");
            // The German help text is HTML-encoded in the output, so the expected text is encoded
            // the same way; the English text must be absent.
            Assert.Contains(System.Net.WebUtility.HtmlEncode("Gerät kühlen"), html);
            Assert.DoesNotContain("Cool the device", html);

            string csv = Path.GetTempFileName();
            entry.SaveToCSV(csv);
            // Read as UTF-8, the encoding the export is expected to use.
            string[] lines = File.ReadAllLines(csv, Encoding.UTF8);
            Assert.Contains(lines, l => l.StartsWith("W; ") && l.Contains("; Temperature 42 C, 3.50 V; "));
            // A "Message" row ends with its count, here 5, followed by its type.
            Assert.Contains(lines, l => l.Contains("; dyn!text; ") && l.EndsWith("; 5; Message"));
            Assert.Contains(lines, l => l.Contains("; Boot done; ") && l.EndsWith("; DebugMessage"));
            // Error rows start with "E; " and carry the error ID, text, source file, line and a
            // further number in that order.
            Assert.Contains(lines, l => l.StartsWith("E; ") && l.Contains("; 17; Overtemp 95; main.c; 42; 200; "));
        }

        [Fact]
        public void LgFile_DamagedFileAndWrongVersionAreReported()
        {
            byte[] bytes = LgFile.Bytes();
            // The first 200 bytes alone, a file cut off in the middle.
            string damaged = LgFile.Write(bytes.Take(200).ToArray());
            string version3 = LgFile.Write(LgFile.Bytes(3));
            bool loaded = true;

            var captions = LgFile.AnswerDialogs(() =>
            {
                // &= on bools does not short-circuit, so the second load runs even after the first
                // fails, and two message boxes are expected.
                loaded &= new DeviceEntry().LoadFromFile(damaged);
                loaded &= new DeviceEntry().LoadFromFile(version3);
            });

            Assert.False(loaded);
            Assert.Equal(new[] { "Error while reading binary Log File", "Error while reading binary Log File" }, captions);
        }

        /// <summary>
        /// Ring rules: a word that is no record is skipped, an unknown message type is skipped,
        /// a message without timestamp continues the previous one (with its data), and nothing
        /// after an overflow record or a record cut off by the end of the data is read.
        /// </summary>
        [Fact]
        public void LgFile_RingSkipsUnknownWordsAndStopsAtOverflowOrCutRecord()
        {
            uint boot = LgFile.Text(1);
            // The words in order: one that is no record, a record of unknown type, a record
            // followed by two extra words, the same record again without them, a record with data
            // words (42 and the bits of 3.5f), an overflow record, and one more record that must
            // not be read.
            uint[] ring =
            {
                0x12345678, LgFile.Word(0, 0, 0x7F, 0xAA),
                LgFile.Word(9, 0x01, 0x01, 0xAA), boot, 10, 0,
                LgFile.Word(9, 0x00, 0x01, 0xAA), boot,
                LgFile.Word(24, 0x02, 0x01, 0xAA), LgFile.Text(0), LgFile.Word(2, 0, 0x04, 0xAA), 42, BitConverter.ToUInt32(BitConverter.GetBytes(3.5f), 0),
                LgFile.Word(0, 0, 0xFF, 0xAA),
                LgFile.Word(9, 0x01, 0x01, 0xAA), boot, 20, 0,
            };
            var afterOverflow = new DeviceEntry();
            // Bytes(2, ring) wraps the given ring words in a file of version 2.
            Assert.True(afterOverflow.LoadFromFile(LgFile.Write(LgFile.Bytes(2, ring))));
            var cutOff = new DeviceEntry();
            // Take(7) keeps the ring up to the second record's header but drops its text word, so
            // that record is cut off by the end of the data.
            Assert.True(cutOff.LoadFromFile(LgFile.Write(LgFile.Bytes(2, ring.Take(7).ToArray()))));

            string csv = Path.GetTempFileName();
            afterOverflow.SaveToCSV(csv);
            // The two records without a timestamp are joined to the first one, which gives a
            // single CSV line with all three texts.
            Assert.Single(File.ReadAllLines(csv), l => l.Contains("; Boot done Boot done Temperature 42 C, 3.50 V; "));
            // Three records are counted even though they make up a single CSV line; the record
            // after the overflow is not counted.
            Assert.Equal(3u, afterOverflow.actualMessageCount);
            // Only the first complete record counts; the cut record adds nothing.
            Assert.Equal(1u, cutOff.actualMessageCount);
        }

        [Theory]
        [InlineData("T=%d V=%.1f", new byte[] { 0xFB, 0xFF, 0xFF, 0xFF, 0, 0, 0x60, 0x40 }, "T=-5 V=3.5")]
        [InlineData("T=%d V=%.1f!", new byte[] { 0xFB, 0xFF, 0xFF, 0xFF }, "T=-5 V= no data !")]
        [InlineData("%-6d|%5.1f°C", new byte[] { 42, 0, 0, 0, 0, 0, 0x60, 0x40 }, "42    |  3.5°C")]
        public void FormatMessageWithData_FillsPlaceholdersWordByWord(string format, byte[] data, string expected)
        {
            // The first case reads bytes FB FF FF FF as the int -5 and the next four bytes as the
            // float 3.5. In the second case the data ends after the first word, so %.1f gives " no
            // data ". The third shows the left-justify flag and width.
            Assert.Equal(expected, DeviceEntry.FormatMessageWithData(format, data));
        }

        /// <summary>
        /// Expected texts are the output of glibc's printf for the same format and value.
        /// </summary>
        [Theory]
        [InlineData("%d", 0xFFFFFFFBu, "-5")]
        [InlineData("%+5d", 0x0000002Au, "  +42")]
        [InlineData("%06d", 0xFFFFFFD6u, "-00042")]
        [InlineData("%8.3d", 0xFFFFFFFBu, "    -005")]
        [InlineData("%u", 0xFFFFFFFFu, "4294967295")]
        [InlineData("%#X", 0x000000FFu, "0XFF")]
        [InlineData("%#o", 0x00000008u, "010")]
        [InlineData("%08x", 0x0000BEEFu, "0000beef")]
        [InlineData("%.0d", 0x00000000u, "")]
        [InlineData("%c", 0x00000041u, "A")]
        [InlineData("%p", 0x00001234u, "0x1234")]
        [InlineData("%hd", 0x0000FFFFu, "-1")]
        [InlineData("%f", 0x40600000u, "3.500000")]
        [InlineData("%.2f", 0x402B3333u, "2.67")]
        [InlineData("%.0f", 0x3F000000u, "0")]
        [InlineData("%8.3f", 0xBEAAAAABu, "  -0.333")]
        [InlineData("%+.1f", 0x3E800000u, "+0.2")]
        [InlineData("%.1f", 0x80000000u, "-0.0")]
        [InlineData("%010.2f", 0xC0490FD0u, "-000003.14")]
        [InlineData("%.20f", 0x3DCCCCCDu, "0.10000000149011611938")]
        [InlineData("%e", 0x47F12000u, "1.234560e+05")]
        [InlineData("%.2E", 0x3900F990u, "1.23E-04")]
        [InlineData("%g", 0x47C35000u, "100000")]
        [InlineData("%g", 0x49742400u, "1e+06")]
        [InlineData("%g", 0x38D1B717u, "0.0001")]
        [InlineData("%g", 0x3727C5ACu, "1e-05")]
        [InlineData("%.3g", 0x40490FD0u, "3.14")]
        [InlineData("%#g", 0x3F800000u, "1.00000")]
        [InlineData("%G", 0x2EDBE6FFu, "1E-10")]
        [InlineData("%a", 0x40400000u, "0x1.8p+1")]
        [InlineData("%.1a", 0x3FFC0000u, "0x2.0p+0")]
        [InlineData("%A", 0x3DCCCCCDu, "0X1.99999AP-4")]
        [InlineData("%f", 0x7F800000u, "inf")]
        [InlineData("%F", 0xFF800000u, "-INF")]
        public void FormatMessageWithData_FormatsLikeCPrintf(string format, uint value, string expected)
        {
            // The value is passed as its four bytes in machine order. %d reads them as signed, %u
            // as unsigned, %hd takes only the low 16 bits (0xFFFF gives -1), and the float
            // conversions read the same bits as a single. %.0d with 0 prints no digits. %.20f
            // prints the exact single value rather than 0.1. %.1a lets rounding carry into the
            // leading hex digit, which gives 0x2.0p+0.
            Assert.Equal(expected, DeviceEntry.FormatMessageWithData(format, BitConverter.GetBytes(value)));
        }
    }
}
