/*
 * Negating criteria: wraps one inner criteria, renders its SQL inside NOT (...), and clones by
 * cloning that inner criteria.
 */
namespace NDO
{
	/// <summary>
	/// NOT (条件)
	/// </summary>
	internal class NotCriteria:LogicCriteria
	{
		protected internal NotCriteria(ICriteria criteria):base(LogicType.Not,criteria)
		{
		}

		public override string SqlString
		{
			get
			{
				// The query is handed down only when this criteria has one, so an inner query set
				// earlier is otherwise kept.
				if(query != null)
					Criteria.Query = query;
				return "NOT (" + Criteria.SqlString + ")";
			}
		}

		public override object Clone()
		{
			return new NotCriteria(Criteria.Clone() as ICriteria);
		}
	}
}
