/*
 * Renders a parenthesized IS NOT NULL test on one column, using table.column only for multi-table
 * queries.
 */
namespace NDO
{
	using System;
	/// <summary>
	/// IsNotNull子句翻译
	/// </summary>
	internal class IsNotNullCriteria : AbtractCriteria
	{
		public IsNotNullCriteria(System.String columnName)
		{
			this.columnName=columnName;
		}
		public IsNotNullCriteria(System.String tableName,System.String columnName)
		{
			this.tableName=tableName;
			this.columnName=columnName;
		}

		public override string SqlString
		{
			get
			{
				// Query must be assigned before reading, and each name part is quoted separately.
				if(query.IsSingleTableQuery)
					return "("+Quote(columnName)+" IS NOT NULL )";
				else
					return "("+Quote(tableName)+"."+Quote(columnName)+" IS NOT NULL )";
			}
		}

		public override object Clone()
		{
			IsNotNullCriteria inc = new IsNotNullCriteria(columnName);
			inc.TableName = this.tableName;
			inc.query = this.query;
			return inc;
		}
	}
}
