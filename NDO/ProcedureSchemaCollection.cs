/*
 * Keeps ProcedureSchema objects in insertion order and finds one by name.
 */
using System;
using System.Collections;

namespace NDO
{
	#region	Class	ProcedureSchemaCollection
	/// <summary>
	/// ProcedureSchemaCollection 是 ProcedureSchema 类的集合。
	/// </summary>
	public class ProcedureSchemaCollection : CollectionBase
	{
		#region	Construction

		public ProcedureSchemaCollection(){}
		#endregion
	
		#region	Methods
			/// <summary>
			/// 添加一个存储过程对象到集合.
			/// </summary>
			/// <param name="proc">指定的存储过程对象.</param>
			public	void	Add(ProcedureSchema proc)
			{
				InnerList.Add(proc);
			}
			/// <summary>
			/// 通过存储过程的名称获取特定的存储过程对象。
			/// </summary>
			/// <param name="name">存储过程的名称。</param>
			public	ProcedureSchema	this[string name]
			{
				get
				{
					// Blank or null names return null. Otherwise the first procedure whose Name
					// equals the argument exactly, compared case-sensitively, is returned, or null
					// when none does.
					if(name!=null&&name.Trim()!="")
						if(InnerList.Count>0){
							foreach(ProcedureSchema proc in InnerList){
								if(proc.Name==name){
									return proc;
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
