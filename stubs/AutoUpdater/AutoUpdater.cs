// Stand-in for AutoUpdaterDotNET.AutoUpdater (the Autoupdater.NET.Official package, not served here):
// only Start(url), the one member the Lab calls. It reads the update XML at the URL in the background,
// and only if its <version> is newer than the running program asks the user whether to open its <url>.
// Where nothing answers, it does nothing.
using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(AutoUpdater));

        public static void Start(string appCast)
        {
            Version installed = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
            Thread t = new Thread(delegate ()
            {
                try
                {
                    XmlDocument document = new XmlDocument();
                    using (WebClient client = new WebClient())
                    {
                        document.LoadXml(client.DownloadString(appCast));
                    }
                    Version available = new Version(document.SelectSingleNode("//version").InnerText.Trim());
                    XmlNode url = document.SelectSingleNode("//url");
                    if (available > installed && MessageBox.Show("Version " + available + " is available (installed: " + installed + "). Download it now?",
                        "Update available", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes && url != null)
                    {
                        Process.Start(url.InnerText.Trim());
                    }
                }
                catch (Exception ex)
                {
                    logger.Info("No update information from " + appCast + ": " + ex.Message);
                }
            });
            t.IsBackground = true;
            t.Start();
        }
    }
}
