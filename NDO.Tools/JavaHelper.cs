/*
 * Turns a column's DbType and name into Java source text: a private field plus a getter and setter
 * on it. All three use LowerNameForFirstCharacter for the field name, and the accessors take
 * Helper.Prefix names, so column "age" yields field age, getAge and setAge.
 */
using System;
using System.Data;
using System.IO;

namespace NDO.Tools
{
    public class JavaHelper : Helper
    {
        /// <summary>
        /// Maps a column DbType to the type name written into generated Java source; unlisted types
        /// fall back to "String". Like Date (java.util), BigDecimal, BigInteger (java.math) and UUID
        /// (java.util) are imported by the template.
        /// </summary>
        public string DbTypeToJava(DbType type)
        {
            switch (type)
            {
                // Byte and SByte both map to Java's byte.
                case DbType.Byte:
                case DbType.SByte:
                    return "byte";
                case DbType.Boolean:
                    return "boolean";
                case DbType.Binary:
                    return "byte[]";
                case DbType.Decimal:
                case DbType.Currency:
                case DbType.VarNumeric:
                    return "BigDecimal";
                case DbType.Time:
                case DbType.Date:
                case DbType.DateTime:
                    return "Date";
                case DbType.Double:
                    return "double";
                case DbType.Guid:
                    return "UUID";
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
                    return "String";
                case DbType.Object:
                    return "Object";
                case DbType.Single:
                    return "float";
                // Java has no unsigned types: each takes the next wider signed one.
                case DbType.UInt16:
                    return "int";
                case DbType.UInt32:
                    return "long";
                case DbType.UInt64:
                    return "BigInteger";
                default:
                    return "String";
            }
        }

        public string Getter(string name)
        {
            // Prefix capitalizes the name, so "userName" gives "getUserName".
            return Prefix(name, "get");
        }

        public string Getter(TableSchema.ColumnSchema col)
        {
            using (StringWriter stb = new StringWriter())
            {
                // Each WriteLine ends with the writer's newline, so the returned text ends with
                // one. Int32 column "Age" gives "public int getAge()" and a body returning age.
                stb.WriteLine("public {0} {1}()", DbTypeToJava(col.DbType), Getter(col.Name));
                stb.WriteLine("\t{");
                stb.WriteLine("\t\treturn {0};", LowerNameForFirstCharacter(col.Name));
                stb.WriteLine("\t}");
                return stb.ToString();
            }
        }

        public string Setter(string name)
        {
            // Mirrors Getter: "userName" gives "setUserName".
            return Prefix(name,"set");
        }

        public string Setter(TableSchema.ColumnSchema col)
        {
            using (StringWriter stb = new StringWriter())
            {
                // Arguments are placed by index, with the type in {0} and the method name in {1}:
                // Int32 column "Age" gives "public void setAge(int age)".
                stb.WriteLine("public void {1}({0} {2})",DbTypeToJava(col.DbType), Setter(col.Name), LowerNameForFirstCharacter(col.Name));
                stb.WriteLine("\t{");
                // The parameter shares the field's name, so "this." is what makes the assignment
                // reach the field.
                stb.WriteLine("\t\tthis.{0} = {0};", LowerNameForFirstCharacter(col.Name));
                stb.WriteLine("\t}");
                return stb.ToString();
            }
        }

        public string Field(TableSchema.ColumnSchema col)
        {
            // Same form as CSHelper.Field but with Java types: Int64 column "Total" gives "private
            // long total;".
            return string.Format("private {0} {1};", DbTypeToJava(col.DbType), LowerNameForFirstCharacter(col.Name));
        }
     
    }
}
