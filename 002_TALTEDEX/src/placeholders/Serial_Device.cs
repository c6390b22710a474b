// PLACEHOLDER (core); owned by "lab".
namespace TALTEDEX.Interface.Forms
{
    public class Serial_Device
    {
        public byte Address;
    }
}
