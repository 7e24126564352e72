namespace NDO
{
	/// <summary>
	/// FuncType 列函数类型.
	/// </summary>
	public enum FuncType
	{
		/// <summary>
		/// Count is zero, so an unset FuncType means Count.
		/// </summary>
		Count,
		Sum,
		Avg,
		Min,
		Max,
	}
}
