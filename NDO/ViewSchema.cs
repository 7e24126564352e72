/*
 * Models a database view's metadata: owner, name, owning schema and its columns. Columns are kept
 * in a list-based collection that finds one by position or by exact, case-sensitive name, unlike
 * the table's column collection, which ignores case. ViewColumnSchema holds one column's order,
 * type, length, nullability, precision, scale and comment, set one by one or all at once through
 * its full constructor.
 */
using System;
using System.ComponentModel;
using System.Collections;
using NDO;

namespace NDO
{
	#region	Class	ViewSchema
	/// <summary>
	/// 视图结构数据对象, 代表数据库中视图.
	/// </summary>
	public class ViewSchema
	{
		#region	Privates
		private DbSchema database=null ;
		private string owner = null;
		private string name= null;
		/// <summary>
		/// Written only by FullName, which rebuilds it on each read.
		/// </summary>
		private string fullName=null;
		private ViewColumnSchemaCollection columns=new ViewColumnSchemaCollection ();
		#endregion

		#region	Construction
		/// <summary>
		/// This is the only constructor; owner, name and database are assigned through the
		/// properties afterwards.
		/// </summary>
		public ViewSchema()
		{
		}
		#endregion

		#region	Property

			public	DbSchema	Database
			{
				get
				{
					return database;
				}
				set
				{
					database=value;
				}
			}

			public	string Owner
			{
				get
				{
					return owner;
				}
				set
				{
					owner=value;
				}
			}

			public	string Name
			{
				get
				{
					return name;
				}
				set
				{
					name=value;
				}
			}

			/// <summary>
			/// 取得视图的完整名称(所有者.视图名)
			/// </summary>
			public	string FullName
			{
				get
				{
					// Whitespace-only owners count as absent: owner "dbo" and name "vSales" give
					// "dbo.vSales", and a blank owner gives just "vSales".
					if(owner!=null&&owner.Trim()!="")
						fullName=owner+"."+name;
					else
						fullName=name;

					return fullName;
				}
			}
			/// <summary>
			/// 视图列集合.
			/// </summary>

			public	ViewColumnSchemaCollection	Columns
			{
				get
				{
					return columns;
				}
				set
				{
					// Replacing the collection does not update each column's View.
					columns=value;
				}
			}
		#endregion
		#region		Class	ViewColumnSchemaCollection
		/// <summary>
		/// 视图列集合类.
		/// </summary>
		public class ViewColumnSchemaCollection : CollectionBase
		{

			#region	Construction
			public ViewColumnSchemaCollection(){}
			#endregion
			#region	Methods


			/// <summary>
			/// 添加视图列对象到集合中.
			/// </summary>
			/// <param name="col">要添加的列.</param>
			public	void	Add(ViewColumnSchema col)
			{
				// Does not check for duplicate names or whether col.View points at this view.
				InnerList.Add(col);
			}

			/// <summary>
			/// 按索引取列对象.
			/// </summary>
			public	ViewColumnSchema	this[int index]
			{
				get
				{
					// Out-of-range indexes throw ArgumentOutOfRangeException. Items that are not
					// ViewColumnSchema, added through IList, read back as null.
					return	InnerList[index] as ViewColumnSchema;
				}
			}

			/// <summary>
			/// 按名称取列对象.
			/// </summary>
			public	ViewColumnSchema	this[string name]
			{
				get
				{
					// Blank or null names give null. Otherwise the first column whose Name is
					// exactly equal, case included, is returned, or null if none matches.
					if(name!=null&&name.Trim()!="")
						if(InnerList.Count>0){
							foreach(ViewColumnSchema col in InnerList){
								if(col.Name==name){
									return col;
								}
							}
						}
					

					return null;
				}
			}
			#endregion
		}
		#endregion

		#region	Class	ViewColumnSchema
		/// <summary>
		/// 视图列结构对象,代表视图的单列.
		/// </summary>
		public class ViewColumnSchema
		{
			#region	Privates
			/// <summary>列所属视图</summary>
			private ViewSchema view=null;
			/// <summary>序列</summary>
			private short order=0;
			/// <summary>列类型</summary>
			private string columnType = null;
			/// <summary>的名称</summary>
			private string name = null;
			/// <summary>的长度</summary>
			private Int16 length = 0;
			/// <summary>的默认值</summary>
			private string defaultValue = null;
			/// <summary>数字列的精度</summary>
			private int precision=0;
			/// <summary>数字列的小数位数</summary>
			private int scale=0;
			/// <summary>列说明</summary>
			private string comment;



			/// 是否可空
			private bool isNullable=false;
			#endregion

			#region	Construction
			public ViewColumnSchema()
			{
			}

			/// <summary>
			/// Assigns every field in one call, but this constructor does not add the column to
			/// view's Columns.
			/// </summary>
			public ViewColumnSchema(ViewSchema view,short order,string columnType,string name,Int16 length,bool isNullable,string defaultValue,int precision,int scale,string comment)
			{
				this.view=view;
				this.order = order;
				this.columnType = columnType;
				this.name = name;
				this.length = length;
				this.isNullable=isNullable;
				this.defaultValue = defaultValue;
				this.precision = precision;
				this.scale = scale;
				this.comment = comment;
			}

			#endregion

			#region		Property
				/// <summary>
				/// 列所属视图
				/// </summary>
				public ViewSchema View
				{
					get
					{
						return view;
					}
					set
					{
						// Changing View does not move the column between views' collections.
						this.view=value;
					}
				}

				/// <summary>
				/// 序列
				/// </summary>
				public short Order
				{
					get
					{
						return order;
					}
					set
					{
						order=value;
					}
				}

			/// <summary>
			/// 数据类型
			/// </summary>
			public string ColumnType
			{
				get{return columnType;}
				set{columnType = value;}
			}
			/// <summary>
			/// 名称
			/// </summary>
			public string Name
			{
				get{return name;}
				set{name=value;}
			}
			/// <summary>
			/// 第一个字母小写
			/// </summary>
			[Browsable (false)]
			public	string LowerNameForFirstCharacter
			{
				get
				{
					// Null or blank names give null. Otherwise only the first character is
					// lowered: "SaleDate" gives "saleDate".
					if(name==null||name.Trim()=="")return null;
					return (name.Substring(0,1)).ToLower()+name.Remove(0,1);
				}
			}
			/// <summary>
			/// 第一个字母大写
			/// </summary>
			[Browsable (false)]
			public	string UpperNameForFirstCharacter
			{
				get
				{
					if(name==null||name.Trim()=="")return null;
					// Upper-case mirror: "saleDate" gives "SaleDate".
					return (name.Substring(0,1)).ToUpper()+name.Remove(0,1);
				}
			}
			/// <summary>
			/// 长度
			/// </summary>
			public Int16 Length
			{
				get { return length; }
				// Length is an Int16, so values above 32767 cannot be stored.
				set { length = value; }
			}
		
			/// <summary>
			/// 是否可为空
			/// </summary>
			public bool IsNullable
			{
				get
				{
					return isNullable;
				}
				set
				{
					isNullable=value;
				}
			}
			/// <summary>
			/// 精度
			/// </summary>
			public int Precision
			{
				get
				{
					return precision;
				}
				set
				{
					precision=value;
				}
			}
			/// <summary>
			/// 小数位数
			/// </summary>
			public int Scale
			{
				get
				{
					return scale;
				}
				set
				{
					scale=value;
				}
			}
			/// <summary>
			/// 注释
			/// </summary>
			public string Comment
			{
				get
				{
					return comment;
				}
				set
				{
					comment=value;
				}
			}
			#endregion
		}
		#endregion
	}
	#endregion
}
