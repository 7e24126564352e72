using System;
using System.Collections;
using System.Collections.Specialized;

namespace NDO
{
	/// <summary>
	/// Represents a collection of the DictionaryEntry key-and-value pairs
	/// that each stores an item of NDO.ColumnSetting type.
	/// Represents a key or index of the ColumnSetting item whose associated value is to be returned.
	/// This property can be indexed. Default is the string type Key.
	/// </summary>
	public class ColumnSettingCollection : NameObjectCollectionBase
	{
		/// <summary>
		/// DictionaryEntry is a struct, so the int indexer returns a copy; this field is only
		/// scratch space overwritten on each read.
		/// </summary>
		DictionaryEntry de = new DictionaryEntry();

		public	DictionaryEntry this[int index]
		{
			get
			{
				de.Key = this.BaseGetKey(index);
				de.Value = base.BaseGet(index);
				return de;
			}
		}
		public	object this[string key]
		{
			get{ return base.BaseGet(key); }
			set{ base.BaseSet(key, value); }
		}
		/// <summary>就一个数组,存贮KEY</summary>
		public string[] AllKeys
		{
			get{ return base.BaseGetAllKeys(); }
		}
		public Array AllValues
		{
			get { return base.BaseGetAllValues(); }
		}			
		public bool HasKeys
		{
			get { return base.BaseHasKeys(); }
		}

		public ColumnSettingCollection(){}
		/// <summary>
		/// BaseAdd does not reject a repeated key; the string indexer then returns the first entry,
		/// and by default keys match regardless of case.
		/// </summary>
		public void Add(string key, object value){ base.BaseAdd(key, value); }
		public void Remove(string key){ base.BaseRemove(key); }
		public void Remove(int index){ base.BaseRemoveAt(index); }
		public void Clear(){ base.BaseClear(); }
	}
}
