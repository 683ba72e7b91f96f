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
		static void Main()
		{
			int result = NUnit.ConsoleRunner.Runner.Main(new string[] { Assembly.GetExecutingAssembly().Location, "-nologo", "-domain:None", "-nothread", "-noresult", "-labels" });
			// The runner's remoting listener thread can stay blocked in Accept after the run, and
			// then a plain return would wait for it forever: exit without waiting.
			Environment.Exit(result);
		}
	}
}
