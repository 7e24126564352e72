/*
 * Lists the operators a condition statement can use: arithmetic, comparison, logical, and pattern,
 * range and set tests with their negated forms.
 */
namespace NDO
{
	/// <summary>
	/// ConditionOp 条件语句中使用到的运算符.
	/// </summary>
	public enum ConditionOp
	{
		None,
		Add,
		Minus,
		Multiply,	
		Divide,
		Mode,
		Not,
		Equals,
		NotEquals,
		GreaterThan,
		GreaterOrEquals,
		LessThan,
		LessOrEquals,
		And,
		Or,
		Like,
		Between,
		In,
		NotLike,
		NotBetween,
		NotIn
	}
}
