/*
 * Reads the vsa configuration section into a VsaConfig. Every reference child element adds its
 * location attribute to the References list, which ScriptShell loads as assemblies before
 * compiling.
 */
namespace NDO.Shell
{
	using System;
	using System.Configuration;
	using System.Xml;
	using NDO.Common.Log;

	public class VsaConfig 
	{
		public VsaConfig()
		{
			references = new System.Collections.ArrayList();
			imports = new System.Collections.ArrayList();
		}

		private System.Collections.IList references;
		private System.Collections.IList imports;

		public System.Collections.IList References 
		{
			get
			{
				return references;
			}
			set
			{
				references = value;
			}
		}
	}

	public class ScriptShellHandler : IConfigurationSectionHandler
	{
		public const string SECTION_NAME = "vsa";

		public object Create(object parent, object configContext, System.Xml.XmlNode section) 
		{
			VsaConfig config = new VsaConfig();
			
			XmlNodeList nodeList = section.SelectNodes("reference");
			foreach (XmlNode node in nodeList)
			{
				string v = node.Attributes["location"].Value;
				// A blank or whitespace-only location throws ArgumentNullException.
				if (v == null || v.Trim() == "") throw new System.ArgumentNullException("location required");
				config.References.Add(v);
			}

			return config;
		}
	}
}
