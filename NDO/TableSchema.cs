/*
 * Models a database table's metadata: owner and name, its columns, a primary key, and a list of
 * related tables. Columns live in a name-keyed ColumnSchemaCollection whose lookups ignore case,
 * unlike the list-based schema collections, which compare names exactly. PrimaryKeySchema keeps
 * its own column collection, so a key column appears in both only if the same ColumnSchema is
 * added to each. ColumnSchema carries one column's type, size, flags, defaults and link to a
 * related table.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;
using NDO;

namespace NDO
{
	/// <summary>
	/// 表结构数据对象, 代表数据库中的表.
	/// </summary>
	public class TableSchema 
	{
		#region	Privates
		/// <summary>所属数据库</summary>
		private DbSchema database=null ;
		/// <summary>所有者</summary>
		private string owner = null;
		/// <summary>表名</summary>
		private string name= null;
		/// <summary>完整表名</summary>
		private string fullName=null;

		public string strColumns;
		/// <summary>
		/// Starts as an empty key with null table and name. Key has no setter, so code outside this
		/// assembly can only fill it in place.
		/// </summary>
		internal PrimaryKeySchema key=new PrimaryKeySchema ();
		private ColumnSchemaCollection columns=new ColumnSchemaCollection ();
		private System.Collections.IList indexes=new System.Collections.ArrayList ();
		private System.Collections.ArrayList hasRelation=new System.Collections.ArrayList ();
		#endregion

		#region Constructor

		public TableSchema()
		{

		}
		/// <summary>
		/// Only stores the three values; columns, key and relations start empty.
		/// </summary>
		public TableSchema (DbSchema database,string owner,string name)
		{
			this.database=database;
			this.owner=owner;
			this.name=name;
		}
		#endregion

		#region Property

	 
			public DbSchema Database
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

			/// <summary>
			/// Get表的主键
			/// </summary>
			public PrimaryKeySchema Key
			{
				get
				{
					return key;
				}
			}

		 
			/// <summary>
			/// Get和Set表的所有者
			/// </summary>
			public string Owner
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

		 
			/// <summary>
			/// Get和Set表的名称
			/// </summary>
			public string Name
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
			/// 取得表的完整名称(所有者.表名)
			/// </summary>
			public string FullName
			{
				get
				{
					// Whitespace-only owners count as absent: owner "dbo" and name "Users" give
					// "dbo.Users", and a blank owner gives "Users".
					if(owner!=null&&owner.Trim()!="")
						fullName=owner+"."+name;
					else
						fullName=name;

					return fullName;
				}
			}

			/// <summary>
			/// Adds tb at most once. TableSchema does not override Equals, so Contains compares
			/// references, and two distinct objects for the same table are both kept.
			/// </summary>
			public void AddManyRelation (TableSchema tb)
			{
				if (!hasRelation.Contains (tb))
				{
					hasRelation.Add (tb);
				}
			}

			/// <summary>
			/// Get表的多个关系表
			/// </summary>
			public IList ManyRelation
			{
				// Returns the live list, so callers can add to it directly and bypass the
				// duplicate check in AddManyRelation.
				get
				{
					return hasRelation;
				}
			}

			public ColumnSchemaCollection Columns
			{
				get
				{
					return columns;
				}
				set
				{
					columns=value;
				}
			}


			#endregion
		#region		Class	ColumnSchemaCollection

		/// <summary>
		/// 表列结构集合类.
		/// </summary>
		public class ColumnSchemaCollection : System.Collections.Specialized.NameObjectCollectionBase
		{
			/// <summary>
			/// 添加表列对象到集合中.
			/// </summary>
			/// <param name="col">要添加的列.</param>
			public	void	Add(ColumnSchema col)
			{
				// Keys the entry by col.Name, and a null col throws NullReferenceException here.
				// NameObjectCollectionBase accepts duplicate keys, and by-name reads return the
				// first match.
				base.BaseAdd(col.Name,col);
			}

			/// <summary>
			/// 按照索引取列对象.
			/// </summary>
			public	ColumnSchema this[int index]
			{
				get
				{
					// Positions follow insertion order; an index out of range throws
					// ArgumentOutOfRangeException.
					return base.BaseGet(index) as ColumnSchema;
				}
			}

			/// <summary>
			/// 按照名称取列对象.
			/// </summary>
			public	ColumnSchema this[string key]
			{
				// The default NameObjectCollectionBase comparer ignores case, so "ID" finds a
				// column added as "Id". A missing name returns null.
				get{return base.BaseGet(key) as ColumnSchema;}
				// Set replaces the first entry with that key, or appends a new entry if the key is
				// absent.
				set{base.BaseSet(key,value);}
			}

			
			public	string[]	AllKeys
			{
				get{return base.BaseGetAllKeys();}
			}
			public	Array		AllValues
			{
				get{return base.BaseGetAllValues();}
			}
			public	bool		HasKeys
			{
				get{return base.BaseHasKeys();}
			}

			/// <summary>
			/// Lets the key differ from value.Name; the string indexer then finds the column only
			/// under this key.
			/// </summary>
			public	void	Add(string key, ColumnSchema value)
			{
				base.BaseAdd(key,value);
			}
			public	void	Remove(string key)
			{
				// Removes every entry with this key.
				base.BaseRemove(key);
			}
			public	void	Remove(int index)
			{
				base.BaseRemoveAt(index);
			}
			public	void	Clear()
			{
				base.BaseClear();
			}
		}

		#endregion

		#region	Class	ColumnSchema

		/// <summary>
		/// 表的列架构
		/// </summary>
		public class ColumnSchema
		{
			#region	Privates
			/// <summary>列所属表</summary>
			private TableSchema table=null;
			/// <summary>关系表</summary>
			private TableSchema relatedTable;
			/// <summary>序列</summary>
			private short order=0;
			/// <summary>列类型</summary>
			private string columnType = null;
			/// <summary>名称</summary>
			private string name = null;
			/// <summary>长度</summary>
			private Int16 length = 0;
			/// 是否自增
			private bool isIndentity=false;
			/// 是否为主键
			private bool isPK=false;
			/// 是否为外键
			private bool isFK=false;
			/// 是否唯一
			private bool isUnique=false;
			/// 是否可空
			private bool isNullable=false;
			/// 是否有约束
			private bool isCheck=false;
			/// <summary>数字列的精度</summary>
			private int precision=0;
			/// <summary>数字列的小数位数</summary>
			private int scale=0;
			/// <summary>说明</summary>
			private string comment;
			/// <summary>类型</summary>
			private DbType dbType;
			/// <summary>初始值</summary>
			private string sqlDefaultValue;
			/// <summary>默认值</summary>
			private object defaultValue;
			#endregion

			#region	Construction

			public ColumnSchema()
			{
			}

			#endregion

			#region		Property
			/// <summary>
			/// 列所属表
			/// </summary>
			public TableSchema Table
			{
				get
				{
					return table;
				}
				set
				{
					// Setting Table does not add the column to that table's Columns.
					this.table=value;
				}
			}

			/// <summary>
			/// 关系表
			/// </summary>
			public TableSchema RelatedTable
			{
				get
				{
					return relatedTable;
				}
				set
				{
					// Holds a reference to another TableSchema; nothing here updates that table's
					// ManyRelation list to match.
					relatedTable=value;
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
			/// 字段类型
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
					// Null, empty or whitespace names give null. Otherwise only the first
					// character is lowered, using the current culture: "OrderId" gives "orderId".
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
					// Mirror of the lower-case form: "orderId" gives "OrderId", and the rest of
					// the name is left as is.
					return (name.Substring(0,1)).ToUpper()+name.Remove(0,1);
				}
			}
			/// <summary>
			/// 长度
			/// </summary>
			public Int16 Length
			{
				get { return length; }
				set { length = value; }
			}
			/// <summary>
			/// 是否自增
			/// </summary>
			public bool IsIndentity
			{
				get { return isIndentity; }
				set { isIndentity = value; }
			}
			/// <summary>
			/// 是否主键
			/// </summary>
			public bool IsPK
			{
				get { return isPK; }
				set { isPK = value; }
			}
			/// <summary>
			/// 是否外键
			/// </summary>
			public bool IsFK
			{
				get { return isFK; }
				set { isFK = value; }
			}
			/// <summary>
			/// 是否唯一
			/// </summary>
			public bool IsUnique
			{
				get { return isUnique; }
				set { isUnique = value; }
			}
			/// <summary>
			/// 是否约束
			/// </summary>
			public bool IsCheck
			{
				get { return isCheck; }
				set { isCheck = value; }
			}
			/// <summary>
			/// 是否为空
			/// </summary>
			public bool IsNullable
			{
				get { return isNullable; }
				set { isNullable = value; }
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
			/// <summary>
			/// 类型
			/// </summary>
			public DbType DbType
			{
				get{return dbType;}
				set{dbType=value;}
			}
			/// <summary>
			/// 默认值
			/// </summary>
			public	object DefualtValue
			{
				// Kept apart from SqlDefualtValue: this one holds any object and the other a
				// string, and neither is set from the other.
				get{return defaultValue;}
				set{defaultValue=value;}
			}
			/// <summary>
			///  初始值
			/// </summary>
			public	string SqlDefualtValue
			{
				get{return sqlDefaultValue;}
				set{sqlDefaultValue=value;}
			}
			#endregion
		}

		#endregion

		#region	Class	PrimaryKeySchema

		/// <summary>
		/// 基本主键关系
		/// </summary>
		public class PrimaryKeySchema
		{
			/// <summary>
			/// Columns starts empty and is separate from the owning table's Columns.
			/// </summary>
			private TableSchema table=null;
			private string name=null;
			private	ColumnSchemaCollection columns=new ColumnSchemaCollection();

			public PrimaryKeySchema()
			{

			}

			/// <summary>
			/// Stores table and name only. The table's Key still refers to the object created with
			/// that table unless its internal key field is reassigned.
			/// </summary>
			public PrimaryKeySchema(TableSchema table,string name)
			{
				this.table=table;
				this.name=name;
			}

		 
			/// <summary>
			/// Get和Set基本主键所在的表
			/// </summary>
			public TableSchema Table
			{
				get
				{
					return table;
				}
				set
				{
					table=value;
				}
			}

		 
			/// <summary>
			/// Get和Set基本主键关系
			/// </summary>
			public string Name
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
			/// Get和Set主键列集合
			/// </summary>
			public ColumnSchemaCollection Columns
			{
				get
				{
					return columns;
				}
				set
				{
					columns=value;
				}
			}
		}

		#endregion
	}
}
