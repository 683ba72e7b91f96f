using System;
using System.Windows.Forms;

namespace Server.Config
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new Alnotor.MobileSMARTS.Server.ConfigForm());
		}
	}
}
