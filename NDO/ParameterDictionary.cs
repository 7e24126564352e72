using System;
using System.Collections;
using System.Collections.Specialized;

namespace NDO
{
	/// <summary>
	/// ParameterDictionary 查询参数, kept in the order added. Adding a name that is there already
	/// replaces its value.
	/// </summary>
	public class ParameterDictionary : OrderedDictionary, IDictionary
	{
		void IDictionary.Add(object key, object value)
		{
			this[key] = value;
		}
	}
}
