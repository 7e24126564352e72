namespace NDO
{
	/// <summary>
	/// LogicType 条件之间的逻辑关系: AND / OR / NOT.
	/// </summary>
	public enum LogicType
	{
		And,
		Or,
		Not
	}
}
