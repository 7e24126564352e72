/*
 * Keeps TableSchema objects in insertion order and finds one by position or by exact,
 * case-sensitive name.
 */
using System;
using System.Collections;

namespace NDO
{
	/// <summary>
	/// TableSchemaCollection 是表数据对象集合。
	/// </summary>
	public class TableSchemaCollection: CollectionBase
	{
		#region	Construction

			public TableSchemaCollection(){}

		#endregion

		#region	Methods

			/// <summary>
			/// 动态添加表数据对象TableSchema到集合中。
			/// </summary>
			/// <param name="tb">指定的表对象。</param>
			public	void	Add(TableSchema tb)
			{
				InnerList.Add(tb);
			}

			/// <summary>
			/// 按照表位置索引表数据对象。
			/// </summary>
			/// <param name="index">表数据的索引位置。</param>
		public	TableSchema	this[int index]
			{
				get
				{
					// Out-of-range indexes throw ArgumentOutOfRangeException. An item that is not
					// a TableSchema, placed through the IList interface, reads back as null.
					return	InnerList[index] as TableSchema;
				}
			}

			/// <summary>
			/// 按照表名称索引特定的表数据对象TableSchema。
			/// </summary>
			/// <param name="name">表的名称。</param>
			public	TableSchema	this[string name]
			{
				get
				{
					// Blank or null names return null at once; among duplicate names, the first
					// one added is returned.
					if(name!=null&&name.Trim()!="")
					if(InnerList.Count>0){
						foreach(TableSchema tab in InnerList){
							if(tab.Name==name){
								return tab;
							}
						}
					}
					return null;
				}
			}
		#endregion
	}
}
