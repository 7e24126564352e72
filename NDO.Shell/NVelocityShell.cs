/*
 * Renders a Velocity template using values placed in a context. Each instance initializes Velocity
 * from nvelocity.properties in the application base directory. Put and Remove fill the context,
 * and Invoke merges it with the template file.
 */
namespace NDO.Shell
{
	using System;
	using System.IO;
	using System.Text;
	using NDO.Common.Log;
	using NVelocity;
	using NVelocity.App;

	public class NVelocityShell
	{
		private string templateFile;
		protected static ILog log = LogManager.GetLogger(typeof(NVelocityShell)); 

		private VelocityContext context = null;

		public NVelocityShell()
		{
			string configFile = AppDomain.CurrentDomain.BaseDirectory + "nvelocity.properties";
			Velocity.Init(configFile);

			context = new VelocityContext();
		}

		public NVelocityShell(string templateFile) : this()
		{
			this.templateFile = templateFile;
		}

		public void Put(string key, object value)
		{
			context.Put(key, value);
		}

		public void Remove(string key)
		{
			context.Remove(key);
		}

		public string TemplateFile
		{
			get
			{
				return templateFile;
			}
			set
			{
				templateFile = value;
			}
		}

		/// <summary>
		/// A missing or unparsable template is only logged, not thrown. In that case t stays null,
		/// nothing is merged, and Invoke returns an empty string.
		/// </summary>
		public string Invoke()
		{
			Template t = null;
			try
			{
				t = Velocity.GetTemplate(templateFile);
			}
			catch(NVelocity.Exception.ResourceNotFoundException)
			{
				log.Error("NVelocityShell : error : cannot find template " + templateFile);
			}
			catch(NVelocity.Exception.ParseErrorException pe)
			{
				log.Error("NVelocityShell : Syntax error in template " + templateFile + ":" + pe);
			}
			StringBuilder sb = new System.Text.StringBuilder();
			StringWriter writer = new StringWriter(sb);

			if (t != null)  
			{
				t.Merge(context, writer);
			}
			return writer.GetStringBuilder().ToString();
		}
	}
}
