/*
 * Keeps a list of column names alongside one comma-joined text of them. The text is rebuilt when
 * the object is created and each time Fields is given a non-empty array, and SqlString and
 * ToString both return it.
 */
namespace NDO
{
    public class Columns : ICriteriaBase
    {
        private string[] fields;
        public string[] Fields
        {
            get
            {
                return this.fields;
            }
            set
            {
                // A null or empty array replaces Fields but leaves the earlier joined text as it
                // was. Names are joined exactly as given, so { "id", "name" } becomes id,name.
                if (value != null && value.Length > 0)
                    this.sqlString = string.Join(",", value);
                this.fields = value;
            }
        }
        private string sqlString = "";


        public Columns(params string[] fields)
        {
            this.fields = fields;
            if (fields != null && fields.Length > 0)
                this.sqlString = string.Join(",", fields);
        }

        public string SqlString
        {
            get
            {
                return this.sqlString;
            }
        }
        public override string ToString()
        {
            return this.sqlString;
        }
    }
}
