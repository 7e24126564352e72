using System;
using System.Data;
namespace NDO
{
    /// <summary>
    /// One THEN branch of a CASE expression; it holds the value and at most one follow-on WHEN or
    /// ELSE, so branches form a chain ending in an ELSE.
    /// </summary>
    public class CaseThen
    {
        internal object val = null;
        private SelectCase cs = null;
        protected internal CaseWhen when = null;
        protected internal CaseElse caseElse = null;
        public CaseThen(SelectCase cs, object val)
        {
            this.cs = cs;
            this.val = val;
        }
        public CaseWhen When(object con)
        {
            if (con == null)
            {
                throw new NotFoundException("WHEN 的条件不能为空！");
            }
            this.when = new CaseWhen(this.cs, con);
            return when;
        }
        public CaseElse Else(object val)
        {
            if (val == null)
            {
                throw new NotFoundException("else 的值不能为空！");
            }
            this.caseElse = new CaseElse(this.cs, val);
            return this.caseElse;
        }
        /// <summary>
        /// A THEN or ELSE result is a value of its own, so the quoting follows the value's type,
        /// not the CASE column's: text, dates and times of day are quoted, with single quotes doubled so that
        /// O'Brien stays one literal ('O''Brien'); other values go in as their ToString form.
        /// </summary>
        internal static string Literal(object val)
        {
            if (val is string || val is char || val is DateTime || val is TimeSpan)
                return "'" + Convert.ToString(val).Replace("'", "''") + "'";
            return Convert.ToString(val);
        }
        /// <summary>
        /// Writes this THEN and then the rest of the chain; a THEN with neither a following WHEN
        /// nor an ELSE is rejected because the chain would have no end.
        /// </summary>
        internal void Parse()
        {
            if (when == null && caseElse == null)
            {
                throw new FormatException("至少需要一个WHEN 或ELSE！");
            }
            cs.sb.Append(" THEN ").Append(Literal(val));
            // WHEN wins over ELSE: if both were set, the ELSE on this object is never written.
            if (when != null)
                this.when.Parse();
            else
                this.caseElse.Parse();
        }
    }
}
