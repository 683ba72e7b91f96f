using System;
using System.Reflection;

namespace Server.Config.Tests
{
	/// <summary>
	/// Runs this assembly's tests in NUnit's console runner, in this process and on this thread,
	/// so that Application.StartupPath is this folder, where the program's files are.
	/// </summary>
	static class Program
	{
		[STAThread]
		static int Main()
		{
			return NUnit.ConsoleRunner.Runner.Main(new string[] { Assembly.GetExecutingAssembly().Location, "-nologo", "-domain:None", "-nothread", "-noresult", "-labels" });
		}
	}
}
