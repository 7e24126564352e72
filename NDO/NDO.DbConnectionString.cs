/*
 * Holds the parts of a database connection string, builds the text back from them and reads them
 * out of a string. The ConnectionString getter joins the non-blank parts, each followed by ';'.
 * Parse splits the text on ';' and then on '=' to fill the fields directly. The sSPI flag decides
 * whether integrated security or user credentials are written.
 */
using System;

namespace NDO
{
	/// <summary>
	/// DbConnectionString 的摘要说明。
	/// </summary>
	public class DbConnectionString
	{
		public DbConnectionString()
		{

		}

		private string provider;
		public string Provider
		{
			get{return provider;}
			set{provider=value;}
		}

		private string server;
		public string Server
		{
			get{return server;}
			set{server=value;}
		}


		private string database;
		public string Database
		{
			get{return database;}
			set{database=value;}
		}

		private string user;
		public string User
		{
			get{return user;}
			set{user=value;}
		}

		private string password;
		public string Password
		{
			get{return password;}
			set{password=value;}
		}

		/// <summary>
		/// Defaults to true, so built strings use integrated security until this is set false or
		/// Parse meets a user key.
		/// </summary>
		private bool sSPI=true;
		public bool SSPI
		{
			get{return sSPI;}
			set{sSPI=value;}
		}

		public string ConnectionString
		{
			get
			{
				string connectionString="";
                // Example: Provider "P", Server "S", no database, SSPI true gives "Provider=P;Data
                // Source=S;Integrated Security=SSPI;".
                if (this.Provider != null && this.Provider.Trim() != "")
                    connectionString += "Provider=" + provider + ";";
                if (Server != null && Server.Trim() != "")
                    connectionString += "Data Source=" + Server + ";";
                if (Database != null && Database.Trim() != "")
                    connectionString += "Initial Catalog=" + Database + ";";
				if(SSPI)
					return connectionString + "Integrated Security=SSPI;";
				else
				{
					// Credentials are written only when SSPI is false and User is non-blank; the
					// password follows the user even when it is null.
					if(User!=null && User.Trim()!="")
					{
						connectionString += "User ID=" + User + ";";
						connectionString += "Password =" + Password + ";";
					}

					return connectionString;
				}
			}
		}

		public static DbConnectionString Parse(string connectionString)
		{
			NDO.Common.ArgumentValidation.CheckForEmptyString(connectionString,"connectionString");

			string[] substrings = connectionString.Split(';');
			// Text with no ';' fails here: "Server=x" throws, while "Server=x;" splits into two
			// pieces and passes.
			if(substrings.Length<2)
				throw new FormatException("连接字符串的格式不正确！");

			DbConnectionString db=new DbConnectionString();

			string t=null;
			for(int i=0;i<substrings.Length;i++)
			{
				t=substrings[i];
				if(t.Trim()=="")
					continue;
				string[] items=t.Split('=');
				// A value that itself contains '=' splits into more than two items and throws.
				if(items.Length!=2)
					throw new FormatException("连接字符串的格式不正确！");
				
				string key=items[0].Trim();
				// Only the key is trimmed, so values keep their spaces. "Provider" must match case
				// exactly, while other keys are compared in lower case, and unknown keys are
				// skipped.
				if(key=="Provider")
				{
					db.provider=items[1];
				}
				else if(key.ToLower()=="server" || key.ToLower()=="data source")
				{
					db.server=items[1];
				}
				else if(key.ToLower()=="database" || key.ToLower()=="initial catalog")
				{
					db.database=items[1];
				}
				else if(key.ToLower()=="user" || key.ToLower()=="user id")
				{
					// A SQL user signs in with its password, not with integrated security.
					db.user=items[1];
					db.sSPI=false;
				}
				else if(key.ToLower()=="password")
				{
					db.password=items[1];
				}

			}

			return db;
		}
	}
}
