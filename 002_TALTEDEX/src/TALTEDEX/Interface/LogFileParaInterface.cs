/*
 * Stands in for a device when parameters come from a log file. Reads hand back what the Parameter
 * objects already hold, and writes store nothing. Every write overload reports true, and the
 * generic array read returns null. The burst and background reads return false, so callers get no
 * data from them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace TALTEDEX.Interface
{
    public class LogFileParaInterface : iParaInterface
    {
        #region Events
        public event EventHandler DeviceRemoved;
        public event EventHandler ParameterRead;
        public event EventHandler ParameterWritten;
        #endregion

        #region Properties
        public string Address
        {
            get { return "Logfile"; }
        }

        public string DeviceName
        {
            get { return "Logfile"; }
        }
        #endregion

        public string[] ReadFromDevice(Parameter p)
        {
            return p.Values;
        }

        public string ReadFromDevice(Parameter p, UInt16 SubID)
        {
            return p.Value(SubID,0);
        }

        /// <summary>
        /// Nothing is stored: the Parameter stays unchanged and true is returned so callers treat
        /// the write as done.
        /// </summary>
        public bool WriteToDevice(Parameter p, string[] values)
        {
            return true;
        }

        public bool WriteToDevice(Parameter p, UInt16 SubID, string value)
        {
            return true;
        }

        public bool WriteToDevice<T>(Parameter p, T[] values)
        {
            return true;
        }

        public bool WriteToDevice<T>(Parameter p, UInt16 SubID, T value)
        {
            return true;
        }

        public T ReadFromDevice<T>(Parameter p, UInt16 SubID)
        {
            // Casts the stored object for SubID with no null check, so a null entry for a value
            // type T throws NullReferenceException.
            return (T)p.Data[SubID];
        }

        public T[] ReadFromDevice<T>(Parameter p)
        {
            return null;
        }

        public Boolean ReadFromDeviceBurst(List<Parameter> list)
        {
            return false;
        }

        public Boolean ReadParameterListBurst(ref Dictionary<UInt16, Parameter> list, UInt32 ParameterCount, UInt16 actual_access_level)
        {
            return false;
        }

        public Boolean ReadScopeMemoryBurst(ref List<byte> ScopeBuffer, ref ProgressBar progress, ref Label TimeLabel)
        {
            return false;
        }

        public Boolean ReadMemoryFromDeviceBurst(List<MemoryArea> list)
        {
            return false;
        }

        public bool ReadFromDeviceBackground(Parameter p)
        {
            return false;
        }

        
    }
}
