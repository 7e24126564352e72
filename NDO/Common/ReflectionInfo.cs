using System;
using System.Collections;
using System.Reflection;

namespace NDO.Common
{
	/// <summary>
	/// ReflectionInfo 缓存一个类型的可写属性.
	/// </summary>
	public class ReflectionInfo
	{
		private static Hashtable caches = Hashtable.Synchronized(new Hashtable());
		private PropertyInfo[] setterProperties;

		private ReflectionInfo(Type type)
		{
			ArrayList list = new ArrayList();
			foreach(PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
				if(p.CanWrite && p.GetIndexParameters().Length == 0)
					list.Add(p);
			setterProperties = (PropertyInfo[])list.ToArray(typeof(PropertyInfo));
		}

		/// <summary>
		/// One instance per type, made on first use.
		/// </summary>
		public static ReflectionInfo GetInstance(Type type)
		{
			ReflectionInfo ri = caches[type] as ReflectionInfo;
			if(ri == null)
			{
				ri = new ReflectionInfo(type);
				caches[type] = ri;
			}
			return ri;
		}

		/// <summary>
		/// Public instance properties that can be written.
		/// </summary>
		public PropertyInfo[] SetterProperties
		{
			get{return setterProperties;}
		}

		/// <summary>
		/// Loads a type by its name, "Namespace.Class" or "Namespace.Class, Assembly"; a name without
		/// an assembly is looked up in every loaded assembly. A name that loads nothing throws.
		/// </summary>
		public static Type ClassForName(string className)
		{
			ArgumentValidation.CheckForEmptyString(className, "className");
			Type type = Type.GetType(className.Trim());
			if(type == null)
				foreach(Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
					if((type = asm.GetType(className.Trim())) != null)
						break;
			if(type == null)
				throw new TypeLoadException("Could not load type " + className);
			return type;
		}
	}
}
