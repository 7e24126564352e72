/*
 * Compiles and runs VB or JScript source through the VSA script engine. A caller creates the
 * engine and adds assembly references, host objects, event sources and code items. Run then
 * compiles on demand and starts the engine, after which Invoke calls a method of a compiled type
 * by reflection. The nested site keeps host and event-source objects by name so the engine can ask
 * for them at run time. It also holds the last compiler error, which Run turns into a
 * ScriptCompileException.
 */
namespace NDO.Shell
{
	using System;
	using System.CodeDom.Compiler;
	using System.Collections;
	using System.Reflection;
	using Microsoft.Vsa;
	using Microsoft.VisualBasic.Vsa;
	using Microsoft.JScript.Vsa;
	using NDO.Common.Log;

	public enum ScriptLanguageType
	{
		vb,
		js
	}

	public class ScriptCompileException : System.Exception
	{
		public ScriptCompileException() {}
		public ScriptCompileException(string message) : base(message) {}
		public ScriptCompileException(string message, System.Exception innerException) : base(message,innerException){}
	}

	public class ScriptEngine
	{
		/// <summary>
		/// Receives the engine's callbacks into the host: it looks up global and event-source
		/// objects by name and keeps the latest compile error. GetCompiledState hands back whatever
		/// LoadFrom read, which is null until LoadFrom is called.
		/// </summary>
		private class ScriptShellSite : IVsaSite
		{
			private IDictionary hostObjects;
			private IDictionary eventSourceObjects;
			public IVsaError Error;

			private byte[] Read(string filename)
			{
				// The reader closes the file once it is read.
				using (System.IO.FileStream fs = new System.IO.FileStream(filename,System.IO.FileMode.Open))
				using (System.IO.BinaryReader br = new System.IO.BinaryReader(fs))
					return br.ReadBytes((int)fs.Length);
			}

			public void LoadFrom(string pefile,string pdbfile)
			{
				pe = Read(pefile);
				pdb = Read(pdbfile);
			}

			private byte[] pe = null;
			private byte[] pdb = null;

			public ScriptShellSite()
			{
				hostObjects = new Hashtable();
				eventSourceObjects = new Hashtable();
			}

			public void AddObject(string name, object obj)
			{
				// Hashtable.Add throws ArgumentException if the same name is added twice.
				hostObjects.Add(name, obj);
			}

			public void AddEventSourceObject(string itemName, string name, 
				object obj)
			{
				// Event sources are grouped per code item: the outer table maps an item name to an
				// inner table of source name to object, and that inner table is created on first
				// use.
				if (!eventSourceObjects.Contains(itemName)) 
					eventSourceObjects.Add(itemName, new Hashtable());

				IDictionary hosts = (IDictionary) eventSourceObjects[itemName];
				hosts.Add(name, obj);
			}

			public object GetEventSourceInstance(string itemName, 
				string eventSourceName)
			{
				IDictionary hosts = (IDictionary) eventSourceObjects[itemName];
				return hosts[eventSourceName];
			}

			public object GetGlobalInstance(string name)
			{
				return hostObjects[name];
			}

			public void Notify(string notify, object info)
			{
			}

			public bool OnCompilerError(IVsaError error)
			{
				// Only the latest error is kept, and returning false tells the engine to stop
				// reporting further errors.
				Error = error;
				return false;
			}

			public void GetCompiledState(out byte[] pe, out byte[] debugInfo)
			{
				pe = this.pe; debugInfo = pdb;
			}
		}

		protected static ILog log = LogManager.GetLogger(typeof(ScriptEngine)); 
		private IVsaEngine engine;
		private string rootNamespace;
		private string rootMoniker;
		private ScriptShellSite site;

		public void Close()
		{
			engine.Close();
		}

		public IVsaError Error
		{
			get 
			{ 
				return site.Error;
			}
		}

		public void Run()
		{
			if (!engine.IsRunning)
			{
				if (!engine.IsCompiled)
					engine.Compile();
				if (!engine.IsCompiled)
				{
					string mess = "Error on line " + Error.Line + ", col " + 
						Error.StartColumn +
						"\r\n" + Error.LineText + "\r\n" + Error.Description;
					throw new ScriptCompileException(mess);
				}
				engine.Run();
			}
		}

		public void AddCode(string itemName, string code)
		{
			IVsaCodeItem codeItem = GetCodeItem(itemName);
			codeItem.AppendSourceText(code);
		}

		public ScriptEngine(string rootNamespace) : this(rootNamespace, "ndo://shell", ScriptLanguageType.vb)
		{
		}

