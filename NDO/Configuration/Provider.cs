using System;
using System.Collections.Specialized;

namespace NDO.Configuration
{
	/// <summary>
	/// One &lt;provider name="..." type="..." .../&gt; element of a provider section; every
	/// attribute is readable through the indexer.
	/// </summary>
	public class Provider
	{
		private NameValueCollection attributes = new NameValueCollection();

		public Provider(NameValueCollection attributes)
		{
			this.attributes = attributes;
		}

		public string Name
		{
			get{return attributes["name"];}
		}

		/// <summary>
		/// Assembly-qualified name of the class the provider creates.
		/// </summary>
		public string Type
		{
			get{return attributes["type"];}
		}

		/// <summary>
		/// The attribute's value, or null when the element has no such attribute.
		/// </summary>
		public string this[string key]
		{
			get{return attributes[key];}
		}

		public string[] AllKeys
		{
			get{return attributes.AllKeys;}
		}
	}
}
