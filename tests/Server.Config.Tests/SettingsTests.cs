/*
 * Checks ConfigurationFile's reading and writing of appSettings, ParamsForm's loading and saving
 * of serverPort, and NetworkAdapter against this machine's own interfaces. All of these use the
 * same service config file as ConfigFormTests. SetUp deletes that file so every test starts
 * without it, and the tests that need one write it first.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Linq;
using System.Windows.Forms;
using Alnotor;
using Alnotor.MobileSMARTS.Server;
using NUnit.Framework;
using Special.Configuration;

namespace Server.Config.Tests
{
	/// <summary>
	/// The service config (ConfigurationFile), the settings dialog and the network adapters that
	/// the window's address is built from.
	/// </summary>
	[TestFixture]
	public class SettingsTests
	{
		string file = ConfigFormTests.ServiceConfigFile;

		[SetUp]
		public void SetUp()
		{
			File.Delete(file);
		}

		[Test]
		public void MissingFileReadsEmptyAndSaveCreatesIt()
		{
			ConfigurationFile config = new ConfigurationFile(file);
			Assert.AreEqual("", config.AppSettings["serverPort"]);
			config.AppSettings["serverPort"] = "9000";
			config.Save();
			ConfigurationFile saved = new ConfigurationFile(file);
			Assert.AreEqual("9000", saved.AppSettings["serverPort"]);
			// A saved file answers "" for keys it does not hold, just as a missing file does.
			Assert.AreEqual("", saved.AppSettings["otherKey"]);
		}

		[Test]
		public void SaveUpdatesTheEntryAndKeepsTheRest()
		{
			// The extra section and the second key are there to show that Save changes only
			// serverPort.
			File.WriteAllText(file, "<configuration><system.web><compilation debug=\"false\"/></system.web><appSettings><add key=\"serverPort\" value=\"8123\"/><add key=\"logLevel\" value=\"2\"/></appSettings></configuration>");
			ConfigurationFile config = new ConfigurationFile(file);
			config.AppSettings["serverPort"] = "9000";
			config.Save();
			ConfigurationFile saved = new ConfigurationFile(file);
			Assert.AreEqual("9000", saved.AppSettings["serverPort"]);
			Assert.AreEqual("2", saved.AppSettings["logLevel"]);
			// XmlDocument.Save writes the empty element with a space before "/>", so the expected
			// text uses that form.
			StringAssert.Contains("<system.web><compilation debug=\"false\" /></system.web>", File.ReadAllText(file));
		}

		[Test]
		public void SettingsDialogShowsPortAndSaveWritesIt()
		{
			ConfigFormTests.WritePort("8123");
			using (ParamsForm form = new ParamsForm())
			{
				form.Show();
				NumericUpDown port = (NumericUpDown)form.Controls["portUpDown"];
				// 8123 comes from the file rather than the 8000 default.
				Assert.AreEqual(8123, port.Value);
				port.Value = 9000;
				((Button)form.Controls["okButton"]).PerformClick();
				Assert.AreEqual(DialogResult.OK, form.DialogResult);
			}
			Assert.AreEqual("9000", new ConfigurationFile(file).AppSettings["serverPort"]);
		}

		[Test]
		public void SettingsDialogCancelWritesNothing()
		{
			using (ParamsForm form = new ParamsForm())
			{
				form.Show();
				NumericUpDown port = (NumericUpDown)form.Controls["portUpDown"];
				// No file exists, so the dialog falls back to 8000.
				Assert.AreEqual(8000, port.Value);
				port.Value = 9000;
				((Button)form.Controls["cancelButton"]).PerformClick();
				Assert.AreEqual(DialogResult.Cancel, form.DialogResult);
			}
			// The file still does not exist, because Cancel never reaches Save.
			Assert.IsFalse(File.Exists(file));
		}

		[Test]
		public void AdaptersAreThisMachinesInterfacesWithAnAddress()
		{
			NetworkInterface first = null;
			int withoutLoopback = 0;
			foreach (NetworkInterface item in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (item.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
				withoutLoopback++;
				// first is the first non-loopback interface with any unicast address. The test
				// expects it as adapters[0] of GetNetworkAdapters(true).
				if (first == null && item.GetIPProperties().UnicastAddresses.Count > 0) first = item;
			}
			// Assume marks the test inconclusive, not failed, on a machine with no address.
			Assume.That(first, Is.Not.Null, "this machine has no network address");

			// With false, the count is expected to cover every non-loopback interface, including
			// those without an address. With true, every adapter must have one.
			Assert.AreEqual(withoutLoopback, NetworkAdapter.GetNetworkAdapters(false).Length);
			NetworkAdapter[] adapters = NetworkAdapter.GetNetworkAdapters(true);
			foreach (NetworkAdapter adapter in adapters) Assert.IsNotEmpty(adapter.IPAddress);
			Assert.AreEqual(first.Description, adapters[0].Description);
			string firstIp = adapters[0].IPAddress;
			// The first address may be IPv4 or IPv6, so the test only checks that the interface
			// holds it.
			Assert.IsTrue(first.GetIPProperties().UnicastAddresses.Any(address => address.Address.ToString() == firstIp));
			Assert.AreEqual(firstIp, NetworkAdapter.GetAdapterIp(first.Description));
			Assert.IsNull(NetworkAdapter.GetAdapterIp("no such adapter"));
			// DefaultIP is the first adapter's address, which the ConfigForm link tests build
			// their expected URLs from.
			Assert.AreEqual(firstIp, NetworkAdapter.DefaultIP);
		}
	}
}
