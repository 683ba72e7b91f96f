// Stand-in for WMI, which Mono lacks. It serves the one class that NetworkAdapter reads,
// Win32_NetworkAdapterConfiguration, from this machine's network interfaces. Only the members
// that NetworkAdapter calls are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace System.Management
{
	public class ManagementClass
	{
		string className;

		/// <summary>
		/// The class is the part of the path after ':', as in \\machine\root\cimv2:ClassName.
		/// </summary>
		public ManagementClass(string path)
		{
			className = path.Substring(path.IndexOf(':') + 1);
		}

		public void Get()
		{
			if (className != "Win32_NetworkAdapterConfiguration")
				throw new NotSupportedException("Класс WMI " + className + " не поддерживается.");
		}

		/// <summary>
		/// One instance per network interface, the loopback left out as Windows leaves it out.
		/// IPAddress holds the unicast addresses, IPv4 first, or null when there are none.
		/// </summary>
		public ManagementObjectCollection GetInstances()
		{
			Get();
			List<ManagementObject> instances = new List<ManagementObject>();
			foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
				List<string> addresses = new List<string>();
				List<string> others = new List<string>();
				foreach (UnicastIPAddressInformation address in adapter.GetIPProperties().UnicastAddresses)
				{
					(address.Address.AddressFamily == AddressFamily.InterNetwork ? addresses : others).Add(address.Address.ToString());
				}
				addresses.AddRange(others);

				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["Description"] = adapter.Description;
				properties["IPAddress"] = addresses.Count > 0 ? addresses.ToArray() : null;
				instances.Add(new ManagementObject(properties));
			}
			return new ManagementObjectCollection(instances);
		}
	}

	public class ManagementObjectCollection : IEnumerable
	{
		List<ManagementObject> instances;

		internal ManagementObjectCollection(List<ManagementObject> instances)
		{
			this.instances = instances;
		}

		public IEnumerator GetEnumerator()
		{
			return instances.GetEnumerator();
		}
	}

	public class ManagementBaseObject
	{
		PropertyDataCollection properties;

		internal ManagementBaseObject(Dictionary<string, object> values)
		{
			properties = new PropertyDataCollection(values);
		}

		public PropertyDataCollection Properties
		{
			get { return properties; }
		}
	}

	public class ManagementObject : ManagementBaseObject
	{
		internal ManagementObject(Dictionary<string, object> values) : base(values)
		{
		}
	}

	public class PropertyDataCollection
	{
		Dictionary<string, object> values;

		internal PropertyDataCollection(Dictionary<string, object> values)
		{
			this.values = values;
		}

		public PropertyData this[string propertyName]
		{
			get { return new PropertyData(values[propertyName]); }
		}
	}

	public class PropertyData
	{
		object value;

		internal PropertyData(object value)
		{
			this.value = value;
		}

		public object Value
		{
			get { return value; }
		}
	}
}
