/*
 * Drives the log window against a simulated device found over UDP, and asserts on what the window
 * shows and what it writes back into the simulator. The constructor builds the simulator, its log
 * writer and UDP server, opens the window and requires that exactly one device is found before any
 * test runs. WaitFor pumps the message loop while polling, so window timers and handlers run on
 * the test thread. Rows, Menu and DeviceValue read the grid, click menu items and read device
 * parameters. Device memory and parameters are touched only under sim.Device.Sync, because the
 * simulator serves them from its own thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using DeviceSim;
using TALTEDEX.Interface;
using Xunit;

namespace TALTEDEX.Log.Tests
{
    /// <summary>
    /// The log window on the device stand-in, reached over UDP (a transport that reads memory):
    /// its messages and errors, the error reset, removing it once offline, the description export.
    /// </summary>
    public class LiveDeviceTests : IDisposable
    {
        readonly Sim sim = new Sim();
        readonly TALTEDEXParaInterface ParaInterface = new TALTEDEXParaInterface();
        readonly Logfenster window;
        readonly DeviceLog log;

        public LiveDeviceTests()
        {
            // The log writer and the UDP server are both registered with sim; Dispose stops sim
            // last.
            log = new DeviceLog(sim.Device, 400);
            sim.Track(log);
            // The port the server actually bound is read back from udp.Port for the device search
            // below.
            var udp = new UdpServer(sim.Device, 0, 0);
            sim.Track(udp);
            window = new Logfenster(ParaInterface, null);
            window.Show();
            // The search must return exactly one device, so every test starts with the window
            // already connected to this simulator.
            Assert.Equal(1, ParaInterface.UDPLookForDevices(IPAddress.Loopback, (ushort)udp.Port, 500, 3, false, 1));
        }

        public void Dispose()
        {
            // Teardown runs in the reverse order of construction: the window first, then the
            // interface it uses, then the simulator that interface talks to.
            window.Dispose();
            ParaInterface.ShutDown();
            sim.Stop();
        }

        /// <summary>
        /// Polls every 50 ms for up to milliseconds/50 rounds, calling DoEvents so queued window
        /// work runs between checks; 15000 gives at most 300 rounds. The final check counts a
        /// condition that became true during the last sleep, and below 50 ms the condition is
        /// checked only once.
        /// </summary>
        static bool WaitFor(Func<bool> condition, int milliseconds)
        {
            for (int i = 0; i < milliseconds / 50 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return condition();
        }

        ToolStripMenuItem Menu(params string[] path)
        {
            // Each path step must match a menu text exactly, including its '&' mnemonic; First
            // throws when no item matches, and an empty path returns null.
            ToolStripItemCollection items = window.MainMenuStrip.Items;
            ToolStripMenuItem item = null;
            foreach (string text in path)
            {
                item = items.OfType<ToolStripMenuItem>().First(i => i.Text == text);
                items = item.DropDownItems;
            }
            return item;
        }

        List<DataGridViewRow> Rows(Func<string, bool> text)
        {
            // Covers every row, hidden or not; a null Text cell is passed to the predicate as "",
            // and each call returns a fresh list.
            return LgFile.All(window).OfType<DataGridView>().First(g => g.Name == "dataGridView1").Rows.Cast<DataGridViewRow>()
                .Where(r => text(r.Cells["Text"].Value as string ?? "")).ToList();
        }

        uint DeviceValue(ushort id)
        {
            // Locked so the read cannot interleave with the simulator thread; the first four raw
            // bytes are read as a uint32 in machine byte order.
            lock (sim.Device.Sync)
                return BitConverter.ToUInt32(sim.Device.Get(id).Raw, 0);
        }

        [Fact]
        public void DeviceMessagesAndErrors_AppearAndNewOnesAreAdded()
        {
            // Both the start message and the pending error must each appear exactly once, which
            // also rules out duplicates from repeated reads.
            Assert.True(WaitFor(() => Rows(t => t == "Device started").Count == 1 && Rows(t => t == "Overtemperature 95 C").Count == 1, 15000));
            Assert.Contains(Rows(t => t.StartsWith("Temperature ")), r => (string)r.Cells["Text"].Value == "Temperature 25 C, supply 24.10 V");
            int shown = Rows(t => t.StartsWith("Temperature ")).Count;

            // At least two more temperature rows must arrive, so the periodic messages keep being
            // read after the first load.
            Assert.True(WaitFor(() => Rows(t => t.StartsWith("Temperature ")).Count > shown + 1, 10000));
            Assert.True(WaitFor(() => Rows(t => t == "Supply voltage low").Count == 1, 10000));

            // Lines posted until the ring has wrapped twice: each is shown once, and nothing else is read from the ring.
            for (int batch = 0; batch < 6; batch++)
            {
                for (int i = 0; i < 100; i++)
                    log.Post("Line " + (batch * 100 + i));
                // Waiting after each batch keeps the posting at most 100 lines ahead of the
                // window; the lambda runs inside the same iteration, so it sees the current batch.
                Assert.True(WaitFor(() => Rows(t => t == "Line " + (batch * 100 + 99)).Count == 1, 10000));
            }
            // The loop ends only once parameter 133 has reached at least 2.
            Assert.True(DeviceValue(133) >= 2);
            Assert.Equal(Enumerable.Range(0, 600).Select(i => "Line " + i), Rows(t => t.StartsWith("Line ")).Select(r => (string)r.Cells["Text"].Value).OrderBy(t => int.Parse(t.Substring(5))));
            // The appended space lets a text that is exactly a prefix word still match the
            // pattern.
            Assert.All(Rows(t => true), r => Assert.Matches("^(Line|Temperature|Cycle|Device|Self test|Overtemperature|Supply) ", (string)r.Cells["Text"].Value + " "));

            // An error whose definition the device cannot give is shown with the failed read as its text.
            lock (sim.Device.Sync)
            {
                // Eight words are written into the slot at index 2 (each slot is 32 bytes, eight
                // uint32s), at an array offset found by subtracting MemoryBase from the device
                // address; the first word is the address that appears in the expected text.
                uint[] slot = { 0x30000000, DeviceLog.Sources, 100, 0, 100, 0, 1, 0 };
                for (int i = 0; i < slot.Length; i++)
                    BitConverter.GetBytes(slot[i]).CopyTo(sim.Device.Memory, (int)(DeviceLog.Errors + 2 * 32 + i * 4 - DeviceModel.MemoryBase));
                // Value 4 is bit 2, the same index as the slot written above; 319 gets the bit and
                // 315 is incremented, both inside the lock.
                sim.Device.Set(319, 0, (DeviceValue(319) | 4).ToString());
                sim.Device.Set(315, 0, (DeviceValue(315) + 1).ToString());
            }
            Assert.True(WaitFor(() => Rows(t => t == "Error: Cannot read Error from Device on Address 0x30000000").Count == 1, 10000));
        }

        [Fact]
        public void ErrorReset_ClearsThePendingErrorsOnTheDevice()
        {
            Assert.True(WaitFor(() => Rows(t => t == "Overtemperature 95 C").Count == 1, 15000));
            Assert.True(Rows(t => t == "Overtemperature 95 C")[0].Visible);

            Menu("Error &Reset").PerformClick();

            // Checked without waiting, so the reset write to 319 must finish inside the click
            // handler.
            Assert.Equal(0u, DeviceValue(319));
            Assert.True(WaitFor(() => !Rows(t => t == "Overtemperature 95 C")[0].Visible, 10000));

            // A firmware v4 device (no version in parameter 40, several sub-IDs in parameter 2) takes the reset at sub-index 1.
            lock (sim.Device.Sync)
                sim.Device.Set(40, 0, "0");
            Menu("Error &Reset").PerformClick();
            lock (sim.Device.Sync)
                Assert.Equal(3, sim.Device.Get(307).Raw[1]);
        }

        [Fact]
        public void RemoveOfflineDevices_RemovesTheLostDevicesEntries()
        {
            Assert.True(WaitFor(() => Rows(t => t == "Device started").Count == 1, 15000));
            // Stopping the simulator silences the device; up to 20 s is allowed for the window to
            // report it lost.
            sim.Stop();
            Assert.True(WaitFor(() => Rows(t => t == "Device lost").Count == 1, 20000));

            Menu("Remove &Offline Devices").PerformClick();

            Assert.Empty(Rows(t => t == "Device started"));
            // Only one device row is left, the "all Devices" row.
            Assert.Equal(1, LgFile.All(window).OfType<DataGridView>().First(g => g.Name == "dataGridView2").Rows.Count);
        }

        [Fact]
        public void ExportErrorDescriptions_WritesTheDevicesErrorDefinitions()
        {
            Assert.True(WaitFor(() => Rows(t => t == "Device started").Count == 1, 15000));
            string csv = Path.Combine(Path.GetTempPath(), "log_" + Guid.NewGuid().ToString("N") + ".csv");
            bool started = false;
            // The menu click below blocks while the export window is open, and this UI-thread
            // timer drives that window meanwhile.
            var timer = new System.Windows.Forms.Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                Form export = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text.StartsWith("Export Error-Descriptions"));
                if (export == null)
                    return;
                // The fields are filled only on the first tick that finds the window; later ticks
                // only watch for the result label.
                if (!started)
                {
                    started = true;
                    LgFile.All(export).OfType<NumericUpDown>().Last().Value = 30;
                    Button button = LgFile.All(export).OfType<Button>().First(b => b.Text == "Export ...");
                    // Queued with BeginInvoke so this Tick handler returns before the click opens
                    // its file dialog; AnswerDialogs gives csv as that dialog's answer.
                    export.BeginInvoke((Action)(() => LgFile.AnswerDialogs(button.PerformClick, csv)));
                }
                else if (LgFile.All(export).OfType<Label>().Any(l => l.Text.Contains(" exported to ")))
                {
                    // Closing the window ends its modal loop, which lets the PerformClick call
                    // below return; if the label never appears, the test blocks here.
                    export.Close();
                }
            };
            timer.Start();
            Menu("&File", "Export Error-Descriptions").PerformClick();
            timer.Dispose();

            string[] lines = File.ReadAllLines(csv);
            Assert.Equal("ErrorID; Description; Reaction; Reset reaction; Help", lines[0]);
            Assert.StartsWith("17; Overtemperature %d C; Stop motor; None; DOC_E The device is too hot.", lines[1]);
            Assert.StartsWith("23; Supply voltage low; None; None; ", lines[2]);
            // Exactly the header and two definitions.
            Assert.Equal(3, lines.Length);
        }
    }
}
