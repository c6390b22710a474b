// PLACEHOLDER (core) for the NetFwTypeLib COM interface; owned by "transport" (stubs/NetFwTypeLib/).
namespace NetFwTypeLib
{
    public interface INetFwMgr
    {
    }
}
