/*
 * Wraps one criteria and renders it with a leading AND, marking the wrapped criteria's parent type
 * as And.
 */
using NDO;

namespace NDO
{
	internal class AndCriteria:LogicCriteria
	{
		
		protected internal AndCriteria(ICriteria criteria):base(LogicType.And,criteria)
		{
		}

		public override string SqlString
		{
			get
			{
				return "AND " + Criteria.SqlString;
			}
		}

		public override object Clone()
		{
			return new AndCriteria(Criteria.Clone() as ICriteria);
		}

	}
}
