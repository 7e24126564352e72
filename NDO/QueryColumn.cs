/*
 * Holds one column reference for a query, parsed from "column" or "table.column", and turns it
 * into SQL through an explicit string cast. Query must be set before that cast, because the cast
 * quotes the column and table names through it. The alias is appended as given, without quoting.
 */
using System;

namespace NDO
{
	/// <summary>
	/// QueryColumn 查询列: table.column [AS alias].
	/// </summary>
	public class QueryColumn
	{
		private string tableName;
		private string columnName;
		private string columnAlias;
		private Query query;

		/// <summary>
		/// Accepts "column" or "table.column".
		/// </summary>
		public QueryColumn(string column)
		{
			if(column == null || column.Trim() == "")
				throw new ArgumentNullException("column","列不允许为空！");
			string[] str = column.Split('.');
			// For example "a.b.c" splits into three parts and is rejected, while "t.c" gives table
			// t and column c.
			if(str.Length > 2)
				throw new FormatException("列的格式错误，列名中最多允许一个'.'");
			this.columnName = str[str.Length - 1];
			if(str.Length == 2)
				this.tableName = str[0];
		}

		/// <summary>
		/// A table given here replaces any table parsed from "table.column", even when it is null.
		/// </summary>
		public QueryColumn(string tableName, string column):this(column)
		{
			this.tableName = tableName;
		}

		public QueryColumn(string tableName, string column, string columnAlias):this(tableName, column)
		{
			this.columnAlias = columnAlias;
		}

		public string TableName
		{
			get{return tableName;}
			set{tableName = value;}
		}

		public string ColumnName
		{
			get{return columnName;}
		}

		public string ColumnAlias
		{
			get{return columnAlias;}
			set{columnAlias = value;}
		}

		public Query Query
		{
			get{return query;}
			set{query = value;}
		}

		/// <summary>
		/// The quoted column, qualified by its table when it has one, with " AS alias" when aliased.
		/// </summary>
		public static explicit operator string(QueryColumn col)
		{
			string sql = col.query.Quote(col.columnName);
			if(col.tableName != null && col.tableName.Trim() != "")
				sql = col.query.Quote(col.tableName) + "." + sql;
			if(col.columnAlias != null && col.columnAlias.Trim() != "")
				sql += " AS " + col.columnAlias;
			return sql;
		}

		public override string ToString()
		{
			return (string)this;
		}
	}
}
