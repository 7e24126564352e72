namespace NDO
{
	/// <summary>
	/// Op 条件比较运算符.
	/// </summary>
	public enum Op
	{
		Equals,
		NotEquals,
		GreaterThan,
		GreaterOrEquals,
		LessThan,
		LessOrEquals,
		Like,
		NotLike,
		Between
	}
}
