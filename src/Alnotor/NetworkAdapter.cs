/*
 * Lists the local machine's network adapters through the WMI class
 * Win32_NetworkAdapterConfiguration, keeping each one's description and first IP address.
 * GetNetworkAdapters can skip adapters without an IP and returns an empty array on any failure;
 * GetAdapterIp and DefaultIP build on its result.
 */
using System;
using System.Management;
using Microsoft.Win32;
using System.Collections;

namespace Alnotor
{
	public class NetworkAdapter
	{
		static string queryArea = "Win32_NetworkAdapterConfiguration";
		
		public NetworkAdapter()
		{
		}

		public NetworkAdapter(string description, string iPAddress)
		{
			this.description = description;
			this.iPAddress = iPAddress;
		}

		public NetworkAdapter(ManagementBaseObject instance)
		{
			this.description = instance.Properties["Description"].Value.ToString().Trim();
			// Only the first entry of the IPAddress array is kept; a null array gives an empty
			// string, which the onlyWithIp filter then drops.
			this.iPAddress = (instance.Properties["IPAddress"].Value != null
				? (instance.Properties["IPAddress"].Value as string[])[0] : string.Empty);
		}
		string description;
		public string Description
		{
			get { return description; }
			set { description = value; }
		}
		string iPAddress;
		public string IPAddress
		{
			get { return iPAddress; }
			set { iPAddress = value; }
		}
		public override string ToString()
		{
			return IPAddress;
		}
		internal static NetworkAdapter[] GetNetworkAdapters(bool onlyWithIp)
		{
			try
			{
				string machineName = System.Environment.MachineName;
				// Builds a path such as \\MACHINE\root\cimv2, so the local namespace is reached by
				// machine name.
				string serverName = "\\\\" + machineName + "\\root\\cimv2";

				ManagementClass client = new ManagementClass(serverName + ":" + queryArea);
				client.Get();
			
				ManagementObjectCollection items = client.GetInstances();
				if (items == null)
				{
					return new NetworkAdapter[]{};
				}

				ArrayList list = new ArrayList();
				foreach (ManagementObject adapter in items)
				{
					NetworkAdapter nItem = new NetworkAdapter(adapter);
					if (onlyWithIp)
					{
						if (nItem.IPAddress == null || nItem.IPAddress.Length == 0) continue;
					}
					list.Add(nItem);
				}
				return list.ToArray(typeof(NetworkAdapter)) as NetworkAdapter[];
			}
			catch
			{
				return new NetworkAdapter[]{};
			}
		}
		
		internal static string GetAdapterIp(string adapterName)
		{
			NetworkAdapter[] items = GetNetworkAdapters(true);
			foreach(NetworkAdapter item in items)
			{
				// Exact, case-sensitive match on the trimmed description; returns null when no
				// adapter matches.
				if (item.Description == adapterName)
					return item.IPAddress;
			}

			return null;
		}

		public static string DefaultIP
		{
			get
			{
				NetworkAdapter[] items = GetNetworkAdapters(true);
				// Empty string when no adapter has an IP; otherwise the first one in WMI
				// enumeration order.
				if (items.Length == 0) return "";
				return items[0].IPAddress;
			}
		}
	}
}
