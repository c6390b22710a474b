// PLACEHOLDER (core) for the CAN device search; owned by "can".
using System;

namespace TALTEDEX.Interface
{
    public partial class TALTEDEXParaInterface
    {
        public void InitCANInterface(CAN_HardwareSettings settings, EventHandler labNotification, int timeout, ushort broadcastId, bool autoFind) { }
        public bool CANLookForDevice(ushort address, DeviceLicenseList licenses, int timeout) { return false; }
    }
}
