/*
 * Tests the fluent Query builder against two small tables rebuilt before every test. It covers
 * column selection and aggregates, criteria built through Ex and through Condition operators, and
 * literal versus bound values. It also covers joins, grouping, CASE columns, paging, readers and
 * data sets, and INSERT, UPDATE and DELETE, including INSERT ... SELECT. Most checks read the name
 * column back in emp_id order, so expected arrays list rows by id. Some tests reuse one Query
 * across calls to show which parts it clears after running.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using NDO;
using Xunit;

namespace NDO.Tests
{
    public class QueryTests
    {
        private readonly INDOManager mgr = NDOManager.Instance;

        public QueryTests()
        {
            // The fixture holds four employees: ids 1 and 2 in dept 1, id 3 in dept 2 with a null
            // age, and id 4 with a null dept. Ages are 30, 40, null and 50, and salaries are 100,
            // 200, 300 and 400; only id 1 has a hired date.
            Db.Exec("DROP TABLE IF EXISTS q_emp", "DROP TABLE IF EXISTS q_dept",
                "CREATE TABLE q_dept (dept_id INT PRIMARY KEY, dname VARCHAR(20) NOT NULL)",
                "CREATE TABLE q_emp (emp_id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(20) NOT NULL, age INT NULL, dept_id INT NULL, salary DECIMAL(10,2) NOT NULL DEFAULT 0, hired DATE NULL)",
                "INSERT INTO q_dept VALUES (1, 'dev'), (2, 'ops')",
                "INSERT INTO q_emp (name, age, dept_id, salary, hired) VALUES ('ann', 30, 1, 100, '2020-01-15'), ('bob', 40, 1, 200, NULL), ('cid', NULL, 2, 300, NULL), ('dan', 50, NULL, 400, NULL)");
        }

        /// <summary>
        /// Reads the name column of every row, in the row order the query returned.
        /// </summary>
        private static string[] Names(DataTable dt)
        {
            string[] names = new string[dt.Rows.Count];
            for (int i = 0; i < names.Length; i++)
                names[i] = dt.Rows[i]["name"].ToString();
            return names;
        }

        /// <summary>
        /// Sorts by emp_id so that expected arrays can be compared in order.
        /// </summary>
        private string[] NamesWhere(ICriteria criteria)
        {
            return Names(mgr.CreateQuery("q_emp").Where(criteria).Asc("emp_id").GetDataTable());
        }

        [Fact]
        public void SelectColumnsWithAliasesFunctionsAndDistinct()
        {
            // _ adds q_emp.age under the alias years, and Select with a column expression adds
            // salary as pay.
            DataTable dt = mgr.CreateQuery("q_emp").SelectColumn("name")._("q_emp", "age", "years")
                .Select(Ex.Column("q_emp", "salary", "pay")).Where("emp_id", 2).GetDataTable();
            Assert.Equal("bob", dt.Rows[0]["name"]);
            Assert.Equal(40, Convert.ToInt32(dt.Rows[0]["years"]));
            Assert.Equal(200m, dt.Rows[0]["pay"]);

            // The expected values follow from the fixture: the count is 4 and the sum is
            // 100+200+300+400 = 1000. The average skips the null age, so it is (30+40+50)/3 = 40,
            // with a minimum of 30 and a maximum of 50.
            DataRow agg = mgr.CreateQuery("q_emp").Count("q_emp", "emp_id", "n").Sum("q_emp", "salary", "total")
                .Avg("q_emp", "age", "mean").Min("q_emp", "age", "low").Max("q_emp", "age", "high").GetDataTable().Rows[0];
            Assert.Equal(4L, Convert.ToInt64(agg["n"]));
            Assert.Equal(1000m, agg["total"]);
            Assert.Equal(40m, Convert.ToDecimal(agg["mean"]));
            Assert.Equal(30, Convert.ToInt32(agg["low"]));
            Assert.Equal(50, Convert.ToInt32(agg["high"]));

            // The distinct dept_id values are 1, 2 and null, so there are three rows.
            Assert.Equal(3, mgr.CreateQuery("q_emp").Distinct.SelectColumn("dept_id").GetDataTable().Rows.Count);
            Assert.Equal(4L, Convert.ToInt64(mgr.CreateQuery("q_emp").Count("emp_id").GetScalar()));
        }

        [Fact]
        public void WhereWithExCriteria()
        {
            Assert.Equal(new[] { "bob" }, NamesWhere(Ex.Equals("name", "bob")));
            Assert.Equal(new[] { "ann", "cid", "dan" }, NamesWhere(Ex.NotEquals("name", "bob")));
            // Only age 50 exceeds 40; the null age of id 3 matches neither this comparison nor the
            // one below.
            Assert.Equal(new[] { "dan" }, NamesWhere(Ex.GreatThan("age", 40)));
            Assert.Equal(new[] { "ann" }, NamesWhere(Ex.LessThan("age", 40)));
            Assert.Equal(new[] { "bob" }, NamesWhere(Ex.Like("name", "b%")));
            Assert.Equal(new[] { "ann", "cid" }, NamesWhere(Ex.In("emp_id", 1, 3)));
            Assert.Equal(new[] { "ann", "cid" }, NamesWhere(Ex.In("name", new object[] { "ann", "cid" })));
            Assert.Equal(new[] { "bob" }, NamesWhere(Ex.In("name", "bob")));
            Assert.Equal(new[] { "ann", "dan" }, NamesWhere(Ex.In("name", "ann", "dan")));
            // A value containing a backslash sits in the list without disturbing the match on the
            // other value.
            Assert.Equal(new[] { "ann" }, NamesWhere(Ex.In("name", new object[] { "C:\\", "ann" })));
            // Text passed as the value is treated as a sub-select, which yields dept 2 and so only
            // id 3.
            Assert.Equal(new[] { "cid" }, NamesWhere(Ex.In("dept_id", "SELECT dept_id FROM q_dept WHERE dname = 'ops'")));
            Query sub = mgr.CreateQuery("q_dept").SelectColumn("dept_id").Where("dname", "dev");
            Assert.Equal(new[] { "ann", "bob" }, NamesWhere(Ex.In("dept_id", sub)));
            // A sub-query's bound values do not replace the outer query's.
            Query subIn = mgr.CreateQuery("q_dept").SelectColumn("dept_id").Where(Ex.In("dept_id", 2, 9));
            // emp_id in (1, 2) gives ids 1 and 2; the sub-query keeps dept 2, since 9 does not
            // exist, which adds id 3. The three rows show that both sets of values stayed bound.
            Assert.Equal(new[] { "ann", "bob", "cid" }, NamesWhere(Ex.Or(Ex.In("emp_id", 1, 2), Ex.In("dept_id", subIn))));
            // The bounds are inclusive: salaries 200 and 300 match, while 100 and 400 fall
            // outside.
            Assert.Equal(new[] { "bob", "cid" }, NamesWhere(Ex.Between("salary", 150, 300)));
            Assert.Equal(new[] { "ann", "dan" }, NamesWhere(Ex.Or("name", "ann", "dan")));
            // Age below 35 or above 45 keeps ages 30 and 50, so ids 1 and 4.
            Assert.Equal(new[] { "ann", "dan" }, NamesWhere(Ex.Or("age", Op.LessThan, 35, Op.GreaterThan, 45)));
            Assert.Equal(new[] { "bob", "dan" }, NamesWhere(Ex.Or(Ex.Equals("name", "bob"), Ex.GreatThan("salary", 350))));
            Assert.Equal(new[] { "ann", "bob", "dan" }, NamesWhere(Ex.Not(Ex.Equals("name", "cid"))));

            Query q = mgr.CreateQuery("q_emp");
            // NewWhere starts a chain on q: dept 1 with age at least 35 leaves only id 2, whose
            // age is 40.
            Where w = q.NewWhere("dept_id", 1).And("age", Op.GreaterOrEquals, 35);
            Assert.Equal(new[] { "bob" }, Names(w.GetDataTable()));
            q = mgr.CreateQuery("q_emp");
            // Both bounds on age bind separately, so ages 35 to 45 leave only id 2.
            Assert.Equal(new[] { "bob" }, Names(q.NewWhere("age", Op.GreaterOrEquals, 35).And("age", Op.LessOrEquals, 45).GetDataTable()));
            q = mgr.CreateQuery("q_emp");
            Assert.Equal(new[] { "ann" }, Names(q.NewWhere("dept_id", 1).Not(Ex.Equals("name", "bob")).GetDataTable()));
        }

        [Fact]
        public void ConditionExpressions()
        {
            Query q = mgr.CreateQuery("q_emp");
            Assert.Equal(new[] { "bob" }, Names(q.Where(q.NewCondition("name") == "bob").GetDataTable()));
            q = mgr.CreateQuery("q_emp");
            // & joins the two conditions: age at most 40 in dept 1 gives ids 1 and 2.
            Assert.Equal(new[] { "ann", "bob" }, Names(q.Where((q.NewCondition("age") <= 40) & (q.NewCondition("dept_id") == 1)).Asc("emp_id").GetDataTable()));
            q = mgr.CreateQuery("q_emp");
            // | joins them instead: age above 45 gives id 4, and the name test adds id 1.
            Assert.Equal(new[] { "ann", "dan" }, Names(q.Where((q.NewCondition("age") > 45) | (q.NewCondition("name") == "ann")).Asc("emp_id").GetDataTable()));
            q = mgr.CreateQuery("q_emp");
            Assert.Equal(new[] { "cid" }, Names(q.Where(q.NewCondition("name").Like("c%")).GetDataTable()));
            q = mgr.CreateQuery("q_emp");
            Assert.Equal(new[] { "bob", "dan" }, Names(q.Where(q.NewCondition("emp_id").In(2, 4)).Asc("emp_id").GetDataTable()));
            q = mgr.CreateQuery("q_emp");
            Assert.Equal(new[] { "ann", "bob" }, Names(q.Where(q.NewCondition("salary").Between(100, 200)).Asc("emp_id").GetDataTable()));
            q = mgr.CreateQuery("q_emp");
            // IsNull matches id 3, the only row whose age is null.
            Assert.Equal(new[] { "cid" }, Names(q.Where(q.NewCondition("age").IsNull()).GetDataTable()));
        }

        [Fact]
        public void ConditionValuesAndRepeatedColumns()
        {
            // Text values of In/NotIn are bound, a single one included; a list of nulls matches nothing.
            Query q = mgr.CreateQuery("q_emp");
            Assert.Equal(new[] { "ann", "cid" }, Names(q.Where(q.NewCondition("name").In("ann", "cid")).Asc("emp_id").GetDataTable()));
            q = mgr.CreateQuery("q_emp");
            Assert.Equal(new[] { "cid", "dan" }, Names(q.Where(q.NewCondition("name").NotIn("ann", "bob")).Asc("emp_id").GetDataTable()));
            q = mgr.CreateQuery("q_emp");
            Assert.Equal(new[] { "bob" }, Names(q.Where(q.NewCondition("name").In("bob")).GetDataTable()));
            q = mgr.CreateQuery("q_emp");
            Assert.Equal(new[] { "ann", "cid", "dan" }, Names(q.Where(q.NewCondition("name").NotIn("bob")).Asc("emp_id").GetDataTable()));
            q = mgr.CreateQuery("q_emp");
            Assert.Empty(q.Where(q.NewCondition("name").In(new object[] { null })).GetDataTable().Rows);
            // A condition made from a plain column clones itself for Between.
            q = mgr.CreateQuery("q_emp");
            Condition salary = new Condition("salary");
            // The Query is set by hand so that this condition belongs to q.
            salary.Query = q;
            Assert.Equal(new[] { "ann", "bob" }, Names(q.Where(salary.Between(100, 200)).Asc("emp_id").GetDataTable()));
            // Two bounds on one column, and an AND with a plain value after a comparison.
            q = mgr.CreateQuery("q_emp");
            // If one bound had overwritten the other, more or fewer rows than id 2 alone would
            // match.
            Assert.Equal(new[] { "bob" }, Names(q.Where((q.NewCondition("age") >= 35) & (q.NewCondition("age") <= 45)).GetDataTable()));
            q = mgr.CreateQuery("q_emp");
            // GT binds one value, while And with raw SQL text binds none, which is why
            // Params.Count is 1.
            Condition older = q.NewCondition("age").GT(45).And("salary > 0");
            Assert.Equal(1, q.Params.Count);
            Assert.Equal(new[] { "dan" }, Names(q.Where(older).GetDataTable()));

            q = mgr.CreateQuery("q_emp");
            // With IsParamQuery false, values are written into the SQL as literals, and
            // GenerateSelectSql returns that text with backtick-quoted columns.
            q.IsParamQuery = false;
            Assert.Contains("`name` NOT LIKE 'b%'", q.Where(q.NewCondition("name").NotLike("'b%'")).GenerateSelectSql());
            q = mgr.CreateQuery("q_emp");
            q.IsParamQuery = false;
            // The expected text includes the exact spacing "(1,2 )".
            Assert.Contains("`emp_id` NOT IN (1,2 )", q.Where(q.NewCondition("emp_id").NotIn(1, 2)).GenerateSelectSql());
        }

        [Fact]
        public void LiteralValuesAreQuotedAndCultureFree()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // The test switches to a culture whose decimal separator is a comma; the expected ids
            // 2, 3 and 4 show that the literal 150.5 was still read as 150.5.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Query q = mgr.CreateQuery("q_emp");
                q.IsParamQuery = false;
                Assert.Equal(new[] { "bob", "cid", "dan" }, Names(q.Where(Ex.GreatThan("salary", 150.5m)).Asc("emp_id").GetDataTable()));
                q = mgr.CreateQuery("q_emp");
                q.IsParamQuery = false;
                // The date literal must match the single hired value, which belongs to id 1.
                Assert.Equal(new[] { "ann" }, Names(q.Where(Ex.Equals("hired", new DateTime(2020, 1, 15))).GetDataTable()));
            }
            finally
            {
                // CurrentCulture belongs to the thread, so it is restored even when an assertion
                // fails.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void CountAppliesACondition()
        {
            Query q = mgr.CreateQuery("q_emp");
            // Ages 40 and 50 exceed 35, and the null age is not counted, giving 2.
            Assert.Equal(2L, q.Where(q.NewCondition("age") > 35).Count());
        }

        [Fact]
        public void ClearDropsConditionDistinctGroupAndInsertSelect()
        {
            Query q = mgr.CreateQuery("q_emp");
            // Rows with age above 35 are ids 2 (dept 1) and 4 (null dept), so two distinct groups.
            Assert.Equal(2, q.Distinct.SelectColumn("dept_id").GroupBy("dept_id").Where(q.NewCondition("age") > 35).GetDataTable().Rows.Count);
            // Reusing q after it has run returns all four rows, so the earlier condition, DISTINCT
            // and GROUP BY did not carry over.
            Assert.Equal(new[] { "ann", "bob", "cid", "dan" }, Names(q.Asc("emp_id").GetDataTable()));

            Query d = mgr.CreateQuery("q_dept");
            d.Select(mgr.CreateQuery("q_emp").Select("emp_id", "name").Where("name", "dan")).Insert();
            // Returning 1 shows that the earlier insert-select on d was cleared and not run again.
            Assert.Equal(1, d.Columns("dept_id", "dname").Values(7, "hr").Insert());
            Assert.Equal("hr", Db.Scalar("SELECT dname FROM q_dept WHERE dept_id = 7"));
        }

        [Fact]
        public void FilterWithParameters()
        {
            // Filter takes raw SQL with @ markers, and AddParam supplies the values under bare
            // names. Age above 35 and salary below 450 match ids 2 and 4, while id 3's null age
            // fails the test.
            Query q = mgr.CreateQuery("q_emp").Filter("age > @age AND salary < @pay").AddParam("age", 35).AddParam("pay", 450);
            Assert.Equal(new[] { "bob", "dan" }, Names(q.Asc("emp_id").GetDataTable()));
            Assert.Equal(1L, mgr.CreateQuery("q_emp").Filter("name = @n").AddParam("n", "cid").Count());
        }

        [Fact]
        public void JoinsGroupsOrdersAndCase()
        {
            Query q = mgr.CreateQuery("q_emp", "e");
            // The join alias d and the main alias e qualify the columns; On pairs dept_id on both
            // sides.
            q.InnerJoin("q_dept").As("d").On("dept_id", "dept_id");
            DataTable dt = q.Select("e.name", "d.dname").Where(Ex.Equals("d", "dname", "ops")).GetDataTable();
            Assert.Equal("cid", dt.Rows[0]["name"]);
            Assert.Single(dt.Rows);

            q = mgr.CreateQuery("q_emp");
            q.LeftJoin("q_dept").On("dept_id", "dept_id");
            // In descending order id 4 comes first, and its null dept leaves dname as DBNull.
            dt = q.Select("q_emp.name", "q_dept.dname").Desc("q_emp.emp_id").GetDataTable();
            Assert.Equal(4, dt.Rows.Count);
            Assert.Equal(DBNull.Value, dt.Rows[0]["dname"]);

            Query full = mgr.CreateQuery("q_emp");
            full.FullJoin("q_dept").On("dept_id", "dept_id");
            // Only the generated SQL is checked here; the query is not run.
            Assert.Contains("FULL JOIN `q_dept` ON `q_emp`.`dept_id` = `q_dept`.`dept_id`", full.GenerateSelectSql());

            // Ascending order puts the null dept first in MySQL, so row 1 is dept 1, which holds 2
            // employees.
            dt = mgr.CreateQuery("q_emp").SelectColumn("dept_id").Count("q_emp", "emp_id", "n").GroupBy("dept_id").Asc("dept_id").GetDataTable();
            Assert.Equal(3, dt.Rows.Count);
            Assert.Equal(2L, Convert.ToInt64(dt.Rows[1]["n"]));

            q = mgr.CreateQuery("q_emp");
            // dept 1 maps to 10 and dept 2 to 20, while the null dept reaches Else and gives 0.
            q.Select("name", q.Case("dept_id").When(1).Then(10).When(2).Then(20).Else(0).End().As("team"));
            dt = q.Asc("emp_id").GetDataTable();
            Assert.Equal(new[] { 10, 10, 20, 0 }, new[] { dt.Rows[0]["team"], dt.Rows[1]["team"], dt.Rows[2]["team"], dt.Rows[3]["team"] }.Select(Convert.ToInt32));

            q = mgr.CreateQuery("q_emp");
            q.InnerJoin("q_dept").On("dept_id", "dept_id");
            q.Select("q_emp.name", q.Case("q_dept.dname").When("dev").Then(1).Else(0).End().As("is_dev"));
            // The inner join drops id 4, so the first row in descending order is id 3, whose dept
            // is ops and therefore 0.
            dt = q.Desc("q_emp.emp_id").GetDataTable();
            Assert.Equal(0, Convert.ToInt32(dt.Rows[0]["is_dev"]));

            // A CASE column without its table is the main table's.
            q = mgr.CreateQuery("q_emp");
            q.InnerJoin("q_dept").On("dept_id", "dept_id");
            // dept_id exists in both joined tables, so an unqualified column would be ambiguous;
            // here it is qualified with q_emp. The first row is id 3 in dept 2, giving 1.
            q.Select("q_emp.name", q.Case("dept_id").When(2).Then(1).Else(0).End().As("is_ops"));
            dt = q.Desc("q_emp.emp_id").GetDataTable();
            Assert.Equal(1, Convert.ToInt32(dt.Rows[0]["is_ops"]));
        }

        [Fact]
        public void CaseResultsAreQuotedByTheirOwnType()
        {
            Query q = mgr.CreateQuery("q_emp");
            // The apostrophe must be escaped in the literal, or the SQL would end the string
            // early.
            q.Select("name", q.Case("dept_id").When(1).Then("it's dev").Else("other").End().As("team"));
            DataTable dt = q.Asc("emp_id").GetDataTable();
            Assert.Equal("it's dev", dt.Rows[0]["team"]);
            Assert.Equal("other", dt.Rows[3]["team"]);

            q = mgr.CreateQuery("q_emp");
            // A TimeSpan is written as a time literal, which reads back as 01:30:00.
            q.Select("name", q.Case("dept_id").When(1).Then(new TimeSpan(1, 30, 0)).Else(TimeSpan.Zero).End().As("at"));
            dt = q.Asc("emp_id").GetDataTable();
            Assert.Equal("01:30:00", Convert.ToString(dt.Rows[0]["at"]));
            Assert.Equal("00:00:00", Convert.ToString(dt.Rows[3]["at"]));
        }

        [Fact]
        public void DataSetBindsTheWhere()
        {
            // The data set path must bind the WHERE value too: age above 35 gives ids 2 and 4.
            DataTable dt = mgr.CreateQuery("q_emp").Where(Ex.GreatThan("age", 35)).GetDataSet().Tables[0];
            Assert.Equal(new[] { "bob", "dan" }, Names(dt));
        }

        [Fact]
        public void ReadersDataSetsScalarsAndPages()
        {
            using (IDataReader dr = mgr.CreateQuery("q_emp").Where("name", "dan").GetReader())
            {
                Assert.True(dr.Read());
                Assert.Equal(400m, dr["salary"]);
            }
            Assert.Equal(4, mgr.CreateQuery("q_emp").GetDataSet().Tables[0].Rows.Count);
            Assert.Equal("ann", mgr.CreateQuery("q_emp").SelectColumn("name").Where("emp_id", 1).GetScalar());

            // Page 1 of size 2, counting from zero, holds the third and fourth rows, ids 3 and 4.
            Assert.Equal(new[] { "cid", "dan" }, Names(mgr.CreateQuery("q_emp").GetDataTable(1, 2)));
            // Salary above 100 leaves ids 2, 3 and 4; page 0 of size 2 returns only the first two
            // of them.
            using (IDataReader dr = mgr.CreateQuery("q_emp").Where(Ex.GreatThan("salary", 100)).GetReader(0, 2))
            {
                Assert.True(dr.Read());
                Assert.Equal("bob", dr["name"]);
                Assert.True(dr.Read());
                Assert.False(dr.Read());
            }
        }

        [Fact]
        public void InsertUpdateDeleteAndCount()
        {
            Query q = mgr.CreateQuery("q_dept");
            Assert.Equal(1, q.Columns("dept_id", "dname").Values(5, "qa").Insert());
            // The columns named on the previous insert still apply to this one, so only the values
            // change.
            Assert.Equal(1, q.Values(6, "hr").Insert());
            // The selected emp_id and name fill q_dept, adding dept_id 4 named dan.
            Assert.Equal(1, mgr.CreateQuery("q_dept").Select(mgr.CreateQuery("q_emp").Select("emp_id", "name").Where("name", "dan")).Insert());
            Assert.Equal(1L, mgr.CreateQuery("q_dept").Where("dname", "dan").Count());

            // Both dept 1 rows, ids 1 and 2, are updated, so the result is 2.
            Assert.Equal(2, mgr.CreateQuery("q_emp").Set("salary", 999).Set("age", 20).Where("dept_id", 1).Update());
            Assert.Equal(2L, mgr.CreateQuery("q_emp").Where("salary", 999).Count());
            // Set checks the column name straight away, so no statement is run.
            Assert.Throws<ActiveRecordException>(() => mgr.CreateQuery("q_emp").Set("nothing", 1));

            Assert.Equal(1, mgr.CreateQuery("q_dept").Where("dname", "qa").Delete());
            // Delete with a single value removes the row whose key is 6.
            Assert.Equal(1, mgr.CreateQuery("q_dept").Delete(6));
            // Depts 1 and 2 plus the inserted 5, 6 and 4 made five rows; deleting 5 and 6 leaves
            // 3.
            Assert.Equal(3L, mgr.CreateQuery("q_dept").Count());
            Assert.Equal(4, mgr.CreateQuery("q_emp").DeleteAll());
            Assert.Equal(0L, mgr.CreateQuery("q_emp").Count());
        }

        [Fact]
        public void InsertSelectWritesItsColumns()
        {
            Query copy = mgr.CreateQuery("q_emp").Select(mgr.CreateQuery("q_emp").Select("name", "salary").Where("name", "ann"));
            // Columns names the target columns that receive the selected name and salary, and
            // emp_id is filled by auto-increment.
            Assert.Equal(1, copy.Columns("name", "salary").Insert());
            // The original row and its copy make a count of 2.
            Assert.Equal(2L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM q_emp WHERE name = 'ann' AND salary = 100")));
        }

        [Fact]
        public void SetAndWhereOnTheSameColumn()
        {
            // The SET value and the WHERE value on age must bind separately: 99 is written only to
            // the row whose age was 30.
            Assert.Equal(1, mgr.CreateQuery("q_emp").Set("age", 99).Where("age", 30).Update());
            Assert.Equal(99, Convert.ToInt32(Db.Scalar("SELECT age FROM q_emp WHERE name = 'ann'")));
            Query sub = mgr.CreateQuery("q_dept").SelectColumn("dept_id").Where(Ex.In("dept_id", 2, 9));
            // The sub-query's values 2 and 9 bind alongside the SET value, and the update reaches
            // only id 3 in dept 2.
            Assert.Equal(1, mgr.CreateQuery("q_emp").Set("name", "sub").Where(Ex.In("dept_id", sub)).Update());
            Assert.Equal("sub", Db.Scalar("SELECT name FROM q_emp WHERE emp_id = 3"));
        }
    }
}
