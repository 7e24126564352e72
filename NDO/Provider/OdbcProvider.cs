/*
 * Builds ADO.NET objects from the System.Data.Odbc classes for the shared provider base, with
 * parameters written without any named prefix. It also holds a case-insensitive map from database
 * type names to OdbcType.
 */
using System;
using System.Data;
using System.Data.Odbc;

namespace NDO.Provider
{
	/// <summary>
	/// NDO Provider for ADO.Net Odbc-Provider
	/// </summary>
	public class OdbcProvider:DBProvider 
	{
		public override IDbDataAdapter CreateDataAdapter()
		{
			return new OdbcDataAdapter();
		}

		public override IDbConnection CreateConnection()
		{
			return new OdbcConnection(connectionString);
		}

		public override IDbCommand CreateCommand()
		{
			return new OdbcCommand();
		}

		public override IDataParameter CreateParameter()
		{
			return new OdbcParameter();
		}

		public override IDataParameter CreateParameter(string paramName,DbType dbType,int size,ParameterDirection direction)
		{
			// Relies on the base overload yielding an OdbcParameter; any other type makes the cast
			// give null and the Size assignment throw.
			OdbcParameter odbcParameter = base.CreateParameter(paramName,dbType,direction) as OdbcParameter;
			odbcParameter.Size = size;
			return odbcParameter;
		}

		public override void DeriveParameters(IDbCommand cmd)
		{
			// A command that is not an OdbcCommand is passed on as null; OdbcCommandBuilder fills
			// the command's parameter collection from the stored procedure the command names.
			OdbcCommandBuilder.DeriveParameters(cmd as OdbcCommand);
		}

		/// <summary>
		/// Typed overload for callers that already hold an OdbcCommand, so no cast is needed.
		/// </summary>
		public void DeriveParameters(OdbcCommand cmd)
		{
			OdbcCommandBuilder.DeriveParameters(cmd);
		}

		/// <summary>
		/// ODBC binds parameters by position through "?" markers, so no prefix goes into SQL text
		/// or parameter names, and NamedPrefix is empty for the same reason.
		/// </summary>
		public override bool UseNamedPrefixInSql
		{
			get
			{
				return false;
			}
		}

		public override bool UseNamedPrefixInParameter
		{
			get
			{
				return false;
			}
		}

		public override string NamedPrefix
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// The name is trimmed and lowercased first, so " NVarChar " gives NVarChar; a name
		/// matching no case, such as "money", falls back to Int.
		/// </summary>
		private OdbcType ConvertOdbcType(string strDbType)
		{
			OdbcType type = OdbcType.Int;
			switch (strDbType.Trim().ToLower())
			{
				case "bigint" :
					type = OdbcType.BigInt;
					break;
				case "binary" :
					type = OdbcType.Binary;
					break;
				case "bit" :
					type = OdbcType.Bit;
					break;
				case "char" :
					type = OdbcType.Char;
					break;
				case "date" :
					type = OdbcType.Date;
					break;
				case "datetime" :
					type = OdbcType.DateTime;
					break;
				case "decimal" :
					type = OdbcType.Decimal;
					break;
				case "double" :
					type = OdbcType.Double;
					break;
				case "image" :
					type = OdbcType.Image;
					break;
				case "int" :
					type = OdbcType.Int;
					break;
				case "nchar" :
					type = OdbcType.NChar;
					break;
				case "ntext" :
					type = OdbcType.NText;
					break;
				case "nvarchar" :
					type = OdbcType.NVarChar;
					break;
				case "numeric" :
					type = OdbcType.Numeric;
					break;
				case "real" :
					type = OdbcType.Real;
					break;
				case "smalldatetime" :
					type = OdbcType.SmallDateTime;
					break;
				case "smallint" :
					type = OdbcType.SmallInt;
					break;
				case "text" :
					type = OdbcType.Text;
					break;
				case "timestamp" :
					type = OdbcType.Timestamp;
					break;
				case "time" :
					type = OdbcType.Time;
					break;
				case "tinyint" :
					type = OdbcType.TinyInt;
					break;
				case "uniqueidentifier" :
					type = OdbcType.UniqueIdentifier;
					break;
				case "varbinary" :
					type = OdbcType.VarBinary;
					break;
				case "varchar" :
					type = OdbcType.VarChar;
					break;
				default :
					break;
			}
			return type;
		}
	}
}
