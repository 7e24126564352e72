using System;
using System.Data;
using NDO;
using Xunit;

namespace NDO.Tests
{
    public class ProcedureTests
    {
        private readonly INDOManager mgr = NDOManager.Instance;

        public ProcedureTests()
        {
            Db.Exec("DROP PROCEDURE IF EXISTS sp_add",
                "CREATE PROCEDURE sp_add(IN a INT, IN b INT, OUT total INT) BEGIN SET total = a + b; SELECT a AS x, b AS y; END");
        }

        [Fact]
        public void NamedInAndOutParameters()
        {
            IProcedure proc = mgr.CreateProcedure("sp_add");
            proc.MakeInParam("a", 2).MakeInParam("b", DbType.Int32, 4, 3).MakeOutParam("total", DbType.Int32, 4);
            proc.Update();
            Assert.Equal(5, Convert.ToInt32(proc.GetOutValue("total")));
            Assert.Equal(5, Convert.ToInt32(proc["total"]));
            Assert.Equal(5, proc.GetInt32("total"));
            Assert.Equal("5", proc.GetString("total"));
            Assert.Null(proc.GetOutValue("nothing"));
        }

        [Fact]
        public void PositionalValuesThroughDerivedParameters()
        {
            foreach (bool cache in new bool[] { true, false, true })
            {
                mgr.IsEnableParamCache = cache;
                IProcedure proc = mgr.CreateProcedure("sp_add");
                DataSet ds = proc.GetDataSet(4, 6, null);
                Assert.Equal(6, Convert.ToInt32(ds.Tables[0].Rows[0]["y"]));
                Assert.Equal(10, proc.GetInt32("total"));
            }
            Assert.Equal(0, mgr.CreateProcedure("sp_add").Update(1, 1, null));
            Assert.Throws<ArgumentException>(() => mgr.CreateProcedure("sp_add").Update(1, 2));
            Assert.False(mgr.IsOpen());
        }
    }
}
