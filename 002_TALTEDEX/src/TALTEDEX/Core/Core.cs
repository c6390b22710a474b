namespace TALTEDEX.Core
{
    /// <summary>
    /// The namespace TALTEDEX.Core is named by a using in Forms/DeviceIpAdrBox_CAN.cs; nothing of it is used.
    /// </summary>
    internal static class CoreNamespace
    {
    }
}