		public ScriptEngine(string rootNamespace,string rootMoniker,ScriptLanguageType language)
		{
			if (log.IsDebugEnabled)
			{
				log.Debug(rootNamespace);
				log.Debug(rootMoniker);
				log.Debug(language);
			}

			this.rootNamespace = rootNamespace;
			this.rootMoniker = rootMoniker;
			
			// Any value other than js falls back to the VB engine.
			switch( language )
			{
				case ScriptLanguageType.vb:
					engine = new Microsoft.VisualBasic.Vsa.VsaEngine();
					break;
				case ScriptLanguageType.js:
					engine = new Microsoft.JScript.Vsa.VsaEngine();
					break;
				default:
					engine = new Microsoft.VisualBasic.Vsa.VsaEngine();
					break;
			}

			site = new ScriptShellSite();

			// The moniker and site are set before InitNew and the root namespace after it. Invoke
			// later prefixes class names with that namespace.
			engine.RootMoniker = rootMoniker;
			engine.Site = site;
			engine.InitNew();
			engine.RootNamespace = rootNamespace;
		}

		public void AddReference(string fullName)
		{
			AddReference(Assembly.Load(fullName));
		}

		public void AddReference(Type t)
		{
			AddReference(t.Assembly);
		}

		public void AddReference(Assembly asm)
		{
			if (log.IsDebugEnabled) log.Debug("add assembly " + asm.FullName + "," + asm.Location);
			// The file path of the assembly serves both as the item name and as the AssemblyName.
			IVsaReferenceItem reference = (IVsaReferenceItem) engine.Items.CreateItem(asm.Location, VsaItemType.Reference, VsaItemFlag.None);
			reference.AssemblyName = asm.Location;
		}

		public void AddObject(string name, object obj)
		{
			// add the object to cache for using by event
			site.AddObject(name, obj);

			Type objType = obj.GetType();

			// VsaLoader does not support AddObject function 
			// do nothing
			if (engine is Microsoft.Vsa.VsaLoader) return;

			// The engine only learns the name and full type name here; the instance itself is
			// served later through the site's GetGlobalInstance.
			IVsaGlobalItem item = (IVsaGlobalItem) 
				engine.Items.CreateItem(name, VsaItemType.AppGlobal, 
				VsaItemFlag.None);
			item.TypeString = objType.FullName; 
		}

		public void AddEventSourceObject(string itemName, string name, 
			object obj)
		{
			// VsaLoader does not support AddEventSourceObject function 
			// do nothing
			if (!(engine is Microsoft.Vsa.VsaLoader))
			{
				IVsaCodeItem code = GetCodeItem(itemName);
				// A code item with no source is rejected, so code must first be added under the
				// same item name.
				if (code.SourceText == null || code.SourceText.Length == 0)
				{
					throw new System.InvalidOperationException("必须首先添加脚本");
				}
				code.AddEventSource(name, obj.GetType().FullName);
			}
			// The site records the object even for a VsaLoader, where the engine step is skipped.
			site.AddEventSourceObject(itemName, name, obj);
		}

		/// <summary>
		/// 执行第一个找到的方法
		/// </summary>
		/// <param name="methodName">类名.方法名</param>
		/// <param name="arguments"></param>
		/// <returns></returns>
		public object Invoke(string methodName, object[] arguments)
		{
			if (methodName == null || string.Compare(methodName, "") == 0) 
			{
				throw new System.ArgumentNullException("methodName");
			}
			if (!engine.IsRunning) this.Run();
			string[] names = methodName.Split('.');
			if (names.Length < 2)
			{
				throw new System.ArgumentNullException("methodName");
			}
			// Splits at the last dot, so "module1.execute" gives class "module1" and method
			// "execute", while "A.B.run" gives class "A.B". The type is then looked up under the
			// root namespace, ignoring case and throwing if it is absent.
			int i = methodName.LastIndexOf('.');
			string cls = methodName.Substring(0, i);
			string method = methodName.Substring(i + 1);
			if (method == null) 
			{
				throw new System.ArgumentNullException("methodName");
			}
			string fullTypeName = engine.RootNamespace + "." + cls;			
			Type t = engine.Assembly.GetType(fullTypeName ,true,true);
			// Looking up by name alone finds public methods only and throws
			// AmbiguousMatchException when the name is overloaded.
			MethodInfo mi = t.GetMethod(method);
			if (mi == null)
			{
				throw new System.ArgumentNullException("methodName");
			}

			object ins = null;
			// Instance methods get a fresh instance from the parameterless constructor on every
			// call.
			if (!mi.IsStatic)
			{
				ins = Activator.CreateInstance(t);
			}
			return mi.Invoke(ins, arguments);
		}

		private IVsaCodeItem GetCodeItem(string itemName)
		{
			// A null or empty name maps to "Module1". An item that is missing, or whose lookup
			// throws, is created anew, so repeated AddCode calls with one name append to the same
			// source.
			if (itemName == null || itemName.Length == 0) itemName = "Module1";
			IVsaCodeItem code = null;
			try
			{
				code = (IVsaCodeItem) engine.Items[itemName];
			}
			catch
			{
				// skip
			}

			// if not exist, create it
			if (code == null)
			{
				code = (IVsaCodeItem) engine.Items.CreateItem(itemName, VsaItemType.Code, 
					VsaItemFlag.None);
			}
			return code;
		}
	}
}
