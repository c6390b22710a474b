using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using log4net;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// The facade over every transport: the registry of found and offline devices, the licences,
    /// and the transfer list that a background thread reads cyclically. The device searches of
    /// the transports are in the partial files beside this one.
    /// </summary>
    public partial class TALTEDEXParaInterface
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(TALTEDEXParaInterface));

        /// <summary>
        /// Which searches the Lab has switched on.
        /// </summary>
        public class LabSettings
        {
            public bool useUDP;
            public bool UseSerial;
            public bool UseUSB;
            public bool useCAN;
        }

        /// <summary>
        /// One parameter in the transfer list: read every cycle while count > 0, once if once.
        /// </summary>
        private class TransferEntry
        {
            public Parameter Parameter;
            public int count;
            public bool once;
        }

        public LabSettings _LabSettings = new LabSettings();

        public event EventHandler DeviceFound;
        public event EventHandler DeviceLost;
        public event EventHandler DeviceReconnect;
        public event EventHandler OfflineDevicesRemoved;
        public event EventHandler ParameterReadDone;
        public event EventHandler ParameterWriteDone;
        public event EventHandler ReadParameterListDone;

        public ConcurrentDictionary<Guid, Device> Devices = new ConcurrentDictionary<Guid, Device>();
        public ConcurrentDictionary<Guid, Device> OfflineDevices = new ConcurrentDictionary<Guid, Device>();
        public DeviceLicenseList Licenses = new DeviceLicenseList();

        /// <summary>
        /// Devices whose interface reported them removed; a search that finds one again reconnects it.
        /// </summary>
        private readonly List<Device> LostDevices = new List<Device>();

        private readonly List<TransferEntry> TransferParameters = new List<TransferEntry>();
        private readonly List<MemoryArea> TransferMemoryAreas = new List<MemoryArea>();
        private readonly object TransferLock = new object();
        private readonly AutoResetEvent TransferWakeUp = new AutoResetEvent(false);
        private readonly Thread TransferThread;
        private volatile bool Running = true;

        /// <summary>
        /// Set when parameters join the list during a cycle: that cycle did not read them, so it
        /// does not report the list as read.
        /// </summary>
        private volatile bool ParametersAdded;

        /// <summary>
        /// Pause between two cycles of the transfer list in ms.
        /// </summary>
        private const int TransferCycleTime = 100;

        public TALTEDEXParaInterface()
        {
            TransferThread = new Thread(TransferListJob);
            TransferThread.Name = "TransferList";
            TransferThread.IsBackground = true;
            TransferThread.Start();
        }

        #region Device registry

        /// <summary>
        /// Registers a device that a search found: raises DeviceFound, or DeviceReconnect when the
        /// same connection had been lost before (the old Device object is kept). False when a
        /// device on that connection is already registered.
        /// </summary>
        internal bool AddDevice(Device dev)
        {
            if (Devices.Values.Any(d => d.ConnectionType == dev.ConnectionType && d.Adress == dev.Adress))
                return false;
            Device known;
            lock (LostDevices)
            {
                known = LostDevices.Find(d => d.ConnectionType == dev.ConnectionType && d.Adress == dev.Adress);
                if (known != null)
                {
                    LostDevices.Remove(known);
                    known.PInterfaceHandler = dev.PInterfaceHandler;
                    dev = known;
                }
            }
            dev.ParaInterface = this;
            // The interfaces name their device in events and exceptions through a field Device
            // that nothing else sets.
            FieldInfo deviceField = dev.PInterfaceHandler.GetType().GetField("Device", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (deviceField != null && deviceField.FieldType == typeof(Device))
                deviceField.SetValue(dev.PInterfaceHandler, dev);
            dev.PInterfaceHandler.DeviceRemoved += Interface_DeviceRemoved;
            dev.PInterfaceHandler.ParameterRead += Interface_ParameterRead;
            dev.PInterfaceHandler.ParameterWritten += Interface_ParameterWritten;
            Devices[dev.DeviceId] = dev;
            logger.Info((known != null ? "Device reconnected: " : "Device found: ") + dev.Description);
            EventHandler handler = known != null ? DeviceReconnect : DeviceFound;
            if (handler != null)
                handler(this, new DeviceEventArg(dev));
            return true;
        }

        private void Interface_DeviceRemoved(object sender, EventArgs e)
        {
            Device dev = Devices.Values.FirstOrDefault(d => d.PInterfaceHandler == sender);
            if (dev == null)
                return;
            lock (LostDevices)
                LostDevices.Add(dev);
            RemoveDevice(dev);
        }

        private void Interface_ParameterRead(object sender, EventArgs e)
        {
            if (ParameterReadDone != null)
                ParameterReadDone(this, e);
        }

        private void Interface_ParameterWritten(object sender, EventArgs e)
        {
            if (ParameterWriteDone != null)
                ParameterWriteDone(this, e);
        }

        /// <summary>
        /// Takes the device out of the lists without keeping it for a reconnect.
        /// </summary>
        public void DropDevice(Device d)
        {
            if (d == null)
                return;
            Device removed;
            OfflineDevices.TryRemove(d.DeviceId, out removed);
            RemoveDevice(d);
        }

        private void RemoveDevice(Device dev)
        {
            Device removed;
            if (!Devices.TryRemove(dev.DeviceId, out removed))
                return;
            dev.PInterfaceHandler.DeviceRemoved -= Interface_DeviceRemoved;
            dev.PInterfaceHandler.ParameterRead -= Interface_ParameterRead;
            dev.PInterfaceHandler.ParameterWritten -= Interface_ParameterWritten;
            lock (TransferLock)
            {
                TransferParameters.RemoveAll(t => t.Parameter.Device == dev);
                TransferMemoryAreas.RemoveAll(a => a.Device == dev);
            }
            logger.Info("Device lost: " + dev.Description);
            if (DeviceLost != null)
                DeviceLost(this, new DeviceEventArg(dev));
        }

        /// <summary>
        /// Forgets the offline devices and the lost ones; the lost ones are marked Offline for the
        /// windows that still show them.
        /// </summary>
        public void RemoveOfflineDevices()
        {
            lock (LostDevices)
            {
                foreach (Device d in LostDevices)
                    d.ConnectionType = Device.CommInterfaceType.Offline;
                LostDevices.Clear();
            }
            OfflineDevices.Clear();
            if (OfflineDevicesRemoved != null)
                OfflineDevicesRemoved(this, EventArgs.Empty);
        }

        /// <summary>
        /// Stops the transfer list and closes every connection.
        /// </summary>
        public void ShutDown()
        {
            Running = false;
            TransferWakeUp.Set();
            TransferThread.Join(2000);
            foreach (Device dev in Devices.Values)
            {
                try
                {
                    dev.DeviceDisconnect();
                }
                catch (Exception ex)
                {
                    logger.Warn("Error while disconnecting " + dev.Description, ex);
                }
            }
        }

        /// <summary>
        /// Loads a parameter file as a device and registers it.
        /// </summary>
        public int FileLookForDevices(string file, DeviceLicenseList licenses, TALTEDEXParaInterface pi)
        {
            Device dev = Device.ReadFromFile(file, pi);
            dev.Access_Level = dev.AccessLevelFromLicenses(licenses);
            return AddDevice(dev) ? 1 : 0;
        }

        /// <summary>
        /// Reads every licence file in path. A licence whose test against the system code fails
        /// is refused.
        /// </summary>
        public void ReadLicenseFiles(string path, uint systemCode)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(LicenseCode));
            foreach (string file in Directory.GetFiles(path))
            {
                try
                {
                    LicenseCode license;
                    using (StreamReader reader = new StreamReader(file))
                        license = (LicenseCode)serializer.Deserialize(reader);
                    string debug = "";
                    if (license.TestLicense(systemCode, "", ref debug))
                    {
                        Licenses.LicenseCodes.Add(license);
                        logger.Info("Licence accepted: " + file);
                    }
                    else
                        logger.Warn("Licence refused: " + file + Environment.NewLine + debug);
                }
                catch (Exception ex)
                {
                    logger.Warn("No licence file: " + file, ex);
                }
            }
        }

        #endregion

        #region Transfer list

        public void TransferListAddParameter(Parameter p)
        {
            lock (TransferLock)
            {
                TransferEntry entry = FindEntry(p);
                if (entry == null)
                    TransferParameters.Add(new TransferEntry { Parameter = p, count = 1 });
                else
                    entry.count++;
                ParametersAdded = true;
            }
            TransferWakeUp.Set();
        }

        public void TransferListAddParameterOnce(Parameter p)
        {
            lock (TransferLock)
            {
                TransferEntry entry = FindEntry(p);
                if (entry == null)
                    TransferParameters.Add(new TransferEntry { Parameter = p, once = true });
                else
                    entry.once = true;
                ParametersAdded = true;
            }
            TransferWakeUp.Set();
        }

        public void TransferListRemoveParameter(Parameter p)
        {
            TransferListRemoveParameter(p, 1);
        }

        public void TransferListRemoveParameter(Parameter p, int count)
        {
            lock (TransferLock)
            {
                TransferEntry entry = FindEntry(p);
                if (entry == null)
                    return;
                entry.count = Math.Max(0, entry.count - count);
                if (entry.count == 0 && !entry.once)
                    TransferParameters.Remove(entry);
            }
        }

        public void TransferListAddMemoryAreaOnce(MemoryArea a)
        {
            lock (TransferLock)
            {
                if (!TransferMemoryAreas.Contains(a))
                    TransferMemoryAreas.Add(a);
            }
            TransferWakeUp.Set();
        }

        public void TransferListRemoveMemoryArea(MemoryArea a)
        {
            lock (TransferLock)
                TransferMemoryAreas.Remove(a);
        }

        private TransferEntry FindEntry(Parameter p)
        {
            return TransferParameters.Find(t => ReferenceEquals(t.Parameter, p));
        }

        /// <summary>
        /// The background thread: each cycle reads the listed parameters of every device (in one
        /// burst where the interface can), then the memory areas, then raises ReadParameterListDone.
        /// </summary>
        private void TransferListJob()
        {
            while (Running)
            {
                List<Parameter> parameters;
                List<MemoryArea> areas;
                lock (TransferLock)
                {
                    parameters = TransferParameters.Select(t => t.Parameter).ToList();
                    foreach (TransferEntry t in TransferParameters)
                        t.once = false;
                    TransferParameters.RemoveAll(t => t.count == 0);
                    areas = new List<MemoryArea>(TransferMemoryAreas);
                    TransferMemoryAreas.Clear();
                    ParametersAdded = false;
                }
                if (parameters.Count == 0 && areas.Count == 0)
                {
                    TransferWakeUp.WaitOne(TransferCycleTime);
                    continue;
                }
                ReadParameters(parameters);
                foreach (MemoryArea area in areas)
                    area.Device.ReadMemoryFromDevice(area);
                if (ReadParameterListDone != null && !ParametersAdded)
                {
                    try
                    {
                        ReadParameterListDone(this, EventArgs.Empty);
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Error in ReadParameterListDone", ex);
                    }
                }
                TransferWakeUp.WaitOne(TransferCycleTime);
            }
        }

        /// <summary>
        /// Reads the parameters device by device; a parameter that fails is logged and skipped, a
        /// device that no longer answers is lost, as when its interface reports it removed.
        /// </summary>
        private void ReadParameters(List<Parameter> parameters)
        {
            foreach (IGrouping<Device, Parameter> device in parameters.GroupBy(p => p.Device))
            {
                iParaInterface pi = device.Key.PInterfaceHandler;
                try
                {
                    if (pi.ReadFromDeviceBurst(device.ToList()))
                        continue;
                }
                catch (ParaInterfaceTimeoutException)
                {
                    Interface_DeviceRemoved(pi, EventArgs.Empty);
                    continue;
                }
                catch (Exception ex)
                {
                    logger.Warn("Burst read failed on " + device.Key.Description, ex);
                }
                foreach (Parameter p in device)
                {
                    try
                    {
                        pi.ReadFromDevice(p);
                    }
                    catch (ParaInterfaceTimeoutException)
                    {
                        Interface_DeviceRemoved(pi, EventArgs.Empty);
                        break;
                    }
                    catch (Exception ex)
                    {
                        logger.Warn("Read of parameter " + p.ParameterID.ToString() + " failed on " + device.Key.Description, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the given parameters of each device, then raises ReadParameterListDone. With wait
        /// the call returns when all are read, else the read runs in the background.
        /// </summary>
        public void ReadParameterList(Dictionary<Device, List<Parameter>> list, bool wait, bool show, int count)
        {
            List<Parameter> parameters = list.Values.SelectMany(l => l).ToList();
            ThreadStart read = () =>
            {
                ReadParameters(parameters);
                if (ReadParameterListDone != null)
                    ReadParameterListDone(this, EventArgs.Empty);
            };
            if (wait)
                read();
            else
                new Thread(read) { Name = "ReadParameterList", IsBackground = true }.Start();
        }

        #endregion
    }
}
