using System;
using System.Windows.Forms;

#region TALTEDEX.Interface Exceptions

namespace TALTEDEX.Interface {
    /// <summary>
    /// Message text is carried in Text, not in Exception.Message, which the constructors here never
    /// set. The parameterless constructor always puts a generic message in this base field.
    /// </summary>
    public class ParameterException : Exception {
        public string Text;
        public ParameterException() {
            Text = "There is an unknown Parameter Exception";
        }
    }

    class ParameterNotExistException : ParameterException {
        /// <summary>
        /// This field hides ParameterException.Text. The constructor writes both, so reading Text
        /// through a ParameterException reference yields this message as well.
        /// </summary>
        public string Text;
        public ParameterNotExistException(ushort ParaID) {
            base.Text = Text = "There is no Parameter with ParaID=" + ParaID.ToString();
        }
    }

    class SubIdNotExistException : ParameterException {
        /// <summary>
        /// Hides the base Text as well. The constructor writes both, so a ParameterException
        /// reference sees the SubID message too.
        /// </summary>
        public string Text;
        public SubIdNotExistException(ushort ParaID, ushort SubID) {
            base.Text = Text = "There is no SubID with index=" + SubID.ToString() +
                   " on Parameter with ID=" + ParaID.ToString();
        }
    }

    class ParameterWrongDatatypeException : ParameterException {
        /// <summary>
        /// Hides the base Text as well. The constructor writes both, so a ParameterException
        /// reference sees the data-type message too.
        /// </summary>
        public string Text;
        public ParameterWrongDatatypeException(ushort ParaID) {
            base.Text = Text = "The Parameter with ID=" + ParaID.ToString() +
                   " is of wrong Data Type";
        }
    }

    public class ParameterBelowLimit : ParameterException {
	    /// <summary>
	    /// Declares no own Text, so this message lands in the base field. Limit and value arrive as
	    /// strings, already formatted by the caller.
	    /// </summary>
	    public ParameterBelowLimit(string Limit, string val) {
            Text = "The value " + val + " is below the limit of " + Limit + " .";
		}
    }

    public class ParameterAboveLimit : ParameterException {
	    /// <summary>
	    /// Like ParameterBelowLimit, this writes the base Text and takes preformatted strings.
	    /// </summary>
	    public ParameterAboveLimit(string Limit, string val) {
            Text = "The value " + val + " is above the limit of " + Limit + " .";
		}
    }
}

#endregion
#region TALTEDEX.Interface Eröffnete Events

namespace TALTEDEX.Interface {
    /// <summary>
    /// Eventargument für alle Änderungen an existierenden Parametern.
    /// </summary>
    public class ParameterEventArg:EventArgs {
        
        private Parameter para;

        public Parameter Parameter {
            get {
                return para;
            }
        }

        public ParameterEventArg(Parameter p) {
            para = p;
        }
    }

    /// <summary>
    /// Fortschrittseventargument für einen Parameterlesen-Fortschritt.
    /// </summary>
    public class ParameterInfoLesenProgressEventArg : EventArgs {

        public Int32 Value;
        public Int32 Maximum;
        public string Info;
        public bool Quit;

        public ParameterInfoLesenProgressEventArg() {
            // Starts Info as empty rather than null, so handlers can read it before any text is
            // assigned.
            Info = string.Empty;
        }
    }

    /// <summary>
    /// Eventargument für das Ende einer Parametertransfer.
    /// </summary>
    public class ParameterTransferAbgeschlossenEventArg : EventArgs {
        public ParameterTransferAbgeschlossenEventArg() 
            : base() {
        }
    }

    /// <summary>
    /// Fortschrittseventargument für die Gerätesuche.
    /// </summary>
    public class DeviceSearchProgress : EventArgs {

        /// <summary>
        /// Value and Maximum stay 0 until the sender sets them, so a handler computing Value /
        /// Maximum must handle Maximum == 0.
        /// </summary>
        public Int32 Value;
        public Int32 Maximum;
        public Byte DeviceAdr;
        public string DeviceIdentifikation;

        public DeviceSearchProgress() {
        }
    }

    /// <summary>
    /// Eventargum für den Transfer von Device Objekten.
    /// </summary>
    public class DeviceEventArg:EventArgs {

        private Device _Device;

        public Device Device {
            get {
                return _Device;
            }
        }

        public DeviceEventArg(Device dev) {
            _Device = dev;
        }
    }
    
    /// <summary>
    /// Eventargument für vom Device getriggerte Änderungen eines speziellen Parameters.
    /// </summary>
    public class ParameterValueChangedEventArg:EventArgs { 

        private object _newParameterValue;
        private ushort _subid;

        public object newParameterValue {
            get {
                return _newParameterValue;
            }
        }

        public ushort SubID {
            get {
                return _subid;
            }
        }

        /// <summary>
        /// Takes SubID first and the value second, the reverse of the order the fields are assigned
        /// in.
        /// </summary>
        public ParameterValueChangedEventArg(ushort SubID, object val) {
            _newParameterValue = val;
            _subid = SubID;
        }
    }
#endregion
}
