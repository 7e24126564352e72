/*
 * Turns a column's DbType and name into C# source text: a private field, a property backed by that
 * field, and a comment text. Field and Property both derive the backing name with
 * LowerNameForFirstCharacter, so they match when emitted together.
 */
using System;
using System.Data;
using System.Text;

namespace NDO.Tools
{
    public class CSHelper : Helper
    {
        /// <summary>
        /// Returns the C# type keyword for a DbType. Time and Date become DateTime, and any type
        /// not listed, such as Xml, falls through to string.
        /// </summary>
        public string DbTypeToCS(DbType type)
        {
            switch (type)
            {
                case DbType.Byte:
                    return "byte";
                case DbType.SByte:
                    return "sbyte";
                case DbType.Boolean:
                    return "bool";
                case DbType.Binary:
                    return "byte[]";
                case DbType.Decimal:
                case DbType.Currency:
                case DbType.VarNumeric:
                    return "decimal";
                case DbType.Time:
                case DbType.Date:
                case DbType.DateTime:
                    return "DateTime";
                case DbType.Double:
                    return "double";
                case DbType.Guid:
                    return "Guid";
                case DbType.Int16:
                    return "short";
                case DbType.Int32:
                    return "int";
                case DbType.Int64:
                    return "long";
                case DbType.AnsiStringFixedLength:
                case DbType.StringFixedLength:
                case DbType.AnsiString:
                case DbType.String:
                    return "string";
                case DbType.Object:
                    return "object";
                case DbType.Single:
                    return "float";
                case DbType.UInt16:
                    return "ushort";
                case DbType.UInt32:
                    return "uint";
                case DbType.UInt64:
                    return "ulong";
                default:
                    return "string";
            }
        }

        public string Field(TableSchema.ColumnSchema col)
        {
            // Column "UserId" of DbType.Int32 gives "private int userId;".
            return string.Format("private {0} {1};", DbTypeToCS(col.DbType), LowerNameForFirstCharacter(col.Name));
        }

        /// <summary>
        /// Virtual so a subclass can change the property layout; the tabs and \n place it two
        /// levels deep in a class body.
        /// </summary>
        public virtual string Property(TableSchema.ColumnSchema col)
        {
            StringBuilder stb = new StringBuilder();
            // Column "userId" gives a public UserId property whose get and set use the field
            // userId, the same name Field declares.
            stb.AppendFormat("public {0} {1}", DbTypeToCS(col.DbType), UpperNameForFirstCharacter(col.Name))
                .Append("\n\t\t{\n\t\t\tget { return " + LowerNameForFirstCharacter(col.Name) + ";}")
                .Append("\n\t\t\tset { " + LowerNameForFirstCharacter(col.Name) + " = value;} \n\t\t}");
            return stb.ToString();
        }

        public string PropComment(TableSchema.ColumnSchema col)
        {
            // A null or whitespace-only comment falls back to a Chinese default meaning "gets or
            // sets" followed by the column name; any other comment is returned untrimmed.
            if (col.Comment == null || col.Comment.Trim() == "")
            {
                return string.Format("得到或设置 {0}", col.Name);
            }
            return col.Comment;
        }

    }

}
