/*
 * Supplies the in-memory doubles that the core tests run against. TestInterface stands in for a
 * transport: it counts and reports parameter reads, raises DeviceRemoved and ParameterWritten, and
 * serves memory reads itself. CoreTestDevice builds a device named Pump with three parameters and
 * initialises it, so a test can use its Parameters dictionary at once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TALTEDEX.Interface;

namespace TALTEDEX.Tests
{
    /// <summary>
    /// Test double of a transport: counts reads, raises the events the core listens to, and reads
    /// memory by filling the area with its address byte.
    /// </summary>
    public class TestInterface : iParaInterface
    {
        public event EventHandler DeviceRemoved;
        public event EventHandler ParameterRead;
        public event EventHandler ParameterWritten;
        public string Address { get; set; } = "test:1";
        public string DeviceName => "TestDevice";
        /// <summary>
        /// Never set in this class; the reconnect test expects the registry to point it at the
        /// device that now uses this transport.
        /// </summary>
        public Device Device;
        /// <summary>
        /// Incremented by every parameter read; the transfer-list test watches it to tell whether
        /// read cycles have stopped.
        /// </summary>
        public int Reads;
        /// <summary>
        /// When true, memory burst reads still deliver data to the areas but return false.
        /// </summary>
        public bool MemoryFails;

        /// <summary>
        /// Passes a DeviceEventArg with a null device; the sender is this interface.
        /// </summary>
        public void Remove() => DeviceRemoved?.Invoke(this, new DeviceEventArg(null));
        /// <summary>
        /// Returns the parameter's current Values unchanged, so a read fetches nothing new. The
        /// SubID overload indexes this array and throws for an index past its end.
        /// </summary>
        public string[] ReadFromDevice(Parameter p) { Reads++; ParameterRead?.Invoke(this, new ParameterEventArg(p)); return p.Values; }
        public string ReadFromDevice(Parameter p, ushort SubID) => ReadFromDevice(p)[SubID];
        /// <summary>
        /// Of all the writes, only the generic per-element one succeeds and raises
        /// ParameterWritten; the copy test counts those events to see which elements were sent.
        /// </summary>
        public bool WriteToDevice(Parameter p, string[] values) => false;
        public bool WriteToDevice(Parameter p, ushort SubID, string value) => false;
        public bool WriteToDevice<T>(Parameter p, T[] values) => false;
        public bool WriteToDevice<T>(Parameter p, ushort SubID, T value) { ParameterWritten?.Invoke(this, new ParameterEventArg(p)); return true; }
        public T ReadFromDevice<T>(Parameter p, ushort SubID) => default(T);
        public T[] ReadFromDevice<T>(Parameter p) => null;
        public bool ReadFromDeviceBurst(List<Parameter> list) => false;
        public bool ReadParameterListBurst(ref Dictionary<ushort, Parameter> list, uint ParameterCount, ushort actual_access_level) => false;
        public bool ReadScopeMemoryBurst(ref List<byte> ScopeBuffer, ref ProgressBar progress, ref Label TimeLabel) => false;
        public bool ReadFromDeviceBackground(Parameter p) => false;
        public bool ReadMemoryFromDeviceBurst(List<MemoryArea> list)
        {
            // Every area gets a new zero-filled buffer as long as the area, whether or not the
            // read is then reported as failed.
            foreach (MemoryArea a in list)
                a.ReceiveData(new byte[a.length], 0, 0, (int)a.length);
            return !MemoryFails;
        }
    }

    internal static class CoreTestDevice
    {
        /// <summary>
        /// A device with an int32[3] "{0} rpm" (raw limits 0..1000), a float32 and a string[2] (max 16 characters).
        /// </summary>
        public static Device Create(TALTEDEXParaInterface pi, iParaInterface iface)
        {
            // Without a transport the device gets only the registry; with one, it is set up as an
            // Ethernet connection.
            Device dev = iface == null ? new Device(pi) : new Device(pi, iface, Device.CommInterfaceType.ComInterfaceEthernet);
            dev.Name = "Pump";
            Add(dev, 100, Parameter.DataTypes.TYPE_int32, 3, 0, 1000, 10, 20, 30);
            Add(dev, 101, Parameter.DataTypes.TYPE_float32, 1, -1f, 1f, 0.25f);
            Add(dev, 102, Parameter.DataTypes.TYPE_string, 2, (ushort)0, (ushort)16, "eins", "grün");
            // Runs after all parameters are added, with no licence list.
            dev.DeviceInitialize(false, null);
            return dev;
        }

        private static void Add(Device dev, ushort id, Parameter.DataTypes type, ushort count, object min, object max, params object[] values)
        {
            // All parameters share the "{0} rpm" unit string and the 0x55 argument; each name is
            // "P" plus the ID, for example P100.
            Parameter p = new Parameter(dev, 1, id, "P" + id, "Parameter " + id, "{0} rpm", "", count, type, 0x55, "");
            p._MinValue = min;
            p._MaxValue = max;
            // The default equals the minimum, for example -1 for parameter 101.
            p._DefaultValue = min;
            // Values fill _Data from index 0: parameter 101 gets 0.25 in its only element, and
            // parameter 102 gets both strings.
            values.CopyTo(p._Data, 0);
            dev.Parameters[id] = p;
        }
    }
}
