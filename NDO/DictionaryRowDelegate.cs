using System.Collections;

namespace NDO
{
	/// <summary>委托,当读IDictionary数据集时,每读一条记录将执行一次.</summary>
	public delegate void DictionaryRowDelegate(object key,object value,object parameterObject, IDictionary dictionary);
}
