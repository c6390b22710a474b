namespace TALTEDEX.Log
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using TALTEDEX.Interface;
    using TALTEDEX.PlugIn;

    /// <summary>
    /// The Lab's entry to the log window: its toolbar button opens one Logfenster on the Lab's
    /// device interface; a second click brings the open window to the front.
    /// </summary>
    public class PlugInLog : IPlugInInterface
    {
        public static readonly log4net.ILog logger =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        Logfenster window;
        List<PluginLicenseCode> licenses = new List<PluginLicenseCode>();

        public event EventHandler PlugInClosed;

        public string Name { get { return "Error Log"; } }

        public string Version { get { return GetType().Assembly.GetName().Version.ToString(); } }

        public List<PluginLicenseCode> Licenses { get { return licenses; } }

        public bool MultipleInstancesAllowed { get { return false; } }

        /// <summary>
        /// The window's icon is the toolbar image.
        /// </summary>
        public object GetIcon()
        {
            return (Icon)new System.ComponentModel.ComponentResourceManager(typeof(Logfenster)).GetObject("$this.Icon");
        }

        public void Initialize(TALTEDEXParaInterface ParaInterface, EventHandler LabNotification, AvailablePlugins Plugins)
        {
            window = new Logfenster(ParaInterface, LabNotification);
            window.FormClosed += (sender, e) =>
            {
                window = null;
                PlugInClosed?.Invoke(this, EventArgs.Empty);
            };
            window.Show();
        }

        public void BringToFront()
        {
            window?.Activate();
        }

        public void CloseRequest()
        {
            window?.Close();
        }

        public void Dispose()
        {
            window?.Dispose();
        }
    }
}
