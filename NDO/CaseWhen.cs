/*
 * Holds one WHEN value of a SelectCase and its THEN branch. Parse writes the WHEN clause into the
 * case's shared StringBuilder, quoting the value with doubled single quotes when the case column's
 * DbType is textual or a date or time. It then asks the THEN branch to write itself, so Then must
 * be called first.
 */
using System;
using System.Data;

using NDO;

namespace NDO
{
	public class CaseWhen
	{
		private SelectCase cs = null;
		internal object con = null;
		protected internal CaseThen then =null;
		
		public CaseWhen(SelectCase cs,object con)
		{
			this.cs = cs;
			this.con = con;
		}

		public CaseThen Then(object val)
		{
			then = new CaseThen(cs,val);
			return then;
		}
	
		internal void Parse()
		{
			cs.sb.Append(Cons.NewLineTab2);
			cs.sb.Append("WHEN ");
			switch(cs.col.DbType)
			{
				case DbType.AnsiString:
				case DbType.Date:
				case DbType.DateTime:
				case DbType.String:
				case DbType.Time:
				case DbType.AnsiStringFixedLength:
				case DbType.StringFixedLength:
					cs.sb.Append("'").Append(this.con.ToString().Replace("'", "''")).Append("'");
					break;
				default:
					cs.sb.Append( this.con.ToString());
					break;
			}
			then.Parse();
		
		}
	}
}
