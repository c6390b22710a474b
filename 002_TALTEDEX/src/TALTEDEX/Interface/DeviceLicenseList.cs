using System.Collections.Generic;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// The licences read from the licence files; a device's access level is derived from them.
    /// </summary>
    public class DeviceLicenseList
    {
        public List<LicenseCode> LicenseCodes = new List<LicenseCode>();
    }
}
