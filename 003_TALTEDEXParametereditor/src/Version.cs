/*
 * Supplies fixed build metadata strings: version number, build timestamp and commit hash, each
 * returned by a static method.
 */
namespace TALTEDEX.Parametereditor
{
    class version
    {
        public static string VersionNumber()
        {
            return "2.1.96";
        }
        public static string CompileDate()
        {
            // Returned as plain text, never parsed here.
            return "05.08.2026 21:32:28";
        }
        public static string GitHash()
        {
            return "eb9ccb0b0dde6c42f08ebebf93f105c1e43cbb1f";
        }
    }
}
