/*
 * Listens on a CAN adapter for broadcast frames and turns each valid one into a device-found
 * notification. The constructor stores the accepted version range, the broadcast ID and the
 * auto-find flag. It also creates the hardware adapter and hooks message_empfangen to the
 * adapter's receive event; connect then opens the adapter. Each received frame goes through
 * message_empfangen, which checks ID, length and protocol version before raising LabNotification.
 */
using System;
using System.Linq;
using Peak.Can.Basic;
using TPCANHandle = System.UInt16;
using log4net;
using System.Reflection;


namespace TALTEDEX.Interface
{
    public class CANBroadcastInterfaceClass
    {
        private byte CAN_Data_Version_acual;
        private byte CAN_Data_Version_miniumum;
        private TALTEDEXParaInterface paraInterface;
        private long timeout;


        public CAN_Hardwareadapter CAN_Hardware;

        private CAN_Message_Receive_delegate message_receive_del;

        private UInt16 BroadcastID;
        private Boolean autoFind;

        #region Notification Events
        /// <summary>
        /// This Event is called when a LabUpdate has should be notified to the High-Level Program. 
        /// For Example if a New Device is detected on the CAN Broadcast Address or a Ready message 
        /// of a node sticks around too long and should be reinitialized.
        /// </summary>
        public event EventHandler LabNotification;
        #endregion

        public CANBroadcastInterfaceClass(CAN_HardwareSettings settings, EventHandler LabNotifocationHandler, byte _CAN_Data_Version_actual, byte _CAN_Data_Version_minimum, TALTEDEXParaInterface _paraInterface, long _timeout, UInt16 _BroadcastID, Boolean _autoFind)
        {
            // Assigning the handler directly makes it the event's only subscriber at construction;
            // more handlers can still be added later with +=.
            this.LabNotification = LabNotifocationHandler;
            this.CAN_Data_Version_acual = _CAN_Data_Version_actual;
            this.CAN_Data_Version_miniumum = _CAN_Data_Version_minimum;
            this.paraInterface = _paraInterface;
            this.timeout = _timeout;
            this.BroadcastID = _BroadcastID;
            this.autoFind = _autoFind;

            message_receive_del =new CAN_Message_Receive_delegate(message_empfangen);
            CAN_Hardware = new CAN_Hardwareadapter(settings);
            CAN_Hardware.CAN_Message_Receive += message_receive_del;

        }

        public bool connect()
        {
            return CAN_Hardware.connect();
        }

        /// <summary>
        /// Runs for every frame the adapter reports. A frame is ignored unless autoFind is set, its
        /// ID equals BroadcastID and it carries exactly 3 data bytes.
        /// </summary>
        public void message_empfangen(TPCANMsg MyMsg)
        {
            if (!autoFind) return;
            else
            {
                if ((MyMsg.ID == BroadcastID) && (MyMsg.LEN == 3))
                {

                    byte Version = MyMsg.DATA[0];
                    // The version must lie in the inclusive range from minimum to actual. With
                    // minimum 1 and actual 2, a version of 3 is logged as an error and no
                    // notification is raised.
                    if ((Version < CAN_Data_Version_miniumum) || (Version > CAN_Data_Version_acual))
                    {
                        logger.Error("CAN Protocol Version is not valid");
                        return;
                    }
                    // Bytes 1 and 2 form the address in the host's byte order; on a little-endian
                    // host, DATA[1]=0x34 and DATA[2]=0x12 give 0x1234.
                    UInt16 Address = BitConverter.ToUInt16(MyMsg.DATA, 1);
                    LabNotificationEventArgs args = new LabNotificationEventArgs();
                    args.command = LabNotificationEventArgs.commands.CANDeviceFound;
                    logger.InfoFormat("CAN Broadcast Received from {0} ", Address);
                    args.CANAddress = Address;
                    args.CANVersion = Version;
                    LabNotification(this, args);

                }
            }
        }

        public static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
