/*
 * Models one device as a dictionary of parameters keyed by ParaID, plus the groups those
 * parameters belong to and the interface object through which values are read. A device comes from
 * a search, a log file or ReadFromFile. In each case DeviceInitialize then fills the parameter
 * list if it is empty, links every parameter to its group (creating missing groups), parses the
 * firmware identity from parameter 6 and loads substitutional texts. Parameter files are written
 * as XML or in a binary layout whose value offsets are registered with a FileParaInterface, which
 * then serves the values. Value and memory reads go through PInterfaceHandler, with reflection
 * used for operations only some interfaces offer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using log4net;
using TALTEDEX.Interface.Forms;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// A device: its parameters and groups, its identity, the interface it is reached through, and
    /// its parameter files. The access level comes from the licences in DeviceInitialize.
    /// </summary>
    public class Device
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(Device));

        /// <summary>
        /// How the device is reached. Offline and ComInterfaceOffline are one member under two names.
        /// </summary>
        public enum CommInterfaceType
        {
            ComInterfaceOffline,
            Offline = ComInterfaceOffline,
            ComInterfaceXmlFile,
            LogFile,
            FILE,
            /// <summary>
            /// ReadIdentity treats this member and every later one as a live connection by
            /// comparing with &gt;=, so the declaration order matters: a new member inserted above
            /// this line changes which types count as live.
            /// </summary>
            ComInterfaceEthernet,
            ComInterfaceSerial,
            ComInterfaceUSB,
            ComInterfaceUDP,
            ComInterfaceCAN,
        }

        /// <summary>
        /// Value types of Parameter.DataTypes, in the enum's order.
        /// </summary>
        private static readonly Type[] ValueTypes = { typeof(sbyte), typeof(byte), typeof(short), typeof(ushort), typeof(int), typeof(uint),
            typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(bool), typeof(string) };

        /// <summary>
        /// Leading u32 of every binary parameter file; ReadBpfFile rejects a file whose first four
        /// bytes differ from it.
        /// </summary>
        private const uint BpfIdentifier = 0x46504254;

        /// <summary>
        /// Keyed by ParaID, so a second parameter with the same ID replaces the first wherever this
        /// is filled. ParaList returns this same instance.
        /// </summary>
        public Dictionary<ushort, Parameter> Parameters = new Dictionary<ushort, Parameter>();
        /// <summary>
        /// Searched linearly by GroupID. The file readers add the stored groups first, and
        /// DeviceInitialize adds one for every GruppenID it does not find.
        /// </summary>
        public List<Group> Groups = new List<Group>();
        public iParaInterface PInterfaceHandler;
        public CommInterfaceType ConnectionType;
        public Wertersatztexte SubstitutionalTexts = new Wertersatztexte();
        /// <summary>
        /// Set by DeviceInitialize from AccessLevelFromLicenses and passed, cast to ushort, to
        /// ReadParameterListBurst.
        /// </summary>
        public int Access_Level;
        public string Adress = "";
        public string Name = "";
        /// <summary>
        /// Version, CommitsSinceTag and isDirty are filled by ReadIdentity. They keep their
        /// previous values when parameter 6 is missing, is not a string or is empty.
        /// </summary>
        public string Version = "";
        /// <summary>
        /// Stored in both file formats; FileNameSuggestion prefers it over Name when it is not
        /// empty.
        /// </summary>
        public string UserName = "";
        public int CommitsSinceTag;
        /// <summary>
        /// Generated per instance, so the same physical device read twice gets two different IDs.
        /// </summary>
        public Guid DeviceId = Guid.NewGuid();
        public bool isDirty;
        /// <summary>
        /// Set true only at the end of a successful DeviceInitialize and never reset in this class.
        /// </summary>
        public bool isInitialized;

        /// <summary>
        /// Number of parameters the interface reads in ReadParameterListBurst.
        /// </summary>
        internal uint ParameterCount;

        /// <summary>
        /// Vendor and device type that a DeviceLicenseCode is bound to.
        /// </summary>
        internal string Vendor = "";
        internal uint TypeId;

        /// <summary>
        /// Owner passed to the constructors; ReadFromFile takes the licences from it. It is null
        /// for devices built with the name-only constructor.
        /// </summary>
        internal TALTEDEXParaInterface ParaInterface;

        private string _Description;

        public Dictionary<ushort, Parameter> ParaList { get { return Parameters; } }

        public iParaInterface PInterface { get { return PInterfaceHandler; } }

        public string Description
        {
            get { return _Description ?? (Adress != "" ? Name + " (" + Adress + ")" : Name); }
            set { _Description = value; }
        }

        public string FileNameSuggestion
        {
            // Splits on every character the file system forbids and joins the pieces with
            // underscores, so "Drive/1" becomes "Drive_1"; several forbidden characters in a row
            // give several underscores.
            get { return string.Join("_", (UserName != "" ? UserName : Name).Split(Path.GetInvalidFileNameChars())); }
        }

        /// <summary>
        /// A device read from a binary log file.
        /// </summary>
        public Device(string name) : this((TALTEDEXParaInterface)null)
        {
            // Runs after the chained constructor, so the device is still Offline with a
            // LogFileParaInterface and a null ParaInterface.
            Name = name;
        }

        /// <summary>
        /// A device that is not connected; its values are the ones it holds (log files).
        /// </summary>
        public Device(TALTEDEXParaInterface pi)
        {
            ParaInterface = pi;
            ConnectionType = CommInterfaceType.Offline;
            // Even an offline device needs a handler, because DeviceInitialize and the read
            // methods call PInterfaceHandler without a null check.
            PInterfaceHandler = new LogFileParaInterface();
        }

        /// <summary>
        /// A device that a search found behind pInterface.
        /// </summary>
        internal Device(TALTEDEXParaInterface pi, iParaInterface pInterface, CommInterfaceType type)
        {
            ParaInterface = pi;
            PInterfaceHandler = pInterface;
            ConnectionType = type;
            // Address and name are copied once from the found interface; later changes there are
            // not reflected here.
            Adress = pInterface.Address;
            Name = pInterface.DeviceName;
        }

        public override string ToString()
        {
            return Description;
        }

        public bool ParameterExists(ushort id)
        {
            return Parameters.ContainsKey(id);
        }

        public Group GetGroupByID(ushort id)
        {
            // Returns null when no group has the ID, which DeviceInitialize uses to decide when to
            // create a group.
            return Groups.Find(g => g.GroupID == id);
        }

        /// <summary>
        /// Sets the access level from the licences, reads the parameter list if the device has
        /// none yet, builds the groups, reads the identity and loads the substitutional texts.
        /// </summary>
        public bool DeviceInitialize(bool show, DeviceLicenseList licenses)
        {
            // The progress box exists only when show is set. The finally block hides and disposes
            // it on every exit, including the early return and exceptions.
            InfoBox infobox = null;
            if (show)
            {
                infobox = new InfoBox("Initializing device", Description, "Reading parameter list", String.Empty, InfoBox.InfoBoxButtons.NONE, InfoBox.InfoBoxIcons.NORMAL_PROGRESS);
                infobox.Show();
                infobox.Update();
            }
            try
            {
                // Computed before the list is read because the burst read receives the level as an
                // argument.
                Access_Level = AccessLevelFromLicenses(licenses);
                // A device that already holds parameters (read from a file, or initialised before)
                // skips the interface read, so a repeated call does not read the list again.
                if (Parameters.Count == 0)
                {
                    // Read into a fresh dictionary and copied by ParaID, so a failed read leaves
                    // Parameters untouched and a duplicate ID ends up with the last one read.
                    Dictionary<ushort, Parameter> list = new Dictionary<ushort, Parameter>();
                    if (!PInterfaceHandler.ReadParameterListBurst(ref list, ParameterCount, (ushort)Access_Level))
                    {
                        logger.Warn("Parameter list of " + Description + " could not be read");
                        return false;
                    }
                    foreach (Parameter p in list.Values)
                        Parameters[p.ParaID] = p;
                }
                // Existing groups are reused and group entries are overwritten by ParaID, so
                // repeating DeviceInitialize does not duplicate group members. Groups read from a
                // file keep their stored names; only missing ones get a generated name such as
                // "Group 12".
                foreach (Parameter p in Parameters.Values)
                {
                    p.Dev = this;
                    Group g = GetGroupByID(p.GruppenID);
                    if (g == null)
                    {
                        g = new Group(this, p.GruppenID, "Group " + p.GruppenID.ToString());
                        Groups.Add(g);
                    }
                    g.Dev = this;
                    g.ParaList[p.ParaID] = p;
                }
                // An exception from the identity read or the text loading is caught below, making
                // the whole call return false with isInitialized left unchanged.
                ReadIdentity();
                LoadParameterSubstitutionalTexts();
                isInitialized = true;
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("Error while initialising " + Description, ex);
                return false;
            }
            finally
            {
                if (infobox != null)
                {
                    infobox.Hide();
                    infobox.Dispose();
                }
            }
        }

        /// <summary>
        /// The highest access level of the valid device licences that apply to this device; 0
        /// without one.
        /// </summary>
        internal int AccessLevelFromLicenses(DeviceLicenseList licenses)
        {
            // Starting at 0 means a null licence list, or a list with no matching licence, yields
            // level 0.
            int level = 0;
            if (licenses == null)
                return level;
            // OfType also skips entries that are not DeviceLicenseCode, including null entries.
            foreach (DeviceLicenseCode lic in licenses.LicenseCodes.OfType<DeviceLicenseCode>())
            {
                // A licence counts only if it is valid, its vendor matches or covers all vendors,
                // and its device type matches or covers all devices. Among those the highest level
                // wins, e.g. matching levels 2 and 5 give 5.
                if (lic.Valid && (lic.AllVendorNames || lic.VendorName == Vendor) && (lic.all_devices || lic.DeviceID == TypeId))
                    level = Math.Max(level, lic.AccessLevel);
            }
            return level;
        }

        /// <summary>
        /// Parameter 6 holds the firmware identification as git describe writes it, e.g.
        /// "V4.1-3-g1a2b3c-dirty": version V4.1, 3 commits since that tag, built with uncommitted
        /// changes.
        /// </summary>
        private void ReadIdentity()
        {
            if (!ParameterExists(6) || Parameters[6].DataType != Parameter.DataTypes.TYPE_string)
                return;
            Parameter p = Parameters[6];
            // Only live connection types are asked for the value when none is loaded yet; file and
            // log devices keep what they hold.
            if (p._Data[0] == null && ConnectionType >= CommInterfaceType.ComInterfaceEthernet)
                ReadFromDevice(6);
            string id = p._Data[0] as string;
            if (string.IsNullOrEmpty(id))
                return;
            // "V4.1-3-g1a2b3c-dirty" splits into V4.1, 3, g1a2b3c and dirty, giving Version V4.1
            // and CommitsSinceTag 3. A bare "V4.1" has one part and leaves CommitsSinceTag
            // unchanged. "V4.1-dirty" has only two parts, so no count is parsed.
            string[] parts = id.Split('-');
            Version = parts[0];
            int commits;
            if (parts.Length > 2 && int.TryParse(parts[1], out commits))
                CommitsSinceTag = commits;
            // Checked on the whole string, regardless of how many parts it split into.
            isDirty = id.EndsWith("-dirty");
        }

        public void LoadParameterSubstitutionalTexts()
        {
            // When no stored texts exist for this device, an empty set named after the device is
            // used. Otherwise the loaded set is reinitialised before decoding.
            Wertersatztexte texts = Wertersatztexte.LadeWertersatztexte(this);
            if (texts == null)
            {
                texts = new Wertersatztexte();
                texts.DeviceName = Name;
            }
            else
                Wertersatztexte.ReInitialize(texts);
            // Decoding runs on both paths, and SubstitutionalTexts is replaced only after it
            // succeeds.
            texts.DecodeSubstitutionalTextStrings(this);
            SubstitutionalTexts = texts;
        }

        /// <summary>
        /// Reads every parameter value: in one burst where the interface can, else one by one.
        /// </summary>
        public void ReadAllParameterValues(bool show)
        {
            // True from the burst read means all values are done. False falls back to reading
            // through a temporary group holding every parameter, which is never added to Groups.
            if (PInterfaceHandler.ReadFromDeviceBurst(new List<Parameter>(Parameters.Values)))
                return;
            Group all = new Group(this, 0, Name);
            foreach (Parameter p in Parameters.Values)
                all.ParaList[p.ParaID] = p;
            all.ReadAllParameterValues(show, false);
        }

        public void ReadFromDevice(ushort paraId)
        {
            // Throws KeyNotFoundException when the device has no parameter with this ID.
            PInterfaceHandler.ReadFromDevice(Parameters[paraId]);
        }

        /// <summary>
        /// Reads the area now and raises its ReadCompleted or ReadError. The serial interface reads
        /// memory itself; other interfaces through ReadMemoryFromDeviceBurst.
        /// </summary>
        public void ReadMemoryFromDevice(MemoryArea area)
        {
            bool ok;
            try
            {
                // Looked up on the runtime type because the method is not part of iParaInterface;
                // only a public method taking exactly one MemoryArea matches.
                MethodInfo read = PInterfaceHandler.GetType().GetMethod("ReadMemoryFromDevice", new Type[] { typeof(MemoryArea) });
                if (read != null)
                {
                    // Returning from Invoke counts as success. An exception thrown inside arrives
                    // wrapped in TargetInvocationException and is caught below like any other
                    // failure.
                    read.Invoke(PInterfaceHandler, new object[] { area });
                    ok = true;
                }
                else
                    ok = PInterfaceHandler.ReadMemoryFromDeviceBurst(new List<MemoryArea> { area });
            }
            catch (Exception ex)
            {
                logger.Warn("Memory read failed: " + area.DebugInfo(), ex);
                ok = false;
            }
            // Exactly one of the two events is raised per call, after the read has finished,
            // whether it succeeded, returned false or threw.
            if (ok)
                area.RaiseReadCompleted();
            else
                area.RaiseReadError();
        }

        public bool MemoryDumpPossible()
        {
            // An interface without a public parameterless MemoryDumpPossible reports false;
            // otherwise that method's result is returned.
            MethodInfo possible = PInterfaceHandler.GetType().GetMethod("MemoryDumpPossible", Type.EmptyTypes);
            return possible != null && (bool)possible.Invoke(PInterfaceHandler, null);
        }

        /// <summary>
        /// Closes the connection to the device.
        /// </summary>
        public void DeviceDisconnect()
        {
            // Ethernet is checked first, so that interface is disconnected and never disposed
            // here. An interface that is neither Ethernet nor IDisposable is left as it is.
            if (PInterfaceHandler is EthernetParaInterface)
                ((EthernetParaInterface)PInterfaceHandler).Disconnet();
            else if (PInterfaceHandler is IDisposable)
                ((IDisposable)PInterfaceHandler).Dispose();
        }

        #region Parameter files

        /// <summary>
        /// Writes the device to a parameter file: ".xml" as XML, anything else as binary parameter
        /// file (.bpf). With a group only that group's parameters are written.
        /// </summary>
        public void WriteToFile(string file, Group group)
        {
            IEnumerable<Parameter> paras = group != null ? group.Parameters.Values : Parameters.Values;
            // The extension comparison ignores case, so "a.XML" is written as XML; any other
            // extension, or none, gives the binary format.
            if (Path.GetExtension(file).ToLowerInvariant() == ".xml")
                WriteXmlFile(file, paras);
            else
                WriteBpfFile(file, paras);
        }

        /// <summary>
        /// Reads a device from a .bpf file (values through FileParaInterface) or an .xml file. The
        /// device gets its access level from the licences of pi.
        /// </summary>
        public static Device ReadFromFile(string file, TALTEDEXParaInterface pi)
        {
            // The device starts as Offline with a LogFileParaInterface. Both branches replace the
            // connection type, and the handler becomes an OfflineParaInterface for XML or the
            // FileParaInterface that ReadBpfFile installs.
            Device dev = new Device(pi);
            if (Path.GetExtension(file).ToLowerInvariant() == ".xml")
            {
                dev.ConnectionType = CommInterfaceType.ComInterfaceXmlFile;
                dev.PInterfaceHandler = new OfflineParaInterface();
                dev.ReadXmlFile(file);
            }
            else
            {
                dev.ConnectionType = CommInterfaceType.FILE;
                dev.ReadBpfFile(file);
            }
            // Set after reading so the file name appears as the address in Description, e.g.
            // "Drive (pump.bpf)".
            dev.Adress = Path.GetFileName(file);
            // The parameters are already present, so this only builds the groups, reads the
            // identity and loads texts; a null pi gives access level 0.
            dev.DeviceInitialize(false, pi != null ? pi.Licenses : null);
            return dev;
        }

        /// <summary>
        /// Writes every parameter with its values as text, one line each.
        /// </summary>
        public void ExportToFile(string file)
        {
            // Overwrites an existing file, using StreamWriter's default UTF-8 encoding.
            using (StreamWriter w = new StreamWriter(file))
            {
                w.WriteLine(Description);
                w.WriteLine("Version: " + Version);
                // Sorted by ParaID so the order does not depend on dictionary order. Each line
                // holds ID, name, values joined with "; " and unit, separated by tabs.
                foreach (Parameter p in Parameters.Values.OrderBy(x => x.ParaID))
                    w.WriteLine(p.ParaID.ToString() + "\t" + p.Name + "\t" + string.Join("; ", p.Values) + "\t" + p.Unit);
            }
        }

        /// <summary>
        /// The .bpf layout (little-endian, strings as UTF-8 BinaryWriter strings, as FileParaInterface
        /// reads them): u32 "TBPF", Name,
        /// Version, UserName, u16 group count, per group GroupID, ParentGroupID, Name; u16 parameter
        /// count, per parameter ParaID, GroupID, SubIDCount, DataType, Access (u16 each), u32 Flags,
        /// Name, Description, Unit, Scaling, SubstitutionTextString, min/max/default as
        /// Generic.ReadMinMaxDefValueFromStream reads them, then the values: numeric ones side by
        /// side, each string in a slot of MaxValue + 1 bytes. Last the CRC32 of all before it,
        /// big-endian, as FileParaInterface.writeCRC writes it.
        /// </summary>
        private void WriteBpfFile(string file, IEnumerable<Parameter> paras)
        {
            // Materialised once so the count written below matches the parameters that follow it.
            List<Parameter> list = paras.ToList();
            using (FileStream fs = File.Create(file))
            {
                // The using block closes the stream for the writer too; Flush below makes sure
                // everything written through the writer is in fs before the checksum pass.
                BinaryWriter w = new BinaryWriter(fs);
                w.Write(BpfIdentifier);
                w.Write(Name);
                w.Write(Version);
                w.Write(UserName);
                // All groups of the device are written, even when paras holds only one group's
                // parameters; the XML writer does the same.
                w.Write((ushort)Groups.Count);
                foreach (Group g in Groups)
                {
                    w.Write(g.GroupID);
                    w.Write(g.ParentGroupID);
                    w.Write(g.Name);
                }
                w.Write((ushort)list.Count);
                foreach (Parameter p in list)
                {
                    w.Write(p.ParaID);
                    w.Write(p.GruppenID);
                    w.Write(p.AnzahlWerte);
                    w.Write(p.DatenTyp);
                    w.Write(p.Access);
                    w.Write(p._Flags);
                    w.Write(p.Bezeichnung ?? "");
                    w.Write(p.Beschreibung ?? "");
                    w.Write(p.Einheit ?? "");
                    w.Write(p.Skalierung ?? "");
                    w.Write(p._SubstitutionTextString ?? "");
                    // String parameters store their limits as u16 and use MaxValue as a byte
                    // length, giving fixed-size slots that ReadBpfFile can skip by size.
                    if (p.DataType == Parameter.DataTypes.TYPE_string)
                    {
                        w.Write(Convert.ToUInt16(p._MinValue));
                        w.Write(Convert.ToUInt16(p._MaxValue));
                        w.Write(Convert.ToUInt16(p._DefaultValue));
                        // E.g. MaxValue 15 gives 16 bytes per string value.
                        int slot = Convert.ToInt32(p._MaxValue) + 1;
                        for (int i = 0; i < p.AnzahlWerte; i++)
                        {
                            string s = (p._Data[i] as string) ?? "";
                            // Characters are dropped from the end until the UTF-8 length is below
                            // the slot, leaving room for the length prefix; with a 16-byte slot a
                            // 20-byte string is cut to 15 bytes.
                            while (Encoding.UTF8.GetByteCount(s) >= slot)
                                s = s.Substring(0, s.Length - 1);
                            long start = fs.Position;
                            w.Write(s);
                            // Zero padding fills the rest of the slot, e.g. "abc" takes 1 prefix
                            // byte, 3 data bytes and 12 zeros in a 16-byte slot.
                            w.Write(new byte[slot - (fs.Position - start)]);
                        }
                    }
                    else
                    {
                        // Null limits and null values are written as 0.
                        Generic.WriteDataToStream(p, p._MinValue ?? 0, w);
                        Generic.WriteDataToStream(p, p._MaxValue ?? 0, w);
                        Generic.WriteDataToStream(p, p._DefaultValue ?? 0, w);
                        for (int i = 0; i < p.AnzahlWerte; i++)
                            Generic.WriteDataToStream(p, p._Data[i] ?? 0, w);
                    }
                }
                // Four zero bytes reserve the final CRC field, which writeCRC then fills with the
                // checksum of everything before it.
                w.Write(new byte[4]);
                w.Flush();
                new FileParaInterface(file).writeCRC(fs);
            }
        }

        private void ReadBpfFile(string file)
        {
            // Created first so each parameter's value offset can be registered while the headers
            // are parsed.
            FileParaInterface fileInterface = new FileParaInterface(file);
            using (FileStream fs = File.OpenRead(file))
            {
                BinaryReader r = new BinaryReader(fs);
                if (r.ReadUInt32() != BpfIdentifier)
                    throw new GenericDataException(GenericDataException.tErrorCode.unknownError, file + " is no parameter file");
                Name = r.ReadString();
                Version = r.ReadString();
                UserName = r.ReadString();
                // Groups come back in the order they were written; the null name given to the
                // constructor is overwritten at once.
                for (int n = r.ReadUInt16(); n > 0; n--)
                {
                    Group g = new Group(this, r.ReadUInt16(), null);
                    g.ParentGroupID = r.ReadUInt16();
                    g.Name = r.ReadString();
                    Groups.Add(g);
                }
                // Only headers are parsed here. Values are skipped by slot size for strings and by
                // type size otherwise, e.g. 4 values of a 2-byte type skip 8 bytes.
                for (int n = r.ReadUInt16(); n > 0; n--)
                {
                    Parameter p = ReadParameterHeader(r);
                    int size = p.DataType == Parameter.DataTypes.TYPE_string ? Convert.ToInt32(p._MaxValue) + 1 : Parameter.DataTypeSize(p.DataType);
                    fileInterface.setParameterFilePosition(p.ParaID, fs.Position);
                    // The skip must match what WriteBpfFile wrote exactly, or every following
                    // header is misread.
                    fs.Seek(size * p.AnzahlWerte, SeekOrigin.Current);
                    Parameters[p.ParaID] = p;
                }
            }
            // Installed after the file is closed. It then loads every value from the recorded
            // offsets.
            PInterfaceHandler = fileInterface;
            foreach (Parameter p in Parameters.Values)
                fileInterface.ReadFromDevice(p);
        }

        private Parameter ReadParameterHeader(BinaryReader r)
        {
            ushort id = r.ReadUInt16();
            ushort group = r.ReadUInt16();
            ushort count = r.ReadUInt16();
            ushort type = r.ReadUInt16();
            ushort access = r.ReadUInt16();
            uint flags = r.ReadUInt32();
            // C# evaluates arguments left to right, so the four ReadString calls consume name,
            // description, unit and scaling in the order WriteBpfFile wrote them.
            Parameter p = new Parameter(this, group, id, r.ReadString(), r.ReadString(), r.ReadString(), r.ReadString(), count, (Parameter.DataTypes)type, access, String.Empty);
            p._Flags = flags;
            p._SubstitutionTextString = r.ReadString();
            // Leaves the reader just past min, max and default, where the parameter's values
            // start.
            Generic.ReadMinMaxDefValueFromStream(p, ref r);
            return p;
        }

        private void WriteXmlFile(string file, IEnumerable<Parameter> paras)
        {
            // Values go through XmlValue with the invariant culture, so files read back the same
            // under other regional settings; a null value becomes an empty attribute or element.
            XElement root = new XElement("Device",
                new XAttribute("Name", Name), new XAttribute("Version", Version), new XAttribute("UserName", UserName),
                Groups.Select(g => new XElement("Group", new XAttribute("ID", g.GroupID), new XAttribute("ParentID", g.ParentGroupID), new XAttribute("Name", g.Name ?? ""))),
                paras.Select(p => new XElement("Parameter",
                    new XAttribute("ID", p.ParaID), new XAttribute("Group", p.GruppenID), new XAttribute("DataType", p.DatenTyp),
                    new XAttribute("Access", p.Access), new XAttribute("Flags", p._Flags),
                    new XAttribute("Name", p.Bezeichnung ?? ""), new XAttribute("Description", p.Beschreibung ?? ""),
                    new XAttribute("Unit", p.Einheit ?? ""), new XAttribute("Scaling", p.Skalierung ?? ""),
                    new XAttribute("SubstitutionalTexts", p._SubstitutionTextString ?? ""),
                    new XAttribute("Min", XmlValue(p._MinValue)), new XAttribute("Max", XmlValue(p._MaxValue)), new XAttribute("Default", XmlValue(p._DefaultValue)),
                    p._Data.Select(v => new XElement("Value", XmlValue(v))))));
            root.Save(file);
        }

        private void ReadXmlFile(string file)
        {
            XElement root = XElement.Load(file);
            // A missing attribute gives null for these strings.
            Name = (string)root.Attribute("Name");
            Version = (string)root.Attribute("Version");
            UserName = (string)root.Attribute("UserName");
            foreach (XElement x in root.Elements("Group"))
            {
                // The explicit int conversion throws when a required attribute is missing; the
                // result is then narrowed to ushort.
                Group g = new Group(this, (ushort)(int)x.Attribute("ID"), (string)x.Attribute("Name"));
                g.ParentGroupID = (ushort)(int)x.Attribute("ParentID");
                Groups.Add(g);
            }
            foreach (XElement x in root.Elements("Parameter"))
            {
                // The number of Value elements sets the parameter's value count; no count
                // attribute is stored.
                List<XElement> values = x.Elements("Value").ToList();
                Parameter.DataTypes type = (Parameter.DataTypes)(int)x.Attribute("DataType");
                Parameter p = new Parameter(this, (ushort)(int)x.Attribute("Group"), (ushort)(int)x.Attribute("ID"),
                    (string)x.Attribute("Name"), (string)x.Attribute("Description"), (string)x.Attribute("Unit"), (string)x.Attribute("Scaling"),
                    (ushort)values.Count, type, (ushort)(int)x.Attribute("Access"), String.Empty);
                p._Flags = (uint)x.Attribute("Flags");
                p._SubstitutionTextString = (string)x.Attribute("SubstitutionalTexts");
                // String limits are lengths stored as u16 and parsed as ushort; other limits use
                // the type at the data type's index in ValueTypes, e.g. 4 maps to int.
                Type limitType = type == Parameter.DataTypes.TYPE_string ? typeof(ushort) : ValueTypes[(int)type];
                p._MinValue = FromXmlValue((string)x.Attribute("Min"), limitType);
                p._MaxValue = FromXmlValue((string)x.Attribute("Max"), limitType);
                p._DefaultValue = FromXmlValue((string)x.Attribute("Default"), limitType);
                // An empty Value element becomes null for numeric types but stays "" for strings.
                for (int i = 0; i < values.Count; i++)
                    p._Data[i] = FromXmlValue(values[i].Value, ValueTypes[(int)type]);
                Parameters[p.ParaID] = p;
            }
        }

        private static string XmlValue(object v)
        {
            // The round-trip format lets a value such as 0.1f parse back to the same float; all
            // other values use invariant formatting.
            if (v is float || v is double)
                return ((IFormattable)v).ToString("R", CultureInfo.InvariantCulture);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        private static object FromXmlValue(string s, Type t)
        {
            // Empty text maps to null except for strings, matching XmlValue writing null as empty.
            // Text that does not parse throws FormatException or OverflowException.
            return s == "" && t != typeof(string) ? null : Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
