using System;
using System.Text;

namespace NDO
{
	/// <summary>
	/// Values 插入的值: each value becomes a parameter named after its column, the one given by
	/// Columns(...) or else the table's column in the same place.
	/// </summary>
	public class Values : ICriteriaBase
	{
		private Query query;
		private object[] values;

		public Values(Query query, object[] values)
		{
			this.query = query;
			this.values = values;
		}

		public string SqlString
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				for(int i = 0; i < values.Length; i++)
				{
					string name = query.insertColumns != null ? query.insertColumns.Fields[i].Trim() : query.Table.Columns[i].Name;
					query.parameters.Add(name, values[i]);
					sb.Append(query.Provider.NamedPrefix).Append(name).Append(",");
				}
				if(sb.Length > 0)
					sb.Remove(sb.Length - 1, 1);
				return sb.ToString();
			}
		}

		public override string ToString()
		{
			return SqlString;
		}
	}
}
