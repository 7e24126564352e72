namespace NDO
{
	/// <summary>
	/// ComputeColumnOp 列运算符.
	/// </summary>
	public enum ComputeColumnOp
	{
		/// <summary>
		/// None is zero, the value of an unset field.
		/// </summary>
		None,
		Add,
		Minus,
		Multiply,	
		Divide,
		Mode
	}
}
