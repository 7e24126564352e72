/*
 * Base for single-column criteria that each render a SQL condition fragment through SqlString,
 * using the owning Query to quote identifiers, to decide whether a column needs its table prefix
 * and, in parameter mode, to collect values. PrepareColumn and PrepareValue apply the optional
 * case-insensitive mode to both sides of a comparison, and AppendVal writes a value inline as a
 * SQL literal when parameters are not used. Query must be set before SqlString, PrepareColumn or
 * Quote is called.
 */
using System;
using System.Globalization;

namespace NDO
{
	public abstract class AbtractCriteria : NDO.ICriteria
	{
		protected Query query;
		protected string tableName;
		protected string columnName;



			public abstract string SqlString
		{
			get;
		}



		public abstract object Clone() ;

		public override string ToString()
		{
			return SqlString;
		}

		#region protected 

		/// <summary>
		/// Equals and any Op not listed, such as Between, fall through to the default " = "; the
		/// spaces around each operator are part of the returned text.
		/// </summary>
		protected virtual  string GetComparisonOperator(Op comp)
		{
			string comparisonOperator = " = ";

			switch (comp)
			{
				case Op.GreaterThan:
					comparisonOperator = " > ";
					break;
				case Op.GreaterOrEquals:
					comparisonOperator = " >= ";
					break;
				case Op.LessThan:
					comparisonOperator = " < ";
					break;
				case Op.LessOrEquals:
					comparisonOperator = " <= ";
					break;
				case Op.Like:
					comparisonOperator = " LIKE ";
					break;
				case Op.NotEquals:
					comparisonOperator = " <> ";
					break;
				case Op.NotLike:
					comparisonOperator = " NOT LIKE ";
					break;
			}

			return comparisonOperator;
		}

		/// <summary>
		/// Example: column Name in table Users of a multi-table query with IgnoreCase gives
		/// LOWER(q(Users).q(Name)), where q is the provider's Quote.
		/// </summary>
		protected string PrepareColumn()
		{
			string column = Quote(columnName) ;

			//多表的情况下，列前面加表名
			if(!query.IsSingleTableQuery)
				column = Quote(tableName) + "." +  column ;

			//忽略大写的情况
			if(isIgnoreCase)
				column = "LOWER(" + column + ")";

			return column;
		}

		/// <summary>
		/// With IgnoreCase every non-null value becomes its lowercased ToString, so the number 5
		/// turns into the string "5" and AppendVal then quotes it.
		/// </summary>
		protected object PrepareValue(object val)
		{
			if(val == null)
				return val;

			if(isIgnoreCase)
				return val.ToString().ToLower();
			else
				return val;
		}


		/// <summary>
		/// A null value appends nothing, leaving the operator without an operand. Single quotes
		/// inside text are doubled, so it's becomes 'it''s'.
		/// </summary>
		protected string AppendVal(ref string str,object val)
		{
			if(val == null)
				return str;

			object prepared = this.PrepareValue(val);
			// Dates and GUIDs are quoted like text, dates in ISO form; numbers are written in the
			// invariant culture, so a decimal keeps its '.' whatever the current culture.
			if(prepared is DateTime)
				prepared = ((DateTime)prepared).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
			if(prepared is string || prepared is char || prepared is Guid)
				str += "'" + prepared.ToString().Replace("'", "''") + "'";
			else
				str += Convert.ToString(prepared, CultureInfo.InvariantCulture);
			return str;

		}

		#endregion

		#region properties
		public Query Query
		{
			get{return query;}
			set{query = value;} 
		}

		public string TableName
		{
			get{return this.tableName;}
			set{this.tableName = value;} 
		}

		public string ColumnName
		{
			get{return this.columnName;}
			set{this.columnName = value;} 
		}

		public string FullNameNoWithAlias
		{
			get{return tableName + "." + columnName;}
		}


		public string Quote(string name)
		{
			return query.Provider.Quote(name);
		}

		public LogicType ParentType
		{
			get{return this.parentType;}
			set{this.parentType = value;} 
		}

		public void IgnoreCase()
		{
			this.isIgnoreCase = true;
		}

		#endregion


		#region data
		protected LogicType parentType = LogicType.And;
		protected bool isIgnoreCase = false;
		#endregion

	}


}
