using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TALTEDEX.Interface
{
	/// <summary>
	/// The transport of one device: reads and writes its parameters and memory.
	/// Implemented by every parameter interface (TCP, serial, USB, UDP, CAN, file, offline).
	/// </summary>
	public interface iParaInterface
	{
		event EventHandler DeviceRemoved;
		event EventHandler ParameterRead;
		event EventHandler ParameterWritten;
		string Address { get; }
		string DeviceName { get; }
		string[] ReadFromDevice(Parameter p);
		string ReadFromDevice(Parameter p, UInt16 SubID);
		bool WriteToDevice(Parameter p, string[] values);
		bool WriteToDevice(Parameter p, UInt16 SubID, string value);
		bool WriteToDevice<T>(Parameter p, T[] values);
		bool WriteToDevice<T>(Parameter p, UInt16 SubID, T value);
		T ReadFromDevice<T>(Parameter p, UInt16 SubID);
		T[] ReadFromDevice<T>(Parameter p);
		bool ReadFromDeviceBurst(List<Parameter> list);
		bool ReadParameterListBurst(ref Dictionary<ushort, Parameter> list, UInt32 ParameterCount, UInt16 actual_access_level);
		bool ReadScopeMemoryBurst(ref List<byte> ScopeBuffer, ref ProgressBar progress, ref Label TimeLabel);
		bool ReadMemoryFromDeviceBurst(List<MemoryArea> list);
		bool ReadFromDeviceBackground(Parameter p);
	}

	/// <summary>
	/// This Exception is used when a Parameterinterface Error Occures
	/// </summary>
	public class ParaInterfaceException : Exception
	{
		/// <summary>
		/// Holds the message text; the base Exception message is never set by these constructors.
		/// </summary>
		public string Text;

		internal Device _device;

		public ParaInterfaceException()
		{
			this.Text = "Unknown Interface Error";
			this._device = null;
		}

		public ParaInterfaceException(Device Device)
		{
			this.Text = "Unknown Interface Error";
			this._device = Device;
		}

		public ParaInterfaceException(Device Device, string Message)
		{
			this.Text = "Parameterinterface Error: " + Message;
			this._device = Device;
		}

		/// <summary>
		/// The device at which the Exception Occured
		/// </summary>
		public Device device
		{
			get { return _device; }
		}
	}

	/// <summary>
	/// This Exception is used when a Parameterinterface Timeout Error Occures
	/// </summary>
	public class ParaInterfaceTimeoutException : ParaInterfaceException
	{
		public ParaInterfaceTimeoutException(Device Device)
			: base()
		{
			// Device and text are set after the base constructor so they replace its default
			// values.
			this._device = Device;
			this.Text = "The Connection to Device is timed out";
		}
	}

	/// <summary>
	/// This Exception is used when a Parameterinterface Parameter-Transfer  Error Occures
	/// </summary>
	internal class ParameterTransferException : ParaInterfaceException
	{
		/// <summary>
		/// The Parameter ID that failed
		/// </summary>
		public UInt16 ParaID;
		/// <summary>
		///  The Sub ID that failed
		/// </summary>
		public UInt16 SubID;

		public ParameterTransferException(Device Device, UInt16 PID, UInt16 SID, string text)
			: base()
		{
			this.ParaID = PID;
			this.SubID = SID;
			this._device = Device;
			// Both IDs are embedded in the text so a caught exception identifies the failing
			// value.
			this.Text = "An error occured while Transfering Parameter ID: " + ParaID.ToString() + " SubID: " + SubID.ToString() + ": " + text;
		}
	}

	/// <summary>
	/// This Exception is used when a Parameterinterface Memory-Transfer Error Occures
	/// </summary>
	internal class MemoryTransferException : ParaInterfaceException
	{
		public MemoryTransferException(Device Device, string text)
			: base()
		{
			this._device = Device;
			this.Text = "An error occured in Memory Transfer: " + text;
		}
	}

	/// <summary>
	/// This Interface is used when the User doesn't want a device
	/// but needs a dummy
	/// </summary>
	internal class OfflineParaInterface : iParaInterface
	{
		/// <summary>
		/// This Event is raised when the Device has been removed,
		/// this can happen when the Connection to the device
		/// has been lost
		/// </summary>
		public event EventHandler DeviceRemoved;

		/// <summary>
		/// This Event is raised when the value of any Parameter of the device has changed
		/// </summary>
		public event EventHandler ParameterRead;

		/// <summary>
		/// This Event is raised when any Parameter that is written including Subvalues
		/// </summary>
		public event EventHandler ParameterWritten;

		/// <summary>
		/// The address of the associated device
		/// </summary>
		public string Address
		{
			// Fixed text stands in for a real address so callers can display it without special
			// cases.
			get { return "Offline"; }
		}

		/// <summary>
		/// The Name of the associated device
		/// </summary>
		public string DeviceName
		{
			get { return "Offline"; }
		}

		public string[] ReadFromDevice(Parameter p)
		{
			// Returns the values already held by the parameter, so reads echo what was last
			// stored.
			return p.Values;
		}

		public string ReadFromDevice(Parameter p, UInt16 SubID)
		{
			// Second argument is passed as 0 unchanged.
			return p.Value(SubID, 0);
		}

		public bool WriteToDevice(Parameter p, string[] values)
		{
			return true;
		}

		public bool WriteToDevice(Parameter p, UInt16 SubID, string value)
		{
			return true;
		}

		public bool WriteToDevice<T>(Parameter p, T[] values)
		{
			return true;
		}

		public bool WriteToDevice<T>(Parameter p, UInt16 SubID, T value)
		{
			return true;
		}

		public T ReadFromDevice<T>(Parameter p, UInt16 SubID)
		{
			// The cast throws if the stored object is not of type T; an invalid SubID throws as
			// well.
			return (T)p.Data[SubID];
		}

		public T[] ReadFromDevice<T>(Parameter p)
		{
			// Callers must handle a null result from this overload.
			return null;
		}

		public bool ReadFromDeviceBurst(List<Parameter> list)
		{
			// False tells the caller that burst reads are not available, so it must read values
			// one at a time.
			return false;
		}

		public bool ReadParameterListBurst(ref System.Collections.Generic.Dictionary<ushort, Parameter> list, UInt32 ParameterCount, UInt16 actual_access_level)
		{
			return false;
		}

		public bool ReadScopeMemoryBurst(ref System.Collections.Generic.List<byte> ScopeBuffer, ref ProgressBar progress, ref Label TimeLabel)
		{
			return false;
		}

		public bool ReadMemoryFromDeviceBurst(System.Collections.Generic.List<MemoryArea> list)
		{
			return false;
		}

		public bool ReadFromDeviceBackground(Parameter p)
		{
			return false;
		}
	}
}
