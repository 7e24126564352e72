/*
 * Extends IDbManager with factories for statements and stored procedures, optionally given command
 * text, and for queries and active records bound to a table name.
 */
using System.Data.Common;

using NDO.Provider;

namespace NDO
{
	/// <summary>
	/// NDOManager 的摘要说明。
	/// </summary>
	public interface INDOManager:IDbManager
	{
		#region DataBase Objects

		IStatement		CreateStatement(string commandText);
		IProcedure		CreateProcedure(string commandText);
		IStatement		CreateStatement();
		IProcedure		CreateProcedure();

		Query			CreateQuery(string tableName);
		Query			CreateQuery(string tableName,string tableAlias);
		ActiveRecord	CreateActiveRecord(string tableName);


		#endregion
	}
}
