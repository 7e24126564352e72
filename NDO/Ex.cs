/*
 * Static factories that build the criteria objects used for WHERE and HAVING conditions. Each
 * method hands its arguments to one constructor: SimpleCriteria with the matching Op for
 * comparisons, or InCriteria, BetweenCriteria, OrCriteria, NotCriteria or AndCriteria. Most
 * overloads come in pairs, one taking only a column and one that also takes a table name. The IN
 * overloads that take strings first check whether the text is a sub-select. This keeps two-string
 * and three-string calls meaning a list of values when no SELECT is given.
 */
using System;

namespace NDO
{
    public sealed class Ex
    {


        /// <summary>
        /// 返回查询列
        /// </summary>
        public static QueryColumn Column(string columnName)
        {
            return new QueryColumn(columnName);
        }
        /// <summary>
        /// 返回查询列
        /// </summary>
        public static QueryColumn Column(string tableName, string columnName)
        {
            return new QueryColumn(tableName, columnName);
        }
        /// <summary>
        /// 返回查询列
        /// </summary>
        public static QueryColumn Column(string tableName, string columnName, string columnAlias)
        {
            return new QueryColumn(tableName, columnName, columnAlias);
        }


        /// <summary>
        /// 返回IN语句的子查询. Text that is no sub-select is the one value to match, as
        /// Ex.In("name", "ann") means.
        /// </summary>
        public static ICriteria In(string columnName, string selectSql)
        {
            // C# picks this overload over the params one for Ex.In("name", "ann"). So text that is
            // not a SELECT is wrapped as a one-element value array, giving InCriteria("name", {
            // "ann" }).
            if (selectSql != null && !IsSelect(selectSql))
                return new InCriteria(columnName, new object[] { selectSql });
            // A real sub-select, and also a null selectSql, goes to the InCriteria constructor
            // that takes sub-select text.
            return new InCriteria(columnName, selectSql);
        }
        public static ICriteria In(string columnName, Query selectQuery)
        {
            return new InCriteria(columnName, selectQuery);
        }
        public static ICriteria In(string columnName, params object[] values)
        {
            return new InCriteria(columnName, values);
        }
        /// <summary>
        /// 返回IN语句的子查询. When the last text is no sub-select, the call is a column and two
        /// values to match, as Ex.In("name", "ann", "bob") means.
        /// </summary>
        public static ICriteria In(string tableName, string columnName, string selectSql)
        {
            // Ex.In("name", "ann", "bob") binds here, so tableName actually holds the column. The
            // two texts become the values, giving InCriteria("name", { "ann", "bob" }).
            if (selectSql != null && !IsSelect(selectSql))
                return new InCriteria(tableName, new object[] { columnName, selectSql });
            return new InCriteria(tableName, columnName, selectSql);
        }

        /// <summary>
        /// True when the text is a sub-select (SELECT ..., also inside parentheses).
        /// </summary>
        internal static bool IsSelect(string sql)
        {
            // Leading parentheses and whitespace are stripped before the case-insensitive check.
            // For example, " ( select id from t)" counts as a sub-select, while "ann" does not.
            return sql != null && sql.TrimStart('(', ' ', '\t', '\r', '\n').StartsWith("SELECT", StringComparison.OrdinalIgnoreCase);
        }

        public static ICriteria In(string tableName, string columnName, Query selectQuery)
        {
            return new InCriteria(tableName, columnName, selectQuery);
        }

        public static ICriteria In(string tableName, string columnName, params object[] values)
        {
            return new InCriteria(tableName, columnName, values);
        }

        /// <summary>
        /// Internal because Where.And and Where.Not use it to wrap each extra condition they add.
        /// </summary>
        internal static AndCriteria And(ICriteria condition)
        {
            return new AndCriteria(condition);
        }
        public static ICriteria Not(ICriteria condition)
        {
            return new NotCriteria(condition);
        }

        /// <summary>
        /// Builds a SimpleCriteria with Op.GreaterThan.
        /// </summary>
        public static ICriteria GreatThan(string columnName, object paramValue)
        {
            return new SimpleCriteria(Op.GreaterThan, columnName, paramValue);
        }

