// PLACEHOLDER (core); owned by "udp".
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;

namespace TALTEDEX.Interface
{
    public class UDPParaInterface : iParaInterface
    {
        public static byte UDP_Parameterinterface_Version_actual = 1;
        public IPAddress DevIP;
        public ushort port;
        public event EventHandler DeviceRemoved;
        public event EventHandler ParameterRead;
        public event EventHandler ParameterWritten;
        public string Address { get { return ""; } }
        public string DeviceName { get { return ""; } }
        public string[] ReadFromDevice(Parameter p) { return null; }
        public string ReadFromDevice(Parameter p, UInt16 SubID) { return null; }
        public bool WriteToDevice(Parameter p, string[] values) { return false; }
        public bool WriteToDevice(Parameter p, UInt16 SubID, string value) { return false; }
        public bool WriteToDevice<T>(Parameter p, T[] values) { return false; }
        public bool WriteToDevice<T>(Parameter p, UInt16 SubID, T value) { return false; }
        public T ReadFromDevice<T>(Parameter p, UInt16 SubID) { return default(T); }
        public T[] ReadFromDevice<T>(Parameter p) { return null; }
        public bool ReadFromDeviceBurst(List<Parameter> list) { return false; }
        public bool ReadParameterListBurst(ref Dictionary<ushort, Parameter> list, UInt32 ParameterCount, UInt16 actual_access_level) { return false; }
        public bool ReadScopeMemoryBurst(ref List<byte> ScopeBuffer, ref ProgressBar progress, ref Label TimeLabel) { return false; }
        public bool ReadMemoryFromDeviceBurst(List<MemoryArea> list) { return false; }
        public bool ReadFromDeviceBackground(Parameter p) { return false; }
    }
}
