/*
 * Internal contract for reading database structure: the whole schema, one table, view or procedure
 * by name, lists of names, and the table behind a foreign key column.
 */
namespace NDO
{
	/// <summary>
	/// ISchemaProvider 是数据库架构接口.
	/// </summary>
	internal interface ISchemaProvider
	{
		/// <summary>
		/// 取架构
		/// </summary>
		/// <returns></returns>
		DbSchema GetDbSchema();
	
		TableSchema		GetTableSchema(string tableName);
	
		ViewSchema		GetViewSchema(string vwName);
	
		ProcedureSchema GetSPSchema(string sp);

		string GetForeignKeyTableName(string fkColumnName);
	
		string[]	GetTableList();

		string[]	GetViewList();

		string[]	GetSPList();
	}
}
