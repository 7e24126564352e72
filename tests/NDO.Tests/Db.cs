using System.Data;
using NDO;
using NDO.Provider;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NDO.Tests
{
    /// <summary>
    /// Test helpers: plain SQL on the test database through the configured provider.
    /// </summary>
    public static class Db
    {
        public static string ConnectionString
        {
            get { return DBProvider.Instance.ConnectionString; }
        }

        /// <summary>
        /// Runs each statement on a connection of its own, outside the library's managers.
        /// </summary>
        public static void Exec(params string[] sqls)
        {
            using (IDbConnection conn = DBProvider.Instance.CreateConnection())
            {
                conn.Open();
                foreach (string sql in sqls)
                {
                    IDbCommand cmd = conn.CreateCommand();
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public static object Scalar(string sql)
        {
            using (IDbConnection conn = DBProvider.Instance.CreateConnection())
            {
                conn.Open();
                IDbCommand cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                return cmd.ExecuteScalar();
            }
        }
    }
}
