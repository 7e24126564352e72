/*
 * Maps a database column type name to a C# type name for code generation. A lazily built static
 * table turns each known name into an integer code. A switch then groups those codes into C#
 * types, and unknown names fall back to string.
 */
namespace NDO.Shell
{
	using System;
	using System.Collections;
	using NDO.Common.Log;

	public class StringHelper
	{
		public StringHelper()
		{
		}

		private static Hashtable TYPES = null;

		public string DbTypeToCS(string dbtype)
		{
			// The table is built on the first call and then shared by all instances.
			if (TYPES == null)
			{
				TYPES = new Hashtable(60, 0.5f);

				TYPES.Add("varchar", 0);
				TYPES.Add("varchar2", 1);
				TYPES.Add("nvarchar", 2);
				TYPES.Add("nvarchar2", 3);
				TYPES.Add("char", 4);
				TYPES.Add("nchar", 5);

				TYPES.Add("text", 6);
				TYPES.Add("ntext", 7);

				TYPES.Add("datetime", 8);
				TYPES.Add("smalldatetime", 9);

				TYPES.Add("smallint", 10);
				TYPES.Add("int", 11);
				TYPES.Add("number", 12);
				TYPES.Add("bigint", 13);

				TYPES.Add("tinyint", 14);

				TYPES.Add("float", 15);
				TYPES.Add("numeric", 16);
				TYPES.Add("decimal", 17);
				TYPES.Add("money", 18);
				TYPES.Add("smallmoney", 19);
				TYPES.Add("real", 20);

				TYPES.Add("bit", 21);

				TYPES.Add("binary", 22);
				TYPES.Add("varbinary", 23);
				TYPES.Add("image", 24);
				TYPES.Add("raw", 25);
				TYPES.Add("long raw", 26);
				TYPES.Add("blob", 27);
				TYPES.Add("bfile", 28);

				TYPES.Add("uniqueidentifier", 29);
			}

			// Null or blank input yields an empty string, not "string".
			if (dbtype == null || dbtype.Trim() == "") return "";
			
			// Lookup ignores case and surrounding spaces: " NVarChar " becomes "nvarchar", which
			// is code 2 and maps to string, while "NUMBER" gives code 12, which maps to long.
			string key = dbtype.ToLower().Trim();
			object code = TYPES[key];
			if (code == null) return "string";
			// Codes 0 to 7 are text types, and 15 to 20 all become decimal, including float and
			// real. Codes 22 to 28 become byte[].
			switch((int)code)
			{
				case 0:
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
					return "string";
				case 8:
				case 9:
					return "DateTime";
				case 10:
					return "short";
				case 11:
					return "int";
				case 12:
				case 13:
					return "long";
				case 14:
					return "byte";
				case 15:
				case 16:
				case 17:
				case 18:
				case 19:
				case 20:
					return "decimal";
				case 21:
					return "bool";
				case 22:
				case 23:
				case 24:
				case 25:
				case 26:
				case 27:
				case 28:
					return "byte[]";
				case 29:
					return "Guid";
				default:
					return "string";
			}
		}
	}
}
