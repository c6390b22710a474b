// PLACEHOLDER (core) for the PCAN-Basic declarations; owned by "can", who replaces it with stubs/PCANBasic/PCANBasic.cs.
using System;
using TPCANHandle = System.Byte;

namespace Peak.Can.Basic
{
    public enum TPCANStatus : uint { PCAN_ERROR_OK = 0, PCAN_ERROR_QRCVEMPTY = 0x20, PCAN_ERROR_INITIALIZE = 0x40000 }
    public enum TPCANParameter : byte { PCAN_DEVICE_NUMBER = 1, PCAN_BUSOFF_AUTORESET = 7, PCAN_LOG_LOCATION = 0x0B, PCAN_LOG_STATUS = 0x0C, PCAN_LOG_CONFIGURE = 0x0D, PCAN_LOG_TEXT = 0x0E, PCAN_RECEIVE_EVENT = 3 }
    public enum TPCANMessageType : byte { PCAN_MESSAGE_STANDARD = 0, PCAN_MESSAGE_EXTENDED = 2, PCAN_MESSAGE_STATUS = 0x80 }
    public enum TPCANBaudrate : ushort { PCAN_BAUD_500K = 0x001C, PCAN_BAUD_125K = 0x031C }
    public enum TPCANType : byte { PCAN_NONE = 0, PCAN_TYPE_ISA = 1 }

    public struct TPCANMsg
    {
        public uint ID;
        public TPCANMessageType MSGTYPE;
        public byte LEN;
        public byte[] DATA;
    }

    public static class PCANBasic
    {
        public const TPCANHandle PCAN_NONEBUS = 0x00;
        public const TPCANHandle PCAN_USBBUS1 = 0x51;
        public const TPCANHandle PCAN_USBBUS2 = 0x52;
        public const TPCANHandle PCAN_USBBUS3 = 0x53;
        public const TPCANHandle PCAN_USBBUS4 = 0x54;
        public const TPCANHandle PCAN_USBBUS5 = 0x55;
        public const TPCANHandle PCAN_USBBUS6 = 0x56;
        public const TPCANHandle PCAN_USBBUS7 = 0x57;
        public const TPCANHandle PCAN_USBBUS8 = 0x58;
        public const int PCAN_PARAMETER_ON = 1;
        public static TPCANStatus Initialize(TPCANHandle Channel, TPCANBaudrate Btr0Btr1, TPCANType HwType, UInt32 IOPort, UInt16 Interrupt) { return TPCANStatus.PCAN_ERROR_INITIALIZE; }
        public static TPCANStatus Uninitialize(TPCANHandle Channel) { return TPCANStatus.PCAN_ERROR_OK; }
        public static TPCANStatus Reset(TPCANHandle Channel) { return TPCANStatus.PCAN_ERROR_OK; }
        public static TPCANStatus Read(TPCANHandle Channel, out TPCANMsg MessageBuffer) { MessageBuffer = new TPCANMsg(); return TPCANStatus.PCAN_ERROR_QRCVEMPTY; }
        public static TPCANStatus Write(TPCANHandle Channel, ref TPCANMsg MessageBuffer) { return TPCANStatus.PCAN_ERROR_INITIALIZE; }
        public static TPCANStatus SetValue(TPCANHandle Channel, TPCANParameter Parameter, ref UInt32 NumericBuffer, UInt32 BufferLength) { return TPCANStatus.PCAN_ERROR_OK; }
        public static TPCANStatus SetValue(TPCANHandle Channel, TPCANParameter Parameter, string StringBuffer, UInt32 BufferLength) { return TPCANStatus.PCAN_ERROR_OK; }
        public static TPCANStatus GetValue(TPCANHandle Channel, TPCANParameter Parameter, out UInt32 NumericBuffer, UInt32 BufferLength) { NumericBuffer = 0; return TPCANStatus.PCAN_ERROR_INITIALIZE; }
    }
}
