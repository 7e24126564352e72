/*
 * Criteria that joins two others with OR. It is built either from two existing criteria or from
 * one column compared twice, and renders both sides inside one pair of parentheses.
 */
namespace NDO
{
	/// <summary>
	/// (条件1 OR 条件2); the forms without operators compare both values with Equals.
	/// </summary>
	internal class OrCriteria:LogicCriteria
	{
		public ICriteria AnotherCriteria;

		protected internal OrCriteria(ICriteria criteria, ICriteria anotherCriteria):base(LogicType.Or,criteria)
		{
			this.AnotherCriteria = anotherCriteria;
			// Marks the second side as an OR operand; the first side goes to the LogicCriteria
			// base constructor.
			anotherCriteria.ParentType = LogicType.Or;
		}

		protected internal OrCriteria(string columnName, object paramValue, object anotherParamValue)
			:this(columnName, Op.Equals, paramValue, Op.Equals, anotherParamValue)
		{
		}

		/// <summary>
		/// One column tested twice: for example ("age", Op.Equals, 1, Op.Equals, 2) builds two
		/// SimpleCriteria on age, whose SQL strings are joined by OR.
		/// </summary>
		protected internal OrCriteria(string columnName, Op op1, object paramValue, Op op2, object anotherParamValue)
			:this(new SimpleCriteria(op1, columnName, paramValue), new SimpleCriteria(op2, columnName, anotherParamValue))
		{
		}

		protected internal OrCriteria(string tableName, string columnName, object paramValue, object anotherParamValue)
			:this(tableName, columnName, Op.Equals, paramValue, Op.Equals, anotherParamValue)
		{
		}

		protected internal OrCriteria(string tableName, string columnName, Op op1, object paramValue, Op op2, object anotherParamValue)
			:this(new SimpleCriteria(op1, tableName, columnName, paramValue), new SimpleCriteria(op2, tableName, columnName, anotherParamValue))
		{
		}

		/// <summary>
		/// Both sides take this criteria's query, and its table where they name none.
		/// </summary>
		public override string SqlString
		{
			get
			{
				foreach(ICriteria c in new ICriteria[]{Criteria, AnotherCriteria})
				{
					// Each side's query is overwritten even when this one's is null, unlike
					// NotCriteria, which passes it down only when set.
					c.Query = query;
					if(c.TableName == null || c.TableName.Trim() == "")
						c.TableName = tableName;
				}
				return "(" + Criteria.SqlString + " OR " + AnotherCriteria.SqlString + ")";
			}
		}

		public override object Clone()
		{
			return new OrCriteria(Criteria.Clone() as ICriteria, AnotherCriteria.Clone() as ICriteria);
		}
	}
}
