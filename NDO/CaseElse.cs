namespace NDO
{
    /// <summary>
    /// Last link of a CASE chain; End returns the owning SelectCase so building can go on.
    /// </summary>
    public class CaseElse
    {
        internal object val = null;
        private SelectCase cs = null;
        public CaseElse(SelectCase cs, object val)
        {
            this.cs = cs;
            this.val = val;
        }
        public SelectCase End()
        {
            return this.cs;
        }
        /// <summary>
        /// Always closes the expression with END, so an ELSE is required for the CASE to be
        /// terminated.
        /// </summary>
        internal void Parse()
        {

            cs.sb.Append(Cons.NewLineTab2);
            cs.sb.Append("ELSE ").Append(CaseThen.Literal(val));
            cs.sb.Append(Cons.NewLineTab2).Append("END ");
        }
    }
}
