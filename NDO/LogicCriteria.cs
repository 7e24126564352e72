/*
 * Pairs a logic type with a wrapped criteria and pushes that type into the criteria's ParentType,
 * which SimpleCriteria reads when naming parameters.
 */
using System;

namespace NDO
{
	/// <summary>
	/// 逻辑运算：AND / OR
	/// </summary>
	public abstract class LogicCriteria:AbtractCriteria
	{
		public ICriteria Criteria;
		public LogicType Type;


		protected internal LogicCriteria()
		{
		}
			
		protected internal LogicCriteria(LogicType type,ICriteria criteria)
		{
			this.Criteria = criteria;
			this.Type = type;
			criteria.ParentType = type;
		}
	}
}
