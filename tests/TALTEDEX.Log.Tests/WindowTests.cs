/*
 * Drives the log window through its menus after it has opened a generated .lg file, the way a user
 * does. The constructor opens that file through File > Open, with LgFile.AnswerDialogs answering
 * the file dialog, and then pumps the message loop for 700 ms so the load is shown before each
 * test. Row and Grid find controls and rows by name and text. The static constructor moves the
 * application data folder somewhere new, so the daily CSV starts empty for each run.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TALTEDEX.Interface;
using Xunit;

namespace TALTEDEX.Log.Tests
{
    /// <summary>
    /// The log window's menu jobs, as a user runs them: File > Open of a .lg file, then the
    /// filters, the device switches, the column chooser, row selection and the CSV files.
    /// </summary>
    public class WindowTests : IDisposable
    {
        /// <summary>
        /// Runs once, before any instance builds a window, so the setting is already in place when
        /// the first daily CSV is written.
        /// </summary>
        static WindowTests()
        {
            // The daily CSV goes below the local application data folder: a fresh one per run.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "logtests_" + Guid.NewGuid().ToString("N")));
        }

        // Column of the device list's messages switch (DataGridView2Columns.ShowMessagesColumn).
        const int ShowMessagesColumn = 3;

        readonly TALTEDEXParaInterface ParaInterface = new TALTEDEXParaInterface();
        readonly Logfenster window;

        public WindowTests()
        {
            window = new Logfenster(ParaInterface, null);
            window.Show();
            LgFile.AnswerDialogs(() => Menu("&File", "&Open").PerformClick(), LgFile.Write(LgFile.Bytes()));
            Pump(700);
        }

        public void Dispose()
        {
            window.Dispose();
            ParaInterface.ShutDown();
        }

        /// <summary>
        /// Pumps unconditionally for milliseconds/50 rounds of 50 ms each; 700 gives 14 rounds.
        /// </summary>
        static void Pump(int milliseconds)
        {
            for (int i = 0; i < milliseconds / 50; i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        ToolStripMenuItem Menu(params string[] path)
        {
            ToolStripItemCollection items = window.MainMenuStrip.Items;
            ToolStripMenuItem item = null;
            foreach (string text in path)
            {
                item = items.OfType<ToolStripMenuItem>().First(i => i.Text == text);
                items = item.DropDownItems;
            }
            return item;
        }

        DataGridView Grid(string name)
        {
            return LgFile.All(window).OfType<DataGridView>().First(g => g.Name == name);
        }

        DataGridViewRow Row(string text)
        {
            // First throws when no row has exactly this text; the cell value must be a string or
            // null.
            return Grid("dataGridView1").Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Text"].Value == text);
        }

        [Fact]
        public void OpenLgFile_ShowsItsMessagesAndErrorsAsADevice()
        {
            Assert.True(Row("Temperature 42 C, 3.50 V").Visible);
            Assert.True(Row("dyn!text").Visible);
            // The cell holds a boxed uint, so only the uint 5u compares equal here; an int 5 would
            // not.
            Assert.Equal(5u, Row("dyn!text").Cells["Count"].Value);
            Assert.Equal("17", Row("Overtemp 95").Cells["ErrorID"].Value.ToString());
            // Row 1 of the device list is the loaded device, named with ": " after it; row 0 is
            // the "all Devices" row.
            Assert.Equal("SIM: ", Grid("dataGridView2").Rows[1].Cells[0].Value);

            // A damaged file is reported, and the window goes on.
            string damaged = LgFile.Write(LgFile.Bytes().Take(56).ToArray());
            Assert.Single(LgFile.AnswerDialogs(() => Menu("&File", "&Open").PerformClick(), damaged));
            Pump(700);
            // The failure appears as a row naming the file's path.
            Assert.True(Row("Cannot load from File " + damaged).Visible);

            // A device whose name sorts before the "all Devices" row goes below that row.
            LgFile.AnswerDialogs(() => Menu("&File", "&Open").PerformClick(), LgFile.Write(LgFile.Bytes(name: "ABC")));
            Pump(700);
            Assert.Equal("all Devices", Grid("dataGridView2").Rows[0].Cells[0].Value);
            Assert.Equal("ABC: ", Grid("dataGridView2").Rows[1].Cells[0].Value);
        }

        [Fact]
        public void Filters_OldErrorsAndDebugMessagesAreShownOnlyWhenChecked()
        {
            // Old errors and debug messages start out hidden; each filter item must be clicked
            // once to show them.
            Assert.False(Row("Overtemp 95").Visible);
            Assert.False(Row("Boot done").Visible);

            Menu("&Filter", "Show Old Erros and Messages").PerformClick();
            Menu("&Filter", "Show Debug Messages").PerformClick();

            Assert.True(Row("Overtemp 95").Visible);
            Assert.True(Row("Boot done").Visible);
        }

        [Fact]
        public void DeviceSwitch_HidesTheDevicesMessagesAndShowsTheStateInTheAllRow()
        {
            DataGridView devices = Grid("dataGridView2");
            // OnCellContentClick is protected, so it is called through reflection; this raises the
            // grid's CellContentClick event as a click on the loaded device's row would.
            typeof(DataGridView).GetMethod("OnCellContentClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(devices, new object[] { new DataGridViewCellEventArgs(ShowMessagesColumn, 1) });

            Assert.False(Row("Temperature 42 C, 3.50 V").Visible);
            // The "all Devices" row's switch becomes the int 0, a boxed int compared with 0.
            Assert.Equal(0, devices.Rows[0].Cells[ShowMessagesColumn].Value);
        }

        [Fact]
        public void ColumnsMenu_HidesAndShowsAColumn()
        {
            Menu("&Columns", "Source File").PerformClick();
            Assert.False(Grid("dataGridView1").Columns["SourceFile"].Visible);
            // A second click on the same item shows the column again.
            Menu("&Columns", "Source File").PerformClick();
            Assert.True(Grid("dataGridView1").Columns["SourceFile"].Visible);
        }

        [Fact]
        public void SelectingTwoRows_ShowsTheirTimeDifference()
        {
            Grid("dataGridView1").ClearSelection();
            Row("Temperature 42 C, 3.50 V").Selected = true;
            Row("dyn!text").Selected = true;

            var status = LgFile.All(window).OfType<StatusStrip>().First().Items[0].Text;
            // The time between the two selected rows, as the status strip's first item shows it.
            Assert.Equal("Time difference: 1min 10s 0ms 0µs 0ns", status);
        }

        [Fact]
        public void SaveAsCsv_WritesTheHeaderAndEveryRow()
        {
            string csv = Path.Combine(Path.GetTempPath(), "log_" + Guid.NewGuid().ToString("N") + ".csv");
            LgFile.AnswerDialogs(() => Menu("&File", "&Save").PerformClick(), csv);

            string[] lines = File.ReadAllLines(csv);
            Assert.StartsWith("Error/Warning; Device; DeviceID; Time; ErrorID; ", lines[0]);
            // One line per grid row, hidden rows included, plus the header.
            Assert.Equal(Grid("dataGridView1").Rows.Count + 1, lines.Length);
            Assert.Contains(lines, l => l.Contains("; Overtemp 95; ") && l.Contains("; main.c; 42; "));
        }

        [Fact]
        public void DailyCsv_GetsEveryNewEntry()
        {
            // LocalUserAppDataPath ends in the product and version folders, so going up two levels
            // gives the folder that holds LogData and one folder per day.
            string daily = Path.GetFullPath(Path.Combine(Application.LocalUserAppDataPath, "..", "..", "LogData",
                DateTime.Today.ToString("yyyy_MM_dd"), "ErrorList.csv"));

            // The file already exists because the File > Open in the constructor added entries.
            string[] lines = File.ReadAllLines(daily);
            Assert.StartsWith("Error/Warning; Device; DeviceID; Time; ", lines[0]);
            Assert.Contains(lines, l => l.StartsWith("W; ") && l.Contains("; Device loaded from File "));
            Assert.Contains(lines, l => l.StartsWith("E; ") && l.Contains("; Temperature 42 C, 3.50 V; "));
        }
    }
}
