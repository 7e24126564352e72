/*
 * Holds the condition part of a query: one main criteria plus a list of extra AND and NOT
 * conditions. Each of them is bound to the owning Query, and any condition without a table gets
 * the query's MainTable. SqlString puts the main criteria first, then each extra condition on its
 * own new line behind a tab. The read and write methods pass this object back through query.Where
 * and call the same-named method on what that returns. Having reuses all of this for the HAVING
 * clause.
 */
using System;
using System.Data;

namespace NDO
{
    /// <summary>
    /// 类Where 用于构造SQL语句的WHERE子句
    /// </summary>
    public class Where
    {
        private const string Tab = "\t";
        protected Query query;
        internal ICriteria Criteria;
        /// <summary>
        /// Extra conditions in the order they were added. Each entry is an AndCriteria, and for Not
        /// calls it wraps a NotCriteria.
        /// </summary>
        private CriteriaCollection criterias = new CriteriaCollection();

        public Where(Query query, ICriteria criteria)
        {
            if (query == null)
                throw new ArgumentNullException("query");
            if (criteria == null)
                throw new ArgumentNullException("criteria");

            this.query = query;
            this.Criteria = criteria;
            this.Criteria.Query = query;
            // The constructor changes the passed criteria itself. It sets its Query, and it also
            // sets its TableName when that is blank.
            if (criteria.TableName == null || criteria.TableName.Trim() == "")
                criteria.TableName = query.MainTable;
        }

        /// <summary>
        /// 获取 AND 和 NOT查询条件
        /// </summary>
        public CriteriaCollection Criterias
        {
            get
            {
                return this.criterias;
            }
        }
        public Where And(string columnName, object value)
        {
            return this.And(new SimpleCriteria(Op.Equals, columnName, value));
        }
        public Where And(string columnName, Op op, object value)
        {
            return this.And(new SimpleCriteria(op, columnName, value));
        }
        /// <summary>
        /// A null condition fails on the first line with a NullReferenceException. The method
        /// returns this so calls can be chained, as in where.And("a", 1).And("b", 2).
        /// </summary>
        public Where And(ICriteria condition)
        {
            if (condition.TableName == null || condition.TableName.Trim() == "")
                condition.TableName = query.MainTable;
            condition.Query = this.query;
            this.criterias.Add(Ex.And(condition));
            return this;
        }

        public Where Not(ICriteria condition)
        {
            if (condition.TableName == null || condition.TableName.Trim() == "")
                condition.TableName = query.MainTable;

            condition.Query = this.query;
            // A negated term is wrapped in AndCriteria, so it is added the same way as an And
            // condition.
            this.criterias.Add(Ex.And(Ex.Not(condition)));
            return this;
        }
        public string SqlString
        {
            get
            {
                // Only the joining is done here. Any AND or NOT keyword has to come from each
                // criteria's own SqlString.
                string str = this.Criteria.SqlString;
                foreach (ICriteria i in this.criterias)
                {
                    str = str + System.Environment.NewLine + Tab + i.SqlString;
                }
                return str;
            }
        }
        public override string ToString()
        {
            return this.SqlString;
        }
        public object GetScalar()
        {
            // These calls return null, or -1 for the methods that return a count, only when query
            // is null. The constructor rejects that case, so a built Where always goes on to the
            // query.
            if (query == null)
                return null;

            return query.Where(this).GetScalar();
        }
        public IDataReader GetReader()
        {
            if (query == null)
                return null;

            return query.Where(this).GetReader();
        }

        public DataTable GetDataTable()
        {
            if (query == null)
                return null;

            return query.Where(this).GetDataTable();
        }

        public DataSet GetDataSet()
        {
            if (query == null)
                return null;

            return query.Where(this).GetDataSet();
        }
        public IDataReader GetReader(int currentPageIndex, int pageSize)
        {
            if (query == null)
                return null;

            return query.Where(this).GetReader(currentPageIndex, pageSize);
        }
        public DataTable GetDataTable(int currentPageIndex, int pageSize)
        {
            if (query == null)
                return null;

            return query.Where(this).GetDataTable(currentPageIndex, pageSize);
        }
        public DataSet GetDataSet(int currentPageIndex, int pageSize)
        {
            if (query == null)
                return null;

            return query.Where(this).GetDataSet(currentPageIndex, pageSize);
        }
        public int Insert()
        {
            if (query == null)
                return -1;

            return query.Where(this).Insert();
        }
        public int Delete()
        {
            if (query == null)
                return -1;

            return query.Where(this).Delete();
        }
        public int Delete(object val)
        {
            if (query == null)
                return -1;

            return query.Where(this).Delete(val);
        }
        public int DeleteAll()
        {
            if (query == null)
                return -1;

            return query.Where(this).DeleteAll();
        }
        public int Update()
        {
            if (query == null)
                return -1;

            return query.Where(this).Update();
        }
        /// <summary>
        /// The copy shares the same Criteria object and query. Its list of extra conditions starts
        /// empty, so And and Not conditions are not carried over.
        /// </summary>
        public object Clone()
        {
            return new Where(this.query, this.Criteria);
        }
    }

    public class Having : Where
    {
        public Having(Query query, ICriteria criteria)
            : base(query, criteria)
        {
        }
        /// <summary>
        /// This hides Where.Clone rather than overriding it, so a Having reached through a Where
        /// reference runs Where.Clone. Here the main criteria is cloned instead of shared.
        /// </summary>
        public new object Clone()
        {
            return new Having(this.query, this.Criteria.Clone() as ICriteria);
        }

    }

}
