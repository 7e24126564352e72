/*
 * Checks the database providers on members that need no server. For SQL Server it covers quoting,
 * parameter naming, type mapping and paging SQL, and how GenerateParameter turns column schemas
 * into statement parameters. For OLE DB and ODBC it covers the positional parameter markers. It
 * also covers ReflectionBaseProvider subclasses that find a driver assembly by name and build its
 * connection, command and adapter objects, and it ends with DbConnectionString parsing and
 * rebuilding.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using NDO;
using NDO.Impl;
using NDO.Provider;
using Xunit;

namespace NDO.Tests
{
    /// <summary>
    /// A second driver found by name, beside MySql.Data.
    /// </summary>
    public class OdbcByName : ReflectionBaseProvider
    {
        /// <summary>
        /// The arguments are the driver assembly name, then the full names of its connection,
        /// parameter, command and data adapter types, in that order.
        /// </summary>
        public OdbcByName() : base("System.Data.Odbc", "System.Data.Odbc.OdbcConnection", "System.Data.Odbc.OdbcParameter",
            "System.Data.Odbc.OdbcCommand", "System.Data.Odbc.OdbcDataAdapter") { }
    }

    public class NoSuchDriver : ReflectionBaseProvider
    {
        /// <summary>
        /// Names an assembly that cannot be found, so construction is expected to fail.
        /// </summary>
        public NoSuchDriver() : base("No.Such.Driver", "C", "P", "Cmd", "A") { }
    }

    /// <summary>
    /// SQL Server and OLE DB have no server here: only their members that need none.
    /// </summary>
    public class ProviderTests
    {
        /// <summary>
        /// Builds a bare column schema holding only name, type, DbType and length; every other
        /// field keeps its default.
        /// </summary>
        private static TableSchema.ColumnSchema Column(string name, string type, DbType dbType, short length)
        {
            TableSchema.ColumnSchema col = new TableSchema.ColumnSchema();
            col.Name = name;
            col.ColumnType = type;
            col.DbType = dbType;
            col.Length = length;
            return col;
        }

        [Fact]
        public void SqlServerNamesQuotesTypesAndPages()
        {
            SqlDBProvider sql = new SqlDBProvider();
            Assert.Equal("[Orders]", sql.Quote("Orders"));
            // The @ prefix is added only when it is missing, so a name that already has it is not
            // prefixed twice.
            Assert.Equal("@id", sql.GetNamedParameter("id"));
            Assert.Equal("@id", sql.GetNamedParameter("@id"));
            Assert.Equal("@id", sql.CreateParameter("id").ParameterName);
            // Type names are trimmed before they are mapped, and a name with no mapping falls back
            // to VarChar.
            Assert.Equal("NVarChar", sql.CSToDbType(" nvarchar "));
            Assert.Equal("VarChar", sql.CSToDbType("unknown"));
            Assert.Equal(1, sql.UserParametersStartIndex);
            // Page 0 needs no skipping, so it is a plain TOP query over the table.
            Assert.Equal("SELECT TOP 10 * FROM T ORDER BY id ASC", sql.GenerateSqlForPageByTableName("T", 0, 10, "id", "ASC"));
            // Page indexes start at zero: page 2 of size 10 passes over 2 × 10 = 20 keys, hence
            // TOP 20 in the inner query.
            Assert.Contains("SELECT TOP 20 TMP2.id", sql.GenerateSqlForPageBySql("SELECT * FROM T", 2, 10, "id", "ASC"));
            // Descending pages start below the smallest key already shown.
            Assert.Contains("WHERE id < (SELECT MIN(id)", sql.GenerateSqlForPageByTableName("T", 1, 10, "id", "DESC"));
            // Given full SQL rather than a table name, the caller's query is wrapped under the
            // alias TMP, with TMP3 used for the inner key lookup.
            Assert.Contains("WHERE TMP.id < (SELECT MIN(TMP3.id)", sql.GenerateSqlForPageBySql("SELECT * FROM T", 1, 10, "id", "DESC"));
            // image and varbinary both map to DbType.Binary.
            Assert.Equal(DbType.Binary, sql.GetDbType("image"));
            Assert.Equal(DbType.Binary, sql.GetDbType("varbinary"));

            // The Size and Direction of the NDOParameter are carried over onto the SqlParameter.
            SqlParameter p = (SqlParameter)sql.CreateParameter(new NDOParameter("name", DbType.String, 50, ParameterDirection.Output));
            Assert.Equal(50, p.Size);
            Assert.Equal(ParameterDirection.Output, p.Direction);
        }

        [Fact]
        public void SqlServerGenerateParameterTypesByColumn()
        {
            SqlDBProvider sql = new SqlDBProvider();
            // The server named here does not exist, so none of the calls below may open a
            // connection.
            sql.ConnectionString = "Data Source=nowhere;Initial Catalog=db;Integrated Security=SSPI;";
            IStatement stmt = new Statement(new DbManager(sql), "UPDATE t SET a = @a");
            sql.GenerateParameter(stmt, Column("a", "int", DbType.Int32, 4), 5);
            // For nvarchar the schema length 100 becomes size 50, at two bytes per character.
            sql.GenerateParameter(stmt, Column("b", "nvarchar", DbType.String, 100), "x");
            // An xml column with length 0 is stored as its plain value, not wrapped in an
            // NDOParameter.
            sql.GenerateParameter(stmt, Column("c", "xml", DbType.String, 0), "<x/>");
            Assert.Equal(DbType.Int32, ((NDOParameter)stmt.Parameters["a"]).DbType);
            Assert.Equal(50, ((NDOParameter)stmt.Parameters["b"]).Size);
            Assert.Equal("<x/>", stmt.Parameters["c"]);
            // Generating parameters leaves the statement unprepared.
            Assert.False(stmt.IsPrepare);
        }

        [Fact]
        public void SqlServerVarcharKeepsItsLength()
        {
            SqlDBProvider sql = new SqlDBProvider();
            IStatement stmt = new Statement(new DbManager(sql), "UPDATE t SET v = @v");
            // Unlike nvarchar, a varchar length is not halved, so 50 stays 50.
            sql.GenerateParameter(stmt, Column("v", "varchar", DbType.String, 50), "x");
            Assert.Equal(50, ((NDOParameter)stmt.Parameters["v"]).Size);
        }

        [Fact]
        public void OleDbAndOdbcMarkParametersByPosition()
        {
            OledbProvider oledb = new OledbProvider();
            // OLE DB leaves the named prefix out of the SQL and marks every parameter with ?, so
            // values bind by position.
            Assert.False(oledb.UseNamedPrefixInSql);
            Assert.Equal("?", oledb.GetNamedParameter("id"));
            Assert.Equal("Integer", oledb.CSToDbType("int"));
            Assert.Equal("LongVarChar", oledb.CSToDbType("ntext"));
            // Substring(32) drops the first 32 characters to compare only the tail of the query;
            // page 2 of size 5 skips 2 × 5 = 10 rows.
            Assert.Equal("LIMIT 5 OFFSET 10", oledb.GenerateSqlForPageByTableName("T", 2, 5, "id", "ASC").Substring(32));

            // System.Data.OleDb makes no objects off Windows; ODBC shares the same rules.
            OdbcProvider odbc = new OdbcProvider();
            Assert.Equal("?", odbc.GetNamedParameter("id"));
            // The parameter keeps the bare name it was given, with no prefix added.
            IDbDataParameter p = (IDbDataParameter)odbc.CreateParameter("n", DbType.String, 10, ParameterDirection.Input);
            Assert.Equal("n", p.ParameterName);
            Assert.Equal(10, p.Size);
        }

        [Fact]
        public void EachReflectedDriverMakesItsOwnObjects()
        {
            // Types are compared by name: a driver loaded from its file has types of its own.
            DBProvider mysql = DBProvider.Instance;
            // The default instance builds MySql.Data objects.
            Assert.Equal("MySqlCommand", mysql.CreateCommand().GetType().Name);
            Assert.Equal("MySqlConnection", mysql.CreateConnection().GetType().Name);
            Assert.Equal("MySqlDataAdapter", mysql.CreateDataAdapter().GetType().Name);
            OdbcByName odbc = new OdbcByName();
            Assert.Equal("OdbcCommand", odbc.CreateCommand().GetType().Name);
            Assert.Equal("OdbcConnection", odbc.CreateConnection().GetType().Name);
            Assert.Equal("OdbcDataAdapter", odbc.CreateDataAdapter().GetType().Name);

            // A file that is named .dll but is no assembly is passed over while the driver is sought.
            string fake = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "not_an_assembly.dll");
            System.IO.File.WriteAllText(fake, "native");
            try
            {
                // Construction must fail with a message naming the missing assembly rather than
                // stopping at the fake file.
                Assert.Contains("No.Such.Driver", Assert.Throws<NullReferenceException>(() => new NoSuchDriver()).Message);
            }
            finally
            {
                System.IO.File.Delete(fake);
            }
        }

        [Fact]
        public void ConnectionStringParseAndBuild()
        {
            // Server and Database are read back under those names but are written out as Data
            // Source and Initial Catalog.
            DbConnectionString cs = DbConnectionString.Parse("Provider=SQLOLEDB;Server=s1;Database=db;User ID=sa;Password=x;");
            Assert.Equal("SQLOLEDB", cs.Provider);
            Assert.Equal("s1", cs.Server);
            Assert.Equal("db", cs.Database);
            Assert.Equal("sa", cs.User);
            // A SQL user keeps its password instead of turning into integrated security.
            Assert.Equal("Provider=SQLOLEDB;Data Source=s1;Initial Catalog=db;User ID=sa;Password =x;", cs.ConnectionString);
            // Turning SSPI on drops User ID and Password from the rebuilt string.
            cs.SSPI = true;
            Assert.Equal("Provider=SQLOLEDB;Data Source=s1;Initial Catalog=db;Integrated Security=SSPI;", cs.ConnectionString);
            // With no user given, the rebuilt string defaults to integrated security.
            Assert.Equal("Data Source=s1;Integrated Security=SSPI;", DbConnectionString.Parse("Server=s1;").ConnectionString);
            // Each pair must end in a semicolon and hold exactly one =; otherwise Parse throws
            // FormatException.
            Assert.Throws<FormatException>(() => DbConnectionString.Parse("Server=s1"));
            Assert.Throws<FormatException>(() => DbConnectionString.Parse("Server=a=b;"));
        }
    }
}
