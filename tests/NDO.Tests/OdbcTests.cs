/*
 * Runs the generic OdbcProvider against the same test database through an ODBC driver. Statements
 * use positional "?" parameters, so values bind by their order, not by their names. The
 * constructor rebuilds od_item, a view and a procedure, then makes an ODBC-backed manager the
 * current one. Dispose restores the configured manager so that other test classes are not left on
 * ODBC. Each test covers one area: parameter binding, transactions, or the schema lists and column
 * details read through DBProvider.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using NDO;
using NDO.Provider;
using Xunit;

namespace NDO.Tests
{
    /// <summary>
    /// OdbcProvider over unixODBC and MariaDB's driver; parameters are '?' in their order.
    /// </summary>
    public class OdbcTests : IDisposable
    {
        /// <summary>
        /// Set in the constructor. xUnit creates this class again for each test, so every test gets
        /// fresh rows and a freshly built manager.
        /// </summary>
        private readonly INDOManager mgr;

        public OdbcTests()
        {
            Db.Exec("DROP VIEW IF EXISTS od_view", "DROP TABLE IF EXISTS od_item", "DROP PROCEDURE IF EXISTS od_proc",
                "CREATE TABLE od_item (id INT PRIMARY KEY, name VARCHAR(20) NOT NULL DEFAULT 'x', qty INT NULL)",
                "INSERT INTO od_item VALUES (1, 'ann', 5), (2, 'bob', 7)",
                "CREATE VIEW od_view AS SELECT name FROM od_item",
                "CREATE PROCEDURE od_proc() SELECT 1");
            OdbcProvider odbc = new OdbcProvider();
            odbc.ConnectionString = "Driver={MariaDB Unicode};Server=127.0.0.1;Port=3306;Database=ndotest;Uid=ndo;Pwd=ndo;";
            mgr = NDOManager.GetInstance(odbc);
        }

        public void Dispose()
        {
            // Gives this thread its configured manager back.
            NDOManager.GetInstance(Db.ConnectionString);
        }

        [Fact]
        public void StatementsWithPositionalParameters()
        {
            // The name "qty" is just a label; the value 9 goes to the single "?".
            Assert.Equal(1, mgr.CreateStatement("UPDATE od_item SET qty = ? WHERE id = 2").MakeInParam("qty", 9).Update());
            Assert.Equal("bob", mgr.CreateStatement("SELECT name FROM od_item WHERE qty = ?").MakeInParam("qty", 9).GetScalar());

            // OrderedDictionary keeps insertion order, which lines the values up with the "?"s in
            // the insert: name "cid", qty 3, id 3.
            IDictionary ps = new OrderedDictionary();
            ps["name"] = "cid";
            ps["qty"] = 3;
            ps["id"] = 3;
            Assert.Equal(1, mgr.CreateStatement().UpdateByParams("INSERT INTO od_item (name, qty, id) VALUES (?, ?, ?)", ps));
            ps["low"] = 4;
            ps["high"] = 8;
            // After the update, qty is 5 for ann, 9 for bob and 3 for cid, so only ann falls
            // between 4 and 8.
            DataTable dt = mgr.CreateStatement().GetDataTableByParams("SELECT * FROM od_item WHERE qty BETWEEN ? AND ? ORDER BY id", ps);
            Assert.Single(dt.Rows);
            Assert.Equal("ann", dt.Rows[0]["name"]);

            // ForList maps each row onto a Person by matching column names.
            IList people = mgr.CreateStatement("SELECT id, name FROM od_item ORDER BY id").ForList(typeof(Person));
            Assert.Equal(new[] { "ann", "bob", "cid" }, new[] { ((Person)people[0]).Name, ((Person)people[1]).Name, ((Person)people[2]).Name });
        }

        [Fact]
        public void CommitAndRollBack()
        {
            mgr.AutoClose = false;
            mgr.BeginTransaction();
            mgr.CreateStatement("DELETE FROM od_item WHERE id = 1").Update();
            // Row 1's delete is rolled back and row 2's is committed; a separate query checks both
            // after AutoClose is back on.
            mgr.RollBack();
            mgr.BeginTransaction();
            mgr.CreateStatement("DELETE FROM od_item WHERE id = 2").Update();
            mgr.Commit();
            mgr.AutoClose = true;
            Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM od_item WHERE id = 1")));
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM od_item WHERE id = 2")));
        }

        [Fact]
        public void SchemaThroughTheGenericMembers()
        {
            DBProvider odbc = mgr.DBProvider;
            Assert.Contains("od_item", odbc.GetTableList());
            Assert.Contains("od_view", odbc.GetViewList());
            // The procedure shows up in GetSPList, next to the table and view lists.
            Assert.Contains("od_proc", odbc.GetSPList());
            TableSchema ts = odbc.GetTableSchema("od_item");
            Assert.True(ts.Columns["id"].IsPK);
            // DefualtValue gives the column default as the text "x".
            Assert.Equal("x", ts.Columns["name"].DefualtValue);
            Assert.True(ts.Columns["qty"].IsNullable);
        }
    }
}
