/*
 * Shared line-break strings for building SQL text: Environment.NewLine alone, or followed by one
 * or two tabs.
 */
using System;

namespace NDO
{
	/// <summary>
	/// Cons 生成 SQL 时用到的换行常量.
	/// </summary>
	public sealed class Cons
	{
		private Cons(){}

		public static readonly string NewLine = Environment.NewLine;
		public static readonly string NewLineTab = Environment.NewLine + "\t";
		public static readonly string NewLineTab2 = Environment.NewLine + "\t\t";
	}
}
