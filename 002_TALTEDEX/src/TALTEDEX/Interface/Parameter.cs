/*
 * Holds one device parameter: its definition (group and parameter ids, name, description, unit
 * format string, scaling, data type, value count, access bits, flags) and its raw values in _Data,
 * one slot per SubID. Reading runs from a raw slot through scale() into a display number, then
 * through String.Format with the unit string, then through the device's substitution text lookup.
 * Writing runs the other way: FormatValueForWrite parses display input, scales it toward the
 * device, checks it against the raw limits and hands it to the device's PInterface.
 * UpdateParameterFromStream fills _Data from received bytes and raises the change and update
 * events. Many members reach through Device, so they need Dev set.
 */
namespace TALTEDEX.Interface
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;

    public class Parameter
    {
        /// <summary>
        /// ParaID is the key used for device reads, substitution text lookups, exceptions and the
        /// hash code.
        /// </summary>
        internal ushort GruppenID;
        internal ushort ParaID;

        /// <summary>
        /// The name may end in a bracket suffix, either a comma list or a "start..end" range, that
        /// NameSubID parses into a per-SubID name.
        /// </summary>
        internal string Bezeichnung;
        /// <summary>
        /// ShortDescription and IsExtendedDescription call string methods on this text, so they
        /// need it to be non-null.
        /// </summary>
        internal string Beschreibung;

        /// <summary>
        /// Used as a composite format string for values, for example "{0:F1} V"; RawValue cuts it
        /// down to the bare placeholder.
        /// </summary>
        internal string Einheit;
        /// <summary>
        /// Selects the conversion in scale(): null or empty means none, "Q&lt;n&gt;" a power of
        /// two, "DEG", "%" and "UTC" fixed rules, anything else a numeric factor.
        /// </summary>
        internal string Skalierung;

        /// <summary>
        /// Holds a DataTypes value as a ushort; DataType casts it back and DataTypeString switches
        /// on the raw number.
        /// </summary>
        internal ushort DatenTyp;
        /// <summary>
        /// Number of SubIDs and the length of _Data as set by each constructor; every SubID bound
        /// check in this class compares against it.
        /// </summary>
        internal ushort AnzahlWerte;

        /// <summary>
        /// Raw, unscaled values as last received; a null slot means the value has not been read,
        /// and ValueFormat returns null for it.
        /// </summary>
        internal Object[] _Data;

        // AccesRestrictions
        internal ushort Access;

        // DontStoreLocation
        internal ushort StoreLocation;

        // FlagIsSystem, FlagIsHidden, isScopeable, FlagIsVolatile, FlagIsNoFileRead
        internal uint _Flags;

        // Wertersatztext
        internal string _SubstitutionTextString;
        /// <summary>
        /// Set by the full constructor from the write bits of the access level; after that only the
        /// WriteProtected setter changes it.
        /// </summary>
        internal bool _writeProtect;

        #region Open Members

        /// <summary>
        /// Userobject to save something in a parameter object
        /// </summary>
        private Object TagObject;

        /// <summary>
        /// The device, the objects belongs to
        /// </summary>
        internal Device Dev;

        /// <summary>
        /// Minimum Value must be scaled
        /// </summary>
        internal Object _MinValue;

        /// <summary>
        /// Maximum Value must be scaled
        /// </summary>
        internal Object _MaxValue;

        /// <summary>
        /// Default Value must be scaled
        /// </summary>
        internal Object _DefaultValue;

        /// <summary>
        /// Every constructor starts the parameter as visible.
        /// </summary>
        internal bool _visible;

        public const uint FlagDefaultValue = 10;

        /// <summary>
        /// One read bit and one write bit per level: read bits sit at even positions, write bits at
        /// odd ones, and the four write bits together make 0xAA, the mask the full constructor
        /// tests.
        /// </summary>
        public enum AccesRestrictions
        {
            VIEWER_READ = 1 << 0,
            VIEWER_WRITE = 1 << 1,
            USER_READ = 1 << 2,
            USER_WRITE = 1 << 3,
            PROFESSIONAL_READ = 1 << 4,
            PROFESSIONAL_WRITE = 1 << 5,
            DEVELOPER_READ = 1 << 6,
            DEVELOPER_WRITE = 1 << 7
        }

        /// <summary>
        /// Returns db2 GroupID from PZD File
        /// </summary>
        public ushort GroupID
        {
            get { return GruppenID; }
        }

        /// <summary>
        /// Returns db2 ParaID from PZD File
        /// </summary>
        public ushort ParameterID
        {
            get { return ParaID; }
        }

        /// <summary>
        /// Returns Bezeichnung from PZD File
        /// </summary>
        public string Name
        {
            get { return Bezeichnung; }
        }

        /// <summary>
        /// Returns the descroption from PZD File
        /// </summary>
        public string Description
        {
            get { return Beschreibung; }
        }

        /// <summary>
        /// Split returns the text before the first "DOC_" marker, or the whole text when there is
        /// none; "Limit DOC_x" gives "Limit ".
        /// </summary>
        public string ShortDescription
        {
            get 
            {
                if (Beschreibung != "")
                    return Beschreibung.Split(new string[] { "DOC_" }, StringSplitOptions.None)[0];
                else
                    return "";
            }
        }

        /// <summary>
        /// True as soon as the marker appears anywhere in the description.
        /// </summary>
        public bool IsExtendedDescription
        {
            get
            {
                if (Beschreibung.Contains("DOC_"))
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Returns the unit from PZD File
        /// </summary>
        public string Unit
        {
            get { return Einheit; }
        }

        /// <summary>
        /// Returns the Scalefactor from PZD File
        /// </summary>
        public string Scaling
        {
            get { return Skalierung; }
        }

        /// <summary>
        /// For ParaID 12 named "Speed" this gives "[12]:Speed", a newline, the short description
        /// and another newline.
        /// </summary>
        public string Details
        {
            get { return "["+ParaID.ToString()+"]:"+Bezeichnung+Environment.NewLine+this.ShortDescription+Environment.NewLine; }
        }

        /// <summary>
        /// Returns the minimum value of this parmater
        /// </summary>
        public object MinValue
        {
            // The limit is stored raw and scaled for display on every read, so a changed Scaling
            // changes the value shown here.
            get { return scale(_MinValue); }
        }

        /// <summary>
        /// Returns the maximum value of this parmater
        /// </summary>
        public object MaxValue
        {
            get { return scale(_MaxValue); }
        }

        /// <summary>
        /// Returns the Default value of this parmater
        /// </summary>
        public object DefaultValue
        {
            get { return scale(_DefaultValue); }
        }

        /// <summary>
        /// Returns the minimum value of this parmater
        /// </summary>
        public string MinValueStr
        {
            // Formats the scaled limit with the full unit string, so any text around the
            // placeholder stays in the result.
            get { return ToStringDezX(_MinValue); }
        }

        /// <summary>
        /// Returns the maximum value of this parmater
        /// </summary>
        public string MaxValueStr
        {
            get { return ToStringDezX(_MaxValue); }
        }

        /// <summary>
        /// Returns the Default value of this parmater
        /// </summary>
        public string DefaultValueStr
        {
            get { return ToStringDezX(_DefaultValue); }
        }

        /// <summary>
        /// A plain cast: bits beyond the enum members are kept in the returned value.
        /// </summary>
        public AccesRestrictions AccessModes
        {
            get { return (AccesRestrictions)Access; }
        }

        public bool WriteProtected
        {
            get { return _writeProtect; }
            set { _writeProtect = value; }
        }

        public bool visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        /// <summary>
        /// Returns the values stored oin this parameter.
        /// this can also be read using the [] operator
        /// </summary>
        public Object[] Data
        {
            get { return _Data; }
        }

        /// <summary>
        /// Builds one display string per SubID through Value with no substitution group; unread
        /// slots give null entries.
        /// </summary>
        public string[] Values
        {
            get
            {
                string[] res = new string[SubIDCount];
                for (int i = 0; i < SubIDCount; i++)
                    res[i] = this.Value((ushort)i);

                return res;
            }
        }

        /// <summary>
        /// get or set the usr object
        /// </summary>
        public object Tag
        {
            get { return TagObject; }
            set { TagObject = value; }
        }

        /// <summary>
        /// Get Device of this Parameter.
        /// </summary>
        public Device Device
        {
            get { return Dev; }
            set { Dev = value; }
        }

        /// <summary>
        /// get the raw Flags
        /// </summary>
        public uint Flags
        {
            get { return this._Flags; }
            set { this._Flags = value; }
        }

        /// <summary>
        /// Enthält der Wertersatztext
        /// </summary>
        public String SubstitutionTextString
        {
            get { return _SubstitutionTextString; }
            set { _SubstitutionTextString = value; }
        }

        /// <summary>
        /// Name of a SubID (Only with PZD Files Version Number &lt; 1.1)
        /// </summary>
        /// <param name="SubID">SubID</param>
        /// <param name="Expanded">True if SubID Infos shall be appened</param>
        /// <returns>Name with/witout SubID</returns>
        public string NameSubID(ushort SubID, bool Expanded)
        {
            // A single-value parameter never gets a per-SubID name, whatever its name holds.
            if (SubIDCount == 1)
            {
                return Name;
            }
            try
            {
                // The first ']' and the last '[' delimit the suffix; with one bracket pair that is
                // that pair.
                int indexRechts = Name.IndexOf(']');
                int indexLinks = Name.LastIndexOf('[');

                if (indexLinks == -1 || indexRechts == -1)
                    return Name;

                string splitstring = Name.Substring(indexLinks + 1, indexRechts - indexLinks - 1);
                // A comma in the bracket means list form; no comma leaves one element as long as
                // the whole bracket text, which selects range form below.
                string[] splits = splitstring.Split(new char[] { ',' });

                // ist bereits in externer Form wegformatiert oder es handelt sich um QF
                if (splits[0].Length != splitstring.Length)
                {
                    //Name[X, Einheit]
                    if (Expanded)
                    {
                        string SubIDstr;
                        if (SubID < splits.Length)
                            SubIDstr = splits[SubID].Trim();
                        else
                            SubIDstr = "";
                        return Name.Substring(0, indexLinks) + "[" + SubIDstr + "]";
                    }
                    else
                    {
                        return Name.Substring(0, indexLinks);
                    }
                }
                else if (!Expanded)
                {
                    // Range form is only expanded on request; otherwise the full name is returned
                    // unchanged.
                    return Name;
                }
                //Name[X.Anfang..X.Ende]
                string[] bounds = System.Text.RegularExpressions.Regex.Split(splitstring, "[.]+");
                float anfang, ende, zwischenwert;
                string unit = "{0}";

                // An empty first bound makes this index throw, and the catch below then returns
                // the plain name.
                if (bounds[0][0] == 'P')
                {
                    //Project depended start
                    ushort para_id_start = System.Convert.ToUInt16(bounds[0].TrimStart(new char[] { 'P' }));
                    // The referenced parameter is looked up in Device.Parameters by its id, and
                    // its SubID 0 display text, without substitution, is parsed as a float; its
                    // unit string, itself a format string, wrapped in brackets, becomes the format
                    // for the interpolated value.
                    anfang = System.Convert.ToSingle(Device.Parameters[para_id_start].RawValue(0, false));
                    unit = "[" + Device.Parameters[para_id_start].Unit + "]";
                }
                else
                {
                    // static start
                    anfang = System.Convert.ToSingle(bounds[0]);
                }

                if (bounds[1][0] == 'P')
                {
                    //Project depended end
                    ushort para_id_end = System.Convert.ToUInt16(bounds[1].TrimStart(new char[] { 'P' }));
                    ende = System.Convert.ToSingle(Device.Parameters[para_id_end].RawValue(0, false));
                    // When both bounds are references, the end parameter's unit is assigned last
                    // and is the one used.
                    unit = "[" + Device.Parameters[para_id_end].Unit + "]";
                }
                else
                {
                    //Static End
                    ende = System.Convert.ToSingle(bounds[1]);
                }

                // Linear interpolation across SubIDs: "Pos[0..100]" with 5 values and SubID 2
                // gives 0 + 2 * (100 - 0) / 4 = 50, so the name becomes "Pos50" with the default
                // "{0}" format.
                zwischenwert = anfang + SubID * ((ende - anfang) / (this.SubIDCount - 1));

                return Name.Substring(0, indexLinks) + String.Format(unit, zwischenwert) + Name.Substring(indexRechts + 1, Name.Length - indexRechts - 1);
            }
            catch
            {
                // Any parse or lookup failure in the suffix handling falls back to the plain name.
                return Name;
            }
        }


        /// <summary>
        /// Formats and returns the Value
        /// </summary>
        ///<param name="SubID">Index of value</param>
        /// <param name="SubstitutionalTextIfAvailable">If true and a Substitutional Text is available, the Substitutional Text is returned.</param>
        /// <param name="SubstitutionGroup">Substitution group to use, 0 for none</param>
        /// <returns></returns>
        public string RawValue(ushort SubID, bool SubstitutionalTextIfAvailable, ushort SubstitutionGroup = 0)
        {
            // Checked here before either branch, so both the group path and the format path reject
            // an out-of-range SubID.
            if (SubID >= SubIDCount)
            {
                throw (new SubIdNotExistException(this.ParaID, SubID));
            }

            // A nonzero group takes the group path and ignores SubstitutionalTextIfAvailable.
            if (SubstitutionGroup > 0)
                return this.Value(SubID, SubstitutionGroup);

            // Cuts the unit down to its first placeholder: "{0:F2} mm" becomes "{0:F2}" and "Speed
            // {0} rpm" becomes "{0}". This relies on the unit holding a brace-delimited
            // placeholder.
            string format = this.Unit;
            int cut = format.IndexOf('}');

            if (format.Length > cut + 1)
            {
                format = format.Remove(cut + 1);
            }
            int cutStart = format.IndexOf('{');
            format = format.Remove(0, cutStart);

            return this.ValueFormat(SubID, format, SubstitutionalTextIfAvailable);
        }

        /// <summary>
        /// Formats and returns the Value
        /// </summary>
        /// <param name="SubID">Index of value</param>
        /// <param name="SubstGroup">Substitution group to use, 0 for none</param>
        /// <returns></returns>
        public string Value(ushort SubID, ushort SubstGroup = 0)
        {
            // Group numbers are 1-based here, so group 1 reads list index 0; without groups or
            // with group 0 the full unit format is used with substitution text turned on.
            if (HasSubstitutionalGroups && SubstGroup != 0)
                return AllSubstitutionalGroups[SubstGroup - 1].value(this, SubID, true);

            return ValueFormat(SubID, Unit, true);
        }

        /// <summary>
        /// Shorthand for SubID 0 with no substitution group.
        /// </summary>
        public string Value() { return Value(0); }

        /// <summary>
        /// Formats and returns the <paramref name="SubID"/> of Value
        /// </summary>
        /// <param name="SubID">SubID</param>
        /// <param name="format">Format string</param>
        /// <returns>Formatted Value as String</returns>
        /// <remarks>
        /// Der Wertersatztext bei Skalierungen wird nicht unterstützt.
        /// </remarks>
        public string ValueFormat(ushort SubID, String format, bool UseWertersatztext, object[] InputValue)
        {
            // The bound check uses SubIDCount, not the length of InputValue, so a shorter array
            // must still cover the requested SubID.
            if (SubID >= SubIDCount)
                throw (new SubIdNotExistException(this.ParaID, SubID));

            string st = string.Empty;
            if (InputValue[SubID] == null)
                return null;

            // Converted to display units before formatting; a failed conversion leaves the raw
            // value, see scale().
            object dValue = scale(InputValue[SubID]);

            try
            {
                // A format string that does not fit the value falls back to the value's own
                // ToString.
                st = String.Format(format, dValue);
            }
            catch
            {
                // in case of an invalid formatstring return value without formating
                st = dValue.ToString();
            }

            // The formatted text is passed to the device's substitution table keyed by ParaID and
            // whatever comes back is returned; without a device the formatted text is returned as
            // is.
            if (this.Device != null & UseWertersatztext)
                return this.Device.SubstitutionalTexts.WertersatztextOrDefault(this.ParaID, st);
            else
                return st;

        }

        /// <summary>
        /// Formats and returns the <paramref name="SubID"/> of Value
        /// </summary>
        /// <param name="SubID">SubID</param>
        /// <param name="format">Format string</param>
        /// <param name="UseWertersatztext"></param>
        /// <returns>Formatted Value as String</returns>
        /// <remarks>
        /// Der Wertersatztext bei Skalierungen wird nicht unterstützt.
        /// </remarks>
        public string ValueFormat(ushort SubID, String format, bool UseWertersatztext)
        {
            // Formats from the stored raw values.
            return ValueFormat(SubID, format, UseWertersatztext, _Data);
        }


        /// <summary>
        /// Formats a raw value in display units with the full unit string; used for the limit
        /// strings and the limit exception messages.
        /// </summary>
        private string ToStringDezX(object ob)
        {
            return string.Format(Einheit, this.scale(ob));
        }

        /// <summary>
        /// Scale a value based on the text protocol behavior.
        /// </summary>
        /// <param name="value"></param>
        /// <returns>scaled Value</returns>
        public object scale(object value)
        {
            // Device-to-display direction.
            return scale(value, false);
        }

        /// <summary>
        /// Scale a value based on the text protocol behavior.
        /// </summary>
        /// <param name="value"></param>
        /// <returns>scaled Value</returns>
        public object scale(object value, bool ToDevice)
        {
            // With no scaling the value passes through with its type unchanged.
            if (null == Scaling)
                return value;
            if (Scaling == String.Empty)
                return value;
            object res;

            try
            {
                // "Q8" shows raw 512 as 512 / 2^8 = 2.0 and writes 2.0 back as 512; the exponent
                // after 'Q' is parsed with the current culture.
                if (Scaling[0] == 'Q') //Q Skalierung?
                {
                    double exp = System.Convert.ToDouble(Scaling.Substring(1));
                    if (ToDevice)
                        res = System.Convert.ToDouble(value) * Math.Pow(2.0, exp);
                    else
                        res = System.Convert.ToDouble(value) / Math.Pow(2.0, exp);

                }
                else
                {
                    switch (Scaling)
                    {
                        // The full range of the data type maps to 360: uint16 raw 16384 shows as
                        // 16384 / 65535 * 360, about 90.0.
                        case "DEG": //Grad-Skalierung
                            if (ToDevice)
                                res = (System.Convert.ToDouble(value) * System.Convert.ToDouble(DataTypeMaxValue(DataType)) / 360.0);
                            else
                                res = System.Convert.ToDouble(value) / System.Convert.ToDouble(DataTypeMaxValue(DataType)) * 360.0;
                            break;
                        // The full range maps to 100: uint8 raw 128 shows as 128 / 255 * 100,
                        // about 50.2.
                        case "%": //Prozent-Skalierung 
                            if (ToDevice)
                                res = (System.Convert.ToDouble(value) * System.Convert.ToDouble(DataTypeMaxValue(DataType)) / 100.0);
                            else
                                res = System.Convert.ToDouble(value) / System.Convert.ToDouble(DataTypeMaxValue(DataType)) * 100.0;
                            break;
                        // Raw values are whole seconds counted from the fixed epoch in the code;
                        // the display side returns text from DateTime.ToString, and the write side
                        // parses such text back into seconds.
                        case "UTC":
                            if (ToDevice)
                            {
                                var time = DateTime.Parse(value.ToString());
                                res = (int)time.Subtract(new DateTime(2020, 1, 1)).TotalSeconds;
                            }
                            else
                            {
                                // Raw 86400 shows as the epoch plus one day, formatted with the
                                // current culture.
                                var time = new DateTime(2020,1,1).AddSeconds(Convert.ToDouble(value));
                                res = time.ToString();
                            }
                            break;
                        // Any other Scaling is a factor read with the invariant culture, and the
                        // displayed value is raw divided by it: "0.1" shows raw 250 as 2500.
                        // A float32 parameter is scaled in float math, so the result stays a float.
                        default: //float 32 Bit Skalierung
                            if (this.DataType == DataTypes.TYPE_float32)
                            {
                                if (ToDevice)
                                    res = System.Convert.ToSingle(value) * System.Convert.ToSingle(Scaling, CultureInfo.InvariantCulture);
                                else
                                    res = System.Convert.ToSingle(value) / System.Convert.ToSingle(Scaling, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                if (ToDevice)
                                    res = System.Convert.ToDouble(value) * System.Convert.ToDouble(Scaling, CultureInfo.InvariantCulture);
                                else
                                    res = System.Convert.ToDouble(value) / System.Convert.ToDouble(Scaling, CultureInfo.InvariantCulture);
                            }
                            break;
                    }

                }
            }
            catch
            {
                // Any conversion failure returns the input unchanged, so callers can get an
                // unscaled number or a string back.
                res = value;
            }

            return res;
        }


        /// <summary>
        /// Checks, if the given type is compatible with the data type
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public bool checkParameterType(Type x)
        {
            // Requires an exact CLR type match; boolean, Linker and unknown types accept any type.
            switch (this.DataType)
            {
                case DataTypes.TYPE_int8: return x == typeof(System.SByte);
                case DataTypes.TYPE_uint8: return x == typeof(System.Byte);
                case DataTypes.TYPE_int16: return x == typeof(System.Int16);
                case DataTypes.TYPE_uint16: return x == typeof(System.UInt16);
                case DataTypes.TYPE_int32: return x == typeof(System.Int32);
                case DataTypes.TYPE_uint32: return x == typeof(System.UInt32);
                case DataTypes.TYPE_int64: return x == typeof(System.Int64);
                case DataTypes.TYPE_uint64: return x == typeof(System.UInt64);
                case DataTypes.TYPE_float32: return x == typeof(System.Single);
                case DataTypes.TYPE_float64: return x == typeof(System.Double);
                case DataTypes.TYPE_string: return x == typeof(System.String);
                default: return true;
            }
        }

        public DataTypes DataType
        {
            get { return (DataTypes)DatenTyp; }
        }

        public enum DataTypes : uint
        {
            TYPE_int8 = 0,
            TYPE_uint8 = 1,
            TYPE_int16 = 2,
            TYPE_uint16 = 3,
            TYPE_int32 = 4,
            TYPE_uint32 = 5,
            TYPE_int64 = 6,
            TYPE_uint64 = 7,
            TYPE_float32 = 8,
            TYPE_float64 = 9,
            TYPE_boolean = 10,
            TYPE_string = 11,
            Linker = 12
        }

        /// <summary>
        /// Byte width per value; a string counts 1, while boolean, Linker and unknown types give
        /// -1.
        /// </summary>
        public static int DataTypeSize(DataTypes dt)
        {
            switch (dt)
            {
                case DataTypes.TYPE_int8:
                case DataTypes.TYPE_uint8:
                case DataTypes.TYPE_string:
                    return 1;
                case DataTypes.TYPE_int16:
                case DataTypes.TYPE_uint16:
                    return 2;
                case DataTypes.TYPE_int32:
                case DataTypes.TYPE_uint32:
                case DataTypes.TYPE_float32:
                    return 4;
                case DataTypes.TYPE_int64:
                case DataTypes.TYPE_uint64:
                case DataTypes.TYPE_float64:
                    return 8;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Full-scale value used by the "DEG" and "%" scalings; float64, boolean, string and Linker
        /// have no entry and give -1.
        /// </summary>
        static private object DataTypeMaxValue(DataTypes dt)
        {
            switch (dt)
            {
                case DataTypes.TYPE_uint8:
                    return 255;
                case DataTypes.TYPE_int8:
                    return 127;
                case DataTypes.TYPE_uint16:
                    return 65535;
                case DataTypes.TYPE_int16:
                    return 32767;
                case DataTypes.TYPE_uint32:
                    return UInt32.MaxValue;
                case DataTypes.TYPE_int32:
                    return System.Int32.MaxValue;
                case DataTypes.TYPE_float32:
                    return float.MaxValue;
                case DataTypes.TYPE_uint64:
                    return UInt64.MaxValue;
                case DataTypes.TYPE_int64:
                    return System.Int64.MaxValue;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Returns a string to the Datatype
        /// </summary>
        /// <returns></returns>
        public string DataTypeString()
        {
            // Switches on the stored number, so Linker and any value outside the enum give
            // "unknown Type".
            switch (DatenTyp)
            {
                case (ushort)DataTypes.TYPE_boolean: return ("Boolean");
                case (ushort)DataTypes.TYPE_float32: return ("Float32");
                case (ushort)DataTypes.TYPE_float64: return ("Float64");
                case (ushort)DataTypes.TYPE_int16: return ("Int16");
                case (ushort)DataTypes.TYPE_int32: return ("Int32");
                case (ushort)DataTypes.TYPE_int64: return ("Int64");
                case (ushort)DataTypes.TYPE_int8: return ("Int8");
                case (ushort)DataTypes.TYPE_uint16: return ("UInt16");
                case (ushort)DataTypes.TYPE_uint32: return ("UInt32");
                case (ushort)DataTypes.TYPE_uint64: return ("UInt64");
                case (ushort)DataTypes.TYPE_uint8: return ("UInt8");
                case (ushort)DataTypes.TYPE_string: return ("String");
                default: return ("unknown Type");
            }
        }

        #endregion

        public ushort SubIDCount
        {
            get { return AnzahlWerte; }
        }

        public string this[ushort SubID]
        {
            get
            {
                // Reads go through Value with no substitution group; writes go through the string
                // write path, which parses, scales and checks limits.
                if (SubID >= AnzahlWerte)
                    throw (new SubIdNotExistException(this.ParaID, SubID));
                return Value(SubID);
            }
            set
            {
                this.WriteToDevice(value, SubID);
            }
        }

        #region Wertersatztext
        public bool HasSubstitutionalTexts
        {
            // Unlike HasSubstitutionalGroups this does not test Device for null, so it needs Dev
            // set.
            get { return this.Device.SubstitutionalTexts.AlleTexte(this.ParaID) != null; }
        }

        public List<Wertersatztext> AllSubstitutionalTexts
        {
            get { return this.Device.SubstitutionalTexts.AlleTexte(this.ParaID); }
        }

        public bool HasSubstitutionalGroups
        {
            get { return this.Device != null &&  this.Device.SubstitutionalTexts.AlleGruppen(this.ParaID) != null; }
        }

        public List<WETGruppe> AllSubstitutionalGroups
        {
            get { return this.Device.SubstitutionalTexts.AlleGruppen(this.ParaID); }
        }

        public string ValueUpdateSubstitutionGroup(ushort SubID, ushort group, string newValue)
        {
            // Forwards to the group object at list index group and hands it this parameter, the
            // SubID, the group number and the new text.
            return AllSubstitutionalGroups[group].UpdateValue(this, SubID, group, newValue);
        }

        #endregion

        #region Flags

        public bool FlagIsSystem
        {
            // Bit 0 of the raw flags; the bits below follow in order: hidden 1, scopeable 2,
            // volatile 3, no file read 4, special write enable 5. For example 0x12 sets hidden and
            // no file read.
            get { return (this._Flags & 1) > 0; }
        }

        public bool FlagIsHidden
        {
            get { return (this._Flags & 2) > 0; }
        }

        public bool FlagIsScopeable
        {
            get { return (this._Flags & 4) > 0; }
        }

        public bool FlagIsVolatile
        {
            get { return (this._Flags & 8) > 0; }
        }

        public bool FlagIsNoFileRead
        {
            get { return (this._Flags & 16) > 0; }
        }

        public bool FlagSpecialWriteEnableNeccessary
        {
            get { return (this._Flags & 32) > 0; }
        }
        #endregion


        /// <summary>
        /// Konstruktor für Sonderparameter.
        /// </summary>
        /// <param name="PAnzahlWerte"></param>
        public Parameter(ushort PAnzahlWerte)
        {
            // Used without a device, id or scaling: Scaling stays null, so scale() passes values
            // through and DataType reads as TYPE_int8.
            this.AnzahlWerte = PAnzahlWerte;
            this._Data = new object[PAnzahlWerte];
            _visible = true;
        }

        public Parameter(Device dev, ushort GroupID, ushort ParaID, string Name,
            string Description, string Unit, string Scaling, ushort SubIdCount,
            DataTypes DataType, ushort AccessLevel, string Mnemonik)
        {
            this.Dev = dev;
            this.GruppenID = GroupID;
            this.ParaID = ParaID;
            this.Bezeichnung = Name;
            this.Beschreibung = Description;
            this.Einheit = Unit;
            this.Skalierung = Scaling;
            this.AnzahlWerte = SubIdCount;
            this.DatenTyp = (ushort)DataType;
            this._Data = new object[SubIdCount];
            this.Access = AccessLevel;

            // 0xAA covers exactly the four write bits of AccesRestrictions, so any write right
            // sets write protection: 0x55, all reads, leaves it off, and 0x0C sets it.
            if ((AccessLevel & 0xAA) > 0)
                this._writeProtect = true;
            else
                this._writeProtect = false;
            this._visible = true;
        }

        public Parameter()
        {
            // Gives one value slot, so SubID 0 is the only valid index.
            this.AnzahlWerte = 1;
            this._Data = new object[1];
            this._visible = true;
        }

        public Parameter CopyParameterToDevice(Device dev)
        {
            // Copies the definition and the limits. Flags, Tag and substitution data are not
            // carried over. Each value that has been read goes through the new device's write path
            // as display text; unread values are skipped.
            Parameter p = new Parameter(dev, this.GroupID, this.ParameterID,
                this.Name, this.Description, this.Unit, this.Scaling, this.SubIDCount,
                this.DataType, this.Access, string.Empty);
            // The limits are copied before the loop because each WriteToDevice checks against
            // them; a null limit converts to 0, which would reject any positive value as above the
            // maximum.
            p._MinValue = this._MinValue;
            p._MaxValue = this._MaxValue;

            for (ushort i = 0; i < this.SubIDCount; i++)
            {
                if (this._Data[i] != null)
                    p.WriteToDevice(this.Value(i), i);
            }
            return p;
        }
        /// <summary>
        /// prüft, ob alle Zeichen des Wertes für den Datentype akzeptierbar sind.
        /// (Dezimalzahlen) - in der Hoffnung, dass das Format unterstützt wird
        /// </summary>
        /// <param name="val"></param>
        /// <returns>YES / NO</returns>
        public bool ValueValidForWrite(string val)
        {
            // String parameters accept any text.
            if (this.DataType == DataTypes.TYPE_string)
                return true;

            // Trailing non-digits are stripped first, so "150 rpm" is tested as "150"; a value
            // with no digits ends up empty and fails every parse.
            for (int i = val.Length - 1; i >= 0; i--)
            {
                if (char.IsDigit(val[i]))
                    break;

                val = val.Remove(i);
            }

            if (this.DataType == DataTypes.TYPE_int8 ||
                this.DataType == DataTypes.TYPE_uint8 ||
                this.DataType == DataTypes.TYPE_int16 ||
                this.DataType == DataTypes.TYPE_uint16 ||
                this.DataType == DataTypes.TYPE_int32 ||
                this.DataType == DataTypes.TYPE_uint32 ||
                this.DataType == DataTypes.TYPE_int64 ||
                this.DataType == DataTypes.TYPE_uint64)
            {
                // Integer types try base 10, then 16, then 2, and the first that parses wins;
                // Convert.ToInt64 with base 16 also accepts a leading "0x".
                try
                {
                    System.Convert.ToInt64(val, 10);
                    return true;
                }
                catch
                {
                }

                try
                {
                    System.Convert.ToInt64(val, 16);
                    return true;
                }
                catch
                {
                }

                try
                {
                    System.Convert.ToInt64(val, 2);
                    return true;
                }
                catch
                {
                }
                return false;
            }
            else if (this.DataType == DataTypes.TYPE_float32 ||
                     this.DataType == DataTypes.TYPE_float64)
            {
                // Float types are parsed with the current culture; boolean, Linker and unknown
                // types are never valid.
                try
                {
                    System.Convert.ToSingle(val);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        public object[] FormatValueForWrite<T>(T[] value)
        {

            // Elements are converted in order, and the first invalid one throws, so nothing
            // partial is returned.
            object[] os = new object[value.Length];
            for (int i = 0; i < value.Length; i++)
            {
                os[i] = this.FormatValueForWrite<T>(value[i]);
            }

            return os;
        }

        public object FormatValueForWrite<T>(T value)
        {
            // String parameters skip parsing, scaling and the limit check entirely.
            if (this.DataType == DataTypes.TYPE_string)
                return value;

            object valueObject;
            if (value.GetType().Equals(System.String.Empty.GetType()))
            {
                string s = value.ToString();

                double result;

                // NaN is scaled and then passes both limit checks, because every comparison with
                // NaN is false.
                if (s.StartsWith("NaN") || s.StartsWith("n. def."))
                {
                    result = Double.NaN;
                    valueObject = this.scale(result, true);
                }
                else if (s.StartsWith("0x"))
                {
                    // "0x1F" parses as hex 31 with the invariant culture; text that is not valid
                    // hex throws.
                    s = s.Remove(0, 2);
                    long l;
                    if (Int64.TryParse(s, System.Globalization.NumberStyles.AllowHexSpecifier, NumberFormatInfo.InvariantInfo, out l))
                    {
                        result = Convert.ToDouble(l);
                    }
                    else
                    {
                        throw new Exception("Invalid Value");
                    }
                    valueObject = this.scale(result, true);
                }
                else if (this.Scaling == "UTC")
                {
                    // The original text goes to scale(), which parses it as a DateTime for "UTC".
                    valueObject = this.scale(value, true);
                }
                else
                {
                    // Commas become dots, and then the first number-like token is kept: "Speed:
                    // -12,5 rpm" becomes "-12.5"; only an uppercase E is taken as an exponent, and
                    // text with no match throws.
                    s = s.Replace(',', '.');
                    Regex regex = new Regex(@"[-]{0,1}[0-9]{1,}[\.,]{0,1}[0-9]{0,}([E][-]{0,1}[0-9]{1,}){0,1}");

                    s = regex.Match(s).Value;

                    if (!Double.TryParse(s, System.Globalization.NumberStyles.Float, NumberFormatInfo.InvariantInfo, out result))
                    {
                        throw new Exception("Invalid Value");
                    }
                    valueObject = this.scale(result, true);
                }
            }
            else
            {
                valueObject = this.scale(value, true);
            }

            // Limits are compared in raw device units after scaling toward the device, while the
            // messages show the display-side limit strings; a null limit converts to 0.
            if (System.Convert.ToDouble(valueObject) > System.Convert.ToDouble(this._MaxValue))
            {
                throw new ParameterAboveLimit(this.MaxValueStr, value.ToString());
            }
            if (System.Convert.ToDouble(valueObject) < System.Convert.ToDouble(this._MinValue))
            {
                throw new ParameterBelowLimit(this.MinValueStr, value.ToString());
            }

            return valueObject;
        }

        public bool SetToMinValue(ushort SubID)
        {
            // The limit is read in display units and then scaled back toward the device by the
            // write path.
            return WriteToDevice(this.MinValue, SubID);
        }

        public bool SetToMaxValue(ushort SubID)
        {
            return WriteToDevice(this.MaxValue, SubID);
        }

        public bool SetToDefaultValue(ushort SubID)
        {
            return WriteToDevice(this.DefaultValue, SubID);
        }

        public override string ToString()
        {
            return Name;
        }

        public static bool DataTypeIsSigend(DataTypes type)
        {
            // Float types count as signed; boolean, string and Linker do not.
            switch (type)
            {
                case DataTypes.TYPE_int8:
                case DataTypes.TYPE_int16:
                case DataTypes.TYPE_int32:
                case DataTypes.TYPE_int64:
                case DataTypes.TYPE_float32:
                case DataTypes.TYPE_float64:
                    return true;
                default:
                    return false;
            }
        }

        //Objects.Equal
        public override bool Equals(object obj)
        {
            // Compares ids, name, data type, value count and the owning device's Description; two
            // devices with the same description compare equal, and so do two missing devices.
            // Values and limits are ignored.
            if (obj == null || GetType() != obj.GetType())
                return false;
            Parameter item = (Parameter)obj;
            if (item.ParaID != this.ParaID)
                return false;
            if (item.GruppenID != this.GruppenID)
                return false;
            if (item.Bezeichnung != this.Bezeichnung)
                return false;
            if (item.DatenTyp != this.DatenTyp)
                return false;
            if (item.AnzahlWerte != this.AnzahlWerte)
                return false;
            if (item.Dev?.Description != this.Dev?.Description)
                return false;

            return true;
        }

        //Objects.hash
        public override int GetHashCode()
        {
            // Equal parameters always share a ParaID, so hashing on it alone agrees with Equals.
            return ParaID;
        }

        #region IO Interface
        /// <summary>
        /// Liest den Parameter vom Device und überschreibt die internen Werte.
        /// </summary>
        public void ReadFromDevice()
        {
            // Reads by ParaID through the owning device and needs Dev set.
            Dev.ReadFromDevice(this.ParaID);
        }

        public T ReadFromDevice<T>(ushort SubID)
        {
            if (SubID >= this.SubIDCount)
            {
                throw (new SubIdNotExistException(this.ParaID, SubID));
            }

            // The SubID is checked here before the protocol interface is called.
            return this.Device.PInterface.ReadFromDevice<T>(this, SubID);
        }

        public T[] ReadFromDevice<T>()
        {
            return this.Device.PInterface.ReadFromDevice<T>(this);
        }
        #region Write

        public bool WriteToDevice<T>(T value, ushort SubID)
        {
            if (SubID >= this.AnzahlWerte)
                throw (new SubIdNotExistException(this.ParaID, SubID));

            // Parsing, scaling and the limit check all happen here, so a rejected value throws
            // before anything is sent.
            object dvalue = FormatValueForWrite<T>(value);

            return this.Device.PInterface.WriteToDevice<object>(this, SubID, dvalue);
        }

        public bool WriteToDevice<T>(T[] values)
        {
            // Fewer values than AnzahlWerte are allowed; too many throws, with the array length
            // reported as the SubID.
            if (values.Length > this.AnzahlWerte)
                throw (new SubIdNotExistException(this.ParaID, (UInt16)values.Length));

            // Every element is converted before the send, so one bad element means nothing is
            // written.
            object[] os = FormatValueForWrite<T>(values);

            return this.Device.PInterface.WriteToDevice<object>(this, os);
        }

        public bool WriteToDevice(string val, ushort SubID)
        {
            if (SubID >= this.AnzahlWerte)
                throw (new SubIdNotExistException(this.ParaID, SubID));

            object dvalue = this.FormatValueForWrite<string>(val);

            // Uses the same Dev field as Device, so a null device fails here too.
            return this.Dev.PInterface.WriteToDevice<object>(this, SubID, dvalue);
        }

        public bool WriteToDevice(string[] values)
        {
            if (values.Length > this.AnzahlWerte)
                throw (new SubIdNotExistException(this.ParaID, (UInt16)values.Length));

            object[] os = this.FormatValueForWrite<string>(values);

            return this.Device.PInterface.WriteToDevice<object>(this, os);
        }

        /// <summary>
        /// Schreibt einen Parameter im Rohformat ohne Rundung auf einen genereischen Datentyp
        /// </summary>
        /// <param name="values"></param>
        public bool WriteToDeviceRaw(object[] values)
        {
            // Only the count is checked: the values are sent with no parsing, scaling or limit
            // check.
            if (values.Length > this.AnzahlWerte)
                throw (new SubIdNotExistException(this.ParaID, (UInt16)values.Length));

            return this.Device.PInterface.WriteToDevice<object>(this, values);
        }

        #endregion
        #endregion

        #region ParamterEvent
        /// <summary>
        /// This Event if there is new data for this parameter available
        /// </summary>
        public event EventHandler ParameterUpdated;

        public event EventHandler ParameterValueChanged;

        /// <summary>
        /// function to update the parameter from a data stream (only internal use)
        /// </summary>
        /// <param name="input">byte stream with parameter data</param>
        /// <param name="SubID">Start Subid</param>
        /// <param name="count">number of subids</param>
        public void UpdateParameterFromStream(byte[] input, ushort SubID, ushort count)
        {
            // The reader starts at offset 0 of the buffer and is handed to the reader-based
            // overload.
            MemoryStream ms = new MemoryStream(input);

            BinaryReader br = new BinaryReader(ms, System.Text.Encoding.GetEncoding(28591));

            UpdateParameterFromStream(br, SubID, count);
        }

        public void UpdateParameterFromStream(BinaryReader input, ushort SubID, ushort count)
        {
            // For 4 values, SubID 2 with count 3 gives 5 > 4 and throws before any value is read;
            // the sum is computed as an int, so ushort values cannot wrap.
            if (SubID + count > SubIDCount)
                throw new System.Exception("Too much SubIDs received");

            for (int i = SubID; i < (SubID + count); i++)
            {
                // Each loop step takes the next value from the reader in order, so count must
                // match what the stream holds.
                object o = Generic.ReadDataFromStream(this, input);
                // Change is judged by ToString text, and a first fill into a null slot always
                // counts as a change.
                if (this._Data[i] == null || o.ToString() != this._Data[i].ToString())
                {
                    // The event fires before the slot is overwritten, so a handler sees the old
                    // value in Data and the new one in the event arguments.
                    if (this.ParameterValueChanged != null)
                        this.ParameterValueChanged(this, new ParameterValueChangedEventArg((ushort)i, o));
                    this._Data[i] = o;
                }
            }

            // Raised once per call with null arguments, even when no value changed.
            if (this.ParameterUpdated != null)
                this.ParameterUpdated(this, null);
        }
        #endregion

    }
}
