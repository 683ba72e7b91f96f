/*
 * Drives ConfigForm through its controls. It checks the status label, the button states and the
 * address link against services.txt and the service config, both written beside the program. SetUp
 * deletes both files, so each test starts with no service and no port setting, and TearDown
 * disposes the form. Clicks go through PerformClick, or by reflection into protected OnLinkClicked
 * and OnClick where no public click exists, and private fields are read by reflection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Alnotor;
using Alnotor.MobileSMARTS.Server;
using NUnit.Framework;

namespace Server.Config.Tests
{
	/// <summary>
	/// The window's jobs through the real ConfigForm, with the service stand-in's services.txt and
	/// the service config written beside the program, as a user's machine has them.
	/// </summary>
	[TestFixture]
	public class ConfigFormTests
	{
		internal static readonly string ServicesFile = Path.Combine(Application.StartupPath, "services.txt");
		/// <summary>
		/// Built from ConfigForm's namespace, so the name matches the file ParamsForm opens.
		/// </summary>
		internal static readonly string ServiceConfigFile = Path.Combine(Application.StartupPath, typeof(ConfigForm).Namespace + ".exe.config");
		ConfigForm form;

		internal static void WritePort(string port)
		{
			// Replaces the whole file with a minimal config holding only the serverPort entry.
			File.WriteAllText(ServiceConfigFile, "<configuration><appSettings><add key=\"serverPort\" value=\"" + port + "\"/></appSettings></configuration>");
		}

		static void InstallService(string status)
		{
			// Writes one name=Status line. Replacing the file leaves the default service as the
			// only one installed.
			File.WriteAllText(ServicesFile, ConfigForm.DefaultServiceName + "=" + status + "\n");
		}

		[SetUp]
		public void SetUp()
		{
			// File.Delete does nothing when the file is absent, so this also works before the
			// first test has written anything.
			File.Delete(ServicesFile);
			File.Delete(ServiceConfigFile);
		}

		[TearDown]
		public void TearDown()
		{
			if (form != null) form.Dispose();
			form = null;
		}

		void Open()
		{
			form = new ConfigForm();
			form.Show();
		}

		void AssertState(string status, bool start, bool stop, bool restart)
		{
			Assert.AreEqual(status, form.Controls["statusLabel"].Text);
			Assert.AreEqual(start, form.Controls["startButton"].Enabled, "startButton");
			Assert.AreEqual(stop, form.Controls["stopButton"].Enabled, "stopButton");
			Assert.AreEqual(restart, form.Controls["restartButton"].Enabled, "restartButton");
		}

		void AssertInstalled(string status)
		{
			// Trim drops the trailing newline left by InstallService or by File.WriteAllLines.
			Assert.AreEqual(ConfigForm.DefaultServiceName + "=" + status, File.ReadAllText(ServicesFile).Trim());
		}

		object Field(string name)
		{
			// Only non-public instance fields are looked up. A renamed field makes GetField return
			// null, and the test fails on GetValue.
			return typeof(ConfigForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		[Test]
		public void StartShowsTitleTrayAndStoppedServiceOnDefaultPort()
		{
			InstallService("Stopped");
			Open();
			StringAssert.StartsWith("Конфигурация сервера ", form.Text);
			Assert.AreEqual(form.Text, form.Controls["headLabel"].Text);
			NotifyIcon tray = (NotifyIcon)Field("notifyIcon1");
			Assert.IsTrue(tray.Visible);
			Assert.IsNotNull(tray.Icon);
			AssertState("Выключен", true, false, false);
			Assert.IsTrue(form.Controls["optbutton"].Enabled);
			// With no config file there is no serverPort, so the link carries the 8000 default.
			Assert.AreEqual("http://" + NetworkAdapter.DefaultIP + ":8000/DataStorage.asmx", form.Controls["linkServerInfo"].Text);
		}

		[Test]
		public void MissingServiceDisablesEverything()
		{
			Open();
			// With no services.txt, no service is listed, so every button is off.
			AssertState("Не найден", false, false, false);
			Assert.IsFalse(form.Controls["optbutton"].Enabled);
			Assert.AreEqual("неизвестно", form.Controls["linkServerInfo"].Text);
		}

		[Test]
		public void RunningServiceShowsAddressWithConfiguredPort()
		{
			WritePort("8123");
			InstallService("Running");
			Open();
			AssertState("Включен", false, true, true);
			Assert.AreEqual("http://" + NetworkAdapter.DefaultIP + ":8123/DataStorage.asmx", form.Controls["linkServerInfo"].Text);
		}

		[Test]
		public void StartButtonStartsStoppedService()
		{
			InstallService("Stopped");
			Open();
			((Button)form.Controls["startButton"]).PerformClick();
			AssertState("Включен", false, true, true);
			AssertInstalled("Running");
		}

		[Test]
		public void StartButtonStartsServiceThatStoppedAfterTheWindowOpened()
		{
			// The window opens while the service is still stopping; by the click it has stopped.
			InstallService("StopPending");
			Open();
			// Rewrites the file after the window opened. The click can still succeed, because
			// Start checks the status in the file at click time and finds Stopped.
			InstallService("Stopped");
			((Button)form.Controls["startButton"]).PerformClick();
			AssertState("Включен", false, true, true);
			AssertInstalled("Running");
		}

		[Test]
		public void RestartAndStopButtons()
		{
			InstallService("Running");
			Open();
			((Button)form.Controls["restartButton"]).PerformClick();
			AssertState("Включен", false, true, true);
			// The restart leaves the service Running in the file, as it was before the click.
			AssertInstalled("Running");

			((Button)form.Controls["stopButton"]).PerformClick();
			AssertState("Выключен", true, false, false);
			AssertInstalled("Stopped");
		}

		[Test]
		public void LinksHandExplorerTheirAddresses()
		{
			string log = Path.Combine(Application.StartupPath, "explorer.log");
			File.Delete(log);
			// The test reads explorer's output from this file, one line per opened address, in
			// click order.
			Environment.SetEnvironmentVariable("EXPLORER_LOG", log);
			WritePort("8123");
			InstallService("Running");
			Open();
			MethodInfo onLinkClicked = typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance);
			string[] names = { "linkServerInfo", "linknoConnection" };
			for (int clicked = 0; clicked < names.Length; clicked++)
			{
				LinkLabel link = (LinkLabel)form.Controls[names[clicked]];
				// OnLinkClicked is protected, so it is invoked by reflection with the link's first
				// Link, which raises LinkClicked as a real click would. The loop below then waits
				// up to 100 times 100 ms for the log to reach clicked + 1 lines.
				onLinkClicked.Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
				// explorer.exe runs apart from this process: wait for its line.
				for (int i = 0; i < 100 && (!File.Exists(log) || File.ReadAllLines(log).Length <= clicked); i++) Thread.Sleep(100);
			}
			// The first line comes from linkServerInfo and is the server address with the
			// configured port but without the /DataStorage.asmx path. The second line comes from
			// linknoConnection.
			CollectionAssert.AreEqual(new string[] {
				"http://" + NetworkAdapter.DefaultIP + ":8123",
				"http://www.support.example/techsupport/noconnection-wi-fi.htm" }, File.ReadAllLines(log));
		}

		[Test]
		public void TrayClickTogglesWindow()
		{
			Open();
			MethodInfo onClick = typeof(NotifyIcon).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
			// The first tray click hides the shown window, and the second shows it again.
			onClick.Invoke(Field("notifyIcon1"), new object[] { EventArgs.Empty });
			Assert.IsFalse(form.Visible);
			onClick.Invoke(Field("notifyIcon1"), new object[] { EventArgs.Empty });
			Assert.IsTrue(form.Visible);
		}
	}
}