        public static ICriteria GreaterOrEquals(string columnName, object paramValue)
        {
            return new SimpleCriteria(Op.GreaterOrEquals, columnName, paramValue);
        }
        /// <summary>
        /// This sits beside the inherited static object.Equals(object, object). A first argument
        /// that is not typed as string binds to that method instead and returns a bool, not a
        /// criteria.
        /// </summary>
        public static ICriteria Equals(string columnName, object paramValue)
        {
            return new SimpleCriteria(Op.Equals, columnName, paramValue);
        }
        public static ICriteria LessOrEquals(string columnName, object paramValue)
        {
            return new SimpleCriteria(Op.LessOrEquals, columnName, paramValue);
        }
        public static ICriteria LessThan(string columnName, object paramValue)
        {
            return new SimpleCriteria(Op.LessThan, columnName, paramValue);
        }

        public static ICriteria NotEquals(string columnName, object paramValue)
        {
            return new SimpleCriteria(Op.NotEquals, columnName, paramValue);
        }

        public static ICriteria Like(string columnName, object paramValue)
        {
            return new SimpleCriteria(Op.Like, columnName, paramValue);
        }

        public static ICriteria NotLike(string columnName, object paramValue)
        {
            return new SimpleCriteria(Op.NotLike, columnName, paramValue);
        }
        /// <summary>
        /// 返回Between语句
        /// </summary>
        public static ICriteria Between(string columnName, object paramValue, object anotherParamValue)
        {
            // The two values are passed on in the order given. No check here compares them or
            // tests them for null.
            return new BetweenCriteria(columnName, paramValue, anotherParamValue);
        }

        public static ICriteria Or(ICriteria condition1, ICriteria condition2)
        {
            return new OrCriteria(condition1, condition2);
        }

        /// <summary>
        /// These Or overloads put two values or two comparisons on one column. The Op-less forms
        /// leave the operator choice to OrCriteria.
        /// </summary>
        public static ICriteria Or(string columnName, object paramValue, object anotherParamValue)
        {
            return new OrCriteria(columnName, paramValue, anotherParamValue);
        }

        public static ICriteria Or(string columnName, Op op1, object paramValue, Op op2, object anotherParamValue)
        {
            return new OrCriteria(columnName, op1, paramValue, op2, anotherParamValue);
        }
        public static ICriteria Or(string tableName, string columnName, object paramValue, object anotherParamValue)
        {
            return new OrCriteria(tableName, columnName, paramValue, anotherParamValue);
        }

        public static ICriteria Or(string tableName, string columnName, Op op1, object paramValue, Op op2, object anotherParamValue)
        {
            return new OrCriteria(tableName, columnName, op1, paramValue, op2, anotherParamValue);
        }

        /// <summary>
        /// These table-qualified forms mirror the column-only ones above and add tableName as the
        /// second SimpleCriteria argument.
        /// </summary>
        public static ICriteria GreatThan(string tableName, string columnName, object paramValue)
        {
            return new SimpleCriteria(Op.GreaterThan, tableName, columnName, paramValue);
        }

        public static ICriteria GreaterOrEquals(string tableName, string columnName, object paramValue)
        {
            return new SimpleCriteria(Op.GreaterOrEquals, tableName, columnName, paramValue);
        }
        public static ICriteria Equals(string tableName, string columnName, object paramValue)
        {
            return new SimpleCriteria(Op.Equals, tableName, columnName, paramValue);
        }
        public static ICriteria LessOrEquals(string tableName, string columnName, object paramValue)
        {
            return new SimpleCriteria(Op.LessOrEquals, tableName, columnName, paramValue);
        }
        public static ICriteria LessThan(string tableName, string columnName, object paramValue)
        {
            return new SimpleCriteria(Op.LessThan, tableName, columnName, paramValue);
        }

        public static ICriteria NotEquals(string tableName, string columnName, object paramValue)
        {
            return new SimpleCriteria(Op.NotEquals, tableName, columnName, paramValue);
        }

        public static ICriteria Like(string tableName, string columnName, object paramValue)
        {
            return new SimpleCriteria(Op.Like, tableName, columnName, paramValue);
        }

        public static ICriteria NotLike(string tableName, string columnName, object paramValue)
        {
            return new SimpleCriteria(Op.NotLike, tableName, columnName, paramValue);
        }
        /// <summary>
        /// 返回Between语句
        /// </summary>
        public static ICriteria Between(string tableName, string columnName, object paramValue, object anotherParamValue)
        {
            return new BetweenCriteria(tableName, columnName, paramValue, anotherParamValue);
        }
    }
}
