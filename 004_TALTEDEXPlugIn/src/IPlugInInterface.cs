using System;
using System.Collections.Generic;
using TALTEDEX.Interface;

namespace TALTEDEX.PlugIn
{
    /// <summary>
    /// The contract between the Lab and a plugin. The Lab finds the implementing types by this
    /// interface's full name in every DLL beside its exe and creates one instance of each.
    /// </summary>
    public interface IPlugInInterface
    {
        /// <summary>
        /// Raised when the plugin's window is closed, so the Lab can mark the plugin as not running.
        /// </summary>
        event EventHandler PlugInClosed;

        string Name { get; }
        string Version { get; }

        /// <summary>
        /// The toolbar image, a Bitmap or an Icon; null gives the plugin no toolbar button.
        /// </summary>
        object GetIcon();

        /// <summary>
        /// The plugin licences the Lab attaches after reading the licence files.
        /// </summary>
        List<PluginLicenseCode> Licenses { get; }

        bool MultipleInstancesAllowed { get; }

        /// <summary>
        /// Starts the plugin with the Lab's device interface, the handler for notifications to the
        /// Lab and the list of all plugins.
        /// </summary>
        void Initialize(TALTEDEXParaInterface ParaInterface, EventHandler LabNotification, AvailablePlugins Plugins);

        void BringToFront();

        /// <summary>
        /// Asks the plugin to close its windows before the Lab quits.
        /// </summary>
        void CloseRequest();

        void Dispose();
    }
}
