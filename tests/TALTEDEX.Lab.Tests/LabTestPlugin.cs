using System;
using System.Collections.Generic;
using System.Drawing;
using TALTEDEX.Interface;
using TALTEDEX.PlugIn;

namespace TALTEDEX.Lab.Tests
{
    /// <summary>
    /// A plugin as the Lab finds it in a DLL: it records what the Lab calls and keeps the Lab's
    /// notification handler, as the Parametereditor does.
    /// </summary>
    public class LabTestPlugin : IPlugInInterface
    {
        public event EventHandler PlugInClosed;
        public string Name => "LabTestPlugin";
        public string Version => "1.2";
        public List<PluginLicenseCode> Licenses { get; } = new List<PluginLicenseCode>();
        public bool MultipleInstancesAllowed => false;
        public TALTEDEXParaInterface ParaInterface;
        public EventHandler LabNotification;
        public int Initialized, BroughtToFront, CloseRequested, Disposed;

        public object GetIcon() => new Bitmap(20, 20);
        public void Initialize(TALTEDEXParaInterface ParaInterface, EventHandler LabNotification, AvailablePlugins Plugins)
        {
            this.ParaInterface = ParaInterface;
            this.LabNotification = LabNotification;
            Initialized++;
        }
        public void BringToFront() => BroughtToFront++;
        public void CloseRequest() { CloseRequested++; PlugInClosed?.Invoke(this, EventArgs.Empty); }
        public void Dispose() => Disposed++;
    }
}
