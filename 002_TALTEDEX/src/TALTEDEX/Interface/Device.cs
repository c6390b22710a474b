using System;
using System.Collections.Generic;

namespace TALTEDEX.Interface
{
    public class Device
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(Device));

        public enum CommInterfaceType
        {
            ComInterfaceOffline,
            Offline = ComInterfaceOffline,
            ComInterfaceXmlFile,
            LogFile,
            FILE,
        }

        public Dictionary<ushort, Parameter> Parameters = new Dictionary<ushort, Parameter>();
        public Dictionary<ushort, Parameter> ParaList { get { return Parameters; } }
        public List<Group> Groups = new List<Group>();
        public iParaInterface PInterfaceHandler;
        public iParaInterface PInterface { get { return PInterfaceHandler; } }
        public CommInterfaceType ConnectionType;
        public Wertersatztexte SubstitutionalTexts;
        public int Access_Level;
        public string Adress = "";
        public string Name = "";
        public string Version = "";
        public string Description = "";
        public string UserName = "";
        public int CommitsSinceTag;
        public Guid DeviceId = Guid.NewGuid();
        public bool isDirty;
        public bool isInitialized;

        public string FileNameSuggestion { get { return Name; } }

        public Device(string name) { Name = name; }
        public Device(TALTEDEXParaInterface pi) { }

        public bool ParameterExists(ushort id) { return Parameters.ContainsKey(id); }
        public Group GetGroupByID(ushort id) { return Groups.Find(g => g.GroupID == id); }
        public bool DeviceInitialize(bool show, DeviceLicenseList licenses) { return false; }
        public void ReadAllParameterValues(bool show) { }
        public void ReadFromDevice(ushort paraId) { }
        public void ReadMemoryFromDevice(MemoryArea area) { }
        public bool MemoryDumpPossible() { return false; }
        public void DeviceDisconnect() { }
        public void LoadParameterSubstitutionalTexts() { }
        public static Device ReadFromFile(string file, TALTEDEXParaInterface pi) { return null; }
        public void WriteToFile(string file, Group group) { }
        public void ExportToFile(string file) { }
    }
}
