/*
 * Builds SQL for a single table through chained calls and runs it on a statement created from the
 * manager. Callers choose columns, aggregate functions, joins, sort and group keys, and one of
 * three WHERE sources: filter text, a Where or a Condition. They can also supply SET pairs for
 * updates, or a column list with values or a source query for inserts. Each choice stays in fields
 * until a Generate*Sql method assembles the text, and values travel in the shared parameter
 * dictionary that is bound to the statement just before it runs. Every executing method except
 * DeleteAll calls Clear afterwards, so the object can then describe a new statement but keeps
 * nothing built before the call.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;
using System.Diagnostics;
using NDO.Common;
using NDO.Provider;

namespace NDO
{
    /// <summary>
    /// Query 的摘要说明。
    /// </summary>
    public class Query
    {
        /// <summary>
        /// 表名
        /// </summary>
        protected string tableName;

        /// <summary>
        /// Schema of the table, looked up by name from the provider unless a ready schema is passed
        /// in. PrepareParameter matches parameter names against its columns, and paging and
        /// Delete(key) read its first key column.
        /// </summary>
        protected internal TableSchema table;
        /// <summary>
        /// Created by the first Asc or Desc call and extended by later ones. Clear sets it back to
        /// null.
        /// </summary>
        protected internal OrderBy orderBy;

        /// <summary>
        /// 表别名
        /// </summary>
        private string tableAlias;

        /// <summary>
        /// 要查询的列
        /// </summary>
        private Query select;

        /// <summary>
        /// Provider of the manager, used for quoting, schema lookup, the parameter prefix and
        /// paging SQL.
        /// </summary>
        protected internal DBProvider provider = null;
        /// <summary>
        /// Manager the statement comes from. A null manager passed to a constructor falls back to
        /// NDOManager.Instance.
        /// </summary>
        protected INDOManager Db = null;

        /// <summary>
        /// One statement per Query, reused by every execution. Its command text is overwritten each
        /// time.
        /// </summary>
        protected IStatement stmt = null;
        protected bool isParamQuery = true;

        /// <summary>
        /// 参数集合
        /// </summary>
        protected internal IDictionary parameters = null;

        /// <summary>
        /// 最终的查询SQL语句
        /// </summary>
        protected string commandText = string.Empty;

        /// <summary>
        /// WHERE 字句里的条件
        /// 用来抽象 SQL 中的WHERE 字句
        /// 与 where 变量 不能同时使用！
        /// </summary>
        protected internal Condition conditon = null;

        /// <summary>
        /// 过滤器
        /// </summary>
        internal FilterParser filterParser = null;

        /// <summary>
        /// Replaced by every Where overload. In ParseWhere a non-empty filter wins over it, and it
        /// wins over conditon.
        /// </summary>
        protected internal Where where = null;
        private FuncCollection funcs = new FuncCollection();
        private JoinCollection joins = new JoinCollection();
        /// <summary>
        /// Select-list items in call order: QueryColumn, SelectCase, or a Query rendered as a
        /// sub-select.
        /// </summary>
        private ArrayList columns = new ArrayList();
        private Hashtable groupColumns = new Hashtable();
        /// <summary>
        /// Maps a column name to its UpdateSet for UPDATE, holding one entry per column.
        /// </summary>
        private IDictionary setts = new Hashtable();
        /// <summary>
        /// Set by the Distinct getter. It is honoured only when no aggregate function was added.
        /// </summary>
        private bool distinct = false;

        /// <summary>
        /// Column list for INSERT, replaced by each Columns call.
        /// </summary>
        internal Columns insertColumns = null;

        /// <summary>
        /// Value list for INSERT ... VALUES. GenerateInsertSql needs it whenever no source query
        /// was set.
        /// </summary>
        protected internal Values values = null;
        /// <summary>
        /// Replaced, not merged, by each GroupBy call.
        /// </summary>
        private GroupBy groupBy = null;
        #region 构造函数

        /// <summary>
        /// Rejects a null or blank name with ArgumentNullException. It then resolves the schema,
        /// filter parser, statement and an empty parameter dictionary from the default manager.
        /// </summary>
        public Query(string tableName)
        {
            if (tableName == null || tableName.Trim() == "")
                throw new ArgumentNullException("tableName", "表名不允许为空！");
            this.tableName = tableName;
            this.Db = NDOManager.Instance;
            this.provider = Db.DBProvider;

            this.table = provider.GetTableSchema(tableName);
            filterParser = new FilterParser(this.table, this.provider);

            this.stmt = this.Db.CreateStatement();

            this.parameters = new ParameterDictionary();
        }

        #endregion

        /// <summary>
        /// The alias is written after the table name in FROM and becomes MainTable, the default
        /// table for new columns, functions and conditions.
        /// </summary>
        public Query(string tableName, string tableAlias)
            : this(tableName)
        {
            this.tableAlias = tableAlias;
        }

        #region 新增构造函数

        /// <summary>
        /// Same setup as the single-name constructor, but with a chosen manager; null selects
        /// NDOManager.Instance.
        /// </summary>
        public Query(string tableName, INDOManager db)
        {
            if (tableName == null || tableName.Trim() == "")
                throw new ArgumentNullException("tableName", "表名不允许为空！");
            this.tableName = tableName;

            this.Db = (db == null) ? NDOManager.Instance : db;

            this.provider = this.Db.DBProvider;
            this.table = provider.GetTableSchema(tableName);
            filterParser = new FilterParser(this.table, this.provider);
            this.stmt = this.Db.CreateStatement();


            this.parameters = new ParameterDictionary();
        }

        public Query(string tableName, string tableAlias, INDOManager db)
            : this(tableName, db)
        {
            this.tableAlias = tableAlias;
        }

        /// <summary>
        /// Takes a ready schema, so no provider lookup happens, and the table name is read from the
        /// schema.
        /// </summary>
        public Query(TableSchema table, INDOManager db)
        {
            if (table == null)
                throw new ArgumentNullException("table",
                                                "表Schema不允许为空！");
            this.tableName = table.Name;
            this.table = table;

            this.Db = (db == null) ? NDOManager.Instance : db;
            this.provider = this.Db.DBProvider;

            filterParser = new FilterParser(this.table, this.provider);
            this.stmt = this.Db.CreateStatement();
            this.parameters = new ParameterDictionary();
        }

        #endregion

        public virtual TableSchema Table
        {
            get
            {
                return this.table;
            }
        }

        /// <summary>
        /// True for null, empty or whitespace-only text.
        /// </summary>
        protected internal bool IsNullOrEmpty(string str)
        {
            return str == null || str.Trim() == "";
        }

        protected bool Contains(string source, string dist)
        {
            return source.IndexOf(dist) != -1;
        }

        public bool IsParamQuery
        {
            get { return isParamQuery; }
            set { isParamQuery = value; }
        }

        public string Quote(string name)
        {

            return provider.Quote(name);

        }

        public IDictionary Params
        {
            get { return parameters; }
        }

        public DBProvider Provider
        {
            get { return this.provider; }
        }

        /// <summary>
        /// Parses the current filter text anew on every read.
        /// </summary>
        internal string FilterExpression
        {
            get { return this.filterParser.Parse(); }
        }

        protected internal string ValidateParamToken(string sql)
        {
            if (this.Params.Count < 1)
                return sql;
            if (this.provider.NamedPrefix == "@")
                return sql;
            foreach (DictionaryEntry de in this.Params)
            {
                string key = de.Key.ToString();
                string originKey = key.StartsWith("@") ? key : "@" + key;
                sql = sql.Replace(originKey, this.provider.GetNamedParameter(key));
            }
            return sql;
        }


        /// <summary>
        /// Copies the parameter dictionary into the statement. A key that names a column of this
        /// table is bound with that column's schema. Any other key is bound by name alone and also
        /// turns statement preparation off. Save and Count use this; the select paths add to
        /// stmt.Parameters directly instead.
        /// </summary>
        protected internal void PrepareParameter()
        {
            if (parameters.Count > 0)
            {
                foreach (DictionaryEntry de in parameters)
                {
                    TableSchema.ColumnSchema col = this.table.Columns[de.Key.ToString()];
                    if (col != null)
                        stmt.MakeInParam(col, de.Value);
                    else
                    {
                        stmt.MakeInParam(de.Key.ToString(), de.Value);
                        stmt.IsPrepare = false;
                    }
                }
            }
        }

        /// <summary>
        /// Same as Column(columnName): the column falls on MainTable when no table was given.
        /// </summary>
        public QueryColumn this[string columnName]
        {
            get
            {
                return this.Column(columnName);
            }
        }

        /// <summary>
        /// Sets the alias on a new column, which is returned and not added to the select list.
        /// </summary>
        public QueryColumn this[string columnName, string alias]
        {
            get
            {
                QueryColumn col = this.Column(columnName);
                col.ColumnAlias = alias;
                return col;
            }
        }

        /// <summary>
        /// Builds the column from all three parts, without the MainTable default.
        /// </summary>
        public QueryColumn this[string tableName, string columnName, string alias]
        {
            get
            {
                QueryColumn col = new QueryColumn(tableName, columnName, alias);
                col.Query = this;
                return col;
            }
        }



        #region
        /// <summary>
        /// Creates a column owned by this query. When QueryColumn leaves TableName blank, MainTable
        /// fills it, so with alias "o" a bare column is tied to "o" rather than to the table name.
        /// </summary>
        public QueryColumn Column(string column)
        {
            QueryColumn col = new QueryColumn(column);
            if (col.TableName == null || col.TableName.Trim() == "")
                col.TableName = this.MainTable;
            col.Query = this;
            return col;
        }


        /// <summary>
        /// The table name is taken as given; no MainTable default applies here or in the three-part
        /// form.
        /// </summary>
        public QueryColumn Column(string tableName, string column)
        {
            QueryColumn col = new QueryColumn(tableName, column);
            col.Query = this;
            return col;
        }

        public QueryColumn Column(string tableName, string column, string alias)
        {
            QueryColumn col = new QueryColumn(tableName, column, alias);
            col.Query = this;
            return col;
        }

        /// <summary>
        /// 添加要查询的列
        /// </summary>
        /// <param name="column">字段名</param>
        /// <returns></returns>
        public Query SelectColumn(string column)
        {
            // Adds to the select list; the order of calls is the order of columns in the generated
            // SQL.
            QueryColumn col = this.Column(column);
            columns.Add(col);
            return this;
        }

        /// <summary>
        /// Short form of SelectColumn(string), with the same MainTable default.
        /// </summary>
        public Query _(string column)
        {
            columns.Add(this.Column(column));
            return this;
        }

        /// <summary>
        /// Unlike SelectColumn(string), the table name is not defaulted in this form or the
        /// underscore twin.
        /// </summary>
        public Query SelectColumn(string tableName, string column)
        {
            QueryColumn col = new QueryColumn(tableName, column);
            col.Query = this;
            columns.Add(col);
            return this;
        }

        public Query _(string tableName, string column)
        {
            QueryColumn col = new QueryColumn(tableName, column);
            col.Query = this;
            columns.Add(col);
            return this;
        }

        /// <summary>
        /// 添加要查询的列
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="column">字段名</param>
        /// <param name="columnAlias">字段别名</param>
        /// <returns></returns>
        public Query SelectColumn(string tableName, string column, string columnAlias)
        {
            QueryColumn col = new QueryColumn(tableName, column, columnAlias);
            col.Query = this;
            columns.Add(col);
            return this;
        }

        public Query _(string tableName, string column, string columnAlias)
        {
            QueryColumn col = new QueryColumn(tableName, column, columnAlias);
            col.Query = this;
            columns.Add(col);
            return this;
        }

        /// <summary>
        /// 添加要查询的列
        /// </summary>
        /// <param name="col">QueryColumn</param>
        /// <returns></returns>
        public Query SelectColumn(QueryColumn col)
        {
            // Rebinds a column built elsewhere to this query before listing it.
            col.Query = this;
            columns.Add(col);
            return this;
        }

        public Query _(QueryColumn col)
        {
            col.Query = this;
            columns.Add(col);
            return this;
        }


        /// <summary>
        /// Adds the query as a sub-select column, rendered in parentheses from its own
        /// GenerateSelectSql; null is ignored. A call to Select with a single Query argument binds
        /// to the INSERT-source overload instead, not to this path.
        /// </summary>
        public Query _(Query query)
        {
            if (query != null)
                columns.Add(query);
            return this;

        }
        #endregion
        /// <summary>
        /// 添加要查询的列
        /// </summary>
        /// <param name="selectList">字段名数组,成员可以是 字符串或者 QueryColumn</param>
        /// <returns></returns>
        public Query __(params object[] selectList)
        {
            // Same as Select(params object[]).
            return Select(selectList);
        }



        /// <summary>
        /// Accepts strings, which are resolved through Column, plus QueryColumn, SelectCase and
        /// Query items. QueryColumn and SelectCase items are attached to this query, while Query
        /// items are added as they are. Anything else, null included, throws ArgumentException. A
        /// null or empty array adds nothing.
        /// </summary>
        public Query Select(params object[] selectList)
        {
            if (selectList != null && selectList.Length > 0)
            {
                foreach (object obj in selectList)
                {
                    if (obj is String)
                        columns.Add(this.Column((String)obj));
                    else if (obj is QueryColumn)
                    {

                        ((QueryColumn)obj).Query = this;
                        columns.Add(obj);
                    }
                    else if (obj is SelectCase)
                    {

                        ((SelectCase)obj).Query = this;
                        columns.Add(obj);
                    }
                    else if (obj is Query)
                        columns.Add(obj);
                    else
                        throw new ArgumentException("selectList 中的成员必须是字符串或QueryColumn类型!", "selectList");
                }
            }
            return this;
        }

        /// <summary>
        /// 添加列函数
        /// </summary>
        /// <param name="func">函数</param>
        /// <returns></returns>
        public Query AddFunc(Func func)
        {
            // Defaults the function's table to MainTable when blank. Functions are written ahead
            // of the plain columns in the select list.
            if (func.TableName == null || func.TableName.Trim() == "")
                func.TableName = this.MainTable;
            func.Query = this;
            funcs.Add(func);
            return this;
        }

        /// <summary>
        /// Aggregate shortcuts: each wraps a Func factory and goes through AddFunc, so a blank
        /// table becomes MainTable.
        /// </summary>
        public Query Count(string column)
        {
            return this.AddFunc(Func.Count(column));
        }

        public Query Sum(string column)
        {
            return this.AddFunc(Func.Sum(column));
        }

        public Query Avg(string column)
        {
            return this.AddFunc(Func.Avg(column));
        }

        public Query Min(string column)
        {
            return this.AddFunc(Func.Min(column));
        }

        public Query Max(string column)
        {
            return this.AddFunc(Func.Max(column));
        }

        /// <summary>
        /// Forms with a table name pass it to the factory; AddFunc only fills the table when it is
        /// still blank.
        /// </summary>
        public Query Count(string tableName, string column)
        {
            return this.AddFunc(Func.Count(tableName, column));
        }

        public Query Sum(string tableName, string column)
        {
            return this.AddFunc(Func.Sum(tableName, column));
        }

        public Query Avg(string tableName, string column)
        {
            return this.AddFunc(Func.Avg(tableName, column));
        }

        public Query Min(string tableName, string column)
        {
            return this.AddFunc(Func.Min(tableName, column));
        }

        public Query Max(string tableName, string column)
        {
            return this.AddFunc(Func.Max(tableName, column));
        }

        public Query Count(string tableName, string column, string alias)
        {
            return this.AddFunc(Func.Count(tableName, column, alias));
        }

        public Query Sum(string tableName, string column, string alias)
        {
            return this.AddFunc(Func.Sum(tableName, column, alias));
        }

        public Query Avg(string tableName, string column, string alias)
        {
            return this.AddFunc(Func.Avg(tableName, column, alias));
        }

        public Query Min(string tableName, string column, string alias)
        {
            return this.AddFunc(Func.Min(tableName, column, alias));
        }

        public Query Max(string tableName, string column, string alias)
        {
            return this.AddFunc(Func.Max(tableName, column, alias));
        }

        /// <summary>
        /// Each join is added to this query and returned so the caller can keep configuring it.
        /// Joins appear after FROM in creation order.
        /// </summary>
        public Join InnerJoin(string joinTable)
        {
            Join join = new Join(joinTable).InnerJoin;
            join.Query = this;
            this.joins.Add(join);
            return join;
        }

        public Join FullJoin(string joinTable)
        {
            Join join = new Join(joinTable).FullJoin;
            join.Query = this;
            this.joins.Add(join);
            return join;
        }

        public Join LeftJoin(string joinTable)
        {
            Join join = new Join(joinTable).LeftJoin;
            join.Query = this;
            this.joins.Add(join);
            return join;
        }

        public Join RightJoin(string joinTable)
        {
            Join join = new Join(joinTable).RightJoin;
            join.Query = this;
            this.joins.Add(join);
            return join;
        }

        /// <summary>
        /// NewWhere builds a Where bound to this query without storing it; pass it to Where(Where)
        /// to make it active. The forms without an Op compare with Op.Equals.
        /// </summary>
        public Where NewWhere(string columnName, object value)
        {
            return new Where(this, new SimpleCriteria(Op.Equals, columnName, value));
        }

        public Where NewWhere(string columnName, Op op, object value)
        {
            return new Where(this, new SimpleCriteria(op, columnName, value));
        }

        public Where NewWhere(ICriteria criteria)
        {
            return new Where(this, criteria);
        }

        public Where NewWhere(string tableName, string columnName, object value)
        {
            return new Where(this, new SimpleCriteria(Op.Equals, tableName, columnName, value));
        }

        public Where NewWhere(string tableName, string columnName, Op op, object value)
        {
            return new Where(this, new SimpleCriteria(op, tableName, columnName, value));
        }

        /// <summary>
        /// A bare column name takes MainTable as its table when Condition leaves it blank.
        /// </summary>
        public Condition NewCondition(string columnName)
        {
            Condition con = new Condition(columnName);
            if (con.TableName == null || con.TableName.Trim() == "")
                con.TableName = this.MainTable;
            con.Query = this;
            return con;
        }

        public Condition NewCondition(string tableName, string columnName)
        {
            Condition con = new Condition(tableName, columnName);
            con.Query = this;
            return con;
        }

        /// <summary>
        /// Each of these overloads replaces the stored Where; a plain value is compared with
        /// Op.Equals.
        /// </summary>
        public Query Where(string columnName, object value)
        {
            this.where = new Where(this, new SimpleCriteria(Op.Equals, columnName, value));
            return this;
        }

        public Query Where(string columnName, Op op, object value)
        {
            this.where = new Where(this, new SimpleCriteria(op, columnName, value));
            return this;
        }

        public Query Where(ICriteria criteria)
        {
            this.where = new Where(this, criteria);
            return this;
        }

        public Query Where(string tableName, string columnName, object value)
        {
            this.where = new Where(this, new SimpleCriteria(Op.Equals, tableName, columnName, value));
            return this;
        }

        public Query Where(string tableName, string columnName, Op op, object value)
        {
            this.where = new Where(this, new SimpleCriteria(op, tableName, columnName, value));
            return this;
        }

        /// <summary>
        /// Stores the given Where as it is, keeping its own query binding.
        /// </summary>
        public Query Where(Where where)
        {
            this.where = where;
            return this;
        }

        /// <summary>
        /// Makes the condition the active one and defaults its table to MainTable. If it was built
        /// on another Query, that query's parameters are copied into this dictionary first and the
        /// condition is rebound here, so its values are bound when this query runs.
        /// </summary>
        public Query Where(Condition con)
        {
            if (!con.Equals(null))
                if (con.TableName == null || con.TableName.Trim().Length == 0)
                    con.TableName = this.MainTable;

            if (!con.Query.Equals(this))
            {
                foreach (DictionaryEntry de in con.Query.parameters)
                    this.parameters.Add(de.Key, de.Value);
                con.Query = this;
            }
            this.conditon = con;
            return this;
        }

        /// <summary>
        /// Filter text takes priority over Where and Condition in ParseWhere; Clear empties it.
        /// </summary>
        public Query Filter(string filter)
        {
            this.filterParser.Filter = filter;
            return this;
        }

        /// <summary>
        /// Returns a case expression owned by this query; it joins the select list only when passed
        /// to Select.
        /// </summary>
        public SelectCase Case(string column)
        {
            SelectCase cs = new SelectCase(column);
            cs.Query = this;
            return cs;
        }

        /// <summary>
        /// Writes `column` = value for a SET. The value is bound through Bind, so a criterion on the
        /// same column cannot replace it.
        /// </summary>
        internal string SetAssignment(string columnName, object value)
        {
            // The result is the quoted column, " = ", then the placeholder; if the counter stands
            // at 4 before the call, the placeholder is the prefix followed by __5.
            return Quote(columnName) + " = " + Bind(value);
        }

        /// <summary>
        /// Counts the values bound by every query, so that no two share a name.
        /// </summary>
        private static long bindCount = 0;

        /// <summary>
        /// Binds the value under a name of its own (__n, n counted over all queries, so a
        /// sub-query's values keep their names when they are added to the outer query) and
        /// returns its placeholder.
        /// </summary>
        internal string Bind(object value)
        {
            // Interlocked.Increment makes the count atomic, so concurrent queries still get
            // distinct names; a counter at 6 gives "__7". The dictionary keeps the bare name,
            // while the SQL gets the prefix plus the name.
            string name = "__" + System.Threading.Interlocked.Increment(ref bindCount);
            parameters.Add(name, value);
            return provider.NamedPrefix + name;
        }

        /// <summary>
        /// Adds a named value that is bound at execution. PrepareParameter types it by column when
        /// the name matches a column of this table.
        /// </summary>
        public Query AddParam(string paramName, Object value)
        {
            this.parameters.Add(paramName, value);
            return this;
        }

        /// <summary>
        /// Alias when one is set, else the table name. It is the default table for columns,
        /// functions and conditions created without one.
        /// </summary>
        public string MainTable
        {
            get
            {
                if (tableAlias == null || tableAlias.Trim() == "")
                    return tableName;
                else
                    return tableAlias;
            }
        }

        internal FuncCollection Funcs
        {
            get { return funcs; }
        }

        internal JoinCollection Joins
        {
            get { return joins; }
        }

        /// <summary>
        /// Reading this property marks the query DISTINCT as a side effect and returns the same
        /// query for chaining.
        /// </summary>
        public Query Distinct
        {
            get
            {
                this.distinct = true;
                return this;
            }
        }

        /// <summary>
        /// Rejects a null name, and names that are not columns of the schema with
        /// ActiveRecordException. A second Set on the same column only replaces its value, so the
        /// last call wins. UPDATE lists columns in hashtable enumeration order, which need not be
        /// call order.
        /// </summary>
        public Query Set(string columnName, object value)
        {
            NDO.Common.ArgumentValidation.CheckForNullReference(
           columnName, "columnName");
            if (this.Table.Columns[columnName] == null)
                throw new ActiveRecordException("列:" + columnName + " 不存在!");
            if (setts.Contains(columnName))		
            {
                UpdateSet q = setts[columnName] as UpdateSet;
                q.ParamValue = value;
            }
            else
            {
                UpdateSet set = new UpdateSet(tableName, columnName, value);
                set.Query = this;
                setts[columnName] = set;
            }
            return this;
        }

        public Query Columns(params string[] columns)
        {
            // Column list for INSERT, replaced on each call.
            this.insertColumns = new Columns(columns);
            return this;
        }

        public Query Values(params object[] values)
        {
            // Values for INSERT ... VALUES, wrapped together with this query.
            this.values = new Values(this, values);
            return this;
        }

        /// <summary>
        /// Sets the source query for INSERT ... SELECT and does not add a select-list column. A
        /// call with one Query argument resolves here rather than to Select(params object[]).
        /// </summary>
        public Query Select(Query selectQuery)
        {
            this.select = selectQuery;
            return this;
        }

        /// <summary>
        /// Desc and Asc share one OrderBy, created on first use, so successive calls add columns in
        /// the order made.
        /// </summary>
        public Query Desc(params string[] columns)
        {
            if (orderBy == null)
                orderBy = new OrderBy();
            orderBy.Desc(columns);
            return this;
        }

        /// <summary>
        /// 添加排序列
        /// </summary>
        /// <param name="columns">列名数组</param>
        /// <returns></returns>
        public Query Asc(params string[] columns)
        {
            if (orderBy == null)
                orderBy = new OrderBy();

            orderBy.Asc(columns);

            return this;
        }

        /// <summary>
        /// Replaces any earlier GROUP BY list.
        /// </summary>
        public Query GroupBy(params string[] columns)
        {
            groupBy = new GroupBy(columns);
            return this;
        }

        public bool IsSingleTableQuery
        {
            // True while no join has been added.
            get { return joins.Count == 0; }
        }

        /// <summary>
        /// 清空，可以用于 构造另外一个 sql 语句
        /// </summary>
        public void Clear()
        {
            // Resets every part of the statement, parameters included. The table, alias, manager,
            // statement and IsParamQuery are kept.
            this.where = null;
            this.orderBy = null;
            this.parameters.Clear();
            this.filterParser.Filter = "";
            this.joins.Clear();
            this.funcs.Clear();
            this.columns.Clear();
            this.groupColumns.Clear();
            this.values = null;
            this.insertColumns = null;
            this.setts.Clear();
            this.conditon = null;
            this.distinct = false;
            this.groupBy = null;
            this.select = null;
        }
        /// <summary>
        /// Runs a data-changing statement: sets the text, binds the parameters, executes, then
        /// clears the builder. It returns the statement's affected-row count.
        /// </summary>
        private int Save(string sql)
        {
            this.stmt.CommandText = sql;

            this.PrepareParameter();
            int affectRow = this.stmt.Update();
            this.Clear();

            return affectRow;
        }

        /// <summary>
        /// Appends whereOperator and one clause, chosen in this order: non-empty filter text with
        /// placeholders rewritten by ValidateParamToken, else the Where, else a Condition whose
        /// generated SQL is not empty. When none applies nothing is appended, so the statement has
        /// no WHERE.
        /// </summary>
        protected void ParseWhere(ref StringBuilder sql, string whereOperator)
        {
            if (!IsNullOrEmpty(filterParser.Filter))
                sql.Append(whereOperator).Append(Cons.NewLineTab + this.ValidateParamToken(filterParser.Parse()));
            else if (where != null)
                sql.Append(whereOperator).Append(Cons.NewLineTab + this.where.SqlString);
            else if (!Condition.Equals(conditon, null) && !IsNullOrEmpty(conditon.GenerateSqlString()))
                sql.Append(whereOperator).Append(Cons.NewLineTab + conditon);
        }


        #region  SQL 的 生成器
        /// <summary>
        /// Two forms. With a source query set by Select(Query), the optional column list is
        /// followed by that query's SELECT. Without one, the optional column list is followed by
        /// VALUES from Values(...), which must have been called.
        /// </summary>
        public virtual string GenerateInsertSql()
        {
            StringBuilder insert = new StringBuilder("INSERT INTO ").Append(this.Quote(tableName));
            if (this.select != null)
            {
                if (this.insertColumns != null)
                    insert.Append(" (").Append(insertColumns.SqlString).Append(")");
                insert.Append(Environment.NewLine)
                    .Append(select.GenerateSelectSql());
                if (select.parameters.Count > 0)
                {
                    // Copies the sub-query's parameters so they are bound when this statement
                    // runs. Bind's shared counter keeps their generated names apart from this
                    // query's own.
                    foreach(DictionaryEntry de  in select.parameters)
                        this.parameters.Add(de.Key, de.Value);
                }
            }
            else
            {
                if (this.insertColumns != null)				
                    insert.Append(" (").Append(Environment.NewLine).Append("\t").Append(insertColumns.SqlString).Append(Environment.NewLine).Append(") VALUES (");				
                else
                    insert.Append(" VALUES ").Append("( ");

                insert.Append(Environment.NewLine).Append("\t")
                    .Append(values.SqlString)
                    .Append(Environment.NewLine).Append(")");
            }

            commandText = insert.ToString();
            Debug.WriteLine("");
            Debug.WriteLine(commandText);
            return commandText;
        }

        public virtual string GenerateDeleteSql()
        {
            // With no filter, Where or Condition, ParseWhere adds nothing and the statement
            // affects every row.
            StringBuilder delete = new StringBuilder("DELETE FROM ").Append(this.Quote(tableName)).Append(Environment.NewLine);
            ParseWhere(ref delete, "WHERE ");
            commandText = delete.ToString();
            Debug.WriteLine("");
            Debug.WriteLine(commandText);
            return commandText;
        }

        public virtual string GenerateUpdateSql()
        {
            // With nothing to set, the result is null instead of SQL.
            if (setts.Count < 1) return null;
            StringBuilder update = new StringBuilder("UPDATE ").Append(this.Quote(tableName)).Append(" SET ").Append(Cons.NewLineTab);

            UpdateSet set;
            foreach(DictionaryEntry de  in  setts)
            {
                set = de.Value as UpdateSet;

                update.Append(set.SqlString);
            }
            // Trims the last character of the appended assignment text before the WHERE part.
            update.Remove(update.Length - 1, 1);
            update.Append(Environment.NewLine);
            this.ParseWhere(ref update, "WHERE ");
            commandText = update.ToString();
            Debug.WriteLine("");
            Debug.WriteLine(commandText);
            return commandText;
        }

        /// <summary>
        /// 生成分页的 SQL
        /// </summary>
        /// <returns></returns>
        public string GenerateSqlForPage(int currentPageIndex, int pageSize)
        {
            // Wraps the plain SELECT in the provider's paging SQL, ordered ascending by the first
            // key column of the schema. The text is stored on the statement and in commandText.
            this.stmt.CommandText = this.commandText = Db.DBProvider.GenerateSqlForPageBySql(this.GenerateSelectSql(), currentPageIndex, pageSize, this.Table.key.Columns[0].Name, "ASC");
            Debug.WriteLine("");
            Debug.WriteLine(this.stmt.CommandText);
            return commandText;
        }

        /// <summary>
        /// 生成分页的 SQL
        /// </summary>
        /// <returns></returns>
        public string GenerateSqlForPage(string keyName, int currentPageIndex, int pageSize)
        {
            // Same as the overload above, but orders by keyName.
            this.stmt.CommandText = this.commandText = Db.DBProvider.GenerateSqlForPageBySql(this.GenerateSelectSql(), currentPageIndex, pageSize, keyName, "ASC");
            Debug.WriteLine("");
            Debug.WriteLine(this.stmt.CommandText);
            return commandText;
        }

        /// <summary>
        /// 生成 查询的 SQL
        /// </summary>
        /// <returns>返回生成的Sql</returns>
        public virtual string GenerateSelectSql()
        {
            // Rechecks the table name, since the schema constructor takes it from TableSchema.Name
            // without a blank test.
            if (tableName == null || tableName.Trim() == "")
                throw new ArgumentNullException("tableName", "表名不允许为空！");

            StringBuilder select = new StringBuilder("SELECT ");

            string whereOperator = "WHERE ";

            #region 生成 要查询的列信息
            // Functions come first, each followed by a comma. The last comma is dropped only when
            // no plain columns follow, because those continue the list.
            if (funcs.Count > 0)
            {
                foreach (Func f in funcs)
                    select.Append(Cons.NewLineTab).Append(f.SqlString + ",");
                if (columns.Count == 0)
                    select.Remove(select.Length - 1, 1);

            }
            else if (this.distinct)
                select.Append("DISTINCT ");

            // Plain columns follow, with a sub-query rendered by its own GenerateSelectSql in
            // parentheses, and the trailing comma is removed. With no columns and no functions,
            // the list is *.
            if (columns.Count != 0)
            {
                foreach (Object c in columns)
                {
                    if (c is QueryColumn)
                        select.Append(Cons.NewLineTab + (string)(c as QueryColumn) + ",");
                    else if (c is SelectCase)
                        select.Append(Cons.NewLineTab + (c as SelectCase).GenerateSqlString() + ",");
                    else if (c is Query)
                        select.Append(Cons.NewLineTab + "(" + (c as Query).GenerateSelectSql() + "),");
                }
                select.Remove(select.Length - 1, 1);
            }
            else if (funcs.Count == 0)
                select.Append(" * ");
            #endregion

            #region 连接的表 和 查询 连接查询中的  On条件
            // The table name is written unquoted here, unlike in the insert, update and delete
            // generators, and the alias follows it.
            select.Append(Environment.NewLine + "FROM " + tableName + " ");

            if (!IsNullOrEmpty(tableAlias))
                select.Append(tableAlias + " ");

            if (joins.Count > 0)
            {
                foreach (Join join in joins)
                    select.Append(Environment.NewLine + join.SqlString);
            }

            select.Append(Cons.NewLine);
            #endregion

            #region  Where
            this.ParseWhere(ref select, whereOperator);
            #endregion


            #region GroupBy

            // GROUP BY and ORDER BY come after the WHERE, each on its own line.
            if (groupBy != null)
                select.Append(Environment.NewLine + groupBy.SqlString);

            #endregion

            #region Order By

            if (this.orderBy != null)
                select.Append(Environment.NewLine + orderBy.SqlString);

            #endregion

            commandText = select.ToString();
            Debug.WriteLine("");
            Debug.WriteLine(this.commandText);
            return this.commandText;
        }
        #endregion

        #region 准备参数


        #region PrepareSelectSql()
        /// <summary>
        /// Generates the SELECT and adds each parameter to the statement's collection by name,
        /// without PrepareParameter's column-typed binding.
        /// </summary>
        private void PrepareSelectSql()
        {
            this.stmt.CommandText = this.GenerateSelectSql();

            foreach (DictionaryEntry de in this.parameters)
                this.stmt.Parameters.Add(de.Key, de.Value);
        }
        /// <summary>
        /// Paging variants. GenerateSqlForPage already sets the command text, and parameters are
        /// then added as in PrepareSelectSql.
        /// </summary>
        private void PrepareSqlForPage(int currentPageIndex, int pageSize)
        {
            this.stmt.CommandText = this.GenerateSqlForPage(currentPageIndex, pageSize);

            foreach (DictionaryEntry de in this.parameters)
                this.stmt.Parameters.Add(de.Key, de.Value);
        }

        private void PrepareSqlForPage(string keyName, int currentPageIndex, int pageSize)
        {
            this.stmt.CommandText = this.GenerateSqlForPage(keyName, currentPageIndex, pageSize);

            foreach (DictionaryEntry de in this.parameters)
                this.stmt.Parameters.Add(de.Key, de.Value);
        }


        #endregion

        #region Insert
        /// <summary>
        /// Insert, Update and Delete generate their SQL and run it through Save, which clears the
        /// builder afterwards.
        /// </summary>
        public virtual int Insert()
        {
            return this.Save(this.GenerateInsertSql());
        }

        public virtual int Update()
        {
            return this.Save(this.GenerateUpdateSql());
        }

        public virtual int Delete()
        {
            return this.Save(this.GenerateDeleteSql());
        }


        public virtual int Delete(object key)
        {
            // Replaces any stored Where with equality on the first key column. A filter set
            // earlier still takes priority over it in ParseWhere.
            this.Where(this.Table.key.Columns[0].Name, key);
            return this.Save(this.GenerateDeleteSql());
        }


        public virtual int DeleteAll()
        {
            // Deletes every row with a fixed statement. No WHERE, parameters or Clear are
            // involved, so earlier builder state remains.
            this.stmt.CommandText = "DELETE FROM " + this.Quote(tableName);
            Debug.WriteLine("");
            Debug.WriteLine(this.stmt.CommandText);
            return this.stmt.Update();
        }
        #endregion

        /// <summary>
        /// 获取 单个值
        /// </summary>
        /// <returns></returns>
        public object GetScalar()
        {
            // Each read path below prepares the SQL, executes once and clears the builder before
            // returning the result.
            this.PrepareSelectSql();
            object result = stmt.GetScalar();

            this.Clear();
            return result;
        }

        /// <summary>
        /// 生成 数据读取 器 IDataReader
        /// </summary>
        /// <returns></returns>
        public IDataReader GetReader()
        {
            this.PrepareSelectSql();
            IDataReader reader = stmt.GetReader();

            this.Clear();
            return reader;
        }

        /// <summary>
        /// 生成 用来分页的 数据读取 器 IDataReader
        /// </summary>
        /// <returns></returns>
        public IDataReader GetReader(int currentPageIndex, int pageSize)
        {
            // Returns a page of rows ordered by the first key column; the keyName overload orders
            // by the given column.
            PrepareSqlForPage(currentPageIndex, pageSize);
            IDataReader reader = stmt.GetReader();
            this.Clear();
            return reader;
        }

        public IDataReader GetReader(string keyName, int currentPageIndex, int pageSize)
        {
            PrepareSqlForPage(keyName, currentPageIndex, pageSize);
            IDataReader reader = stmt.GetReader();
            this.Clear();
            return reader;
        }


        /// <summary>
        /// 生成 DataTable
        /// </summary>
        /// <returns></returns>
        public DataTable GetDataTable()
        {
            this.PrepareSelectSql();
            DataTable dt = stmt.GetDataTable();
            this.Clear();
            return dt;
        }

        /// <summary>
        /// 生成 用来分页的 DataTable
        /// </summary>
        /// <returns></returns>
        public DataTable GetDataTable(int currentPageIndex, int pageSize)
        {
            PrepareSqlForPage(currentPageIndex, pageSize);
            DataTable dt = stmt.GetDataTable();
            this.Clear();
            return dt;
        }

        public DataTable GetDataTable(string keyName, int currentPageIndex, int pageSize)
        {
            PrepareSqlForPage(keyName, currentPageIndex, pageSize);
            DataTable dt = stmt.GetDataTable();
            this.Clear();
            return dt;
        }

        /// <summary>
        /// 生成 DataSet
        /// </summary>
        /// <returns></returns>
        public DataSet GetDataSet()
        {
            this.PrepareSelectSql();
            DataSet ds = stmt.GetDataSet();
            this.Clear();
            return ds;
        }

        /// <summary>
        /// 生成 DataSet
        /// </summary>
        /// <returns></returns>
        public DataSet GetDataSet(int currentPageIndex, int pageSize)
        {
            PrepareSqlForPage(currentPageIndex, pageSize);
            DataSet ds = stmt.GetDataSet();
            this.Clear();
            return ds;
        }

        public DataSet GetDataSet(string keyName, int currentPageIndex, int pageSize)
        {
            PrepareSqlForPage(keyName, currentPageIndex, pageSize);
            DataSet ds = stmt.GetDataSet();
            this.Clear();
            return ds;
        }

        #region Count()
        /// <summary>
        /// 计算 满足条件的 记录数	
        /// </summary>
        /// <returns></returns>
        public long Count()
        {
            // Record count built independently of GenerateSelectSql. The filter, the Where or the
            // Condition is applied as the select applies it; joins and grouping are not.
            StringBuilder sql = new StringBuilder("SELECT COUNT(*) FROM ").Append(this.Quote(tableName)).Append(Environment.NewLine);
            // Builds the count on the quoted table with the same ParseWhere choice as the other
            // generators.
            this.ParseWhere(ref sql, "WHERE");
            stmt.CommandText = sql.ToString();


            Debug.WriteLine("");
            Debug.WriteLine(stmt.CommandText);
            // Binds through PrepareParameter, as Save does, rather than the direct add used by the
            // select paths.
            this.PrepareParameter();
            object count = stmt.GetScalar();
            this.Clear();
            // A null scalar gives -1; otherwise the value's text is parsed as a long.
            return count == null ? -1 : long.Parse(count.ToString());
        }
        #endregion


        #endregion
    }
}
