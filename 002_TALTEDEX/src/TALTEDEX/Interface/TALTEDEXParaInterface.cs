using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace TALTEDEX.Interface
{
    public partial class TALTEDEXParaInterface
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(TALTEDEXParaInterface));

        public class LabSettings
        {
            public bool useUDP;
            public bool UseSerial;
            public bool UseUSB;
            public bool useCAN;
        }

        public LabSettings _LabSettings = new LabSettings();

        public event EventHandler DeviceFound;
        public event EventHandler DeviceLost;
        public event EventHandler DeviceReconnect;
        public event EventHandler OfflineDevicesRemoved;
        public event EventHandler ParameterReadDone;
        public event EventHandler ParameterWriteDone;
        public event EventHandler ReadParameterListDone;

        public ConcurrentDictionary<Guid, Device> Devices = new ConcurrentDictionary<Guid, Device>();
        public ConcurrentDictionary<Guid, Device> OfflineDevices = new ConcurrentDictionary<Guid, Device>();
        public DeviceLicenseList Licenses = new DeviceLicenseList();

        public void TransferListAddParameter(Parameter p) { }
        public void TransferListAddParameterOnce(Parameter p) { }
        public void TransferListRemoveParameter(Parameter p) { }
        public void TransferListRemoveParameter(Parameter p, int count) { }
        public void TransferListAddMemoryAreaOnce(MemoryArea a) { }
        public void TransferListRemoveMemoryArea(MemoryArea a) { }
        public void DropDevice(Device d) { }
        public void RemoveOfflineDevices() { }
        public void ShutDown() { }
        public int FileLookForDevices(string file, DeviceLicenseList licenses, TALTEDEXParaInterface pi) { return 0; }
        public void ReadLicenseFiles(string path, uint systemCode) { }
        public void ReadParameterList(Dictionary<Device, List<Parameter>> list, bool a, bool b, int count) { }
    }
}
