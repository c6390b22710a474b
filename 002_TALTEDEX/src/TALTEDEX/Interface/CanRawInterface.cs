/*
 * Opens a PCAN-Basic USB channel, sets it up and sends CAN frames through it. Open tries the eight
 * USB bus handles in order at the chosen bit rate. It keeps the first one that initializes and,
 * when an adapter id is given, also reports that device number. It then turns on bus-off auto
 * reset and leaves the handle in _Handle, which Close and both SendMessage overloads use, so Open
 * must succeed first.
 */
using System;
using System.Windows.Forms;
using Peak.Can.Basic;


namespace TALTEDEX.Interface
{
    public class CanRawInterface
    {
        uint _AdapterIndex = 0;
        TPCANBaudrate _Baudrate = TPCANBaudrate.PCAN_BAUD_500K;
        byte _Handle;
        public uint AdapterIndex { get { return _AdapterIndex; } }
        public TPCANBaudrate Baudrate { get { return _Baudrate; } }
        /// <summary>
        /// Only 500000 and 125000 are accepted, and any other rate returns false before a channel
        /// is touched. AdapterId left at uint.MaxValue means any adapter will do.
        /// </summary>
        public bool Open(UInt32 AdapterId = uint.MaxValue, int baudrate = 125000)
        {
            // Open the first Adapter available
            _AdapterIndex = 0;

            if (baudrate == 500000)
                _Baudrate = TPCANBaudrate.PCAN_BAUD_500K;
            else if (baudrate == 125000)
                _Baudrate = TPCANBaudrate.PCAN_BAUD_125K;
            else
                return false;

            if (_AdapterIndex >= 8)
                return false;

            var result = TPCANStatus.PCAN_ERROR_OK;
            var handles = new byte[] {
                PCANBasic.PCAN_USBBUS1,
                PCANBasic.PCAN_USBBUS2,
                PCANBasic.PCAN_USBBUS3,
                PCANBasic.PCAN_USBBUS4,
                PCANBasic.PCAN_USBBUS5,
                PCANBasic.PCAN_USBBUS6,
                PCANBasic.PCAN_USBBUS7,
                PCANBasic.PCAN_USBBUS8 };

            for(uint i = 0;i < 8; i++)
            {
                _Handle = handles[i];
                result = PCANBasic.Initialize(
                    _Handle,
                    Baudrate,
                    TPCANType.PCAN_TYPE_ISA,
                    0x100, // I/O port address
                    3); // Interrupt number (does not have any effect with plug and play)

                if(result == TPCANStatus.PCAN_ERROR_OK)
                {
                    uint id = 0;
                    // A channel that initializes but reports another device number is released
                    // again so it is not left held, and the search moves on to the next bus.
                    if(AdapterId != uint.MaxValue)
                    {
                        // Ensure the correct adapter
                        var error = PCANBasic.GetValue(_Handle, TPCANParameter.PCAN_DEVICE_NUMBER, out id, sizeof(UInt32));

                        if (id != AdapterId)
                        {
                            PCANBasic.Uninitialize(_Handle);
                            continue;
                        }
                    }

                    // This is the position in the handle table (0 to 7), not the device number.
                    _AdapterIndex = i;
                    ConfigureAdapter();
                    return true;
                }
            }
            return false;
        }
        public bool Close()
        {
            var result = PCANBasic.Uninitialize(_Handle);
            return result == TPCANStatus.PCAN_ERROR_OK;
        }

        void ConfigureAdapter()
        {
            uint iBuffer;

            // Reset the adapter
            PCANBasic.Reset(_Handle);

            // With bus-off auto reset on, the controller recovers from a bus-off state by itself.
            iBuffer = PCANBasic.PCAN_PARAMETER_ON;

            // Sets an existing CAN Controller parameter value.
            PCANBasic.SetValue(_Handle,
                TPCANParameter.PCAN_BUSOFF_AUTORESET,
                ref iBuffer, sizeof(UInt32));
        }

        public bool SendMessage(TPCANMsg Message)
        {
            var result = PCANBasic.Write(_Handle, ref Message);
            if (result == TPCANStatus.PCAN_ERROR_OK)
                return true;
            else
                return false;
        }

        public bool SendMessage(UInt32 id, byte[] data, bool extended = false)
        {
            // A classic CAN frame carries at most 8 data bytes. For example, a 3-byte payload
            // gives LEN 3, with DATA[3] through DATA[7] left at zero.
            if (data.Length > 8)
                return false;

            var Message = new TPCANMsg();
            Message.ID = id;
            Message.LEN = Convert.ToByte(data.Length);
            Message.DATA = new byte[8];
            for(var i = 0; i < data.Length; i++)
                Message.DATA[i] = data[i];

            // Extended frames use 29-bit identifiers and standard frames use 11-bit identifiers.
            if (extended)
                Message.MSGTYPE = TPCANMessageType.PCAN_MESSAGE_EXTENDED;
            else
                Message.MSGTYPE = TPCANMessageType.PCAN_MESSAGE_STANDARD;

            return SendMessage(Message);
        }
    }
}
