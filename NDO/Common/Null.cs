using System;
using System.Reflection;

namespace NDO.Common
{
	/// <summary>
	/// Null 给出属性在数据库值为 DBNull 时取的值.
	/// </summary>
	public sealed class Null
	{
		private Null(){}

		public static object GetNull(PropertyInfo p)
		{
			return GetNull(p.PropertyType);
		}

		/// <summary>
		/// "" for string, an empty array for arrays, the default of a value type (of T for T?),
		/// DBNull for object, and null for any other class.
		/// </summary>
		public static object GetNull(Type type)
		{
			if(type == typeof(string))
				return String.Empty;
			if(type == typeof(object))
				return DBNull.Value;
			if(type.IsArray)
				return Array.CreateInstance(type.GetElementType(), 0);
			Type valueType = Nullable.GetUnderlyingType(type);
			if(valueType == null)
				valueType = type;
			return valueType.IsValueType ? Activator.CreateInstance(valueType) : null;
		}
	}
}
