/*
 * Tests stored-procedure calls made through the shared NDOManager. They use sp_add, which adds two
 * inputs into an out parameter and also returns one row holding its inputs as x and y. Parameters
 * are supplied three ways: chained MakeInParam/MakeOutParam calls, NDOParameter lists, and bare
 * positional values matched to parameters the library derives. Out values are read after Update,
 * after GetDataSet, or once a reader is closed.
 */
using System;
using System.Data;
using NDO;
using Xunit;

namespace NDO.Tests
{
    public class ProcedureTests
    {
        private readonly INDOManager mgr = NDOManager.Instance;

        /// <summary>
        /// xUnit builds a new instance for each test, so sp_add is dropped and recreated before
        /// every test.
        /// </summary>
        public ProcedureTests()
        {
            Db.Exec("DROP PROCEDURE IF EXISTS sp_add",
                "CREATE PROCEDURE sp_add(IN a INT, IN b INT, OUT total INT) BEGIN SET total = a + b; SELECT a AS x, b AS y; END");
        }

        [Fact]
        public void NamedInAndOutParameters()
        {
            IProcedure proc = mgr.CreateProcedure("sp_add");
            // b is declared as Int32 with size 4 and value 3, so total must come out as 2 + 3 = 5.
            proc.MakeInParam("a", 2).MakeInParam("b", DbType.Int32, 4, 3).MakeOutParam("total", DbType.Int32, 4);
            proc.Update();
            Assert.Equal(5, Convert.ToInt32(proc.GetOutValue("total")));
            Assert.Equal(5, Convert.ToInt32(proc["total"]));
            Assert.Equal(5, proc.GetInt32("total"));
            Assert.Equal("5", proc.GetString("total"));
            // Asking for an out name that was never declared yields null rather than an exception.
            Assert.Null(proc.GetOutValue("nothing"));

            // A reader's out value is there once the reader is closed.
            proc = mgr.CreateProcedure("sp_add");
            proc.MakeInParam("a", 4).MakeInParam("b", 5).MakeOutParam("total", DbType.Int32, 4);
            using (IDataReader dr = proc.GetReader())
            {
                Assert.True(dr.Read());
                Assert.Equal(5, Convert.ToInt32(dr["y"]));
            }
            Assert.Equal(9, proc.GetInt32("total"));
            // OutParams is keyed by the prefixed name "@total", while the typed getters take the
            // bare name.
            Assert.Equal(9, Convert.ToInt32(proc.OutParams["@total"]));
            // Update reruns the procedure with the same inputs 4 and 5, so total stays 9.
            proc.Update();
            Assert.Equal(9, proc.GetInt32("total"));
        }

        [Fact]
        public void NDOParametersOneByOne()
        {
            IProcedure proc = mgr.CreateProcedure("sp_add");
            proc.Update(new NDOParameter("a", 2), new NDOParameter("b", 3), new NDOParameter("total", DbType.Int32, 4, ParameterDirection.Output));
            Assert.Equal(5, proc.GetInt32("total"));
            proc = mgr.CreateProcedure("sp_add");
            DataSet ds = proc.GetDataSet(new NDOParameter("a", 7), new NDOParameter("b", 1), new NDOParameter("total", DbType.Int32, 4, ParameterDirection.Output));
            Assert.Equal(7, Convert.ToInt32(ds.Tables[0].Rows[0]["x"]));
            Assert.Equal(8, proc.GetInt32("total"));
        }

        [Fact]
        public void PositionalValuesThroughDerivedParameters()
        {
            // mgr is the shared singleton, so this cache setting outlives the test; the loop ends
            // on true. Each pass, with the cache on, off and then on again, must map 4 and 6 to a
            // and b and null to the out slot, giving y = 6 and total = 10.
            foreach (bool cache in new bool[] { true, false, true })
            {
                mgr.IsEnableParamCache = cache;
                IProcedure proc = mgr.CreateProcedure("sp_add");
                DataSet ds = proc.GetDataSet(4, 6, null);
                Assert.Equal(6, Convert.ToInt32(ds.Tables[0].Rows[0]["y"]));
                Assert.Equal(10, proc.GetInt32("total"));
            }
            Assert.Equal(0, mgr.CreateProcedure("sp_add").Update(1, 1, null));
            // Two values for three derived parameters must be rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => mgr.CreateProcedure("sp_add").Update(1, 2));
            // Every call above must close whatever connection it opened.
            Assert.False(mgr.IsOpen());
        }
    }
}
