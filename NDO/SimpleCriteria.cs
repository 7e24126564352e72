/*
 * Renders a single comparison between one column and one value, either as a named parameter
 * registered in Query.Params or as an inline literal. The constructor without a separate table
 * name accepts an optional table prefix in the column name.
 */
using System;

namespace NDO
{
	internal class SimpleCriteria : AbtractCriteria
	{
		protected internal SimpleCriteria()
		{
		}

		protected Op op;
		protected object paramValue;
		protected internal SimpleCriteria(Op op,string tableName,string columnName,object paramValue)
		{
			this.op = op;
			this.tableName = tableName;
			this.columnName = columnName;
			this.paramValue = paramValue;
		}

		/// <summary>
		/// Users.Name splits into table Users and column Name; a name with two dots throws
		/// FormatException, and a null or blank name throws ArgumentNullException.
		/// </summary>
		protected internal SimpleCriteria(Op op,string columnName,object paramValue)
		{
			this.op = op;
			this.columnName = columnName;

			if(columnName == null || columnName.Trim()=="")
				throw new ArgumentNullException("columnName","列不允许为空！");
			
			string[] str = columnName.Split('.');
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

			this.paramValue = paramValue;
		}
		public Op Op
		{
			get{return op;}
			set{op = value;} 
		}


		public object ParameterValue
		{
			get{return this.paramValue;}
			set{this.paramValue = value;} 
		}

		public override string SqlString
		{
			get 
			{ 
				string str = this.PrepareColumn() + " " + this.GetComparisonOperator(op);
				
				// Each read of SqlString registers a parameter, so the name is made unique against
				// what the query already holds. Example: single-table column Age under an Or
				// parent, with Params already holding Age and Age_OR and two entries in all, gives
				// Age_OR and then Age_OR_2.
				if(this.Query.IsParamQuery)
				{
					string cName = this.columnName;
					if(!this.Query.IsSingleTableQuery)
					{
						cName = this.tableName + "_" + this.columnName;
					}
					
					//OR条件下，可能会同时有两个一样的参数，面向对象检索支持1<N<M<5的形式时会出现这种情况
					if(ParentType == LogicType.Or)
					{
						if(Query.Params.Contains(cName))
						{
							cName += "_OR";
						}
					}
					// Two AND conditions on one column, such as a lower and an upper bound, need two names.
					if(Query.Params.Contains(cName))
						cName += "_" + Query.Params.Count;

					str += query.Provider.NamedPrefix + cName;
					query.Params.Add(cName,this.PrepareValue(paramValue));
				}
				else
					str = AppendVal(ref str,paramValue);

				return str;



			}
		}
	
		/// <summary>
		/// Copies table, column, operator, value and the shared Query; ParentType and ignore-case
		/// start again at And and off.
		/// </summary>
		public override object Clone()
		{
			SimpleCriteria clone = new SimpleCriteria();
			
			clone.TableName = this.tableName;
			clone.columnName = this.columnName;
			clone.op = this.op;
			clone.paramValue = this.paramValue;
			clone.query = this.query;

			return clone;
		}
	}
}
