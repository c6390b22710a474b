using System;
using System.Windows.Forms;
using log4net.Config;

namespace TALTEDEX.Lab
{
	static class Program
	{
		/// <summary>
		/// Starts the Lab with the log4net configuration from the App.config.
		/// </summary>
		[STAThread]
		static void Main()
		{
			XmlConfigurator.Configure();
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new Lab());
		}
	}
}
