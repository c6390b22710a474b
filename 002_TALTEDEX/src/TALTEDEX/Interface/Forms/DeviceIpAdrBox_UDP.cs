namespace TALTEDEX.Interface.Forms
{
    /// <summary>
    /// The device selector for UDP devices: the same list, ticks and default address as the TCP
    /// selector, kept in the settings object passed in.
    /// </summary>
    public class DeviceIpAdrBox_UDP : DeviceIpAdrBox
    {
        public DeviceIpAdrBox_UDP(ref DeviceIpAdrBoxSettings _settings, string header) : base(_settings, header)
        {
        }
    }
}
