/*
 * Starts an AutoUpdater.NET update check against a fixed remote version XML feed.
 */
using System.Windows.Forms;


namespace TALTEDEX.Lab
{
    class AutoUpdate
    {
        public static void DoUpdate()
        {
            AutoUpdaterDotNET.AutoUpdater.Start("https://download.vendor.example/testing/actual_version.xml");
        }


    }

}
