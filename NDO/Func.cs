/*
 * Describes a single aggregate call, one of AVG, COUNT, MAX, MIN or SUM, over one table column,
 * with an optional alias. The private constructors are reached only through the static factories,
 * so funcType is always one of the five handled cases. SqlString builds the text each time it is
 * read from funcType, the inherited tableName and columnName, and the alias. FuncCollection holds
 * a list of these.
 */
using System;

namespace NDO
{

    /// <summary>
    /// SQL函数
    /// </summary>
    public sealed class Func : AbtractCriteria
    {
        /// <summary>
        /// Set only by the three-argument factories and by Clone. Otherwise it stays null and no AS
        /// part is written.
        /// </summary>
        private string alias;
        private FuncType funcType;
        public string Alias
        {
            get
            {
                return alias;
            }
        }
        public override string SqlString
        {
            get
            {
                string sql = "";
                // Each case wraps Quote(table) + "." + Quote(column) in the function name. For
                // example, Sum("orders", "total") gives SUM( around the quoted orders and total
                // joined by a dot.
                switch (this.funcType)
                {
                    case FuncType.Avg:
                        sql = "AVG(" + Quote(this.tableName) + "." + Quote(this.columnName) + ")";
                        break;
                    case FuncType.Count:
                        sql = "COUNT(" + Quote(this.tableName) + "." + Quote(this.columnName) + ")";
                        break;
                    case FuncType.Max:
                        sql = "MAX(" + Quote(this.tableName) + "." + Quote(this.columnName) + ")";
                        break;
                    case FuncType.Min:
                        sql = "MIN(" + Quote(this.tableName) + "." + Quote(this.columnName) + ")";
                        break;
                    case FuncType.Sum:
                        sql = "SUM(" + Quote(this.tableName) + "." + Quote(this.columnName) + ")";
                        break;
                }

                // A null or whitespace-only alias is left out. Otherwise the alias is appended as
                // given, without Quote, followed by a trailing space: " AS t ".
                if (this.alias != null && this.alias.Trim() != "")
                {
                    sql = sql + " AS " + this.alias + " ";
                }
                return sql;
            }
        }
        public override string ToString()
        {
            return this.SqlString;
        }

        private Func(FuncType funcType, string column)
        {
            this.funcType = funcType;
            // Blank or null input throws ArgumentNullException here, before the split.
            if (column == null || column.Trim() == "")
                throw new ArgumentNullException("column", "列不允许为空！");

            // Only a single dot is accepted. "orders.total" sets tableName "orders" and columnName
            // "total", "total" sets just the column, and "a.b.c" throws FormatException.
            string[] strs = column.Split('.');
            if (strs.Length > 2)
                throw new FormatException("列的格式错误，列名中最多允许一个'.'");
            if (strs.Length == 2)
            {
                this.tableName = strs[0];
                this.columnName = strs[1];
            }
            else
                this.columnName = strs[0];


        }
        /// <summary>
        /// Unlike the single-text constructor, this one and the four-argument one store table and
        /// column without any checks, and do not split on dots.
        /// </summary>
        private Func(FuncType funcType, string tableName, string column)
        {
            this.funcType = funcType;
            this.tableName = tableName;
            this.columnName = column;
        }
        private Func(FuncType funcType, string tableName, string column, string alias)
        {
            this.funcType = funcType;
            this.tableName = tableName;
            this.columnName = column;
            this.alias = alias;
        }

        public static Func Count(string column)
        {
            return new Func(FuncType.Count, column);
        }
        public static Func Sum(string column)
        {
            return new Func(FuncType.Sum, column);
        }
        public static Func Avg(string column)
        {
            return new Func(FuncType.Avg, column);
        }
        public static Func Min(string column)
        {
            return new Func(FuncType.Min, column);
        }
        public static Func Max(string column)
        {
            return new Func(FuncType.Max, column);
        }
        public static Func Count(string tableName, string column)
        {
            return new Func(FuncType.Count, tableName, column);
        }
        public static Func Sum(string tableName, string column)
        {
            return new Func(FuncType.Sum, tableName, column);
        }
        public static Func Avg(string tableName, string column)
        {
            return new Func(FuncType.Avg, tableName, column);
        }
        public static Func Min(string tableName, string column)
        {
            return new Func(FuncType.Min, tableName, column);
        }
        public static Func Max(string tableName, string column)
        {
            return new Func(FuncType.Max, tableName, column);
        }

        public static Func Count(string tableName, string column, string alias)
        {
            return new Func(FuncType.Count, tableName, column, alias);
        }
        public static Func Sum(string tableName, string column, string alias)
        {
            return new Func(FuncType.Sum, tableName, column, alias);
        }
        public static Func Avg(string tableName, string column, string alias)
        {
            return new Func(FuncType.Avg, tableName, column, alias);
        }
        public static Func Min(string tableName, string column, string alias)
        {
            return new Func(FuncType.Min, tableName, column, alias);
        }
        public static Func Max(string tableName, string column, string alias)
        {
            return new Func(FuncType.Max, tableName, column, alias);
        }

        /// <summary>
        /// The copy keeps funcType, table, column and alias, so it yields the same SqlString as the
        /// original.
        /// </summary>
        public override object Clone()
        {
            return new Func(this.funcType, this.tableName, this.columnName, this.alias);
        }

    }
    /// <summary>
    /// A CollectionBase list whose Add accepts only Func instances.
    /// </summary>
    public class FuncCollection : System.Collections.CollectionBase
    {
        public void Add(Func func)
        {
            this.InnerList.Add(func);
        }

    }

}
