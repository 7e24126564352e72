/*
 * Builds the SQL text of a CASE expression over one column of a query. The builder starts as "CASE
 * ", then gets the quoted column (wrapped in LOWER( ) when case is ignored). Next it looks up the
 * column's schema in the query's main table or a joined table, lets the CaseWhen made by When
 * append its part, and adds the alias. The text is cached, so later calls return it unchanged.
 * Query must be set and When called before GenerateSqlString runs.
 */
using System;
using System.Text;

using NDO;

namespace NDO
{
	public class SelectCase
	{
		protected Query query;
		protected string tableName;
		private string alias;




		/// <summary>
		/// Set by PrepareColumnSchema just before the CaseWhen is parsed.
		/// </summary>
		internal TableSchema.ColumnSchema col;

		protected string columnName;
		/// <summary>
		/// Holds the whole expression as it grows; being protected internal, other classes of the
		/// assembly can append to it.
		/// </summary>
		protected internal StringBuilder sb = new StringBuilder("CASE ");
		protected bool isIgnoreCase = false;
		private string sqlString;
		CaseWhen when =null;

		#region ctor
		public SelectCase(string column)
		{
			if(column == null || column.Trim()=="")
				throw new ArgumentNullException("column","列不允许为空！");
			
			// "Orders.Price" gives table "Orders" and column "Price"; "Price" leaves the table
			// unset; "a.b.c" throws.
			string[] str = column.Split('.');
			if(str.Length>2)
				throw  new System.FormatException("列的格式错误，列名中最多允许一个'.'");
			else if(str.Length == 2)
			{
				this.tableName = str[0];
				this.columnName = str[1];
			}
			else
			{
				this.columnName = str[0];
			}
		}

		internal SelectCase(string tableName ,string column):this(column)
		{
			// Assigned after the chained constructor, so this table name replaces one taken from a
			// dotted column.
			if(tableName == null || tableName.Trim()=="")
				throw new ArgumentNullException("tableName","表名不允许为空！");
			this.tableName = tableName;
		}

		#endregion

		#region public properties
		
		public Query Query
		{
			get{return this.query;}
			set{this.query = value;} 
		}

		public string TableName
		{
			get{return this.tableName;}
			set{this.tableName = value;} 
		}


		public SelectCase As(string alias)
		{
			this.alias = alias;
			return this;
		}

		public string ColumnName
		{
			get{return this.columnName;}
			set
			{
				if(value == null || value.Trim()=="")
					throw new ArgumentNullException("column","列不允许为空！");
			
				string[] str = value.Split('.');
				if(str.Length>2)
					throw  new System.FormatException("列的格式错误，列名中最多允许一个'.'");
				
				// A value without a dot keeps the current table name.
				this.columnName = str[str.Length - 1];

				if(str.Length == 2)
					this.tableName = str[0];
			}
		}

		#endregion

		#region public method
		public SelectCase IgnoreCase()
		{
			this.isIgnoreCase = true;
			return this;
		}

		
		public CaseWhen When(object con)
		{
			if(con == null)
				throw new NotFoundException("WHEN 的条件不能为空！");

			// Each call replaces the previous CaseWhen; only the last one is parsed.
			this.when = new CaseWhen(this,con);
			return when;
		}
		#endregion

		#region private methods
		//Parse 的时候，准备注入ColumnSchema，自动为它添加符合类型的单引号
		private void PrepareColumnSchema()
		{
			TableSchema tableSchema = null;

			// No table means the main table; the main table's name also selects it; any other name
			// is matched against each join's table or alias.
			if(this.tableName == null || this.tableName.Trim()=="")
				tableSchema = this.query.table;
			else if(tableName == query.MainTable  || tableName == this.query.Table.Name)
				tableSchema = this.query.Table;
			else
				//这里的TableName 是联查中的表名，需要通过连表的方法获得ColumnSchema
			{
				
				foreach(Join j in query.Joins)
				{
					if(this.tableName == j.Table || this.tableName == j.alias)
					{
						// A join whose schema cannot be loaded turns into an exception that names
						// the table.
						try
						{
							tableSchema = query.Provider.GetTableSchema(j.Table);
							break;
						}
						catch
						{
							throw new System.Exception("join 关联的表名"+j.Table +"不正确");
						}
					}
				}
			}

			if(tableSchema == null)
				throw new System.Exception("case 条件中关联的表名"+this.tableName +"不正确");
	
			this.col = tableSchema.Columns[this.columnName];

			if(this.col == null)
				throw new System.Exception("case 条件中关联的列名" + this.columnName + "不正确");

		}

		//生成 Sql语句
		public string GenerateSqlString()
		{
			// The builder is only appended to, so without this cache a second call, such as
			// ToString, would append the column again.
			if( sqlString== null || sqlString.Trim() == "")
			{
				if(this.isIgnoreCase)
					this.sb.Append("LOWER(");

				// A column given without a table belongs to the main table, as for its schema below.
				if(!this.query.IsSingleTableQuery)
					this.sb.Append(query.Quote(this.tableName == null || this.tableName.Trim()=="" ? query.MainTable : this.tableName)).Append(".").Append(query.Quote(columnName));
				else
					this.sb.Append(query.Quote(this.columnName));

				if(this.isIgnoreCase)
					this.sb.Append(")");
	
				this.PrepareColumnSchema();

				this.when.Parse();
				if(this.alias != null && this.alias.Trim()!="")
					this.sb.Append("AS ").Append(alias);

				sqlString = this.sb.ToString();
			}
			return sqlString;
		}
		#endregion
		public override string ToString()
		{
			return this.GenerateSqlString();
		}
	}
}
