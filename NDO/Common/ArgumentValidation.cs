using System;

namespace NDO.Common
{
	/// <summary>
	/// ArgumentValidation 参数检查.
	/// </summary>
	public sealed class ArgumentValidation
	{
		private ArgumentValidation(){}

		/// <summary>
		/// Throws ArgumentNullException when the value is null.
		/// </summary>
		public static void CheckForNullReference(object variable, string variableName)
		{
			if(variable == null)
				throw new ArgumentNullException(variableName);
		}

		/// <summary>
		/// Throws ArgumentException when the text is null, empty or blank.
		/// </summary>
		public static void CheckForEmptyString(string variable, string variableName)
		{
			CheckForNullReference(variable, variableName);
			if(variable.Trim().Length == 0)
				throw new ArgumentException(variableName + " 不允许为空！", variableName);
		}
	}
}
