using System;

namespace NDO
{
	/// <summary>
	/// Join 连接的表: INNER / FULL / LEFT / RIGHT JOIN table [alias] ON column = joinColumn.
	/// </summary>
	public class Join
	{
		private string joinType = "INNER JOIN";
		private string table;
		internal string alias;
		private string column;
		private string joinColumn;
		private Query query;

		public Join(string table)
		{
			if(table == null || table.Trim() == "")
				throw new ArgumentNullException("table","表名不允许为空！");
			this.table = table;
		}

		public Join InnerJoin
		{
			get{joinType = "INNER JOIN"; return this;}
		}

		public Join FullJoin
		{
			get{joinType = "FULL JOIN"; return this;}
		}

		public Join LeftJoin
		{
			get{joinType = "LEFT JOIN"; return this;}
		}

		public Join RightJoin
		{
			get{joinType = "RIGHT JOIN"; return this;}
		}

		public Query Query
		{
			get{return query;}
			set{query = value;}
		}

		public string Table
		{
			get{return table;}
		}

		/// <summary>
		/// Gives the joined table an alias.
		/// </summary>
		public Join As(string alias)
		{
			this.alias = alias;
			return this;
		}

		/// <summary>
		/// ON column = joinColumn: column of the query's main table, or "table.column"; joinColumn of
		/// the joined table. Returns the query to go on with.
		/// </summary>
		public Query On(string column, string joinColumn)
		{
			this.column = column;
			this.joinColumn = joinColumn;
			return query;
		}

		public string SqlString
		{
			get
			{
				string name = (alias == null || alias.Trim() == "") ? table : alias;
				string sql = joinType + " " + query.Quote(table);
				if(name != table)
					sql += " " + alias;
				if(column == null)
					return sql;
				string[] left = column.Split('.');
				string leftSql = left.Length == 2 ? query.Quote(left[0]) + "." + query.Quote(left[1])
					: query.Quote(query.MainTable) + "." + query.Quote(column);
				return sql + " ON " + leftSql + " = " + query.Quote(name) + "." + query.Quote(joinColumn);
			}
		}
	}
}
