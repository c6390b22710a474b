using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Threading;
using TALTEDEX.Interface.Forms;

namespace TALTEDEX.Interface
{
	/// <summary>
	/// A Parametergroup is an Object which contains a list of Parameters
	/// eg. all Parameters for the Analog Ouptput
	/// </summary>
	public class Group
	{
		/// <summary>
		/// The Id of this Group
		/// </summary>
		public ushort GroupID;

		/// <summary>
		/// The Id of a possible super group
		/// If the Group has no super group, it is 0
		/// </summary>
		public ushort ParentGroupID;

		/// <summary>
		/// The Name of the Group
		/// </summary>
		public string Name;

		/// <summary>
		/// The list containing the Parameters
		/// </summary>
		internal Dictionary<ushort, Parameter> ParaList;

		/// <summary>
		/// The device to which the Group belongs to
		/// </summary>
		internal Device Dev;

		/// <summary>
		/// The List containing all Parameters
		/// </summary>
		[XmlIgnore]
		public Dictionary<ushort, Parameter> Parameters
		{
			get
			{
				return ParaList;
			}
		}

		/// <summary>
		/// The device to which the Group belongs to
		/// </summary>
		[XmlIgnore]
		public Device Device
		{
			get
			{
				return Dev;
			}
			set
			{
				Dev = value;
			}
		}

		/// <summary>
		/// Infomation about this Group
		/// </summary>
		[XmlIgnore]
		public string Details
		{
			get
			{
				string text;
				// Throws if Dev is null, as it is after the parameterless constructor.
				text = Dev.Description + Environment.NewLine;
				text += "[" + GroupID.ToString() + "] " + Name + Environment.NewLine;
				text += "contains " + ParaList.Count.ToString() + " Parameters";
				return text;
			}
		}

		private object TagObject;

		/// <summary>
		/// You can store custom Object in the Group
		/// </summary>
		[XmlIgnore]
		public object Tag
		{
			get
			{
				return TagObject;
			}
			set
			{
				TagObject = value;
			}
		}

		/// <summary>
		/// Occurs when all values inside the Group is read from Device
		/// </summary>
		public event EventHandler ReadGroupParameterDone;

		/// <summary>
		/// Starts a Thread which calles the Parameter.ReadFromDevice() function on
		/// every Parameter in the Group
		/// </summary>
		public void ReadAllParameterValues(bool show, bool thread)
		{
			// When thread is true the call returns at once and completion is signalled only by
			// ReadGroupParameterDone.
			if (thread == true)
			{
				System.Threading.Thread th = new System.Threading.Thread(this._ReadGroupParameterJob);
				th.Name = "Read Group Parameter Job";
				th.Start(show);
			}
			else this._ReadGroupParameterJob(show);
		}

		/// <summary>
		/// Internal thread function, do not use
		/// </summary>
		private void _ReadGroupParameterJob(object parameter)
		{
			// Unboxed because Thread.Start passes the argument as object; a non-bool argument
			// throws here.
			bool show = (bool)parameter;
			// The box is created even when show is false so the same code path serves both cases;
			// it is always disposed below.
			InfoBox infobox = new InfoBox("Reading parameter values", this.Device.Description, String.Empty, String.Empty, InfoBox.InfoBoxButtons.NONE, InfoBox.InfoBoxIcons.NORMAL_PROGRESS);
			infobox.ProgressMinValue = 0;
			// The progress range matches the parameter count, so the bar reaches its maximum after
			// the last parameter.
			infobox.ProgressMaxValue = this.ParaList.Count;
			if (show)
			{
				infobox.Show();
			}
			int i = 0;
			ParameterInfoLesenProgressEventArg args = new ParameterInfoLesenProgressEventArg();
			args.Maximum = ParaList.Count;
			try
			{
				foreach (Parameter p in this.ParaList.Values)
				{
					// Parameters are read one after another; an exception here ends the job without
					// raising the done event, but the box is still hidden and disposed.
					p.ReadFromDevice();
					// args.Value lags one behind the box's progress value because of the
					// post-increment.
					if (show) { args.Value = i++; }
					if (show) { infobox.ProgressValue = i; infobox.Update(); }
					// Yields the rest of the time slice to other ready threads between reads.
					System.Threading.Thread.Sleep(0);
				}
			}
			finally
			{
				if (show) { infobox.Hide(); }
				infobox.Dispose();
			}
			// Raised on whichever thread ran the job, which is a worker thread when thread is
			// true.
			if (this.ReadGroupParameterDone != null)
				this.ReadGroupParameterDone.Invoke(this, new EventArgs());
		}

		/// <summary>
		/// Creates a Parametergroup
		/// </summary>
		public Group()
		{
			// The parameterless constructor leaves Dev null; Device must be set before reading or
			// using Details.
			this.ParaList = new Dictionary<UInt16, Parameter>();
		}

		/// <summary>
		/// Creates a Parametergroup
		/// </summary>
		/// <param name="dev">The Device to which the Group belongs to</param>
		/// <param name="GroupID">The ID of the Group</param>
		/// <param name="Name">The Descriptive Name</param>
		public Group(Device dev, ushort GroupID, string Name)
		{
			this.ParaList = new Dictionary<UInt16, Parameter>();
			this.GroupID = GroupID;
			this.Name = Name;
			this.Dev = dev;
		}
	}
}
