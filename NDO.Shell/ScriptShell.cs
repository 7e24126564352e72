namespace NDO.Shell
{
	using System;
	using System.Text;
	using System.Collections;
	using System.IO;
	using System.Configuration;
	using NDO.Common.Log;
	using System.Reflection;
    using System.Xml;

	/// <summary>
	/// ScriptShell 提供执行脚本字符串的一种简单方式。
	/// </summary>
	public class ScriptShell
	{
		protected ScriptEngine shell;
		protected static ILog log = LogManager.GetLogger(typeof(ScriptShell)); 

		protected static string vbTemplate = null;
		protected static string jsTemplate = null;
    
		/// <summary>
		/// The first element of the root is the VB template and the next sibling is the JScript
		/// one. A failure is logged; when not even the VB template was read, it also fails the
		/// class's first use.
		/// </summary>
		static ScriptShell()
		{
			try
			{
				XmlDocument xmldoc = new XmlDocument();
				string configFile = AppDomain.CurrentDomain.BaseDirectory + "scriptTemplate.xml";
				xmldoc.Load(configFile);

				string vbt = xmldoc.DocumentElement.FirstChild.InnerText;
				if (vbt != null && vbt.Trim()!="")
				{
					vbTemplate = vbt;
				}

				string jst = xmldoc.DocumentElement.FirstChild.NextSibling.InnerText;
				if (jst != null && jst.Trim()!="")
				{
					jsTemplate = jst;
				}
			}
			catch (Exception e)
			{
				log.Error(e.Message, e);
				if (vbTemplate == null) throw;
			}
		}

		protected ScriptLanguageType languageType = ScriptLanguageType.vb;

		private IDictionary ctx = null;

		public ScriptShell()
		{
            ctx = new Hashtable();
		}


		public ScriptLanguageType LanguageType
		{
			get
			{
				return languageType;
			}
			set
			{
				languageType = value;
			}
		}

		protected void Prepared(string script)
		{
            // Null when no "vsa" section is configured. Config references are then skipped.
            VsaConfig config = (VsaConfig) ConfigurationSettings.GetConfig(ScriptShellHandler.SECTION_NAME);

			if (script == null || script.Length == 0)
			{
				log.Info("script argument " + " empty or null "); 
			}

            // A fresh engine with a new GUID moniker is built on every call, so runs do not share
            // compiled state.
            shell = new ScriptEngine("ndo.shell", "ndo://shell/" + Guid.NewGuid().ToString(), languageType);
            if (config != null)
            {
                foreach (string path in config.References)
                {
                    // Relative paths resolve against the current directory, not the base
                    // directory.
                    shell.AddReference(Assembly.LoadFile(Path.GetFullPath(path)));
                }
            }
            shell.AddReference(typeof(Console));
            shell.AddReference(typeof(System.Data.DataSet));
            shell.AddReference(typeof(System.Xml.XmlDocument));

			if (ctx.Count > 0)
			{
				foreach (string name in ctx.Keys)
				{
					// Null context values are skipped, so AddObject never gets null.
					if (ctx[name] != null) shell.AddObject(name, ctx[name]);
				}
			}
			StringBuilder sb = new StringBuilder();
			if (languageType == ScriptLanguageType.vb)
				sb.Append(vbTemplate.Replace("Return Nothing 'NDO.Shell Test 千万不能修改或删除",script));
			else
				sb.Append(jsTemplate.Replace("{0}",script));

			if (log.IsDebugEnabled) log.Debug(sb.ToString());
            shell.AddCode("module1", sb.ToString());
		}

		public object Invoke(string script)
		{
			object result;
			try
			{
				Prepared(script);
				shell.Run();
				// The script must compile into a "module1" type with an "execute" method.
				result = shell.Invoke("module1.execute", new object[]{});
				if (log.IsDebugEnabled) log.Debug(result);
			}
			finally
			{
				// The engine is closed on success and failure alike. Each Invoke builds a new one;
				// there is none yet when the first one failed before building it.
				if (shell != null) shell.Close();
			}
            return result;
		}

		public IDictionary Context
		{
			get
			{
				return ctx;
			}
		}
	}
}
