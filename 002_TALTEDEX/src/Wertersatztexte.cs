/*
 * Holds one device's substitution texts: per parameter id, a map from device text to replacement,
 * plus per-parameter bit groups. Only the name, version and SubstitutionalTexts list go to XML
 * files in a folder under the startup path. LadeWertersatztexte reads every file and ReInitialize
 * rebuilds the lookup from the list. It keeps the highest version the device supports.
 * DecodeSubstitutionalTextStrings can also fill the lookups from strings the device supplies.
 * Decoded entries go only into the dictionaries and not into the list that is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;

public class Wertersatztexte
{
    private string _DeviceName;
    private int _DeviceVersionLow;
    private int _DeviceVersionHigh;

    [XmlIgnore]
    private Dictionary<ushort, Dictionary<string, Wertersatztext>> _WET;
    private List<ParameterWertersatzttexte> _WetList;

    private static string _WetDir = "SubstitutionalTexts";

    [XmlIgnore]
    private Dictionary<ushort, List<WETGruppe>> _Gruppen;

    public string DeviceName
    {
        get { return _DeviceName; }
        set { _DeviceName = value; }
    }

    public int DeviceVersionLow
    {
        get { return _DeviceVersionLow; }
        set { _DeviceVersionLow = value; }
    }

    public int DeviceVersionHigh
    {
        get { return _DeviceVersionHigh; }
        set { _DeviceVersionHigh = value; }
    }

    public List<ParameterWertersatzttexte> SubstitutionalTexts
    {
        get { return _WetList; }
        set { _WetList = value; }
    }

    public Wertersatztexte()
    {
        _WET = new Dictionary<ushort, Dictionary<string, Wertersatztext>>();
        _WetList = new List<ParameterWertersatzttexte>();
        _Gruppen = new Dictionary<ushort, List<WETGruppe>>();
    }

    /// <summary>
    /// Falls back to the device text unchanged when the parameter or that text has no entry.
    /// </summary>
    public string WertersatztextOrDefault(ushort ParaId, string DeviceText)
    {
        Dictionary<string, Wertersatztext> devicetext;
        Wertersatztext text;

        if (_WET.TryGetValue(ParaId, out devicetext))
        {
            if (devicetext.TryGetValue(DeviceText, out text))
            {
                return text.ErsatzText;
            }
        }
        return DeviceText;
    }

    /// <summary>
    /// Returns a new list copied from the lookup, but null, not an empty list, for an unknown
    /// parameter.
    /// </summary>
    public List<Wertersatztext> AlleTexte(ushort ParaId)
    {
        Dictionary<string, Wertersatztext> devicetext;

        if (_WET.TryGetValue(ParaId, out devicetext))
        {
            List<Wertersatztext> txts = new List<Wertersatztext>();
            txts.AddRange(devicetext.Values);
            return txts;
        }

        return null;
    }

    /// <summary>
    /// Any failure, such as an unreadable file or malformed XML, gives null, so the caller just
    /// skips that file.
    /// </summary>
    private static Wertersatztexte VonDateiLaden(string path)
    {
        try
        {
            using (TextReader reader = new StreamReader(path))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Wertersatztexte));
                Wertersatztexte loaded = (Wertersatztexte)serializer.Deserialize(reader);

                // Deserializing fills only the list, so the lookup must be rebuilt before the
                // object can answer queries.
                Wertersatztexte.ReInitialize(loaded);

                reader.Close();
                return loaded;
            }
        }
        catch
        {
            return null;
        }
    }

    public static void ReInitialize(Wertersatztexte wt)
    {
        wt._WET = new Dictionary<ushort, Dictionary<string, Wertersatztext>>();
        foreach (ParameterWertersatzttexte pwt in wt._WetList)
        {
            // A later list entry with the same ParaId replaces the earlier one whole; within one
            // entry, a repeated DeviceText keeps the last text.
            wt._WET[pwt.ParaId] = new Dictionary<string, Wertersatztext>();
            foreach (Wertersatztext txt in pwt.Wertersatztexte)
            {
                wt._WET[pwt.ParaId][txt.DeviceText] = txt;
            }
        }
        // Bit groups are not stored in the file, so they start empty until decoding runs.
        wt._Gruppen = new Dictionary<ushort, List<WETGruppe>>();
    }

    public void InDateiSpeichern()
    {
        try
        {
            // Name pattern ST_{name}_V{high}_{low}.xml, e.g. device X at 2.5 gives ST_X_V2_5.xml.
            // An existing file is overwritten. The folder is not created here, so if it is missing
            // the error branch runs.
            string path = Application.StartupPath + "\\" + Wertersatztexte._WetDir + "\\" +
                          "ST_" + DeviceName + "_V" + DeviceVersionHigh.ToString() + "_" + DeviceVersionLow.ToString() + ".xml";
            using (TextWriter writer = new StreamWriter(path))
            {
                XmlSerializer Serializer = new XmlSerializer(typeof(Wertersatztexte));
                Serializer.Serialize(writer, this);
                writer.Close();

                Console.WriteLine("Substitutional text saved to file:");
                Console.WriteLine(path);
            }
        }
        catch
        {
            Console.WriteLine("Error while saving substitutional text file");
        }
    }

    private bool DeviceSupported(TALTEDEX.Interface.Device dev)
    {
        if (dev.Name == DeviceName)
        {
            // A file applies only when the names match exactly and its version {high}.{low} is
            // not above dev.Version "V{high}.{low}", compared as numbers, so V9.0 is below V10.0.
            // A device version that is no such number takes no file.
            Version version;
            // Version.TryParse needs at least major and minor, so "V2" alone takes no file; a null
            // version is treated as empty and also fails.
            if (!Version.TryParse((dev.Version ?? "").TrimStart('V'), out version)) { return false; }
            if (DeviceVersionHigh > version.Major || (DeviceVersionHigh == version.Major && DeviceVersionLow > version.Minor)) { return false; }
            return true;

        }

        return false;
    }

    private bool FileNewerThan(Wertersatztexte texte)
    {
        // A null rival counts as older, so the first supported file is always taken.
        if (texte == null) { return true; }

        if (this.DeviceVersionHigh > texte.DeviceVersionHigh) { return true; }
        if (this.DeviceVersionHigh < texte.DeviceVersionHigh) { return false; }
        // Equal versions give false, so among files with the same version the one listed first
        // stays.
        if (this.DeviceVersionLow > texte.DeviceVersionLow) { return true; }

        return false;
    }

    public static string SubstitutionalTextDirectory
    {
        get { return _WetDir; }
    }

    public static Wertersatztexte LadeWertersatztexte(TALTEDEX.Interface.Device dev)
    {
        try
        {
            string workDir = Application.StartupPath + "\\" + Wertersatztexte._WetDir;
            // Creating the folder lets a first run return null instead of failing on GetFiles.
            if (!Directory.Exists(workDir))
            {
                Directory.CreateDirectory(workDir);
            }

            String[] WetFiles = Directory.GetFiles(workDir, "*.xml");

            Wertersatztexte result = null;

            foreach (string path in WetFiles)
            {
                Wertersatztexte candidate = VonDateiLaden(path);
                if (candidate != null && candidate.DeviceSupported(dev) && candidate.FileNewerThan(result))
                {
                    result = candidate;
                }
            }

            if (null != result) { Console.WriteLine("Substitutional text loaded from file"); }
            // Null when no file matches the device, or when the folder cannot be read.
            return result;
        }
        catch
        {
            Console.WriteLine("Error while loading substitutional text file");
            return null;
        }
    }

    public void DecodeSubstitutionalTextStrings(TALTEDEX.Interface.Device dev)
    {
        if (dev == null || dev.Parameters == null)
        {
            return;
        }
        foreach (TALTEDEX.Interface.Parameter para in dev.Parameters.Values)
        {
            // A parameter with an empty or null string keeps whatever entries it already had.
            if (para.SubstitutionTextString != null && para.SubstitutionTextString != "")
            {
                Dictionary<string, Wertersatztext> texts = new Dictionary<string, Wertersatztext>();

                // Removing old entries first keeps the later _WET.Add from throwing on a repeated
                // id.
                if (_WET.ContainsKey(para.ParaID))
                {
                    _WET.Remove(para.ParaID);
                }
                if (_Gruppen.ContainsKey(para.ParaID))
                {
                    _Gruppen.Remove(para.ParaID);
                }

                // Matches blocks like "[Mode,0-1:0=Off;1=On]": group 1 is the name, group 2 the
                // bit range, and group 3 the optional ":" assignments up to the first "]".
                MatchCollection matches = Regex.Matches(para.SubstitutionTextString, @"[\[](.*?),([0-9\-]*?)(:.*?)?[\]]");
                if (matches.Count > 0)
                {

                    foreach (Match match in matches)
                    {
                        WETGruppe gruppe;
                        string name = match.Groups[1].Value.Trim();
                        string[] bits = match.Groups[2].Value.Trim().Split('-');
                        // "0-1" gives bits 0 to 1, "3" gives bit 3 alone. An empty or over-255 bit
                        // text makes Convert.ToByte throw, which this method does not catch.
                        if (bits.Length > 1)
                        {
                            gruppe = new WETGruppe(name, Convert.ToByte(bits[0]), Convert.ToByte(bits[1]));
                        }
                        else
                        {
                            gruppe = new WETGruppe(name, Convert.ToByte(bits[0]), Convert.ToByte(bits[0]));
                        }

                        if (match.Groups.Count > 2 && match.Groups[3].Value.Length > 0)
                        {
                            string group_input = match.Groups[3].Value.Substring(1);

                            texts = DecodeGroup(group_input);

                            // With no valid assignments the group keeps its empty map, so value
                            // shows plain numbers.
                            if (texts.Count > 0)
                            {
                                gruppe.wets = texts;
                            }
                        }

                        if (!_Gruppen.ContainsKey(para.ParaID))
                        {
                            _Gruppen.Add(para.ParaID, new List<WETGruppe>());
                        }
                        _Gruppen[para.ParaID].Add(gruppe);

                    }
                }

                // After the blocks are cut out, the rest, e.g. "0=Off;1=On", holds the texts for
                // the whole value.
                string input = Regex.Replace(para.SubstitutionTextString, @"[\[](.*?),([0-9\-]*?)(:.*?)?[\]]", ""); //Remove BitBlock Decodings

                texts = DecodeGroup(input);

                if (texts.Count > 0)
                {
                    _WET.Add(para.ParaID, texts);
                }
            }
        }
    }

    private Dictionary<string, Wertersatztext> DecodeGroup(string input)
    {
        // "1 = On; 2=Off" gives {"1": On, "2": Off}. Parts without exactly one "=" are skipped,
        // and a repeated device text makes Add throw.
        string[] parts = input.Split(';');
        Dictionary<string, Wertersatztext> texts = new Dictionary<string, Wertersatztext>();
        foreach (string part in parts)
        {
            string[] p = part.Split('=');
            if (p.Length == 2)
            {
                Wertersatztext txt = new Wertersatztext(p[0].Trim(), p[1].Trim());
                texts.Add(txt.DeviceText, txt);
            }
        }
        return texts;
    }

    /// <summary>
    /// Returns the stored list itself, not a copy, or null when the parameter has no groups.
    /// </summary>
    public List<WETGruppe> AlleGruppen(ushort ParaId)
    {
        List<WETGruppe> groups;

        if (_Gruppen.TryGetValue(ParaId, out groups))
        {
            return groups;
        }

        return null;
    }
}
