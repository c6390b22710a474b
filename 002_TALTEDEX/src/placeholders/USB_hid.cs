// PLACEHOLDER (core) for the HID wrapper; owned by "transport" (stubs/UsbHid/USB_hid.cs).
using System;

namespace TALTEDEX.Interface
{
    internal class USB_hid
    {
        public struct HIDD_ATTRIBUTES
        {
            public int Size;
            public short VendorID;
            public short ProductID;
            public short VersionNumber;
        }

        public string DevicePathName = "";
        public IntPtr HidHandle = IntPtr.Zero;
        public HIDD_ATTRIBUTES myHIDD_ATTRIBUTES;

        public void CT_CloseHandle() { }
        public int CT_CreateFile(string path) { return 0; }
        public void CT_HidD_FreePreparsedData(int preparsedData) { }
        public int CT_HidD_GetAttributes(IntPtr h) { return 0; }
        public int CT_HidD_GetPreparsedData(IntPtr h, ref int preparsedData) { return 0; }
        public void CT_HidGuid() { }
        public bool CT_ReadFile(byte[] buffer, int len) { return false; }
        public int CT_WriteFile(byte[] buffer, int len) { return 0; }
        public int CT_SetupDiEnumDeviceInterfaces(int index) { return 0; }
        public int CT_SetupDiGetClassDevs() { return 0; }
        public int CT_SetupDiGetDeviceInterfaceDetail(ref int actualSize, int size) { return 0; }
        public int CT_SetupDiGetDeviceInterfaceDetailx(ref int actualSize, int size) { return 0; }
    }
}
