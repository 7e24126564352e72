/*
 * Renders a parenthesized column IN (...) test for a Query from one of three sources: sub-select
 * text, a nested Query, or a list of values. SqlString uses the first of these that is present, in
 * that order, and throws when none is. In a parameter query, non-null values are bound through the
 * Query instead of being written into the SQL.
 */
namespace NDO
{
	using System;
	using System.Collections;
	/// <summary>
	/// In子句
	/// </summary>
	internal class InCriteria: AbtractCriteria
	{
		private string selectSql = null;
		private Query selectQuery = null;
		private object[] values = null;
		/// <summary>
		/// 具有私有访问限制的默认构造函数
		/// </summary>
		private InCriteria(){}
		/// <summary>
		/// 具有指定条件的构造函数
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <param name="selectSql">嵌套的Sql文</param>
		internal protected InCriteria(System.String columnName,System.String selectSql)
		{
			if(columnName == null || columnName.Trim() == "") throw new ArgumentNullException("column","列不允许为空！");

			// Same column rule as Condition: "Orders.Id" is split into table and column, and more
			// than one dot throws FormatException.
			string[] cols = columnName.Split(new char[]{'.'});
			if(cols.Length > 2) throw new FormatException("列的格式错误，列名中最多允许一个'.'");
			if(cols.Length == 2)
			{
				this.tableName = cols[0];
				this.columnName = cols[1];
			}
			else
			{
				this.columnName = cols[0];
			}
			this.selectSql = selectSql;
		}
		/// <summary>
		/// 具有指定条件的构造函数
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <param name="selectQuery">嵌套的选择查询</param>
		internal protected InCriteria(string columnName,Query selectQuery)
		{
			if(columnName == null || columnName.Trim() == "") throw new ArgumentNullException("columnName","列不允许为空！");

			string[] cols = columnName.Split(new char[]{'.'});
			if(cols.Length > 2) throw new FormatException("列的格式错误，列名中最多允许一个'.'");
			if(cols.Length == 2)
			{
				this.tableName = cols[0];
				this.columnName = cols[1];
			}
			else
			{
				this.columnName = cols[0];
			}
			this.selectQuery = selectQuery;
		}
		/// <summary>
		/// 具有指定条件的构造函数
		/// </summary>
		/// <param name="columnName">列名</param>
		/// <param name="values">值数组</param>
		internal protected InCriteria(System.String columnName,params object[] values)
		{
			if(columnName == null || columnName.Trim() == "") throw new ArgumentNullException("columnName","列不允许为空！");

			string[] cols = columnName.Split(new char[]{'.'});
			if(cols.Length > 2) throw new FormatException("列的格式错误，列名中最多允许一个'.'");
			if(cols.Length == 2)
			{
				this.tableName = cols[0];
				this.columnName = cols[1];
			}
			else
			{
				this.columnName = cols[0];
			}
			this.values = values;
		}


		/// <summary>
		/// 具有指定条件的构造函数
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="columnName">列名</param>
		/// <param name="selectSql">嵌套的Sql文</param>
		internal protected InCriteria(System.String tableName,System.String columnName,System.String selectSql)
		{
			// These constructors take the table separately and check neither name.
			this.tableName = tableName;
			this.columnName = columnName;
			this.selectSql = selectSql;
		}
		/// <summary>
		/// 具有指定条件的构造函数
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="columnName">列名</param>
		/// <param name="selectQuery">嵌套的选择查询</param>
		internal protected InCriteria(string tableName,string columnName,Query selectQuery)
		{
			this.tableName = tableName;
			this.columnName = columnName;
			this.selectQuery = selectQuery;
		}

		/// <summary>
		/// 具有指定条件的构造函数
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="columnName">列名</param>
		/// <param name="values">值数组</param>
		internal protected InCriteria(System.String tableName,System.String columnName,params object[] values)
		{
			this.tableName = tableName;
			this.columnName = columnName;
			this.values = values;
		}


		/// <summary>
		/// 条件值
		/// </summary>
		public object[] Values
		{
			get{return values;}
			set{values = value;}
		}
	
		public override string SqlString
		{
			get
			{
				string str = "(" + PrepareColumn() + " IN (";
				// A blank selectSql is passed over, so a nested Query or a value list given
				// alongside it would still be used.
				if(selectSql != null && selectSql.Trim() != "")
				{
					str += selectSql +"))";
				}
				else if(selectQuery != null)
				{
					str += selectQuery.GenerateSelectSql() + "))";
					// The nested Query's parameters are copied into this Query every time
					// SqlString is read, so reading it twice copies them twice.
					if(selectQuery.parameters.Count > 0)
					{
						foreach(DictionaryEntry di in selectQuery.parameters)
						{
							query.Params.Add(di.Key,di.Value);
						}
					}
				}
				else if(values != null && values.Length > 0)
				{
					// Null values are never bound; like every value in a query without parameters,
					// they go through AppendVal.
					foreach(object o in values)
					{
						// In a parameter query each value is bound instead of being written into the SQL.
						if(query.IsParamQuery && o != null)
							str += query.Bind(PrepareValue(o)) + ",";
						else
							str = AppendVal(ref str,o) + ",";
					}
					// Drops the comma after the last value, then closes both the list and the
					// outer parenthesis.
					str = str.Remove(str.Length - 1,1);
					str += "))";
				}
				else
				{
					// Neither select text, a nested Query nor a non-empty value list was given.
					throw new NullReferenceException("values 或selectSql 空异常！");
				}
				return str;
			}
		}

		public override object Clone()
		{
			// The private constructor skips the column checks. The values array and the nested
			// Query are shared with the copy, not duplicated.
			InCriteria ic = new InCriteria();
			ic.TableName = this.tableName;
			ic.columnName = this.columnName;
			ic.query = this.query;
			ic.selectSql = this.selectSql;
			ic.selectQuery = this.selectQuery;
			ic.values = this.values;
			return ic;
		}

	}
}
