/*
 * Emits a C# property that keeps its value in the generated class's string indexer, keyed by the
 * exact column name, instead of a backing field.
 */
using System.Data;
using System.IO;

namespace NDO.Tools
{
    public class NDOHelper : CSHelper
    {
        public string ARProperty(TableSchema.ColumnSchema col)
        {
            using (StringWriter stb = new StringWriter())
            {
                stb.WriteLine("public {0} {1}", DbTypeToCS(col.DbType), UpperNameForFirstCharacter(col.Name));
                stb.WriteLine("\t\t{");

                // Identity columns read through Convert.ToInt32, so the generated getter returns
                // an int whatever DbType maps to.
                if (col.IsIndentity)
                {
                    stb.WriteLine("\t\t\tget { return System.Convert.ToInt32(this[\"" + col.Name + "\"]); }");
                }
                else
                {
                    // Other columns cast the indexer value to the mapped type: Int32 column "Age"
                    // gives "get { return (int)this["Age"]; }".
                    stb.WriteLine("\t\t\tget { return (" + DbTypeToCS(col.DbType) + ")this[\"" + col.Name + "\"]; }");
                }
                // The setter writes value back under the same key without conversion.
                stb.WriteLine("\t\t\tset { this[\"" + col.Name + "\"] = value; }");
                stb.WriteLine("\t\t}");
                return stb.ToString();
            }
        }
    }
}
