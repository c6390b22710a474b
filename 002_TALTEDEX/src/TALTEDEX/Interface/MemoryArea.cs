using System;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// A request to read an area of device memory. ReadCompleted or ReadError is raised with the
    /// MemoryArea itself as sender once the transfer list has read it.
    /// </summary>
    public class MemoryArea
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(MemoryArea));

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

        public void ReceiveData(byte[] buffer, int offset, int start, int count)
        {
        }

        public string DebugInfo()
        {
            return "";
        }
    }
}
