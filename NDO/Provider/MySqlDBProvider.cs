/*
 * Gives a base class, which looks up the driver's connection, parameter, command and adapter types
 * by name, the MySQL settings: "@"-named parameters, backtick-quoted identifiers and no prepared
 * commands.
 */
namespace NDO.Provider
{
	/// <summary>
	/// MySql provider 
	/// </summary>
	public class MySqlDBProvider:ReflectionBaseProvider 
	{
		public MySqlDBProvider():base(
			"MySql.Data"
			,"MySql.Data.MySqlClient.MySqlConnection"
			,"MySql.Data.MySqlClient.MySqlParameter"
			,"MySql.Data.MySqlClient.MySqlCommand"
			,"MySql.Data.MySqlClient.MySqlDataAdapter")
		{}

		public override string GetNamedParameter(string parameterName)
		{	
			return parameterName.StartsWith("@")?parameterName:"@"+parameterName;
		}

		public override string NamedPrefix
		{
			get{return "@";}
		}

		/// <summary>
		/// Identifiers are opened and closed by the same backtick character.
		/// </summary>
		public override char OpenQuote
		{
			get{return '`';}
		}

		public override char CloseQuote
		{
			get{return '`';}
		}

		public override bool SupportPrepareCommand
		{
			get{ return false; }
		}

		/// <summary>
		/// LAST_INSERT_ID() gives the AUTO_INCREMENT key of the insert just run on the connection.
		/// </summary>
		public override bool SupportsIdentitySelectInInsert
		{
			get{ return true; }
		}

		public override string IdentitySelectString
		{
			get{ return "SELECT LAST_INSERT_ID()"; }
		}

	}
}
