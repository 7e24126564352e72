/*
 * Builds ADO.NET objects from the System.Data.OleDb classes and reads database metadata through
 * the OLE DB schema rowsets. The table list, the view list and the per-table schema all get their
 * connection through the Connection property, which takes it from the manager got for this
 * provider and opens it. Afterwards they close the current manager when its AutoClose is set.
 * Table schemas are first looked up in a static cache shared by all instances, keyed by connection
 * string and table name. For the Oracle driver names checked, the rowset queries are also
 * restricted to an owner, taken as the user in the connection string.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Text;
using NDO.Common.Log;

namespace NDO.Provider
{
	public class OledbProvider:DBProvider 
	{
		private static ILog log=LogManager.GetLogger(typeof(OledbProvider));
		/// <summary>
		/// Taken from the manager on the first use of Connection and kept afterwards; it is null if
		/// the manager's connection is not an OleDbConnection.
		/// </summary>
		private OleDbConnection conn=null;
		private static Hashtable Caches=new Hashtable();	//存取schema信息
		private string dbOwner=null;
		
		#region 实现Provider接口

		public override IDbDataAdapter CreateDataAdapter()
		{
			return new OleDbDataAdapter();
		}

		public override IDbConnection CreateConnection()
		{
			return new OleDbConnection(connectionString);
		}

		public override IDbCommand CreateCommand()
		{
			return new OleDbCommand();
		}

		public override IDataParameter CreateParameter()
		{
			return new OleDbParameter();
		}

		public override IDataParameter CreateParameter(string paramName,DbType dbType,int size,ParameterDirection direction)
		{
			// Relies on the base overload yielding an OleDbParameter; otherwise the cast gives
			// null and setting Size throws.
			OleDbParameter oleDbParameter = base.CreateParameter(paramName,dbType,direction) as OleDbParameter;
			oleDbParameter.Size = size;
			return oleDbParameter;
		}

		public override void DeriveParameters(IDbCommand cmd)
		{
			OleDbCommandBuilder.DeriveParameters(cmd as OleDbCommand);
		}

		public void DeriveParameters(OleDbCommand cmd)
		{
			OleDbCommandBuilder.DeriveParameters(cmd);
		}
		#endregion
		
		/// <summary>
		/// OLE DB binds parameters by position through "?" markers, so neither SQL text nor
		/// parameter names carry a prefix.
		/// </summary>
		public override bool UseNamedPrefixInSql
		{
			get
			{
				return false;
			}
		}

		public override bool UseNamedPrefixInParameter
		{
			get
			{
				return false;
			}
		}

		public override string NamedPrefix
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// The name is lowercased but not trimmed, so "Integer" gives Integer while " Integer"
		/// matches no case; any unmatched name gives VarWChar.
		/// </summary>
		private OleDbType ConvertOleDbType(string strDbType)
		{
			OleDbType type = OleDbType.VarWChar;
			switch (strDbType.ToLower())
			{
				case "bigint" :
					type = OleDbType.BigInt;
					break;
				case "binary" :
					type = OleDbType.Binary;
					break;
				case "boolean" :
					type = OleDbType.Boolean;
					break;
				case "bstr" :
					type = OleDbType.BSTR;
					break;
				case "char" :
					type = OleDbType.Char;
					break;
				case "currency" :
					type = OleDbType.Currency;
					break;
				case "date" :
					type = OleDbType.Date;
					break;
				case "dbdate" :
					type = OleDbType.DBDate;
					break;
				case "dbdtime" :
					type = OleDbType.DBTime;
					break;
				case "dbtimestamp" :
					type = OleDbType.DBTimeStamp;
					break;
				case "decimal" :
					type = OleDbType.Decimal;
					break;
				case "double" :
					type = OleDbType.Double;
					break;
				case "empty" :
					type = OleDbType.Empty;
					break;
				case "error" :
					type = OleDbType.Error;
					break;
				case "filetime" :
					type = OleDbType.Filetime;
					break;
				case "guid" :
					type = OleDbType.Guid;
					break;
				case "idispatch" :
					type = OleDbType.IDispatch;
					break;
				case "integer" :
					type = OleDbType.Integer;
					break;
				case "iunknown" :
					type = OleDbType.IUnknown;
					break;
				case "longvarbinary" :
					type = OleDbType.LongVarBinary;
					break;
				case "longvarchar" :
					type = OleDbType.LongVarChar;
					break;
				case "longvarwchar" :
					type = OleDbType.LongVarWChar;
					break;
				case "numeric" :
					type = OleDbType.Numeric;
					break;
				case "propvariant" :
					type = OleDbType.PropVariant;
					break;
				case "single" :
					type = OleDbType.Single;
					break;
				case "smallint" :
					type = OleDbType.SmallInt;
					break;
				case "tinyint" :
					type = OleDbType.TinyInt;
					break;
				case "unsignedbigint" :
					type = OleDbType.UnsignedBigInt;
					break;
				case "unsignedint" :
					type = OleDbType.UnsignedInt;
					break;
				case "unsignedsmallint" :
					type = OleDbType.UnsignedSmallInt;
					break;
				case "unsignedtinyint" :
					type = OleDbType.UnsignedTinyInt;
					break;
				case "varbinary" :
					type = OleDbType.VarBinary;
					break;
				case "varchar" :
					type = OleDbType.VarChar;
					break;
				case "variant" :
					type = OleDbType.Variant;
					break;
				case "varnumeric" :
					type = OleDbType.VarNumeric;
					break;
				case "varwchar" :
					type = OleDbType.VarWChar;
					break;
				case "wchar" :
					type = OleDbType.WChar;
					break;
				default :
					break;
			}
			return type;
		}

		/// <summary>
		/// The name is trimmed and lowercased first: "string" and "varchar" give "VarChar", money,
		/// smallmoney, float, numeric and decimal all give "Decimal", both date kinds give "Date",
		/// and any unknown name falls back to "VarChar".
		/// </summary>
		public override string CSToDbType(string cstype)
		{
			switch(cstype.Trim().ToLower())
			{
				case "varchar":
				case "string":
					return "VarChar";
				case "nvarchar":
					return "LongVarChar";
				case "char":
					return "Char";
				case "nchar":
					return "NChar";
				case "text":
					return "LongVarChar";
				case "ntext":
					return "LongVarChar";
				case "datetime":
					return "Date";
				case "smalldatetime":
					return "Date";
				case "smallint":
					return "SmallInt";
				case "int":
					return "Integer";
				case "bigint":
					return "BigInt";
				case "money":
				case "smallmoney":
				case "float":
				case "numeric":
				case "decimal":
					return "Decimal";
				case "bool":
					return "Boolean";
				case "bit":
					return "Bit";
				case "binary":
					return "Binary";
				default:
					return "VarChar";
			}
		}

		
		#region 支持元数据访问接口
		/// <summary>
		/// Compares the driver name of the connection; reading it goes through Connection, so it
		/// may open the manager's connection.
		/// </summary>
		private bool IsOracleProvider
		{
			get
			{
				if(Connection.Provider=="OraOLEDB.Oracle" || Connection.Provider=="MSDAORA.1")
					return true;
				else
					return false;
			}
		}

		private bool IsSQLProvider
		{
			get
			{
				if(Connection.Provider=="SQLOLEDB")
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// Each read makes sure the manager is open, so callers can query schema rowsets straight
		/// away; the schema methods close it again when AutoClose is set.
		/// </summary>
		private OleDbConnection Connection
		{
			get
			{
				INDOManager ndoMgr=NDOManager.GetInstance(this);
				if(conn==null)
					conn=ndoMgr.Connection as OleDbConnection;							
				if(!ndoMgr.IsOpen())
					ndoMgr.Open();
				return conn;
			}
		}

		/// <summary>
		/// Parsed from the connection string's user on the first read and kept for every later
		/// read.
		/// </summary>
		private string DbOwner
		{
			get
			{
				if(dbOwner!=null)
					return dbOwner;
				else
				{
					dbOwner=DbConnectionString.Parse(this.connectionString).User;
					return dbOwner;
				}
			}
		}

		/// <summary>
		/// These overrides pass straight to the base provider; only the table and view lists and
		/// the table schema have OLE DB specific code here.
		/// </summary>
		public override DbSchema GetDbSchema()
		{
			return base.GetDbSchema ();
		}

		public override string[] GetTableList()
		{
			log.Info("------------得到所有表--------------");
			StringBuilder builder=new StringBuilder();

			try
			{
				// The four restrictions follow the Tables rowset order of catalog, schema, table
				// name and table type; only the type and, under Oracle, the schema are set, so
				// every table that passes them is listed.
				object[] restrictions=new object[4];
				restrictions[3]="TABLE";
				if(IsOracleProvider) 
					restrictions[1]=this.DbOwner;

				DataTable dt=Connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables,restrictions);				
				
				//不缓存表名信息，因为有可能在运行时更新了表
				if(NDOManager.CurrentInstance.AutoClose) 
					NDOManager.CurrentInstance.Close();

				foreach(DataRow row in dt.Rows)					
				{				
					// Names are joined with "|" and split again at the end; e.g. rows A and B give
					// "A|B|", trimmed to "A|B", then {"A","B"}.
					builder.Append(row["TABLE_NAME"] as string).Append("|");
				}
				// With no rows the builder is empty, and the result is an empty list.
				if(builder.Length > 0)
					builder.Remove(builder.Length - 1,1);
				log.Info("------------得到所有表完成-----------");
			}
			catch(Exception e)
			{				
				// A failure is only logged; the method still returns an array built from whatever
				// the builder holds.
				log.Error(e.Message);
			}
			return builder.Length == 0 ? new string[0] : builder.ToString().Split('|');
		}

		public override string[] GetViewList()
		{
			log.Info("------------得到所有表--------------");
			StringBuilder builder=new StringBuilder();

			try
			{
				object[] restrictions=new object[4];
				restrictions[3]="VIEW";
				if(IsOracleProvider) 
					restrictions[1]=this.DbOwner;

				// The same "VIEW" type restriction and owner filter are applied as in the table
				// list, on the same rowset: the Views rowset takes no type restriction.
				DataTable dt=Connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables,restrictions);				
				
				//不缓存表名信息，因为有可能在运行时更新了表
				if(NDOManager.CurrentInstance.AutoClose) 
					NDOManager.CurrentInstance.Close();

				foreach(DataRow row in dt.Rows)					
				{				
					builder.Append(row["TABLE_NAME"] as string).Append("|");
				}
				if(builder.Length > 0)
					builder.Remove(builder.Length - 1,1);
				log.Info("------------得到所有表完成-----------");
			}
			catch(Exception e)
			{				
				// As in the table list, a failure here is only logged and an array is still
				// returned.
				log.Error(e.Message);
			}
			return builder.Length == 0 ? new string[0] : builder.ToString().Split('|');
		}

		public override string[] GetSPList()
		{
			return base.GetSPList();
		}

		/// <summary>
		/// E.g. connection string S and table Orders give the key "S_TABLE_Orders", so equal table
		/// names under different connection strings stay apart in the static cache.
		/// </summary>
		private string TableCacheKey(string tableName)
		{
			return connectionString+"_TABLE_"+tableName;
		}

		public override TableSchema GetTableSchema(string tableName)
		{
			// A cached schema is returned without touching the connection.
			if(Caches.Contains(TableCacheKey(tableName)))
				return Caches[TableCacheKey(tableName)] as TableSchema;

			TableSchema ts=new TableSchema();
			ts.Name=tableName;

			//与GetTableList不同，因为GetTableList要求快速，
			//因此不需要一次性取出所有信息，而记录该表的信息则不同
			//首先是取出所有列信息
			object[] columnRestrictions=new object[4];
			object[] pkRestrictions=new object[4];
			// The foreign-key rowset is restricted by the referenced table first (entries 0-2)
			// and by the table that owns the key after (3-5): this table's own keys are asked for.
			object[] fkRestrictions=new object[6];
			// DbOwner is read first, on the column restriction, which fills the dbOwner field that
			// the next two lines read directly; putting them before it would leave those
			// restrictions null on a first call.
			if(IsOracleProvider)
			{
				columnRestrictions[1]=DbOwner;
				pkRestrictions[1]=dbOwner;
				fkRestrictions[4]=dbOwner;
			}			
			columnRestrictions[2]=tableName;
			pkRestrictions[2]=tableName;
			fkRestrictions[5]=tableName;

			try
			{
				DataTable dt=Connection.GetOleDbSchemaTable(OleDbSchemaGuid.Columns,columnRestrictions);
				foreach(DataRow row in dt.Rows)					
				{
					TableSchema.ColumnSchema cs=new TableSchema.ColumnSchema();
					cs.Table=ts;				
					cs.Name=(string)row["COLUMN_NAME"];
					// DATA_TYPE holds the numeric OLE DB type code; parsing its text as the enum
					// gives the member name, e.g. 3 becomes "Integer".
					cs.ColumnType=((OleDbType)Enum.Parse(typeof(OleDbType),row["DATA_TYPE"].ToString())).ToString();
					cs.Order=short.Parse(row["ORDINAL_POSITION"].ToString());
					// IS_NULLABLE is read through its text, so it must read "True" or "False" for
					// bool.Parse to succeed.
					cs.IsNullable=bool.Parse(row["IS_NULLABLE"].ToString());
					ts.Columns.Add(cs);
				}				

				//获取该表的主键信息
				DataTable dtPKs=Connection.GetOleDbSchemaTable(OleDbSchemaGuid.Primary_Keys,pkRestrictions);
				if(dtPKs!=null && dtPKs.Rows.Count>0)
				{					
					foreach(DataRow row in dtPKs.Rows)
					{
						// Key rows are matched to loaded columns by name; a row naming no loaded
						// column, or with a null PRIMARY_KEY, is passed over. Each match is
						// flagged and appended to the table's key in rowset order.
						TableSchema.ColumnSchema cs=	ts.Columns[row["COLUMN_NAME"] as string];
						if(cs!=null && row["PRIMARY_KEY"]!=System.DBNull.Value)						
						{
							cs.IsPK=true;
							ts.key.Columns.Add(cs);
						}
					}
				}			
				//获取该表的外键信息
				DataTable dtFKs=Connection.GetOleDbSchemaTable(OleDbSchemaGuid.Foreign_Keys,fkRestrictions);
				if(dtFKs!=null && dtFKs.Rows.Count>0)
				{					
					foreach(DataRow row in dtFKs.Rows)					
					{
						// FK_COLUMN_NAME names the column in this table that holds the foreign
						// key.
						TableSchema.ColumnSchema cs=	ts.Columns[row["FK_COLUMN_NAME"] as string];
						if(cs!=null && row["FK_COLUMN_NAME"]!=System.DBNull.Value)
							cs.IsFK=true;

						// This recurses into the referenced table; a key that points back to its
						// own table uses the schema being built. A cycle through other tables
						// keeps recursing because a schema is only cached by the caller.
						TableSchema rts=(string)row["PK_TABLE_NAME"]==tableName ? ts : this.GetTableSchema((string)row["PK_TABLE_NAME"]);
						//外键指向的表却不存在
						if(rts==null)
							continue;
						else
						{
							// The link runs both ways: the column points to the referenced schema,
							// and that schema is given this table through AddManyRelation.
							cs.RelatedTable=rts;
							rts.AddManyRelation(ts);
						}
					}
				}
			}
			catch(Exception e)
			{				
				// A failure is logged and thrown again: a partly filled schema is not returned.
				log.Error(e.Message, e);
				throw;
			}		
			finally
			{
				// The connection is closed on success and failure alike.
				if(NDOManager.CurrentInstance.AutoClose) 
					NDOManager.CurrentInstance.Close();
			}
			
			return ts;
		}

		public override ViewSchema GetViewSchema(string vwName)
		{
			return base.GetViewSchema (vwName);
		}

		public override ProcedureSchema GetSPSchema(string sp)
		{
			return base.GetSPSchema (sp);
		}

		public override string GetForeignKeyTableName(string fkColumnName)
		{
			return base.GetForeignKeyTableName (fkColumnName);
		}

		#endregion
	}
}
