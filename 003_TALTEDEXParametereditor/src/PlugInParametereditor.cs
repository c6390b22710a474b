using System;
using System.Collections.Generic;
using TALTEDEX.Interface;
using TALTEDEX.PlugIn;

namespace TALTEDEX.Parametereditor
{
    /// <summary>
    /// Entry of the Parametereditor for the Lab. The Lab finds it by reflection, shows a button with its icon and
    /// opens it by the name "Parametereditor" (OpenParameterEditor notification).
    /// </summary>
    public class PlugInParametereditor : IPlugInInterface
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private Parametereditor editor;
        private List<PluginLicenseCode> licenses = new List<PluginLicenseCode>();

        public event EventHandler PlugInClosed;

        public string Name { get { return "Parametereditor"; } }

        public string Version { get { return version.VersionNumber(); } }

        public bool MultipleInstancesAllowed { get { return false; } }

        public List<PluginLicenseCode> Licenses { get { return licenses; } }

        public object GetIcon()
        {
            return Properties.Resources.Icon_Zahnrad;
        }

        /// <summary>
        /// Opens the editor window on the Lab's interface. No plugin hands in dock windows, so the list is empty.
        /// </summary>
        public void Initialize(TALTEDEXParaInterface ParaInterface, EventHandler LabNotification, AvailablePlugins Plugins)
        {
            editor = new Parametereditor(LabNotification, new List<DockFenster_info>());
            editor.FormClosed += Editor_FormClosed;
            editor.Init(ParaInterface);
            editor.Show();
            logger.Info("Parametereditor plugin initialized");
        }

        private void Editor_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            editor = null;
            if (PlugInClosed != null)
                PlugInClosed(this, EventArgs.Empty);
        }

        public void BringToFront()
        {
            if (editor == null)
                return;
            if (editor.WindowState == System.Windows.Forms.FormWindowState.Minimized)
                editor.WindowState = System.Windows.Forms.FormWindowState.Normal;
            editor.BringToFront();
            editor.Activate();
        }

        /// <summary>
        /// Opens the group of the parameter and selects it (called by the Lab for OpenParameterEditor).
        /// </summary>
        public void ShowParaID(UInt16 ParaID, Device dev)
        {
            if (editor != null)
                editor.OpenParameterGroup(dev, ParaID);
        }

        public void CloseRequest()
        {
            if (editor != null)
                editor.Close();
        }

        public void Dispose()
        {
            if (editor != null)
                editor.Dispose();
        }
    }
}
