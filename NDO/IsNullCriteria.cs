/*
 * Renders a parenthesized IS NULL test on one column, using table.column only for multi-table
 * queries.
 */
namespace NDO
{
	using System;
	/// <summary>
	/// IsNull子句翻译
	/// </summary>
	internal class IsNullCriteria : AbtractCriteria
	{
		public IsNullCriteria(System.String columnName)
		{
			this.columnName=columnName;
		}
		public IsNullCriteria(System.String tableName,System.String columnName)
		{
			this.tableName=tableName;
			this.columnName=columnName;
		}

		public override string SqlString
		{
			get
			{
				if(query.IsSingleTableQuery)
					return "("+Quote(columnName)+" IS NULL )";
				else
					return "("+Quote(tableName)+"."+Quote(columnName)+" IS NULL )";
			}
		}

		public override object Clone()
		{
			// The copy shares this criterion's Query and keeps its table and column.
			IsNullCriteria inc = new IsNullCriteria(columnName);
			inc.TableName = this.tableName;
			inc.query = this.query;
			return inc;
		}
	}
}
