/*
 * Exception for the UDP parameter interface whose message comes from either free text or a
 * transfer error code. The code constructor maps each named UDPTransferErrors value to a fixed,
 * prefixed text, and the string constructor prefixes the text it is given. Message returns the
 * stored Text in both cases.
 */
using System;
using System.Linq;


namespace TALTEDEX.Interface
{
    public class UDPErrorException : ParaInterfaceException
    { 
        /// <summary>
        /// OK is 0 and each following member is one more, up to LENGTH_SUM_NOT_CORRECT at 13.
        /// </summary>
        public enum UDPTransferErrors
        {
            // Do not move, used as index for received error string as well
            OK,
            UNKNOWN_ERROR,
            PARA_ID_NOT_FOUND,
            TOO_MUCH_DATA, // Too much info on one page. 
            UNKNOWN_COMMAND,
            TIMEOUT_ERROR,
            DATASIZE_TOO_SMALL, // Traffic with to few information is sent.
            PBUF_FRAGMENTED, // Too Much info for packet.
            SENDBUF_FRAGMENTED, // Same as above. More info for packet than is possible.
            NOT_IMPLEMENTED,     // Feature or function not implemented (yet).
            CANNOT_GET_DATA,    // Error sending the command, transmission incomplete (frame lost)
            WRONG_PROTOCOL_VERSION,
            ADDRESS_NOT_VALID,
            LENGTH_SUM_NOT_CORRECT,	// Sanity Check for Burstpackets

            /// <summary>
            /// Starts a second range at 0xFF01, so TELEGRAM_TOO_SHORT is 0xFF02 and
            /// TELEGRAM_TOO_SHORT_BURST is 0xFF03, well apart from the 0 to 13 range.
            /// </summary>
            UNKNOWN_PACKET_TYPE = 0xFF01,
            TELEGRAM_TOO_SHORT,
            TELEGRAM_TOO_SHORT_BURST
        }

        public UDPErrorException(string Message)
        {
            // Adds the same prefix as the coded messages, so texts from both constructors start
            // alike.
            Text = "UDP Parameterinterface Error: " + Message;
        }

        /// <summary>
        /// Takes the enum type, so any integer cast to UDPTransferErrors is accepted here,
        /// including values that have no named member.
        /// </summary>
        public UDPErrorException(UDPTransferErrors errorID)
        {
            // Each case writes a fixed string into Text, the member inherited from
            // ParaInterfaceException.
            switch (errorID)
            {
                // OK has its own case and still produces an exception text.
                case UDPTransferErrors.OK:
                    Text = "UDP Parameterinterface Error: OK";
                    break;
                case UDPTransferErrors.UNKNOWN_ERROR:
                    Text = "UDP Parameterinterface Error: Unknown";
                    break;
                case UDPTransferErrors.PARA_ID_NOT_FOUND:
                    Text = "UDP Parameterinterface Error: ParameterID not found";
                    break;
                case UDPTransferErrors.TOO_MUCH_DATA:
                    Text = "UDP Parameterinterface Error: Too Much Data for UDP Telegram";
                    break;
                case UDPTransferErrors.UNKNOWN_COMMAND:
                    Text = "UDP Parameterinterface Error: Unknown Command from uC";
                    break;
                case UDPTransferErrors.TIMEOUT_ERROR:
                    Text = "UDP Parameterinterface Error: Timeout";
                    break;
                case UDPTransferErrors.DATASIZE_TOO_SMALL:
                    Text = "UDP Parameterinterface Error: Datasize too small";
                    break;
                case UDPTransferErrors.PBUF_FRAGMENTED:
                    Text = "UDP Parameterinterface Error: Pbuf is fragmented";
                    break;
                case UDPTransferErrors.SENDBUF_FRAGMENTED:
                    Text = "UDP Parameterinterface Error: Sendbuf is fragmented";
                    break;
                case UDPTransferErrors.NOT_IMPLEMENTED:
                    Text = "UDP Parameterinterface Error: Not implemented";
                    break;
                case UDPTransferErrors.CANNOT_GET_DATA:
                    Text = "UDP Parameterinterface Error: Cannot get Data";
                    break;
                case UDPTransferErrors.WRONG_PROTOCOL_VERSION:
                    Text = "UDP Parameterinterface Error: Wrong Protocol Version";
                    break;
                case UDPTransferErrors.ADDRESS_NOT_VALID:
                    Text = "UDP Parameterinterface Error: Address not valid";
                    break;
                case UDPTransferErrors.LENGTH_SUM_NOT_CORRECT:
                    Text = "UDP Parameterinterface Error: Length sum not correct";
                    break;
                case UDPTransferErrors.UNKNOWN_PACKET_TYPE:
                    Text = "UDP Parameterinterface Error: Received unknown Packet Type";
                    break;
                case UDPTransferErrors.TELEGRAM_TOO_SHORT:
                    Text = "UDP Parameterinterface Error: Received too short Telegram";
                    break;
                case UDPTransferErrors.TELEGRAM_TOO_SHORT_BURST:
                    Text = "UDP Parameterinterface Error: Received too short Telegram in Burst";
                    break;


                // Reached for any value without a named member, for example (UDPTransferErrors)14
                // or 0xFF04; this text has no prefix.
                default:
                    Text ="Unknown Error";
                    break;
            }
        }

        /// <summary>
        /// Overriding Message makes the Text built by the constructor the text that a handler or
        /// logger reads through Exception.Message.
        /// </summary>
        public override string Message
        {
            get { return Text; }
        }
    }
}
