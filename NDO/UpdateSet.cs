using System;

namespace NDO
{
	/// <summary>
	/// UpdateSet 一个 SET 列: "column = @__n," bound to ParamValue. The parameter is named by a
	/// number that Query.Bind counts over all queries, not after the column, so that no criterion's
	/// parameter (named after its column) equals it, contains it or is contained in it.
	/// </summary>
	public class UpdateSet : ICriteriaBase
	{
		private string tableName;
		private string columnName;
		private object paramValue;
		private Query query;

		public UpdateSet(string tableName, string columnName, object value)
		{
			this.tableName = tableName;
			this.columnName = columnName;
			this.paramValue = value;
		}

		public object ParamValue
		{
			get{return paramValue;}
			set{paramValue = value;}
		}

		public Query Query
		{
			get{return query;}
			set{query = value;}
		}

		/// <summary>
		/// Ends with the comma that GenerateUpdateSql removes after the last column.
		/// </summary>
		public string SqlString
		{
			get
			{
				return query.SetAssignment(columnName, paramValue) + ",";
			}
		}
	}
}
