/*
 * Holds license records that XmlSerializer can write and read, each sealed by a check value
 * derived from its own fields. GenerateLicense puts a random number in Code2 and stores in Code1 a
 * hash over Code2 and the other fields. TestLicense recomputes that hash and compares it with
 * Code1, then checks the machine code, expiry date, password and an attached USB drive. Every
 * setter of a hashed field clears _valid, so Valid is true only after a successful TestLicense
 * with no later edits. Subclasses add fields by overriding generateHash, which feeds the base hash
 * plus their own fields into a second MD5, and DetailsOutput, which appends lines after the base
 * lines.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Management;
using System.Xml.Serialization;

namespace TALTEDEX.Interface
{
	/// <summary>Main License Class, contains input fields for the license code and methods to validate the license code.</summary>
    [XmlInclude(typeof(DeviceLicenseCode))]
    [XmlInclude(typeof(PluginLicenseCode))]
	public class LicenseCode : INotifyPropertyChanged
	{//License description file structure version number
        /// <summary>
        /// Default Version of a new license. generateHash adds username, creator and USB fields to
        /// the hash only when Version is above 4, so licenses stored with 4 or lower still verify
        /// under the older, shorter hash input.
        /// </summary>
        public static uint ActualLicenseCode = 5;
 
        [XmlIgnore]
        public LicenseInformation LicenseInfo;

        #region Fields for License description file to provide
		/// <summary>
		/// XmlSerializer writes only public members, so these private fields reach the file through
		/// the matching properties. This attribute applies to _Name alone.
		/// </summary>
		[XmlIgnore]
		private string _Name;
		private string _username;
		private UInt32 _Version;
		private DateTime _Valid_until;
		private UInt32 _SystemCode;
		/// <summary>
		/// Code1 is the stored check value from generateHash; Code2 is the random number that goes
		/// into that hash.
		/// </summary>
		private Int32 _Code1;
		private Int32 _Code2;
		private bool _SystemCodeRequired;
		private bool _passwordRequired;
		/// <summary>
		/// First four bytes of the MD5 of the salted password, read as an Int32 in the same way
		/// TestLicense reads them.
		/// </summary>
		private Int32 _passwordHash;
        private String _Created_By;
        /// <summary>
        /// Protected so subclass setters can clear it. It holds the result of the last TestLicense
        /// call.
        /// </summary>
        protected bool _valid;
        private bool _IsUSBStick;
        private String _USBStickID;
        #endregion

        #region Properties

        /// <summary>Name of LicensCode leaf.</summary>
        public String Name
        {
            // Raises PropertyChanged for "DisplayName" rather than "Name". It leaves _valid alone
            // because Name is not part of the hash.
            set
            {
                _Name = value;
                OnDisplayPropertyChanged();
            }
            get
            {
                return _Name;
            }
        }
 
        /// <summary>
        /// Included in the hash when Version is above 4, yet its setter does not touch _valid.
        /// </summary>
        public String CreatedBy
        {
            set
            {
                _Created_By = value;
            }
            get
            {
                return _Created_By;
            }
        }

        /// <summary>
        /// Username as string.
        /// </summary>
        public String Username
        {
            set
            {
                _username = value;
                // Any change to a hashed field invalidates the last check, so TestLicense must run
                // again before Valid can be true.
                _valid = false;
            }
            get
            {
                return _username;
            }
        }

        /// <summary>
        /// Version-Number of license
        /// </summary>
        public UInt32 Version
        {
            set
            {
                _Version = value;
                _valid = false;
            }
            get
            {
                return _Version;
            }
        }

        /// <summary>
        /// First random number of license code.
        /// </summary>
        public Int32 Code1
        {
            set
            {
                _Code1 = value;
                _valid = false;
            }
            get
            {
                return _Code1;
            }
        }

        /// <summary>
        /// Second random number of license code.
        /// </summary>
        public Int32 Code2
        {
            set
            {
                _Code2 = value;
                _valid = false;
            }
            get
            {
                return _Code2;
            }
        }

        /// <summary>
        /// Validity date of license code.
        /// </summary>
        public DateTime Valid_Until
        {
            set
            {
                // Only day, month and year enter the hash, so the time of day does not change
                // Code1. TestLicense compares this value against DateTime.Today.
                _Valid_until = value;
                _valid = false;
            }
            get
            {
                return _Valid_until;
            }
        }

        /// <summary>
        /// Code for binding License to a specific machine.
        /// </summary>
        public UInt32 SystemCode
        {
            set
            {
                _SystemCode = value;
                _valid = false;
            }
            get
            {
                return _SystemCode;
            }
        }
    
        /// <summary>
        /// Systemcode check enabled.
        /// </summary>
        public bool SystemCodeRequired
        {
            set
            {
                _SystemCodeRequired = value;
                _valid = false;
            }
            get
            {
                return _SystemCodeRequired;
            }
        }
        
        /// <summary>
        /// Password check enabled
        /// </summary>
        public bool PasswordRequired
        {
            set
            {
                _passwordRequired = value;
                _valid = false;
            }
            get
            {
                return _passwordRequired;
            }
        }
    
        /// <summary>
        /// Hashsum of password input.
        /// </summary>
        public Int32 PasswordHash
        {
            set
            {
                _passwordHash = value;
                _valid = false;
            }
            get
            {
                return _passwordHash;
            }
        }

        /// <summary>
        /// License is only valid with specific USB-Stick attached to the computer
        /// </summary>
        public bool IsUSBStick
        {
            set
            {
                _IsUSBStick = value;
                _valid = false;
            }
            get
            {
                return _IsUSBStick;
            }
        }

        /// <summary>
        /// ID of the ussb stick
        /// </summary>
        public String USBStickID
        {
            set
            {
                _USBStickID = value;
                _valid = false;
            }
            get
            {
                return _USBStickID;
            }
        }

        /// <summary>
        /// This attribute sits above the doc comment but still applies to the Valid property.
        /// </summary>
        [XmlIgnore]
        /// <summary>
        /// Describes / returns if license was valid during the last check.
        /// </summary>
        public bool Valid
        {
            // The assigned value is ignored; assigning true still stores false, so only
            // TestLicense can set _valid to true.
            set
            {
                //Is set to false on change of any field.
                _valid = false;
            }
            get
            {
                return _valid;
            }
        }
        #endregion

        #region Constructor and initializer

        /// <summary>Constructor with default values</summary>
        public LicenseCode()
        {
            //Fill fields with default values.
            _Version = ActualLicenseCode;
            // Version is taken from ActualLicenseCode above. The date defaults to today, so a new
            // license expires after the current day unless the date is changed. The string fields
            // start empty, so they add nothing to the hash input until set; Username and Name stay
            // null.
            _valid = false;
            _passwordRequired = false;
            _SystemCodeRequired = false;
            _SystemCode = 0;
            _passwordHash = 0;
            _Valid_until = DateTime.Today;
            _Created_By = "";
            _IsUSBStick = false;
            _USBStickID = "";
        }

        #endregion

        #region Public instance methods

        /// <summary>Validates info and fields of license. </summary>
        /// <returns>Returns true if dates match = license cannot be forged.</returns>
        public virtual bool TestLicense(UInt32 ActualSystemCode, string passwd, ref string debugout)
		{//Sets field _valid to value.
         //First test validity with actual dates:

            string igart_passwd;
            // The password must be salted in exactly this way when PasswordHash is produced, or
            // the hashes will never match.
            igart_passwd = passwd + "<PASSWORD_SALT>";

            string temp = "";
            string temp2 = "";

            // Code1 passes if it equals the hash at the stored date or at one day before or after
            // it. For example, a license dated the 10th accepts hashes built from the 9th, 10th or
            // 11th. Because generateHash is virtual, subclass fields are checked here too. This
            // runs first, so edited fields fail before any other check.
            if ((_Code1 != generateHash(ref temp, 0) && _Code1 != generateHash(ref temp2, -1) && _Code1 != generateHash(ref temp2, 1)))
			{//begin validity
				//Code digits failed.
                debugout = debugout + "code1 failed" + Environment.NewLine;
                // Only the trace for the stored date (temp) is reported; the traces for the
                // one-day offsets collect in temp2 and are discarded.
                debugout = debugout + temp;
                debugout = debugout + _Code1.ToString() + Environment.NewLine;
				_valid = false;
				return _valid;
            }//end validity

            // The machine code is compared only when required, although SystemCode is always part
            // of the hash, so editing it already fails the Code1 check.
            if (_SystemCodeRequired && _SystemCode != ActualSystemCode)
			{//begin validity
				_valid = false;
                debugout = debugout + "systemcode failed" + Environment.NewLine;
                debugout = debugout + _SystemCode.ToString() + Environment.NewLine;
                debugout = debugout + ActualSystemCode.ToString() + Environment.NewLine;
                return _valid;
            }//end validity

            // The license stays valid through its whole final day. A Valid_Until of today at 10:00
            // is not earlier than today's midnight, so it passes.
            if (Valid_Until < DateTime.Today)
			{//begin validity
				_valid = false;
                debugout = debugout + "validity failed" + Environment.NewLine;
                debugout = debugout + Valid_Until.ToString() + Environment.NewLine;
                debugout = debugout + DateTime.Today.ToString() + Environment.NewLine;
                return _valid;
            }//end validity

            if (_passwordRequired)
			{//begin validity
                // The same MD5 and first-four-bytes conversion as generateHash, applied here to
                // the salted password.
                MD5 md5Hasher = MD5.Create();
                byte[] hashbytes = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(igart_passwd));
                Int32 passwdHash = BitConverter.ToInt32(hashbytes, 0);
				if (passwdHash != _passwordHash)
				{//begin
					_valid = false;
                    debugout = debugout + "password failed" + Environment.NewLine;
                    // The raw digest is decoded as text for the trace only, so it may contain
                    // unprintable characters.
                    debugout = debugout + Encoding.Default.GetString(hashbytes) + Environment.NewLine;
                    debugout = debugout + passwdHash.ToString() + Environment.NewLine;

                    return _valid;
				}//end
			}//end validity

            // _valid starts false and becomes true if any USB disk reported by WMI Win32_DiskDrive
            // carries the stored ID. One match among several drives is enough.
            if (_IsUSBStick)
            {
                _valid = false;
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                                                                "SELECT * FROM Win32_DiskDrive " +
                                                                "WHERE InterfaceType='USB'");

                foreach (ManagementObject device in searcher.Get())
                {
                    String PNPDeviceId = device["PNPDeviceID"].ToString();

                    // The ID is the text between the last backslash and the last '&'. For example,
                    // "USBSTOR\DISK&VEN_A\ABC123&0" yields "ABC123".
                    int idStart = PNPDeviceId.LastIndexOf("\\") + 1;
                    int idEnd = PNPDeviceId.LastIndexOf("&");

                    if(PNPDeviceId.Substring(idStart,idEnd - idStart) == _USBStickID)
                        _valid = true;
                }

                // No matching drive found, so the check fails with _valid still false.
                if (_valid == false)
                    return _valid;
            }

            // Reached only after every enabled check has passed.
            _valid = true;
			return _valid;

		}//TestLicense


		/// <summary>Calculates a new verification code based on the license information fields. </summary>
		public virtual void GenerateLicense()
		{//Generates license code.

			// Holds the hash trace, which is discarded here.
			string temp = "";
			Random r = new Random((int) DateTime.Now.Ticks & 0xFFFF);
			//Make a delay.
			System.Threading.Thread.Sleep(20);
			// Code2 must be set before generateHash runs because the hash includes it. This way,
			// two licenses with identical fields still get different Code1 values. Both fields are
			// written directly, so their setters do not clear _valid.
			_Code2 = r.Next();
			//Calculate hash out of other fields.
			_Code1 = generateHash(ref temp);
		}

		/// <summary> Describes the device on a definite listbox. </summary>
		/// <param name = "details">Target listbox.</param>
		public virtual void DetailsOutput(ListBox details)
		{
			// The list is cleared here, so overrides call this base method first and then append
			// their own lines.
			details.Items.Clear();

            details.Items.Add("Username:");
            details.Items.Add("  " + this.Username);

			details.Items.Add("Valid until:");
            // "D" is the long date pattern of the current culture.
            details.Items.Add("  " + this.Valid_Until.ToString("D"));
            
        }
        #endregion
        #region Private instance methods

        /// <summary>Calculates hash value out of the license information fields.Daylevel can be used
        /// to generate speard values of hash for date before/after real license.</summary>
        protected virtual int generateHash(ref string debugout, double dayoffset = 0)
		{//Calculates hash.
			MD5 md5Hasher = MD5.Create();

            // Builds text such as "123X5X9X3X<year>X0X" for Code2 123, Version 5, date the 9th of
            // March and SystemCode 0. Every value ends with an "X" separator.
            string hashstr = "";
            hashstr = hashstr + _Code2.ToString() + "X";
            hashstr = hashstr + _Version.ToString() + "X";

            // AddDays handles month and year changes, so an offset of -1 from the 1st gives the
            // last day of the previous month.
            DateTime drtt = _Valid_until.AddDays(dayoffset);
            int drtt2 = drtt.Day;
            int drtt3 = drtt.Month;
            int drtt4 = drtt.Year;

            hashstr = hashstr + drtt2.ToString() + "X" + drtt3.ToString() + "X" + drtt4.ToString() + "X";
			
            hashstr = hashstr + _SystemCode.ToString() + "X";

            // The trace shows only the date and code part; later additions and the salt are not
            // included.
            debugout = debugout + hashstr + Environment.NewLine;

            //Version4:
            if (_Version > 4)
            {
                // Two-letter markers stand for the boolean fields, so toggling a flag changes the
                // hash. A null username adds nothing to the string.
                if (_SystemCodeRequired)
                    hashstr = hashstr + "zg";
                else
                    hashstr = hashstr + "px";
                hashstr = hashstr + _username + "X";

                hashstr = hashstr + _Created_By + "X";

                if (_IsUSBStick)
                    hashstr = hashstr + "wb";
                else
                    hashstr = hashstr + "df";

                hashstr = hashstr + _USBStickID + "x";
            }

            // The salt is appended last, so the license cannot be rebuilt from the visible fields
            // alone.
            hashstr = hashstr + "<LICENSE_SALT>";

			byte[] hashbytes = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(hashstr));

			// The first four digest bytes become the result, which can be negative. Code1 must
			// match this exact value.
			Int32 hash = BitConverter.ToInt32(hashbytes, 0);

            debugout = debugout + Encoding.Default.GetString(hashbytes) + Environment.NewLine;

            debugout = debugout + hash.ToString() + Environment.NewLine;
            return hash;
        }
        #endregion

        #region Events

        /// <summary>Update DisplayName changed issue in GUIs.</summary>
        protected void OnDisplayPropertyChanged()
		{
			// Raises the event only when at least one handler is attached.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs("DisplayName"));
			}
        }
		/// <summary>Allow updates of properties</summary>
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

        /// <summary>Provides string describing the TreeNode.</summary>
        /// <returns>Name of leaf displayed in tree element.</returns>
        public override String ToString()
		{
            // Used as the label of the tree node. It returns null if Name was never set.
            return _Name;
		}

	}//LicenseCode


	/// <summary>Extended License Description - contains also vendor infos, device and file access level, etc. .</summary>
	public class DeviceLicenseCode : LicenseCode
	{

		#region Additional fields for extended license file to provide
		/// <summary>
		/// XmlSerializer skips private fields anyway. The attribute applies only to _VendorName,
		/// and the values are written through the public properties.
		/// </summary>
		[XmlIgnore]
        private String _VendorName = "";
		private uint _DeviceID;
		/// <summary>
		/// By default the license covers every device and the lowest access level, which
		/// DetailsOutput shows as "Viewer".
		/// </summary>
		private bool _all_devices = true;
		private byte _AccessLevel = 1;
		//Value with which data-file access is verified.
		private uint _AccessCode = 602569746;
        /// <summary>
        /// When true, DetailsOutput shows "All Vendors" instead of VendorName.
        /// </summary>
        private bool _AllVendorNames = false;
        #endregion
        #region Properties
        /// <summary>
        /// Returns the vendor of the scope the license is entered for.
        /// </summary>
        public String VendorName
        {
            get
            {
                return _VendorName;
            }
            set
            {
                _VendorName = value;
                _valid = false;
            }
        }
		
        /// <summary>
        /// Returns the device on which the LicenseCode is effective.
        /// </summary>
        public uint DeviceID
		{
			set
			{
				_DeviceID = value;
				_valid = false;
			}
			get
			{
				return _DeviceID;
			}
		}

		/// <summary>
		/// Licence allows usage of all devices
		/// </summary>
		public bool all_devices
		{
			set
			{
				_all_devices = value;
				_valid = false;
			}
			get
			{
				return _all_devices;
			}
        }

        /// <summary>
		/// Access level {1 Viewer - 2 User - 3 Professional - 4 Developer}
		/// </summary>
		public byte AccessLevel
		{
			set
			{
				_AccessLevel = value;
				_valid = false;
			}
			get
			{
				return _AccessLevel;
			}
		}
        
		/// <summary>
		/// Verification code describing right to perform defined access.
		/// </summary>
		public uint AccessCode
		{
			set
			{
				_AccessCode = value;
				_valid = false;
			}
			get
			{
				return _AccessCode;
			}
		}

        /// <summary>
        /// This license is valid for all vendors
        /// </summary>
        public bool AllVendorNames
        {
            set
            {
                _AllVendorNames = value;
                _valid = false;
            }
            get
            {
                return _AllVendorNames;
            }
        }
        #endregion
        #region protected instance methods
        //Routine to calculate license hash.
        /// <summary>Calculates the hash value used for verification of license infos (as tampered infos cannot produce the same hash value).</summary>
        protected override int generateHash(ref string debugout, double dayoffset = 0)
        {
            // Runs a second MD5 pass: the base hash, written as text, comes first, followed by the
            // device fields. A change to either a base or a device field therefore changes the
            // final Code1.
            MD5 md5Hasher = MD5.Create();
            //Basic license code;
            int basehash = base.generateHash(ref debugout, dayoffset);

            string temp;
            // For example, a base hash of -42 starts the text as "-42X". Booleans appear as "True"
            // or "False".
            temp = basehash.ToString() + "X";
			//Fields to hash:
			temp = temp + _VendorName.ToString() + "X";
			temp = temp + _DeviceID.ToString() + "X";
			temp = temp + _all_devices.ToString() + "X";
			temp = temp + _AccessLevel.ToString() + "X";
			temp = temp + _AccessCode.ToString() + "X";

            // The vendor marker is added only for Version above 4, which matches the version rule
            // in the base hash.
            if (Version > 4)
            {
                if (_AllVendorNames)
                    temp = temp + "bs";
                else
                    temp = temp + "uw";
            }

            // As in the base class, the trace stops before the salt.
            debugout = debugout + temp + Environment.NewLine;

            //Additional parameters to stirr up license code.
            temp = temp + "<DEVICE_LICENSE_SALT>";

            byte[] hashbytes = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(temp));

            // The Int32 from the first four digest bytes replaces the base hash as the value
            // compared with Code1.
            Int32 hash = BitConverter.ToInt32(hashbytes, 0);

            debugout = debugout + Encoding.Default.GetString(hashbytes) + Environment.NewLine;

            debugout = debugout + hash.ToString() + Environment.NewLine;

            return hash;
        }
		#endregion

		#region Public methods
		/// <summary>Constructor</summary>
		public DeviceLicenseCode() : base()
		{ }

		/// <summary>Describes the device semantically in a defined listbox.</summary>
		/// <param name = "details">Listbox that should contain the description.</param>
		public override void DetailsOutput(ListBox details)
		{//Receive output destination.
			//Begin by calling Base-function.
			base.DetailsOutput(details);

            details.Items.Add("Vendor:");
            // When the all-vendors flag is set, the stored vendor name is not shown. The same rule
            // applies to the device ID below.
            if (_AllVendorNames == true)
                details.Items.Add("  All Vendors");
            else
                details.Items.Add("  " + _VendorName);

			details.Items.Add("Device ID:");
            if (_all_devices == true)
                details.Items.Add("  All Devices");
            else
                details.Items.Add("  " + _DeviceID.ToString());

			details.Items.Add("Access-Level:");
			// Levels outside 1 to 4 print the header with no value line.
			if (_AccessLevel == 1)
                details.Items.Add("  Viewer");
			if (_AccessLevel == 2)
                details.Items.Add("  User");
			if (_AccessLevel == 3)
                details.Items.Add("  Professional");
			if (_AccessLevel == 4)
                details.Items.Add("  Developer");

        }
        #endregion
    }
    
	/// <summary>
	/// License for a plugin: its hash adds the plugin name and details to the base hash in a second
	/// MD5 pass. It keeps the base DetailsOutput, so the list shows only username and expiry.
	/// </summary>
	public class PluginLicenseCode : LicenseCode
	{
        #region Additional fields for extended license file to provide
        /// <summary>
        /// The attribute covers only _pluginLicenseDetails. Both values are written through their
        /// public properties.
        /// </summary>
        [XmlIgnore]
        private String _pluginLicenseDetails = "";
        private String _pluginName = "";
        #endregion
        #region Properties
        /// <summary>
        /// PluginLicenseCode, license details of the plugin
        /// </summary>
        public String pluginLicenseDetails
        {
            get
            {
                return _pluginLicenseDetails;
            }
            set
            {
                _pluginLicenseDetails = value;
                _valid = false;
            }
        }

        /// <summary>
        /// PluginLicenseCode, name of the licensed plugin
        /// </summary>
        public String pluginName
        {
            get
            {
                return _pluginName;
            }
            set
            {
                _pluginName = value;
                _valid = false;
            }
        }
        #endregion
        #region protected instance methods
        //Routine to calculate license hash.
        /// <summary>Calculates the hash value used for verification of license infos (as tampered infos cannot produce the same hash value).</summary>
        protected override int generateHash(ref string debugout, double dayoffset = 0)
        {
            MD5 md5Hasher = MD5.Create();
            //Basic license code;
            int basehash = base.generateHash(ref debugout, dayoffset);

            string temp;
            // Base hash text first, then details and name, each ending with "X". For example, a
            // base hash of 7 with details "D" and name "P" gives "7XDXPX" before the salt.
            temp = basehash.ToString() + "X";
            //Fields to hash:
            temp = temp + _pluginLicenseDetails.ToString() + "X";
            temp = temp + _pluginName.ToString() + "X";
            
            debugout = debugout + temp + Environment.NewLine;

            //Additional parameters to stirr up license code.
            temp = temp + "<PLUGIN_LICENSE_SALT>";

            byte[] hashbytes = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(temp));

            // The first four bytes of this second digest form the value compared with Code1.
            Int32 hash = BitConverter.ToInt32(hashbytes, 0);

            debugout = debugout + Encoding.Default.GetString(hashbytes) + Environment.NewLine;

            debugout = debugout + hash.ToString() + Environment.NewLine;

            return hash;
        }
        #endregion
        #region public methods
        /// <summary>Constructor</summary>
        public PluginLicenseCode() : base()
        { }
        #endregion
    }
}
