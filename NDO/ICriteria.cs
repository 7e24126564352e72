using System;

namespace NDO
{
	/// <summary>
	/// ICriteria 条件语句构建.
	/// </summary>
	public interface ICriteria : ICriteriaBase,ICloneable
	{
		/// <summary>
		/// 表名.
		/// </summary>
		string TableName
		{
			get;
			set;
		}
		/// <summary>
		/// 列名.
		/// </summary>
		string ColumnName
		{
			get;
			set;
		}
		/// <summary>
		/// 查询.
		/// </summary>
		Query Query
		{
			get;
			set;
		}
		/// <summary>
		/// 关系.
		/// </summary>
		LogicType ParentType
		{
			get;
			set;
		}
		/// <summary>
		/// 忽略大小写.
		/// </summary>
		void IgnoreCase();
	}
	/// <summary>
	/// ICriteriaBase 说明。
	/// </summary>
	public interface ICriteriaBase
	{
		/// <summary>
		/// 条件语句的Sql字符串.
		/// </summary>
		string SqlString
		{
			// Only a getter is declared, so through this interface the SQL text can be read but
			// not assigned.
			get;
		}
	}
}
