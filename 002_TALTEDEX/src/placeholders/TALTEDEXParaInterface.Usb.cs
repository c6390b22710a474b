// PLACEHOLDER (core) for the USB device search; owned by "transport".
namespace TALTEDEX.Interface
{
    public partial class TALTEDEXParaInterface
    {
        public ushort UsbLookForDevices(int vendorId, int productId, DeviceLicenseList licenses) { return 0; }
    }
}
