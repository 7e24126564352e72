using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.Xml;

namespace NDO.Configuration
{
	/// <summary>
	/// A provider section of the application's config file, and its section handler:
	/// <code>
	/// &lt;database defaultProvider="mysql"&gt;
	///   &lt;provider name="mysql" type="NDO.Provider.MySqlDBProvider, NDO" connectionString="..."/&gt;
	/// &lt;/database&gt;
	/// </code>
	/// </summary>
	public class ProviderConfiguration : IConfigurationSectionHandler
	{
		private string defaultProviderName;
		private Hashtable providers = new Hashtable();

		/// <summary>
		/// The section, or null when the config file has none of that name.
		/// </summary>
		public static ProviderConfiguration GetProviderConfiguration(string sectionName)
		{
			return ConfigurationManager.GetSection(sectionName) as ProviderConfiguration;
		}

		public object Create(object parent, object configContext, XmlNode section)
		{
			ProviderConfiguration config = new ProviderConfiguration();
			XmlAttribute def = section.Attributes["defaultProvider"];
			if(def != null)
				config.defaultProviderName = def.Value;
			foreach(XmlNode node in section.SelectNodes("provider"))
			{
				NameValueCollection attributes = new NameValueCollection();
				foreach(XmlAttribute a in node.Attributes)
					attributes[a.Name] = a.Value;
				Provider p = new Provider(attributes);
				config.providers[p.Name] = p;
			}
			return config;
		}

		public string DefaultProviderName
		{
			get{return defaultProviderName;}
		}

		public bool ContainsKey(string providerName)
		{
			return providerName != null && providers.ContainsKey(providerName);
		}

		public Provider this[string providerName]
		{
			get{return providers[providerName] as Provider;}
		}
	}
}
