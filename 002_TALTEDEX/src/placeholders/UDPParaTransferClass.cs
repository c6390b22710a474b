// PLACEHOLDER (core); owned by "udp".
namespace TALTEDEX.Interface
{
    public class UDPParaTransferClass
    {
        public void DropDevice() { }
        public void sendObject(Parameter_TransferObject o) { }
    }
}
