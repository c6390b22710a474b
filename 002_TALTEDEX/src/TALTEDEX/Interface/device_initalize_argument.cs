/*
 * Plain holder that bundles a show flag and a license list into one object.
 */
namespace TALTEDEX.Interface
{
	public class device_initalize_argument
	{
		public bool show;
		public DeviceLicenseList licenses;

		/// <summary>
		/// Sets nothing, so show starts false and licenses null until assigned.
		/// </summary>
		public device_initalize_argument()
		{
		}
	}
}
