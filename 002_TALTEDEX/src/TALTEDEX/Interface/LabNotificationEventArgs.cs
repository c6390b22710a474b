using System;
using TALTEDEX.Interface.Forms;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// A notification from the interfaces or a plugin to the Lab.
    /// </summary>
    public class LabNotificationEventArgs : EventArgs
    {
        public enum commands
        {
            Initialize,
            UpdateDeviceList,
            AddUDPDevice,
            OpenParameterEditor,
            AddCANDevice,
            CANDeviceFound = AddCANDevice,
        }

        public commands command;
        public ushort CANAddress;
        public byte CANVersion;
        public string filename;
        public ip_Device device;
        public ushort ParaID;
        public Device ParaDevice;
    }
}
