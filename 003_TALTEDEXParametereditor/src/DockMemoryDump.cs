using System;
using System.Text;
using System.Globalization;
using System.Windows.Forms;

using TALTEDEX.Interface;

namespace TALTEDEX.Parametereditor
{
    /// <summary>
    /// Docked memory dump of the device: the address range given above the dump is read once
    /// through a MemoryArea on the transfer list and shown as hex and text, 16 bytes a line.
    /// </summary>
    public partial class DockMemoryDump : CustomView
    {
        public static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        TALTEDEXParaInterface ParaInterface;

        public DockMemoryDump(Device dev, TALTEDEXParaInterface _ParaInterface)
        {
            Device = dev;
            ParaInterface = _ParaInterface;
            InitializeComponent();
        }

        /// <summary>
        /// Queues a read of length bytes from address; the dump is shown when it completes.
        /// </summary>
        public MemoryArea ReadMemory(uint address, uint length)
        {
            MemoryArea area = new MemoryArea(address, length, Device);
            area.ReadCompleted += new EventHandler(MemoryArea_ReadCompleted);
            area.ReadError += new EventHandler(MemoryArea_ReadError);
            ParaInterface.TransferListAddMemoryAreaOnce(area);
            return area;
        }

        /// <summary>
        /// "00001000  01 02 ... 10  ................" lines: address, up to 16 hex bytes, printable text.
        /// </summary>
        public static string HexDump(uint address, byte[] data)
        {
            StringBuilder sb = new StringBuilder();
            for (int line = 0; line < data.Length; line += 16)
            {
                StringBuilder text = new StringBuilder();
                sb.Append((address + (uint)line).ToString("X8") + " ");
                for (int i = line; i < line + 16; i++)
                {
                    if (i < data.Length)
                    {
                        sb.Append(" " + data[i].ToString("X2"));
                        text.Append(data[i] >= 0x20 && data[i] < 0x7F ? (char)data[i] : '.');
                    }
                    else
                        sb.Append("   ");
                }
                sb.AppendLine("  " + text);
            }
            return sb.ToString();
        }

        private void buttonRead_Click(object sender, EventArgs e)
        {
            uint address, length;
            string adr = textBoxAddress.Text.Trim();
            if (adr.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                adr = adr.Substring(2);
            if (!UInt32.TryParse(adr, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out address) ||
                !UInt32.TryParse(textBoxLength.Text.Trim(), out length) || length == 0)
            {
                textBoxDump.Text = "Address (hex) and length (bytes) are needed.";
                return;
            }
            textBoxDump.Text = "Reading " + length + " bytes at 0x" + address.ToString("X8") + " ...";
            ReadMemory(address, length);
        }

        private void MemoryArea_ReadCompleted(object sender, EventArgs e)
        {
            MemoryArea area = (MemoryArea)sender;
            ShowText(HexDump(area.MemoryAddress, area.Data));
        }

        private void MemoryArea_ReadError(object sender, EventArgs e)
        {
            MemoryArea area = (MemoryArea)sender;
            logger.Warn("memory read failed at 0x" + area.MemoryAddress.ToString("X8"));
            ShowText("Reading " + area.length + " bytes at 0x" + area.MemoryAddress.ToString("X8") + " failed.");
        }

        /// <summary>
        /// The transfer list raises the read events on its own thread.
        /// </summary>
        private void ShowText(string text)
        {
            if (IsDisposed)
                return;
            if (InvokeRequired)
                BeginInvoke(new Action<string>(ShowText), text);
            else
                textBoxDump.Text = text;
        }
    }
}
