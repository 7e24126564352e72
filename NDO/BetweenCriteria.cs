/*
 * Renders a BETWEEN condition with two bounds on one column, either as two named parameters added
 * to the query or as two inline literals. In multi-table queries the parameter names are the table
 * name, an underscore and the column name, and the upper bound gets an _Another_ infix, so column
 * Price in table Items gives Items_Price and Items_Another_Price. Every read of SqlString adds
 * both entries to Query.Params again.
 */
namespace NDO
{
	internal class BetweenCriteria : SimpleCriteria
	{
		private object anotherParamValue;

		protected internal BetweenCriteria(string columnName, object paramValue, object anotherParamValue):base(Op.Between,columnName,paramValue)
		{
			this.anotherParamValue = anotherParamValue;
		}

		protected internal BetweenCriteria(string tableName ,string columnName, object paramValue, object anotherParamValue):base(Op.Between,tableName,columnName,paramValue)
		{
			this.anotherParamValue = anotherParamValue;
		}

		public object AnotherParamValue
		{
			get{return this.anotherParamValue;}
			set{this.anotherParamValue = value;} 
		}


		public override string SqlString
		{
			get 
			{ 
				string str = "(" + this.PrepareColumn() + "  BETWEEN ";
				
				object cName = this.PrepareValue(paramValue);
				object aName = this.PrepareValue(anotherParamValue);


				if(this.Query.IsParamQuery)
				{
					if(!this.query.IsSingleTableQuery)
					{
						str +=  this.Query.Provider.NamedPrefix + tableName +"_"+ columnName + " AND " + 
							this.Query.Provider.NamedPrefix + tableName + "_Another_" + columnName ; 
						this.query.Params.Add(tableName+ "_" + columnName,cName);
						this.query.Params.Add(tableName+ "_Another_" + columnName,aName);

					}
					else
					{
						str +=  this.Query.Provider.NamedPrefix  + columnName + " AND " + 
							this.Query.Provider.NamedPrefix + "_Another_" + columnName ; 
						this.query.Params.Add(columnName,cName);
						this.query.Params.Add("_Another_" + columnName,aName);
					}
				}
				else
				{
					str = AppendVal(ref str,paramValue) + " AND ";
					AppendVal(ref str,anotherParamValue);			
				}
				str +=")";
				return str;
			}
		}
		/// <summary>
		/// The copy keeps table, column and both bounds but not the Query, parent type or
		/// ignore-case setting.
		/// </summary>
		public override object Clone()
		{
			return new BetweenCriteria(tableName,columnName,paramValue,anotherParamValue);
		}

	}
}
