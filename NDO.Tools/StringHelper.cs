/*
 * Helper object passed to the templates as "helper", which builds NVelocity link expressions and
 * maps database column type names to C# type names.
 */
using System;

namespace NDO.Tools
{
	/// <summary>
	/// 描述生成模型代码的属性。
	/// </summary>

	public class StringHelper
	{
		public StringHelper()
		{
		}

		/// <summary>
		/// For controller "User", returns $htmlHelper.LinkTo("Delete","User","delete",$en.ID),
		/// which assumes the template loop variable is named en.
		/// </summary>
		public string LinkToDelete(string controller)
		{
			return string.Format("$htmlHelper.LinkTo(\"Delete\",\"{0}\",\"delete\",$en.ID)",controller);
		}

		/// <summary>
		/// Names the template variable instead; with "User" and "item" the ID comes from $item.ID.
		/// </summary>
		public string LinkToDelete(string controller,string entity)
		{
			return string.Format("$htmlHelper.LinkTo(\"Delete\",\"{0}\",\"delete\",${1}.ID)",controller,entity);
		}

		/// <summary>
		/// A null or blank input returns an empty string. Other input is trimmed and lower-cased
		/// before the lookup, so " NVARCHAR " becomes "nvarchar" and maps to "string".
		/// </summary>
		public string DbTypeToCS(string dbtype)
		{
			if(dbtype == null || dbtype.Trim()=="") return "";
            string type = dbtype.ToLower().Trim();
            switch(type)
            {

            case "varchar":
            case "varchar2":
            case "nvarchar":
            case "nvarchar2":
            case "char":
            case "nchar":
            case "text":
            case "ntext":
                return "string";
            case "datetime":
            case "smalldatetime":
                return "DateTime";
            case "smallint":
                return "short";
            case "int":
                return "int";
            // "number" maps to long, so any fractional digits would not fit the generated property
            // type.
            case "number":
            case "bigint":
                return "long";
            case "tinyint":
                return "byte";
            // Floating types such as float and real also map to decimal.
            case "float":
            case "numeric":
            case "decimal":
            case "money":
            case "smallmoney":
            case "real":
                return "decimal";
            case "bit":
                return "bool";
            case "binary":
            case "varbinary":
            case "image":
            case "raw":
            case "long raw":
            case "blob":
            case "bfile":
                return "byte[]";
            case "uniqueidentifier":
                return "Guid";
            // Any type not listed falls back to string.
            default :
                return "string";
            }
		}
	}
}
