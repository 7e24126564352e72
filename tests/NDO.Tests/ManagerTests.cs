/*
 * Checks NDOManager. Instance returns one shared manager built on a MySqlDBProvider. GetInstance,
 * given a connection string or a provider, replaces the manager that Instance returns.
 * Transactions keep committed rows and drop rolled-back ones. The table uses InnoDB, the MySQL
 * engine that supports transactions, so the rollback can actually remove the row.
 */
using System;
using System.Data;
using NDO;
using NDO.Provider;
using Xunit;

namespace NDO.Tests
{
    public class ManagerTests
    {
        public ManagerTests()
        {
            Db.Exec("DROP TABLE IF EXISTS mgr_item",
                "CREATE TABLE mgr_item (id INT PRIMARY KEY, name VARCHAR(20)) ENGINE=InnoDB");
        }

        [Fact]
        public void InstanceIsTheConfiguredMySqlProvider()
        {
            INDOManager mgr = NDOManager.Instance;
            Assert.IsType<MySqlDBProvider>(mgr.DBProvider);
            Assert.Same(mgr, NDOManager.Instance);
            mgr.Open();
            Assert.True(mgr.IsOpen());
            mgr.Close();
            Assert.False(mgr.IsOpen());
            mgr.CommandTimeout = 0;
            // A timeout of 0 is accepted and a negative one throws. The value is then set back to
            // 30 because later tests share this instance.
            Assert.Throws<ArgumentException>(() => mgr.CommandTimeout = -1);
            mgr.CommandTimeout = 30;
        }

        [Fact]
        public void GetInstanceUsesTheGivenConnectionString()
        {
            try
            {
                // A bad password still yields a MySqlDBProvider and becomes the current Instance;
                // the failure shows only when Open throws DataAccessException.
                INDOManager wrong = NDOManager.GetInstance(Db.ConnectionString.Replace("Pwd=ndo", "Pwd=wrong"));
                Assert.IsType<MySqlDBProvider>(wrong.DBProvider);
                Assert.Same(wrong, NDOManager.Instance);
                Assert.Throws<DataAccessException>(() => wrong.Open());

                DBProvider provider = DBProvider.GetInstance(Db.ConnectionString);
                INDOManager mgr = NDOManager.GetInstance(provider);
                Assert.Same(provider, mgr.DBProvider);
                Assert.Equal(1L, Convert.ToInt64(mgr.CreateStatement("SELECT 1").GetScalar()));
            }
            finally
            {
                // Restores a working manager even if an assertion above failed, so later tests do
                // not pick up the broken one.
                NDOManager.GetInstance(Db.ConnectionString);
            }
        }

        [Fact]
        public void CommitKeepsRowsAndRollBackDropsThem()
        {
            INDOManager mgr = NDOManager.GetInstance(Db.ConnectionString);
            // With AutoClose on, each statement closes the connection, and closing commits.
            mgr.AutoClose = false;
            // AutoClose is off, so the insert and the Commit run on one connection.
            mgr.BeginTransaction();
            mgr.CreateStatement("INSERT INTO mgr_item VALUES (1, 'kept')").Update();
            mgr.Commit();
            mgr.BeginTransaction();
            mgr.CreateStatement("INSERT INTO mgr_item VALUES (2, 'dropped')").Update();
            mgr.RollBack();
            Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM mgr_item")));
            // The connection is closed after RollBack. AutoClose is then set back on for the tests
            // that follow.
            Assert.False(mgr.IsOpen());
            mgr.AutoClose = true;
        }
    }
}
