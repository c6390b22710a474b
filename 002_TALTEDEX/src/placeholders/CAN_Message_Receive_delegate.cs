// PLACEHOLDER (core); owned by "can".
using Peak.Can.Basic;

namespace TALTEDEX.Interface
{
    public delegate void CAN_Message_Receive_delegate(TPCANMsg msg);
}
