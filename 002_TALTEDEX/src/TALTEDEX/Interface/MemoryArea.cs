using System;
using log4net;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// A request to read an area of device memory. The transfer list or Device.ReadMemoryFromDevice
    /// reads it; ReadCompleted or ReadError is raised with the MemoryArea itself as sender.
    /// </summary>
    public class MemoryArea
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(MemoryArea));

        public uint MemoryAddress;
        public uint length;
        public byte[] Data;
        public bool DataValid;
        public Device Device;

        public event EventHandler ReadCompleted;
        public event EventHandler ReadError;

        public MemoryArea(uint address, uint length, Device dev)
        {
            MemoryAddress = address;
            this.length = length;
            Device = dev;
            Data = new byte[length];
        }

        /// <summary>
        /// Copies count bytes from buffer[start] to Data[offset] and marks the data valid once the
        /// area is filled up to its end.
        /// </summary>
        public void ReceiveData(byte[] buffer, int offset, int start, int count)
        {
            Array.Copy(buffer, start, Data, offset, count);
            if (offset + count >= length)
                DataValid = true;
        }

        internal void RaiseReadCompleted()
        {
            if (ReadCompleted != null)
                ReadCompleted(this, EventArgs.Empty);
        }

        internal void RaiseReadError()
        {
            logger.Debug("Memory read failed: " + DebugInfo());
            if (ReadError != null)
                ReadError(this, EventArgs.Empty);
        }

        public string DebugInfo()
        {
            return "MemoryArea 0x" + MemoryAddress.ToString("x8") + " Len: " + length.ToString() + (Device != null ? " on " + Device.ToString() : "");
        }

        public override string ToString()
        {
            return BitConverter.ToString(Data);
        }
    }
}
