/*
 * Describes a stored procedure command built on IStatement. Parameters are declared with the
 * Make*Param methods, each returning the IProcedure so declarations can chain before a run. The
 * run methods take extra parameter values as params arrays. After a run, output parameters are
 * read back by name through the indexer, GetOutValue, OutParams or the typed getters.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.Common;

namespace NDO
{
	/// <summary>
	/// IProcedure 的摘要说明。
	/// </summary>
	public interface IProcedure : IStatement
	{
		/// <summary>
		/// 获取参数集合.
		/// </summary>
		IDictionary	OutParams{get;}

		/// <summary>
		/// Get存储过程的返回参数
		/// </summary>
		object this[string parameterName]{get;}
		/// <summary>
		/// 设置存储过程的OUT参数
		/// </summary>
		/// <param name="parameterName">参数名</param>
		/// <param name="dbType">参数类型</param>
		/// <param name="size">长度</param>
		IProcedure		MakeOutParam(string parameterName,DbType dbType,int size);
		/// <summary>
		/// 设置存储过程的IN参数
		/// </summary>
		IProcedure		MakeInParam(string parameterName,DbType dbType,int size, object value);
		IProcedure		MakeInParam(string parameterName, object value);

		
		/// <summary>
		/// 按照数据参数NDOParameter对象添加存储过程参数
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		IProcedure		MakeParam(NDOParameter parameter);


		/// <summary>
		/// Untyped form of the typed getters below, each of which reads one output parameter by
		/// name.
		/// </summary>
		object	GetOutValue(string parameterName);

		/// <summary>
		/// 获取存储过程的返回参数(指定输出参数名)
		/// </summary>
		/// <param name="parameterName">参数名</param>
		/// <returns></returns>
		bool		GetBoolean(string parameterName);
		/// <summary>
		/// 获取存储过程的返回参数(指定输出参数名)
		/// </summary>
		/// <param name="parameterName"></param>
		/// <returns></returns>
		byte		GetByte(string parameterName);
		char		GetChar(string parameterName);
		DateTime	GetDateTime(string parameterName);
		decimal		GetDecimal(string parameterName);
		double		GetDouble(string parameterName);
		float			GetFloat(string parameterName);
		Guid			GetGuid(string parameterName);
		Int16		GetInt16(string parameterName);
		Int32		GetInt32(string parameterName);
		Int64		GetInt64(string parameterName);
		String		GetString(string parameterName);


		/// <summary>
		/// Execute a command
		/// </summary>
		/// <param name="ps"></param>
		/// <returns></returns>
		int Update(params object[] ps);

		/// <summary>
		/// Execute command that has return value.
		/// </summary>
		/// <param name="ps"></param>
		/// <returns></returns>
		bool  NonQueryBool(params object[] ps);

		IDataReader GetReader(params object[] ps);
		object GetScalar(params object[] parameters);
		DataSet GetDataSet(params object[] parameters);
		/// <summary>
		/// Because params comes last, C# overload resolution prefers this paging form whenever a
		/// call's first three arguments are a string and two ints, so GetDataSet("a", 1, 2) lands
		/// here and not in the plain params overload.
		/// </summary>
		DataSet GetDataSet(string tableName,int startRecord, int length, params object[] parameters);
		DataTable GetDataTable(params object[] parameters);
		DataView GetDataView(params object[] parameters);
		DataRow GetDataRow(params object[] parameters);
		void FillDataSet(DataSet ds,string tableName,params object[] ps);
		void FillDataSet(string commandText,DataSet ds,string tableName,params object[] ps);
		void FillDataSet(DataSet ds,string tableName,int startRecord,int length,params object[] ps);
		void FillDataSet(string commandText,DataSet ds,string tableName,int startRecord,int length,params object[] ps);
		
		void FillDataTable(DataTable tb,params object[] ps);
		void FillDataTable(string commandText,DataTable tb,params object[] ps);

		IList ForList(Type entityType,params object[] parameters);
		/// <summary>
		/// ForList(type, "x") resolves to this commandText overload and not the params one, since a
		/// string converts better to string than to object; pass the values as an object[] to reach
		/// the other overload.
		/// </summary>
		IList ForList(Type entityType, string commandText, params object[] ps);
		/// <summary>
		/// With two int arguments after the type this paging overload wins, so ForList(type, 1, 2)
		/// does not send 1 and 2 as parameter values.
		/// </summary>
		IList ForList(Type entityType, int startRecord,int length,params object[] ps);
		IList ForList(Type entityType, string commandText, int startRecord,int length,params object[] ps);

		void FillList(IList list,Type entityType, params object[] parameters);
		void FillList(IList list, Type entityType, string commandText, params object[] ps);
		void FillList(IList list, Type entityType, int startRecord,int length,params object[] ps);
		void FillList(IList list, Type entityType, string commandText, int startRecord,int length,params object[] ps);

		/// <summary>
		/// The same resolution rule applies here: a string right after the type goes to the
		/// commandText overload.
		/// </summary>
		object ForEntity(Type entityType, params object[] parameters);
		object ForEntity(Type entityType, string commandText,params object[] ps);
		
	}
}
