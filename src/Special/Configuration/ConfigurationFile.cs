using System;
using System.IO;
using System.Xml;

namespace Special.Configuration
{
	/// <summary>
	/// A .NET config file read and written through System.Xml, so that whatever else it holds
	/// stays as it was. A missing file reads as an empty configuration and is created by Save.
	/// </summary>
	public class ConfigurationFile
	{
		string path;
		XmlDocument document = new XmlDocument();
		AppSettingsCollection appSettings;

		public ConfigurationFile(string path)
		{
			this.path = path;
			document.PreserveWhitespace = true;
			if (File.Exists(path))
				document.Load(path);
			else
				document.AppendChild(document.CreateElement("configuration"));
			appSettings = new AppSettingsCollection(document);
		}

		public AppSettingsCollection AppSettings
		{
			get { return appSettings; }
		}

		public void Save()
		{
			document.Save(path);
		}

		/// <summary>
		/// The add entries of the appSettings section, by key.
		/// </summary>
		public class AppSettingsCollection
		{
			XmlDocument document;

			internal AppSettingsCollection(XmlDocument document)
			{
				this.document = document;
			}

			/// <summary>
			/// "" rather than null when the key or the section is absent: ConfigForm.LoadConfig
			/// falls back to its default only on "".
			/// </summary>
			public string this[string key]
			{
				get
				{
					XmlElement entry = Find(key);
					return entry == null ? "" : entry.GetAttribute("value");
				}
				set
				{
					XmlElement entry = Find(key);
					if (entry == null)
					{
						XmlElement section = document.DocumentElement["appSettings"];
						if (section == null)
							section = (XmlElement)document.DocumentElement.AppendChild(document.CreateElement("appSettings"));
						entry = (XmlElement)section.AppendChild(document.CreateElement("add"));
						entry.SetAttribute("key", key);
					}
					entry.SetAttribute("value", value);
				}
			}

			XmlElement Find(string key)
			{
				foreach (XmlElement entry in document.SelectNodes("/configuration/appSettings/add"))
				{
					if (entry.GetAttribute("key") == key) return entry;
				}
				return null;
			}
		}
	}
}
