/*
 * Plain statement over AbstractStatement whose only behaviour of its own is to report
 * CommandType.Text, so its command text is SQL rather than a procedure name; construction and
 * execution come from the base.
 */
using System.Data;

namespace NDO.Impl
{
	public class Statement : AbstractStatement
	{
		#region constructors
		public Statement (IDbManager db) : base(db)
		{}

		public Statement (IDbManager db, string commandText) : base(db, commandText)
		{}

		public Statement (string connectionString) : base(connectionString)
		{}

		public Statement (string connectionString, string commandText) : base(connectionString, commandText)
		{}

		public Statement ()
		{}

		#endregion

		#region properties
		public override CommandType CommandType
		{
			get { return CommandType.Text; }
		}
		#endregion
	}
}
