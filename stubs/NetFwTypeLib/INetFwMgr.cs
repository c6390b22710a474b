// Stand-in for NetFwTypeLib, the COM interop assembly of the Windows firewall (FirewallAPI.dll), which
// can't be had here: only the type that EthernetParaInterface.CheckFirewall casts to.
namespace NetFwTypeLib
{
    public interface INetFwMgr
    {
    }
}
