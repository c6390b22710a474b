/*
 * Adds abstract string serialization to the licensable-item base class.
 */
namespace TALTEDEX.Interface
{
    public abstract class LicenseInformationPlugin : LicenseInformation
    {
        public abstract string serialize();
        public abstract void deserialize(string input);
    }
}
