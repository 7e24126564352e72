/*
 * Builds a GROUP BY clause from column names when the object is created. The text starts with a
 * space so it can be appended straight after other SQL, and SqlString and ToString return it.
 */
using System;
namespace NDO
{
    public class GroupBy : ICriteriaBase
    {
        private string sqlString = "";
        public GroupBy(params string[] columns)
        {
            this.Init(columns);
        }

        private void Init(params string[] columns)
        {
            if (columns != null && columns.Length > 0)
            {
                string strColumns = "";
                strColumns = string.Join(",", columns);
                // Columns are comma-joined without quoting, so ("a", "b") gives " GROUP BY a,b". A
                // null or empty list leaves the text empty.
                if (this.sqlString.IndexOf("GROUP BY") != -1)
                    this.sqlString = this.sqlString + ", " + strColumns;
                else
                    this.sqlString = " GROUP BY " + strColumns;

            }
        }
        public string SqlString
        {
            get
            {
                return this.sqlString;
            }
        }
        public override string ToString()
        {
            return this.sqlString;
        }
    }
}
