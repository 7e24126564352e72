/*
 * Implements the SQL Server side of DBProvider. It builds SqlClient connections, commands,
 * adapters and parameters, and it maps SQL Server type names to DbType, SqlDbType and type-name
 * strings. It also reads the database catalog into schema objects. GetDbSchema opens one manager
 * connection and loads tables with their columns, then views, then primary and foreign keys
 * (looked up among the tables already loaded), and last the stored procedures, whose parameters
 * come from the server. GetTableSchema first checks a static Hashtable shared by all instances
 * before querying, and two paging builders wrap a table or query in TOP subqueries on one ordered
 * key column.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace NDO.Provider
{
    /// <summary>
    /// Microsoft SQLDatabase Operate
    ///SqlDB数据库操作类
    /// </summary>
    public class SqlDBProvider : DBProvider
    {
        /// <summary>
        /// Separator added after each column's comma and newline in GetTableSchema's column list.
        /// The trim there removes NewLine.Length + 2 characters, which counts on the comma and this
        /// tab being one character each.
        /// </summary>
        private const string Tab = "\t";
        /// <summary>
        /// One logger shared by every instance. The schema loaders log the exceptions they catch
        /// here and do not rethrow them, so their callers get back partly filled or empty results
        /// instead of an error.
        /// </summary>
        private readonly static NDO.Common.Log.ILog log = NDO.Common.Log.LogManager.GetLogger(typeof(SqlDBProvider));
        /// <summary>
        /// Static, so one table is shared by every SqlDBProvider whatever its connection string.
        /// TableCacheKey puts the connection string in each key to keep entries from different
        /// databases apart. GetTableSchema reads from it with Contains and then the indexer.
        /// </summary>
        static Hashtable Caches = new Hashtable();

        #region Table Information Sql
        /// <summary>
        /// 获取所有表的信息
        /// </summary>
        private const string SqlForAllTables = "select a.Table_Schema as Owner,"
                               + "a.TABLE_NAME AS [Name], (select b.CONSTRAINT_NAME from INFORMATION_SCHEMA.TABLE_CONSTRAINTS b where b.CONSTRAINT_TYPE ='PRIMARY KEY' and a.Table_Name = b.Table_Name) as PrimaryName from INFORMATION_SCHEMA.TABLES a where a.table_name !='dtproperties' and a.table_type='BASE TABLE'";
        /// <summary>
        /// 获取所有VIEW的信息
        /// </summary>
        private const string SqlForAllViews = "select Table_Schema as Owner, TABLE_NAME AS [Name] from INFORMATION_SCHEMA.TABLES where table_name not in('syssegments','sysconstraints') and table_type='VIEW'";
        /// <summary>
        /// 获取所有存储过程的信息
        /// </summary>
        private const string SqlForAllProcedures = "select a.SPECIFIC_SCHEMA as Owner,a.SPECIFIC_NAME as SpName from INFORMATION_SCHEMA.ROUTINES a where a.SPECIFIC_NAME not like 'dt_%' and a.ROUTINE_TYPE ='PROCEDURE' order by a.SPECIFIC_NAME";

        /// <summary>
        /// 获取数据库中所有表的主键
        /// </summary>
        private const string SqlForPKs = "SELECT a.TABLE_NAME,b.COLUMN_NAME,a.CONSTRAINT_TYPE FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS a INNER JOIN INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE b ON a.CONSTRAINT_NAME = b.CONSTRAINT_NAME";
        /// <summary>
        /// 获取数据库中所有表的外键
        /// </summary>
        private const string SqlForFKs = "SELECT FK_TABLE_NAME = a.TABLE_NAME,FK_COLUMN_NAME = b.COLUMN_NAME,PK_TABLE_NAME = (SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE CONSTRAINT_NAME = C.UNIQUE_CONSTRAINT_NAME) FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS a INNER JOIN INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE b ON a.CONSTRAINT_NAME = b.CONSTRAINT_NAME inner join INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS c on a.CONSTRAINT_NAME = c.CONSTRAINT_NAME and a.CONSTRAINT_TYPE = 'FOREIGN KEY'";
        private const string SqlForIndex = "SELECT KCU.TABLE_NAME as TableName, KCU.COLUMN_NAME as ColumnName, TC.CONSTRAINT_TYPE as ConstraintType FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE KCU JOIN  INFORMATION_SCHEMA.TABLE_CONSTRAINTS TC ON KCU.CONSTRAINT_NAME=TC.CONSTRAINT_NAME WHERE KCU.TABLE_NAME=@tbName";

        /// <summary>
        /// 获取某表的字段详细信息
        /// </summary>
        private const string SqlForColumnInfoList = @"SELECT
	                            [Order]=a.colorder,
	                            Name=a.name,
	                            ColumnType=b.name,
	                            Length=a.length,
	                            [Precision]=COLUMNPROPERTY(a.id,a.name,'PRECISION'),
	                            Scale=isnull(COLUMNPROPERTY(a.id,a.name,'Scale'),0),
	                            IsIndentity=case when COLUMNPROPERTY( a.id,a.name,'IsIdentity')=1 then 'true' else 'false' end,
	                            [IsNullable]=case when a.isnullable=1 then 'true' else 'false' end,
	                            DefaultValue=isnull(e.text,''),
	                            Comment=isnull(g.[value],'') 
                           FROM 
	                            syscolumns a 
	                            left join systypes b on a.xusertype=b.xusertype 
	                            inner join sysobjects d on a.id=d.id  and (d.xtype='U' or d.xtype='V') and  d.name<>'dtproperties' 
	                            left join syscomments e on a.cdefault=e.id 
	                            left join sysproperties g on a.id=g.id and a.colid=g.smallid 
                            WHERE d.name=@tbName
                            order by a.id,a.colorder";
        /// <summary>
        /// 获取视图的字段详细信息
        /// </summary>
        private const string SqlForViewColumnInfoList = @"SELECT
	                        [Order]=a.colorder,
	                        Name=a.name,
	                        ColumnType=b.name,
	                        Length=a.length,
	                        [Precision]=COLUMNPROPERTY(a.id,a.name,'PRECISION'),
	                        Scale=isnull(COLUMNPROPERTY(a.id,a.name,'Scale'),0),
	                        [IsNullable]=case when a.isnullable=1 then 'true'else 'false' end,
	                        DefaultValue=isnull(e.text,''),
	                        Comment=isnull(g.[value],'') 
                        FROM 
	                        syscolumns a 
	                        left join systypes b on a.xusertype=b.xusertype 
	                        inner join sysobjects d on a.id=d.id  and (d.xtype='U' or d.xtype='V') and  d.name<>'dtproperties' 
	                        left join syscomments e on a.cdefault=e.id 
	                        left join sysproperties g on a.id=g.id and a.colid=g.smallid 
                        where d.name=@vwName
                        order by a.id,a.colorder";
        #endregion

        #region MyRegion

        /// <summary>
        /// Lists base tables with catalog, owner, name and type, leaving out sysdiagrams.
        /// </summary>
        private const string TABLE_SQL = "SELECT     TABLE_CATALOG AS [Database], TABLE_SCHEMA AS Owner, TABLE_NAME AS Name, TABLE_TYPE FROM         INFORMATION_SCHEMA.TABLES WHERE     (TABLE_TYPE = 'BASE TABLE') AND (TABLE_NAME <> N'sysdiagrams') ";

        private const string GET_TABLE_SQL = "SELECT KCU.TABLE_NAME as TableName FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE KCU  JOIN  INFORMATION_SCHEMA.TABLE_CONSTRAINTS TC  ON KCU.CONSTRAINT_NAME=TC.CONSTRAINT_NAME WHERE KCU.COLUMN_NAME=@columnName AND TC.CONSTRAINT_TYPE='PRIMARY KEY' ";

        #endregion MyRegion

        #region Configure
        /// <summary>
        ///Get named parameter for stored procedure prepare
        ///获取存储过程参数名，用于生成Sql。例如：Sql Server的参数名是@param name，而Oracle 的是:param name。
        /// </summary>
        /// <param name="parameterName">parameter name</param>
        /// <returns>named of parameter</returns>
        public override string GetNamedParameter(string parameterName)
        {
            // Adds @ only when it is missing, so "id" and "@id" both give "@id", and a second call
            // on the result adds nothing.
            if (parameterName.StartsWith("@"))
                return parameterName;
            else
                return "@" + parameterName;
        }

        /// <summary>
        ///Namedparameter character
        ///获取参数的正则表达式字符。
        /// </summary>
        public override string NamedPrefix
        {
            get
            {
                // Kept equal to the character that GetNamedParameter checks for and adds, so names
                // built by either path agree.
                return "@";
            }
        }

        /// <summary>
        ///Whether the identity value can be selected together with the insert
        ///是否支持在插入记录后返回生成的主键值
        /// </summary>
        public override bool SupportsIdentitySelectInInsert
        {
            // Goes with IdentitySelectString. SCOPE_IDENTITY only sees identity values made in the
            // current scope, so the select has to run in the same batch as the INSERT to return
            // that row's key.
            get { return true; }
        }//end property SupportsIdentitySelectInInsert

        /// <summary>
        ///SQL string for retrieve inserted record's Identity filed value.
        ///返回对应于插入记录后生成的主键的标识值的SQL语句
        /// </summary>
        public override string IdentitySelectString
        {
            get
            {
                // SCOPE_IDENTITY returns numeric(38,0), or NULL when the scope made no identity
                // value. The cast makes a non-null result come back as BIGINT, which SqlClient
                // reads as a long.
                return "select CAST( SCOPE_IDENTITY() AS BIGINT)";
            }
        }//end property IdentitySelectString

        #endregion

        #region ADO.net Object create
        /// <summary>
        ///create a data adapter for sql
        ///创建一个DataAdapter对象
        /// </summary>
        /// <returns>SqlDataAdapter</returns>
        public override IDbDataAdapter CreateDataAdapter()
        {
            // The adapter has no commands or connection attached yet; the caller supplies them.
            return new SqlDataAdapter();
        }

        /// <summary>
        ///create a connection object for sql
        ///创建一个与数据库的连接对象
        /// </summary>
        /// <returns>the a sql connection of microsoft</returns>
        public override IDbConnection CreateConnection()
        {
            // Each call returns a new, unopened connection built from the inherited
            // connectionString. The caller opens and disposes it, as GetSPSchema does.
            return new SqlConnection(connectionString);
        }//end method CreateConnection

        /// <summary>
        ///create  a command for sql
        ///创建一个SqlCommand
        /// </summary>
        /// <returns>the sql command</returns>
        public override IDbCommand CreateCommand()
        {
            // The command has no connection or text; callers set both before running it.
            return new SqlCommand();
        }//end method CreateCommand


        /// <summary>
        ///Generate a SQL parameter , used by sql stataments.
        ///返回一个参数对象,该参数将在预编译的SQLStatement中使用
        /// </summary>
        /// <param name="stmt">the statement object</param>
        /// <param name="col">the column schema</param>
        /// <param name="value">the value of the serial parameter</param>
        public override void GenerateParameter(IStatement stmt, TableSchema.ColumnSchema col, object value)
        {
            // ColumnType holds the SQL Server type name from the schema loaders. Lowercasing lets
            // the switch match it in any case.
            string ty = col.ColumnType.ToLower();
            switch (ty)
            {
                case "ntext":
                case "text":
                    // text and ntext keep the DbType already stored on the column, which GetDbType
                    // sets to String, and pass size 0.
                    stmt.MakeInParam(col.Name, col.DbType, 0, value);
                    break;
                case "int":
                    // The sizes passed for the fixed-width integer types are their byte widths: 4
                    // for int, 8 for bigint, 2 for smallint and 1 for bit.
                    stmt.MakeInParam(col.Name, DbType.Int32, 4, value);
                    break;
                case "bigint":
                    stmt.MakeInParam(col.Name, DbType.Int64, 8, value);
                    break;
                case "bit":
                    stmt.MakeInParam(col.Name, DbType.Boolean, 1, value);
                    break;
                case "datetime":
                case "smalldatetime":
                    stmt.MakeInParam(col.Name, DbType.DateTime, 4, value);
                    break;
                case "smallint":
                    stmt.MakeInParam(col.Name, DbType.Int16, 2, value);
                    break;
                case "real":
                case "numeric":
                case "float":
                case "decimal":
                    // All four numeric names share DbType.Decimal. This matches GetDbType, which
                    // also maps real, float, numeric and decimal to Decimal.
                    stmt.MakeInParam(col.Name, DbType.Decimal, 9, value);
                    break;
                case "guid":
                    stmt.MakeInParam(col.Name, DbType.Guid, 18, value);
                    break;
                case "char":
                    stmt.MakeParam(new NDOParameter(col.Name, value, DbType.AnsiStringFixedLength));
                    break;
                case "varchar":
                    // varchar uses one byte per character, so its length is the size as it is.
                    stmt.MakeParam(new NDOParameter(col.Name, value, DbType.String, col.Length, ParameterDirection.Input));
                    break;
                case "nvarchar":
                case "nchar":
                    // syscolumns.length counts bytes, and nchar and nvarchar use two bytes per
                    // character, so halving gives a size in characters. For example, nvarchar(50)
                    // has length 100, which gives size 50.
                    stmt.MakeParam(new NDOParameter(col.Name, value, DbType.String, col.Length / 2, ParameterDirection.Input));
                    break;
                default:
                    // Any type name not listed gets a parameter with no type or size of its own.
                    stmt.MakeInParam(col.Name, value);
                    // Preparing a command needs explicit types and sizes, and this parameter has
                    // neither, so IsPrepare is set to false and the statement runs unprepared.
                    stmt.IsPrepare = false;
                    break;
            }
        }

        /// <summary>
        ///create a parameter object for microsoft sql
        ///创建一个参数对象
        /// </summary>
        /// <returns>the sql parameter object</returns>
        public override IDataParameter CreateParameter()
        {
            return new SqlParameter();
        }//end method CreateParameter

        /// <summary>
        ///create a parameter object with initialize values for microsoft sql
        ///根据参数的名称，类型，大小，方向创建一个参数对象
        /// </summary>
        /// <param name="paramName">the parameter name</param>
        /// <param name="dbType">the parameter's data type</param>
        /// <param name="size">the max size of the parameter value</param>
        /// <param name="direction">the direction of the parameter,input or output</param>
        /// <returns>a  new parameter writed infomation</returns>
        public override IDataParameter CreateParameter(string paramName, DbType dbType, int size, ParameterDirection direction)
        {
            // The cast counts on the name-only overload returning a SqlParameter built by this
            // provider.
            SqlParameter param = (SqlParameter)CreateParameter(paramName);
            param.Direction = direction;
            // DefaultSizeValue means no size was given. Size is then left unset, and SqlClient
            // takes the size from the value.
            if (size != NDOParameter.DefaultSizeValue)
                param.Size = size;
            // DbType is set last. On a SqlParameter, setting DbType also sets the matching
            // SqlDbType.
            param.DbType = dbType;
            return param;
        }

        /// <summary>
        ///create a parameter object with initialize values for microsoft sql
        ///根据参数的名称，类型，大小，方向创建一个参数对象
        /// </summary>
        /// <param name="np">a NDOParameter</param>
        /// <returns>a  new parameter writed infomation</returns>
        public override IDataParameter CreateParameter(NDOParameter np)
        {
            // The base class builds the parameter from np's fields; only the size rule below is
            // added for SqlClient.
            SqlParameter param = (SqlParameter)base.CreateParameter(np);
            // Same rule as the other overload: DefaultSizeValue leaves the size to be taken from
            // the value.
            if (np.Size != NDOParameter.DefaultSizeValue)
                param.Size = np.Size;
            return param;
        }

        /// <summary>
        /// 存储过程参数发现
        /// </summary>
        /// <param name="cmd"></param>
        public override void DeriveParameters(IDbCommand cmd)
        {
            // The cast means only SqlCommand instances work here. The command needs an open
            // connection and CommandType.StoredProcedure, and its Parameters collection is
            // replaced with the list the server reports, with the return value first.
            SqlCommandBuilder.DeriveParameters((SqlCommand)cmd);
        }

        public void DeriveParameters(SqlCommand cmd)
        {
            // Overload for callers that already hold a SqlCommand, so no cast is needed.
            SqlCommandBuilder.DeriveParameters(cmd);
        }

        /// <summary>
        /// SqlCommandBuilder puts the procedure's return value first, so a caller's values start at 1.
        /// </summary>
        public override int UserParametersStartIndex
        {
            get { return 1; }
        }

        #endregion

        #region Database Type to sql data  type
        /// <summary>
        ///translate a database type string to SqlDbType
        ///将一个表示数据库数据类型的字串转换成对应的SqlClient.SqlDbType
        /// </summary>
        /// <param name="strDbType">the sql server data type</param>
        /// <returns>SqlClient.SqlDbType</returns>
        private SqlDbType ConvertSqlDbType(string strDbType)
        {
            // Type starts as Int, so any name not matched below returns Int. For example,
            // "numeric", or "nvarchar(50)" with its size text, both fall to the default.
            SqlDbType type = SqlDbType.Int;
            // Trimming and lowercasing let " NVarChar " match the nvarchar case.
            strDbType = strDbType.Trim().ToLower();

            switch (strDbType)
            {
                case "bigint":
                    type = SqlDbType.BigInt;
                    break;
                case "binary":
                    type = SqlDbType.Binary;
                    break;
                case "bit":
                    type = SqlDbType.Bit;
                    break;
                case "char":
                    type = SqlDbType.Char;
                    break;
                case "datetime":
                    type = SqlDbType.DateTime;
                    break;
                case "decimal":
                    type = SqlDbType.Decimal;
                    break;
                case "float":
                    type = SqlDbType.Float;
                    break;
                case "image":
                    type = SqlDbType.Image;
                    break;
                case "int":
                    type = SqlDbType.Int;
                    break;
                case "money":
                    type = SqlDbType.Money;
                    break;
                case "nchar":
                    type = SqlDbType.NChar;
                    break;
                case "ntext":
                    type = SqlDbType.NText;
                    break;
                case "nvarchar":
                    type = SqlDbType.NVarChar;
                    break;
                case "real":
                    type = SqlDbType.Real;
                    break;
                case "smalldatetime":
                    type = SqlDbType.SmallDateTime;
                    break;
                case "smallint":
                    type = SqlDbType.SmallInt;
                    break;
                case "smallmoney":
                    type = SqlDbType.SmallMoney;
                    break;
                case "text":
                    type = SqlDbType.Text;
                    break;
                case "timestamp":
                    type = SqlDbType.Timestamp;
                    break;
                case "tinyint":
                    type = SqlDbType.TinyInt;
                    break;
                case "uniqueidentifier":
                    type = SqlDbType.UniqueIdentifier;
                    break;
                case "varbinary":
                    type = SqlDbType.VarBinary;
                    break;
                case "varchar":
                    type = SqlDbType.VarChar;
                    break;
                case "variant":
                    type = SqlDbType.Variant;
                    break;
                default:
                    break;
            }
            return type;
        }

        /// <summary>
        /// 根据数据库类型获取DbType
        /// </summary>
        /// <param name="sqlType">sql 类型</param>
        /// <returns>DbType</returns>
        public DbType GetDbType(string sqlType)
        {
            // Unlike ConvertSqlDbType, the input is not trimmed or lowercased. "INT" misses every
            // case and falls to the default, giving String.
            switch (sqlType)
            {
                case "bigint":
                    return DbType.Int64;
                case "binary":
                    return DbType.Binary;
                case "bit":
                    return DbType.Boolean;
                case "char":
                    return DbType.AnsiStringFixedLength;
                case "datetime":
                    return DbType.DateTime;
                case "decimal":
                    return DbType.Decimal;
                case "float":
                    // float and real map to Decimal, not Double, and GenerateParameter sends those
                    // types as Decimal to match.
                    return DbType.Decimal;
                case "image":
                    return DbType.Binary;
                case "int":
                    return DbType.Int32;
                case "money":
                    return DbType.Currency;
                case "nchar":
                    return DbType.String;
                case "ntext":
                    return DbType.String;
                case "numeric":
                    return DbType.Decimal;
                case "nvarchar":
                    return DbType.String;
                case "real":
                    return DbType.Decimal;
                case "smalldatetime":
                    return DbType.DateTime;
                case "smallint":
                    return DbType.Int16;
                case "smallmoney":
                    return DbType.Currency;
                case "sql_variant":
                    return DbType.String;
                case "sysname":
                    return DbType.String;
                case "text":
                    return DbType.String;
                case "timestamp":
                    return DbType.Time;
                case "tinyint":
                    return DbType.Int16;
                case "uniqueidentifier":
                    return DbType.Guid;
                case "varbinary":
                    return DbType.Binary;
                case "varchar":
                    return DbType.String;
                default:
                    return DbType.String;
            }
        }//end method GetDbType

        /// <summary>
        ///Convert d datatype decription string to a DbType
        ///将一个用于描述C#数据类型的字符串转换成对应DbType类型值
        /// </summary>
        /// <param name="cstype">C# data type string</param>
        /// <returns>DbType</returns>
        public override string CSToDbType(string cstype)
        {
            //Convert c# data type to ado.net DbType
            cstype = cstype.Trim().ToLower();
            // Returns the name of a SqlDbType member as text, not a DbType value. It accepts C#
            // names (string, bool) as well as SQL names. Anything unknown, including a C# name
            // such as long, returns "VarChar".
            switch (cstype)
            {
                case "varchar":
                case "string":
                    return "VarChar";
                case "nvarchar":
                    return "NVarChar";
                case "char":
                    return "Char";
                case "nchar":
                    return "NChar";
                case "text":
                    return "Text";
                case "ntext":
                    return "NText";
                case "datetime":
                    return "DateTime";
                case "smalldatetime":
                    return "SmallDateTime";
                case "smallint":
                    return "SmallInt";
                case "tinyint":
                    return "TinyInt";
                case "int":
                    return "Int";
                case "bigint":
                    return "BigInt";
                case "float":
                    return "Float";
                case "real":
                    return "Real";
                case "numeric":
                case "decimal":
                    return "Decimal";
                case "money":
                    return "Money";
                case "smallmoney":
                    return "SmallMoney";
                case "bool":
                case "bit":
                    return "Bit";
                case "binary":
                    return "Binary";
                case "varbinary":
                    return "VarBinary";
                case "image":
                    return "Image";
                case "uniqueidentifier":
                    return "UniqueIdentifier";
                case "timestamp":
                    return "Timestamp";
                default:
                    return "VarChar";
            }
        }
        #endregion

        #region Database Meta Information
        /// <summary>
        /// 获取数据库Schema
        /// </summary>
        /// <returns>DbSchema</returns>
        public override DbSchema GetDbSchema()
        {
            // Created before the try so that something is always returned. If loading fails, it
            // holds only the parts assigned before the exception.
            DbSchema ds = new DbSchema(connectionString);
            NDO.IDbManager dbMgr = null;
            try
            {
                // The same manager object is used as INDOManager to run statements and as
                // IDbManager to open and close.
                NDO.INDOManager mgr = NDOManager.GetInstance(this);
                dbMgr = mgr;
                // AutoClose is switched off and Open is called once, and then that one mgr is
                // passed to every loader below.
                dbMgr.AutoClose = false;
                dbMgr.Open();
                log.Info("------------开始加载数据库Schema----");

                ds.Tables = GetTables(mgr, ds);
                ds.Views = GetViews(mgr, ds);
                // The order matters: LoadPKs and LoadFKs look tables up in ds.Tables, so Tables
                // must already be assigned. Views must come before nothing else, but keys need
                // tables.
                LoadPKs(mgr, ds);
                LoadFKs(mgr, ds);

                log.Info("------------加载存储过程-------------");
                // Procedures load last, over the same open connection, because GetSPs builds its
                // command on mgr.Connection and DeriveParameters needs that connection open.
                ds.Procedures = GetSPs(mgr, ds);
                log.Info("------------加载数据库Schema完成-----");
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so GetDbSchema returns normally with
                // whatever was loaded before the failure.
                log.Error(ex.Message, ex);
            }
            finally
            {
                // AutoClose is off, so the connection is closed here, on failure as well.
                if (dbMgr != null)
                    dbMgr.Close();
            }

            return ds;
        }

        #region Load Schema

        /// <summary>
        /// 获取表
        /// </summary>
        /// <param name="mgr">INDOManager</param>
        /// <param name="database">DbSchema</param>
        /// <returns>Tables</returns>
        private TableSchemaCollection GetTables(INDOManager mgr, DbSchema database)
        {
            // Created before the try, so a failure part-way still returns the tables added up to
            // that point.
            TableSchemaCollection Tables = new TableSchemaCollection();
            try
            {
                // One row per base table, with owner, name and primary key constraint name;
                // PrimaryName is not read here.
                DataTable dtTables = mgr.CreateStatement(SqlForAllTables).GetDataTable();

                TableSchema tbSchema;
                foreach (DataRow r in dtTables.Rows)
                {

                    // The casts expect Owner and Name to be non-null strings. An exception here
                    // ends the loop, and the catch returns the tables gathered so far.
                    tbSchema = new TableSchema(database, (string)r["Owner"], (string)r["Name"]);
                    Tables.Add(tbSchema);
                    // Columns load per table, one query each, right after the table is added. A
                    // failure inside LoadTableColumns is logged there, and the loop goes on with
                    // the next table.
                    LoadTableColumns(mgr, tbSchema);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
            return Tables;
        }

        /// <summary>
        /// 加载表字段
        /// </summary>
        /// <param name="mgr">INDOManager</param>
        /// <param name="table">TableSchema</param>
        private void LoadTableColumns(INDOManager mgr, TableSchema table)
        {
            try
            {
                //获取字段信息
                DataTable dt = mgr.CreateStatement(SqlForColumnInfoList).MakeInParam("tbName",table.Name).GetDataTable();
                // Each row from the column query becomes one ColumnSchema, in the query's
                // colorder.
                TableSchema.ColumnSchema column;

                foreach (DataRow row in dt.Rows)
                {
                    column = new TableSchema.ColumnSchema();
                    column.Table = table;
                    column.Name = (string)row["Name"];
                    column.ColumnType = (string)row["ColumnType"];
                    // colorder and length are smallint in syscolumns, so the boxed values are
                    // Int16 and must be unboxed as Int16. An int cast would throw
                    // InvalidCastException.
                    column.Order = (Int16)row["Order"];
                    column.Length = (Int16)row["Length"];
                    // The CASE in the query returns the strings 'true' or 'false', which is the
                    // text bool.Parse accepts.
                    column.IsIndentity = bool.Parse((string)row["IsIndentity"]);
                    column.IsNullable = bool.Parse((string)row["IsNullable"]);
                    column.Comment = (string)row["Comment"];
                    // COLUMNPROPERTY returns int, so Precision and Scale unbox as int. Scale is
                    // wrapped in isnull and so is never DBNull.
                    column.Precision = (int)row["Precision"];
                    column.Scale = (int)row["Scale"];
                    // Derived after ColumnType is set, using GetDbType's case-sensitive mapping.
                    // GenerateParameter later reads this DbType for text and ntext columns.
                    column.DbType = GetDbType(column.ColumnType);

                    table.Columns.Add(column);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取视图
        /// </summary>
        /// <param name="mgr">INDOManager</param>
        /// <param name="database">DbSchema</param>
        /// <returns>Views</returns>
        private ViewSchemaCollection GetViews(INDOManager mgr, DbSchema database)
        {
            // Created before the try for the same reason as in GetTables: views added before an
            // error are still returned.
            ViewSchemaCollection Views = new ViewSchemaCollection();
            try
            {
                // One row per view with owner and name; the system views named in the query are
                // left out.
                DataTable dtTables = mgr.CreateStatement(SqlForAllViews).GetDataTable();

                ViewSchema vwSchema;
                foreach (DataRow r in dtTables.Rows)
                {
                    vwSchema = new ViewSchema();
                    vwSchema.Database = database;
                    vwSchema.Owner = (string)r["Owner"];
                    vwSchema.Name = (string)r["Name"];

                    Views.Add(vwSchema);
                    // Each view's columns are read right after the view is added, by its name
                    // only, through @vwName.
                    LoadViewColumns(mgr, vwSchema);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
            return Views;
        }

        /// <summary>
        /// 加载视图字段
        /// </summary>
        /// <param name="mgr">INDOManager</param>
        /// <param name="view">ViewSchema</param>
        private void LoadViewColumns(INDOManager mgr, ViewSchema view)
        {
            try
            {
                //获取字段信息
                DataTable dt = mgr.CreateStatement(SqlForViewColumnInfoList).MakeInParam("vwName",view.Name).GetDataTable();
                ViewSchema.ViewColumnSchema column;

                foreach (DataRow row in dt.Rows)
                {
                    column = new ViewSchema.ViewColumnSchema();
                    column.View = view;
                    column.Name = (string)row["Name"];
                    column.ColumnType = (string)row["ColumnType"];
                    column.Order = (Int16)row["Order"];
                    column.Length = (Int16)row["Length"];
                    // Unlike table columns, view columns get no identity flag and no DbType. The
                    // view query has no IsIndentity column, and GetDbType is not called here.
                    column.IsNullable = bool.Parse((string)row["IsNullable"]);
                    column.Comment = (string)row["Comment"];
                    column.Precision = (int)row["Precision"];
                    column.Scale = (int)row["Scale"];

                    view.Columns.Add(column);
                }

            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取主键
        /// </summary>
        /// <param name="mgr">INDOManager</param>
        /// <param name="database">DbSchema</param>
        private void LoadPKs(INDOManager mgr, DbSchema database)
        {
            // Reads every constraint column in the database. UNIQUE, CHECK, PRIMARY KEY and
            // FOREIGN KEY rows all arrive here and are told apart by CONSTRAINT_TYPE.
            DataTable dtPKs = mgr.CreateStatement(SqlForPKs).GetDataTable();
            if (dtPKs == null || dtPKs.Rows.Count < 0)
                return;
            foreach (DataRow r in dtPKs.Rows)
            {
                // Looked up by table name only; the schema is not part of the key. The null check
                // skips rows for tables that are not in database.Tables.
                TableSchema ts = database.Tables[(string)r["TABLE_NAME"]];
                if (ts == null)
                    continue;

                // The loop expects the column to be present. c is used below with no null check.
                TableSchema.ColumnSchema c = ts.Columns[(string)r["COLUMN_NAME"]];

                switch ((string)r["CONSTRAINT_TYPE"])
                {
                    case "UNIQUE":
                        c.IsUnique = true;
                        break;
                    case "CHECK":
                        c.IsCheck = true;
                        break;
                    case "PRIMARY KEY":
                        c.IsPK = true;
                        // Primary key columns are also added to ts.key in row order, which gives
                        // the column order of a composite key.
                        ts.key.Columns.Add(c);
                        break;
                    case "FOREIGN KEY":
                        // FOREIGN KEY rows are ignored here because LoadFKs handles them together
                        // with the referenced table.
                        break;
                }
            }
        }

        /// <summary>
        /// 获取外键
        /// </summary>
        /// <param name="mgr">INDOManager</param>
        /// <param name="database">DbSchema</param>
        private void LoadFKs(INDOManager mgr, DbSchema database)
        {
            // Each row pairs a foreign key column with the table that owns the referenced unique
            // or primary constraint, found through UNIQUE_CONSTRAINT_NAME.
            DataTable dtFKs = mgr.CreateStatement(SqlForFKs).GetDataTable();
            if (dtFKs == null || dtFKs.Rows.Count < 0) return;
            foreach (DataRow r in dtFKs.Rows)
            {
                TableSchema fkt = database.Tables[(string)r["FK_TABLE_NAME"]];
                TableSchema pkt = database.Tables[(string)r["PK_TABLE_NAME"]];
                // Both ends must be tables already loaded. A reference to a table not in
                // database.Tables leaves the column unmarked.
                if (fkt == null || pkt == null)
                    continue;
                TableSchema.ColumnSchema c = fkt.Columns[(string)r["FK_COLUMN_NAME"]];
                c.IsFK = true;
                // Only the related table is recorded, not which of its columns is referenced.
                c.RelatedTable = pkt;
            }
        }

        /// <summary>
        /// 获取存储过程
        /// </summary>
        /// <param name="mgr">INDOManager</param>
        /// <param name="database">DbSchema</param>
        /// <returns>SPs</returns>
        private ProcedureSchemaCollection GetSPs(INDOManager mgr, DbSchema database)
        {
            // Procedures added before a failure are still returned, because the collection exists
            // outside the try.
            ProcedureSchemaCollection SPs = new ProcedureSchemaCollection();
            try
            {

                //获取存储过程
                DataTable dtSPs = mgr.CreateStatement(SqlForAllProcedures).GetDataTable();
                // One command on the manager's open connection is reused for every procedure; only
                // its text and type are set on each pass.
                IDbCommand cmd = mgr.Connection.CreateCommand();
                ProcedureSchema sp;

                foreach (DataRow r in dtSPs.Rows)
                {
                    sp = new ProcedureSchema(database, (string)r["Owner"], (string)r["SpName"]);
                    SPs.Add(sp);
                    // Only the name goes into CommandText; the Owner read from the row is not
                    // added to it.
                    cmd.CommandText = sp.Name;
                    cmd.CommandType = CommandType.StoredProcedure;
                    // For each procedure, DeriveParameters overwrites the command's parameter
                    // list, so LoadParameters sees only that procedure's parameters.
                    DeriveParameters(cmd);
                    LoadParameters(cmd, sp);
                }//end foreach

            }
            catch (Exception ex)
            {
                // Only the message is logged, not the exception. One failing procedure ends the
                // loop, so procedures after it in name order are not read.
                log.Error(ex.Message);
            }
            return SPs;
        }

        /// <summary>
        /// 加载存储过程参数
        /// </summary>
        /// <param name="cmd">IDbCommand</param>
        /// <param name="ps">ProcedureSchema</param>
        private void LoadParameters(IDbCommand cmd, ProcedureSchema ps)
        {
            // Starting at UserParametersStartIndex skips the return value that DeriveParameters
            // puts first. Example: for a procedure with @a input and @b output, Parameters is
            // [@RETURN_VALUE, @a, @b]; i runs over 1 and 2, so @a goes into InputParameters and @b
            // into OutputParameters.
            if (cmd.Parameters != null && cmd.Parameters.Count > 0)
            {
                for (int i = UserParametersStartIndex; i < cmd.Parameters.Count; ++i)
                {
                    IDbDataParameter spParam = cmd.Parameters[i] as IDbDataParameter;
                    ProcedureSchema.ParameterSchema pSchema = new ProcedureSchema.ParameterSchema(
                        ps,
                        spParam.ParameterName,
                        (spParam as SqlParameter).SqlDbType.ToString(),
                        spParam.DbType,
                        spParam.Direction,
                        spParam.Size,
                        spParam.Scale,
                        spParam.Precision,
                        spParam.IsNullable
                        );

                    // Every parameter goes into Parameters, and also into one list matching its
                    // direction.
                    ps.Parameters.Add(pSchema);
                    if (pSchema.Direction == ParameterDirection.Input)
                        ps.InputParameters.Add(pSchema);
                    else if (pSchema.Direction == ParameterDirection.InputOutput)
                        ps.InputOutputParameters.Add(pSchema);
                    else if (pSchema.Direction == ParameterDirection.Output)
                        ps.OutputParameters.Add(pSchema);
                    else if (pSchema.Direction == ParameterDirection.ReturnValue)
                        ps.ReturnValueParameters.Add(pSchema);
                }//end for
            }//end if
        }//end method LoadParameters

        #endregion

        #region New MetaData Model
        /// <summary>
        /// 表名的缓存Key值
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns>字符串</returns>
        string TableCacheKey(string tableName)
        {
            // The same table name in two databases gets two entries. The name is used as given, so
            // "Users" and "users" give different keys.
            return this.connectionString + "_TABLE_" + tableName;
        }

        /// <summary>
        /// 根据表名获取表的Schema
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns>TableSchema</returns>
        public override TableSchema GetTableSchema(string tableName)
        {
            // On a hit the cached object itself is returned, so every caller shares, and can
            // change, the same TableSchema.
            if (Caches.Contains(TableCacheKey(tableName)))
                return Caches[TableCacheKey(tableName)] as TableSchema;

            StringBuilder sb = new StringBuilder();
            // Only Name is set; unlike in GetTables, no owner or DbSchema is attached.
            TableSchema ts = new TableSchema();
            ts.Name = tableName;
            // This local string hides the field of the same name. It repeats the field's query
            // with a trailing semicolon and SqlForIndex, making a two-statement batch.
            string SqlForColumnInfoList = @"SELECT
	                            [Order]=a.colorder,
	                            Name=a.name,
	                            ColumnType=b.name,
	                            Length=a.length,
	                            [Precision]=COLUMNPROPERTY(a.id,a.name,'PRECISION'),
	                            Scale=isnull(COLUMNPROPERTY(a.id,a.name,'Scale'),0),
	                            IsIndentity=case when COLUMNPROPERTY( a.id,a.name,'IsIdentity')=1 then 'true' else 'false' end,
	                            [IsNullable]=case when a.isnullable=1 then 'true' else 'false' end,
	                            DefaultValue=isnull(e.text,''),
	                            Comment=isnull(g.[value],'') 
                           FROM 
	                            syscolumns a 
	                            left join systypes b on a.xusertype=b.xusertype 
	                            inner join sysobjects d on a.id=d.id  and (d.xtype='U' or d.xtype='V') and  d.name<>'dtproperties' 
	                            left join syscomments e on a.cdefault=e.id 
	                            left join sysproperties g on a.id=g.id and a.colid=g.smallid 
                            WHERE d.name=@tbName
                            order by a.id,a.colorder;" + SqlForIndex;



            try
            {
                // A new manager is used for this call alone, separate from the one GetDbSchema
                // uses.
                INDOManager dbMgr = NDOManager.GetInstance(this);
                // The code reads Tables[0] as the column rows and Tables[1] as the key rows, one
                // result per statement in the batch.
                DataSet ds = dbMgr.CreateStatement(SqlForColumnInfoList).MakeInParam("tbName",tableName).GetDataSet();

                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    TableSchema.ColumnSchema c = new TableSchema.ColumnSchema();
                    c.Table = ts;
                    c.Name = (string)row["Name"];
                    c.ColumnType = (string)row["ColumnType"];
                    c.DbType = GetDbType(c.ColumnType);
                    c.Order = (Int16)row["Order"];
                    c.Length = (Int16)row["Length"];
                    c.IsIndentity = bool.Parse((string)row["IsIndentity"]);
                    c.IsNullable = bool.Parse((string)row["IsNullable"]);
                    c.Comment = (string)row["Comment"];
                    c.Precision = (int)row["Precision"];
                    c.Scale = (int)row["Scale"];
                    // The query turns a missing default into '', so only columns that have a
                    // default definition enter this block.
                    object dv = row["DefaultValue"];
                    if (dv != null && dv.ToString().Trim() != "")
                    {
                        object defValue = null;
                        // The raw definition is kept in SqlDefualtValue before any trimming.
                        string strdefValue = c.SqlDefualtValue = dv.ToString();
                        // These two Removes cut the first and last characters, which strips one
                        // outer pair of parentheses: "(0)" becomes "0", and "('abc')" becomes
                        // "'abc'" with its quotes still in place.
                        strdefValue = strdefValue.Remove(0, 1);
                        strdefValue = strdefValue.Remove(strdefValue.Length - 1, 1);
                        switch (c.DbType)
                        {
                            case DbType.AnsiString:
                            case DbType.String:
                            case DbType.AnsiStringFixedLength:
                            case DbType.StringFixedLength:
                                defValue = strdefValue;
                                break;
                            case DbType.Boolean:
                                // Only the exact text "0" gives false; anything else, such as "1",
                                // gives true.
                                defValue = strdefValue == "0" ? false : true;
                                break;
                            case DbType.Int64:
                                defValue = long.Parse(strdefValue);
                                break;
                            case DbType.Int32:
                                defValue = Int32.Parse(strdefValue);
                                break;
                            case DbType.Currency:
                            case DbType.Decimal:
                                // Currency and Decimal defaults are parsed with float.Parse, so
                                // defValue is a boxed float. Parsing follows the current culture's
                                // number format.
                                defValue = float.Parse(strdefValue);
                                break;
                            case DbType.Byte:
                            case DbType.Int16:
                                // Byte and Int16 share Int16.Parse. GetDbType maps both tinyint
                                // and smallint to Int16.
                                defValue = Int16.Parse(strdefValue);
                                break;
                            // Every DbType from here down leaves defValue null, so DateTime, Guid
                            // and binary columns keep their default only as text in
                            // SqlDefualtValue.
                            case DbType.Binary:
                                break;
                            case DbType.Date:
                                break;
                            case DbType.DateTime:
                                break;
                            case DbType.Double:
                                break;
                            case DbType.Guid:
                                break;
                            case DbType.Object:
                                break;
                            case DbType.SByte:
                                break;
                            case DbType.Single:
                                break;
                            default:
                                break;
                        }
                        // Assigned even when the switch left it null. A parse exception above
                        // skips this, goes to the catch at the end of the method, and stops any
                        // later columns from being added.
                        c.DefualtValue = defValue;
                    }
                    ts.Columns.Add(c);//表字段集合

                    // Example: columns Id and Name give Quote(Id) + "," + newline + tab +
                    // Quote(Name) + "," + newline + tab, and the trim below removes the last "," +
                    // newline + tab.
                    sb.Append(Quote(c.Name)).Append(",").Append(System.Environment.NewLine).Append(Tab);

                }
                // Each column added a comma, Environment.NewLine and a tab; this trims that
                // separator after the last column. A table with no columns leaves sb empty, so
                // Remove throws; the catch below logs it and the key columns are not read.
                sb.Remove(sb.Length - System.Environment.NewLine.Length - 2, System.Environment.NewLine.Length + 2);
                // Holds the joined list of quoted names in the order the columns were read.
                ts.strColumns = sb.ToString();

                //添加键列信息
                foreach (DataRow row in ds.Tables[1].Rows)
                {
                    // Key rows are matched by name to the columns just read. A constraint type
                    // other than PRIMARY KEY or FOREIGN KEY, such as UNIQUE, changes nothing.
                    TableSchema.ColumnSchema c = ts.Columns[(string)row["ColumnName"]];
                    if (row["ConstraintType"].ToString() == "PRIMARY KEY")
                    {
                        c.IsPK = true;
                        ts.key.Columns.Add(c);
                    }
                    else if (row["ConstraintType"].ToString() == "FOREIGN KEY")
                        c.IsFK = true;
                }
            }
            catch (Exception ex)
            {
                // The error is logged and ts is still returned, holding the columns read before
                // the exception.
                log.Error(ex.Message, ex);
            }

            return ts;
        }

        /// <summary>
        /// 获取视图的schema信息
        /// </summary>
        /// <param name="vwName">视图名</param>
        /// <returns>视图架构</returns>
        public override ViewSchema GetViewSchema(string vwName)
        {
            // Only the name is set. No owner or database is attached, and errors in
            // LoadViewColumns leave the view with no columns.
            ViewSchema vw = new ViewSchema();
            vw.Name = vwName;
            // A new manager per call supplies the statement for the view column query.
            LoadViewColumns(NDOManager.GetInstance(this), vw);
            return vw;
        }

        /// <summary>
        /// 获取存储过程Schema
        /// </summary>
        /// <param name="spName"></param>
        /// <returns>ProcedureSchema</returns>
        public override ProcedureSchema GetSPSchema(string spName)
        {
            // Only Name is set; parameters are filled by the same LoadParameters that GetSPs uses.
            ProcedureSchema p = new ProcedureSchema();
            p.Name = spName;
            IDbCommand cmd = null;
            try
            {
                // Uses a connection of its own from CreateConnection rather than the NDO manager,
                // so it opens and releases that connection itself.
                cmd = CreateConnection().CreateCommand();

                cmd.CommandText = p.Name;
                cmd.CommandType = CommandType.StoredProcedure;
                // DeriveParameters asks the server for the parameter list, so the connection made
                // from connectionString is opened first and closed afterwards, also on failure.
                cmd.Connection.Open();
                // Needs the connection opened just above and CommandType.StoredProcedure, both set
                // before this call.
                DeriveParameters(cmd);
                LoadParameters(cmd, p);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
            finally
            {
                // cmd is null only if CreateConnection or CreateCommand threw. Otherwise disposing
                // the connection also closes it.
                if (cmd != null)
                    cmd.Connection.Dispose();
            }
            // After an error, p is returned with whatever parameters were loaded, possibly none.
            return p;
        }

        /// <summary>
        /// 获取表名集合
        /// </summary>
        /// <returns>表名集合</returns>
        public override string[] GetTableList()
        {
            // Names are joined with "|" while reading and split at the end, giving one entry per
            // row in query order.
            string s = "";
            using (IDataReader dr = NDOManager.GetInstance(this).CreateStatement(SqlForAllTables).GetReader())
            {
                while (dr.Read())
                    s += dr["Name"].ToString() + "|";
                dr.Close();
            }
            // With no rows, s stays empty. Returning here avoids calling Remove on an empty
            // string, which would throw.
            if (s.Length == 0)
                return new string[0];
            // Drops the final "|": "A|B|" becomes "A|B", which splits into {A, B}.
            s = s.Remove(s.Length - 1, 1);
            return s.Split('|');
        }

        /// <summary>
        /// 获取视图名集合
        /// </summary>
        /// <returns>视图名集合</returns>
        public override string[] GetViewList()
        {
            // Same join-and-split as GetTableList, reading the Name column of SqlForAllViews.
            string s = "";
            using (IDataReader dr = NDOManager.GetInstance(this).CreateStatement(SqlForAllViews).GetReader())
            {
                
                    while (dr.Read())
                        s += dr["Name"].ToString() + "|";
                    dr.Close();
              
            }
            if (s.Length == 0)
                return new string[0];
            s = s.Remove(s.Length - 1, 1);
            return s.Split('|');
        }

        /// <summary>
        /// 获取存储过程来名集合
        /// </summary>
        /// <returns>存储过程名集合</returns>
        public override string[] GetSPList()
        {
            // Same join-and-split pattern, reading SpName. The query orders by name, so the array
            // comes back sorted.
            string s = "";
            using (IDataReader dr = NDOManager.GetInstance(this).CreateStatement(SqlForAllProcedures).GetReader())
            {
                while (dr.Read())
                    s += dr["SpName"].ToString() + "|";
                dr.Close();
            }
            if (s.Length == 0)
                return new string[0];
            s = s.Remove(s.Length - 1, 1);
            return s.Split('|');
        }

        /// <summary>
        /// 获取外键的相关表名
        /// </summary>
        /// <param name="fkColumnName">外键列名</param>
        /// <returns>表名</returns>
        public override string GetForeignKeyTableName(string fkColumnName)
        {
            // Looks the column up by name across every table's primary key.
            object o = NDOManager.GetInstance(this).CreateStatement(GET_TABLE_SQL).MakeInParam("columnName",fkColumnName).GetScalar();
            // A column that is no table's key gives no row, and so no table name.
            return o == null ? null : o.ToString();
        }

        #endregion
        #endregion

        #region Find And Pagination
        public override string GenerateSqlForPageByTableName(string tableName, int currentPageIndex, int pageSize, string primaryKeyName, string orderBy)
        {
            // Page 0 needs no offset. For example, table t, key Id, pageSize 10 and order ASC give
            // SELECT TOP 10 * FROM t ORDER BY Id ASC.
            if (currentPageIndex == 0)
            {
                return string.Format("SELECT TOP {0} * FROM {1} ORDER BY {2} {3}",
                    pageSize.ToString(), tableName, primaryKeyName, orderBy);
            }
            // currentPageIndex is zero-based. Page 2 with pageSize 10 gives startIndex 20, so the
            // inner query takes the first 20 keys in the given order. MAX picks the largest of
            // them, and the outer TOP 10 returns the rows whose key is greater than that value;
            // in DESC order MIN picks the smallest and the rows below it follow.
            int startIndex = currentPageIndex * pageSize;
            // Only "DESC" after trimming, in any case, switches to "<" and MIN. Prefixing "" turns
            // a null orderBy into "", which counts as ascending.
            bool desc = ("" + orderBy).Trim().ToUpper() == "DESC";
            string sql = @"SELECT TOP {0} *  FROM {1} WHERE {2} {5} (SELECT {6}({2}) FROM ( SELECT TOP {3} {2} FROM {1} ORDER BY {2} {4}) AS TMP) ORDER BY {2} {4}";
            // tableName, primaryKeyName and orderBy go into the SQL text as given. The key must be
            // unique and sorted by orderBy, or pages can skip or repeat rows.
            return string.Format(sql, pageSize.ToString(), tableName, primaryKeyName, startIndex.ToString(), orderBy, desc ? "<" : ">", desc ? "MIN" : "MAX");
        }

        public override string GenerateSqlForPageBySql(string sql, int currentPageIndex, int pageSize, string primaryKeyName, string orderBy)
        {
            if (currentPageIndex == 0)
            {
                // Page 0 wraps the caller's query as derived table TMP and takes the first
                // pageSize rows ordered by the key.
                return string.Format("SELECT TOP {0} * FROM ( {1} ) AS TMP ORDER BY {2} {3}",
                    pageSize.ToString(), sql, primaryKeyName, orderBy);
            }
            int startIndex = currentPageIndex * pageSize;
            // The caller's query is nested three times, as TMP, TMP2 and TMP3. It must therefore
            // be valid as a derived table and must return the column named by primaryKeyName.
            // DESC order compares with < and MIN, as for tables.
            bool desc = ("" + orderBy).Trim().ToUpper() == "DESC";
            string pageSql = @"SELECT TOP {0} *  FROM ( {1} ) AS TMP WHERE TMP.{2} {5} (SELECT {6}(TMP3.{2}) FROM ( SELECT TOP {3} TMP2.{2} FROM ( {1} ) AS TMP2 ORDER BY TMP2.{2} {4}) AS TMP3) ORDER BY TMP.{2} {4}";
            // Example: page 1, pageSize 20, key Id, ascending. startIndex is 20, TMP2 gives the
            // first 20 Ids, TMP3 gives their MAX, and TMP returns the next 20 rows whose Id is
            // above it.
            return string.Format(pageSql, pageSize.ToString(), sql, primaryKeyName, startIndex.ToString(), orderBy, desc ? "<" : ">", desc ? "MIN" : "MAX");
        }

        #endregion
    }
}
