/*
 * Tests IStatement from NDOManager against the st_person table. It covers parameter binding, reads
 * as a scalar, reader, DataSet, DataTable or view, paging, the parameter cache, automatic
 * transactions, rows mapped to objects, and errors. xUnit creates a new instance for each test, so
 * the constructor recreates st_person with three rows every time, one of them with a NULL age.
 * Several checks that mgr.IsOpen() is false show the connection is closed after a call, after a
 * reader is disposed, and after a SQL error.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using NDO;
using Xunit;

namespace NDO.Tests
{
    /// <summary>
    /// Target for ForList and ForEntity: its property names match the st_person columns id, name
    /// and age apart from letter case, which is how rows map onto it.
    /// </summary>
    public class Person
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Age { get; set; }
    }

    public class StatementTests
    {
        /// <summary>
        /// NDOManager.Instance is shared by all tests, so a test that changes IsEnableParamCache
        /// sets it back to true at the end.
        /// </summary>
        private readonly INDOManager mgr = NDOManager.Instance;

        public StatementTests()
        {
            Db.Exec("DROP TABLE IF EXISTS st_person",
                "CREATE TABLE st_person (id INT PRIMARY KEY, name VARCHAR(20), age INT NULL)",
                "INSERT INTO st_person VALUES (1, 'ann', 30), (2, 'bob', 40), (3, 'cid', NULL)");
        }

        [Fact]
        public void UpdateAndReadWithEachKindOfParameter()
        {
            // Calls chain because MakeInParam returns the statement. One overload infers the type
            // from the value; the other takes a DbType and size. Update returns the number of
            // affected rows, 1 here.
            Assert.Equal(1, mgr.CreateStatement("UPDATE st_person SET age = @age WHERE id = @id")
                .MakeInParam("age", 31).MakeInParam("id", DbType.Int32, 4, 1).Update());
            // GetScalar returns object, so it is converted; the row updated above now reads 31.
            Assert.Equal(31, Convert.ToInt32(mgr.CreateStatement("SELECT age FROM st_person WHERE id = @id")
                .MakeParam(new NDOParameter("id", 1, DbType.Int32)).GetScalar()));

            // Parameters can also come as a name-to-value dictionary or as an NDOParameter array,
            // with the SQL passed to the call rather than to CreateStatement.
            IDictionary ps = new Hashtable();
            ps["name"] = "bob";
            DataTable byDictionary = mgr.CreateStatement().GetDataTableByParams("SELECT * FROM st_person WHERE name = @name", ps);
            Assert.Equal(2, Convert.ToInt32(byDictionary.Rows[0]["id"]));

            // GetDataRowByParams returns the first row. Ann now has age 31 and cid's NULL never
            // compares true, so only bob (40) is above 35.
            DataRow row = mgr.CreateStatement().GetDataRowByParams("SELECT * FROM st_person WHERE age > @age ORDER BY id",
                new NDOParameter[] { new NDOParameter("age", 35) });
            Assert.Equal("bob", row["name"]);

            // The reader holds the connection open while it is read; disposing it closes the
            // connection, as the IsOpen check afterwards shows.
            using (IDataReader dr = mgr.CreateStatement("SELECT name FROM st_person ORDER BY id").GetReader())
            {
                Assert.True(dr.Read());
                Assert.Equal("ann", dr.GetString(0));
            }
            Assert.False(mgr.IsOpen());
        }

        [Fact]
        public void UntypedParametersTakeTheirValuesTypes()
        {
            // The columns take a DATETIME, a TINYINT(1) flag and a VARBINARY value, so DateTime,
            // bool and byte[] are bound without a DbType.
            Db.Exec("DROP TABLE IF EXISTS st_kinds", "CREATE TABLE st_kinds (id INT, at DATETIME, flag TINYINT(1), data VARBINARY(8))");
            // Each row is inserted once with the cache on (id 1) and once with it off (id 2), so
            // both paths must infer the same types; both rows are then checked the same way.
            foreach (bool cache in new bool[] { true, false })
            {
                mgr.IsEnableParamCache = cache;
                mgr.CreateStatement("INSERT INTO st_kinds VALUES (@id, @at, @flag, @data)").MakeInParam("id", cache ? 1 : 2)
                    .MakeInParam("at", new DateTime(2023, 1, 2, 3, 4, 5)).MakeInParam("flag", true).MakeInParam("data", new byte[] { 1, 2, 255 }).Update();
            }
            // Restores the shared manager's default for later tests.
            mgr.IsEnableParamCache = true;
            DataTable dt = mgr.CreateStatement("SELECT * FROM st_kinds ORDER BY id").GetDataTable();
            foreach (DataRow row in dt.Rows)
            {
                Assert.Equal(new DateTime(2023, 1, 2, 3, 4, 5), row["at"]);
                Assert.True(Convert.ToBoolean(row["flag"]));
                Assert.Equal(new byte[] { 1, 2, 255 }, row["data"]);
            }
            Assert.Equal(2, dt.Rows.Count);
        }

        [Fact]
        public void DataSetsTablesViewsAndFills()
        {
            IStatement stmt = mgr.CreateStatement("SELECT * FROM st_person ORDER BY id");
            Assert.Equal(3, stmt.GetDataSet().Tables[0].Rows.Count);
            // One statement is reused for several reads. GetDataSet("p", 1, 1) names the table p
            // and returns one row starting at index 1, which in id order is bob, so the start
            // index is 0-based.
            DataSet page = stmt.GetDataSet("p", 1, 1);
            Assert.Equal("bob", page.Tables["p"].Rows[0]["name"]);
            Assert.Single(page.Tables["p"].Rows);
            Assert.Equal(3, stmt.GetDataView().Count);

            // FillDataSet fills an existing named table, and FillDataTable fills a table with no
            // columns yet; both receive all three rows.
            DataSet ds = new DataSet();
            ds.Tables.Add("people");
            stmt.FillDataSet(ds, "people");
            DataTable tb = new DataTable();
            stmt.FillDataTable(tb);
            Assert.Equal(3, ds.Tables["people"].Rows.Count);
            Assert.Equal(3, tb.Rows.Count);
        }

        [Fact]
        public void ParameterCacheOnAndOffAndAutoTrans()
        {
            foreach (bool cache in new bool[] { true, false })
            {
                mgr.IsEnableParamCache = cache;
                // The same query runs twice for each setting, so the second call can reuse cached
                // parameters when caching is on; the result must be the same either way.
                for (int i = 0; i < 2; i++)
                    Assert.Equal("cid", mgr.CreateStatement("SELECT name FROM st_person WHERE id = @id").MakeInParam("id", 3).GetScalar());
            }
            mgr.IsEnableParamCache = true;

            IStatement stmt = mgr.CreateStatement("DELETE FROM st_person WHERE id = 3");
            // With AutoTrans the statement commits its own transaction, so the manager holds no
            // Transaction afterwards, and a separate count through Db shows the delete was kept.
            stmt.AutoTrans = true;
            Assert.Equal(1, stmt.Update());
            Assert.Null(mgr.Transaction);
            Assert.Equal(2L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM st_person")));
        }

        [Fact]
        public void DisposedStatementsAndNullDictionariesLeaveTheManagerWorking()
        {
            // A Statement created directly and one from CreateStatement are both disposed, and the
            // manager must still give working statements afterwards. Only two rows have age > 0,
            // because cid's NULL fails the comparison.
            using (NDO.Impl.Statement own = new NDO.Impl.Statement())
                Assert.Equal(2L, Convert.ToInt64(own.GetScalar("SELECT COUNT(*) FROM st_person WHERE age > 0")));
            using (NDO.Impl.Statement made = (NDO.Impl.Statement)mgr.CreateStatement())
                Assert.Equal("ann", made.GetScalar("SELECT name FROM st_person WHERE id = 1"));
            Assert.Equal("bob", mgr.CreateStatement("SELECT name FROM st_person WHERE id = 2").GetScalar());

            IStatement stmt = mgr.CreateStatement();
            // A null dictionary means no parameters; parameters added with MakeInParam still apply
            // when the SQL is given to GetScalar instead of CreateStatement.
            Assert.Equal(3, stmt.GetDataTableByParams("SELECT * FROM st_person", (IDictionary)null).Rows.Count);
            Assert.Equal("cid", stmt.MakeInParam("id", 3).GetScalar("SELECT name FROM st_person WHERE id = @id"));
        }

        [Fact]
        public void RowsBecomeObjects()
        {
            // ForList maps every row to a new Person, in query order.
            IList list = mgr.CreateStatement("SELECT * FROM st_person ORDER BY id").ForList(typeof(Person));
            Assert.Equal(3, list.Count);
            Person cid = (Person)list[2];
            Assert.Equal("cid", cid.Name);
            // A NULL column gives the property's null value.
            Assert.Equal(0, cid.Age);

            ArrayList filled = new ArrayList();
            // FillList appends to the list it is given; the arguments 1 and 2 select bob and cid
            // and skip ann.
            mgr.CreateStatement("SELECT * FROM st_person ORDER BY id").FillList(filled, typeof(Person), 1, 2);
            Assert.Equal(new[] { "bob", "cid" }, new[] { ((Person)filled[0]).Name, ((Person)filled[1]).Name });

            // ForEntity maps the first row, or returns null when the query finds no row.
            Person ann = (Person)mgr.CreateStatement("SELECT * FROM st_person WHERE id = @id").MakeInParam("id", 1).ForEntity(typeof(Person));
            Assert.Equal(30, ann.Age);
            Assert.Null(mgr.CreateStatement("SELECT * FROM st_person WHERE id = 99").ForEntity(typeof(Person)));
        }

        [Fact]
        public void RefusesEmptyTextAndNullTypeAndPassesSqlErrorsOn()
        {
            // Blank SQL gives ArgumentException both in CreateStatement and when a statement
            // without text runs. A null type gives ArgumentNullException, and database errors
            // surface as DbException with the connection closed afterwards.
            Assert.Throws<ArgumentException>(() => mgr.CreateStatement(" "));
            Assert.Throws<ArgumentException>(() => mgr.CreateStatement().GetScalar());
            Assert.Throws<ArgumentNullException>(() => mgr.CreateStatement("SELECT 1").ForEntity(null));
            Assert.ThrowsAny<DbException>(() => mgr.CreateStatement("SELECT * FROM no_such_table").GetDataTable());
            Assert.False(mgr.IsOpen());
        }
    }
}
