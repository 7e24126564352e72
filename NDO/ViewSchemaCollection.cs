using System;
using System.Collections;

namespace NDO
{
	#region	Class	ViewSchemaCollection

	/// <summary>
	/// ViewSchemaCollection 是 ViewSchema 的集合。
	/// </summary>
	public class ViewSchemaCollection : CollectionBase
	{
		#region	Construction

		public ViewSchemaCollection(){}
		#endregion
		#region	Methods
		/// <summary>
		/// 添加视图数据对象到集合中。
		/// </summary>
		/// <param name="view"></param>
		public	void	Add(ViewSchema view)
		{
			// No duplicate check.
			InnerList.Add(view);
		}


		/// <summary>
		/// 通过索引方式获取指定的视图数据对象。
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public	ViewSchema	this[int index]
			{
				get
				{
					return	InnerList[index] as ViewSchema;
				}
			}

		/// <summary>
		/// 通过视图名去获取指定的视图数据对象。
		/// </summary>
		/// <param name="name">视图名称。</param>
		/// <returns>返回匹配视图名的视图数据对象。</returns>
		public	ViewSchema	this[string name]
		{
			get
			{
				// Null or all-blank names return null. Otherwise the first view whose Name matches
				// exactly and case-sensitively; only Name is compared, never FullName.
				if(name!=null&&name.Trim()!="")
					if(InnerList.Count>0){
						foreach(ViewSchema view in InnerList){
							if(view.Name==name){
								return view;
							}
						}
					}
				
				return null;
			}
		}
		#endregion
	}

	#endregion
}
