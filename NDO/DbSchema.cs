/*
 * Holds one database's schema as a connection string plus table, view and stored procedure
 * collections, each reached through a plain get/set property. Nothing here opens the connection or
 * loads the collections; whoever builds the schema assigns them.
 */
namespace NDO
{
	#region	Class	DBSchema
	/// <summary>
	/// DBSchema 是实现数据库结构的基类.
	/// </summary>
	public class DbSchema 
	{
		#region	Privates
		/// <summary>
		/// All four fields start null, and neither constructor creates the collections, so Tables,
		/// Views and Procedures return null until they are set.
		/// </summary>
		private string connectionString=null;
		private TableSchemaCollection tables=null;
		private ViewSchemaCollection views=null;
		private ProcedureSchemaCollection procedures=null;
		#endregion
		#region	Construction
		public DbSchema()
		{
		}

		public DbSchema(string connectionString)
		{
			this.connectionString=connectionString;
		}

		#endregion
		#region	Property
		/// <summary>
		/// 数据库连接字符串.
		/// </summary>
		public	string ConnectionString
		{
			get
			{
				return connectionString;
			}
			set
			{
				connectionString=value;
			}
		}
		/// <summary>
		/// 数据库表集合.
		/// </summary>
		public	TableSchemaCollection	 Tables
		{
			get
			{
				return tables;
			}
			set
			{
				tables=value;
			}
		}
		/// <summary>
		/// 数据库视图
		/// </summary>
		public	ViewSchemaCollection	Views
		{
			get
			{
				return views;
			}
			set
			{
				views=value;
			}
		}
		/// <summary>
		/// 数据库存储过程.
		/// </summary>
		public	ProcedureSchemaCollection	Procedures
		{
			get
			{
				return procedures;
			}
			set
			{
				procedures=value;
			}
		}
		#endregion
	}
	#endregion
}
