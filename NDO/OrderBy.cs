using System;
using System.Collections;

namespace NDO
{
	/// <summary>
	/// OrderBy 排序: "ORDER BY a ASC,b DESC", the columns in the order given.
	/// </summary>
	public class OrderBy : ICriteriaBase
	{
		private ArrayList items = new ArrayList();

		public OrderBy Asc(params string[] columns)
		{
			foreach(string c in columns)
				items.Add(c + " ASC");
			return this;
		}

		public OrderBy Desc(params string[] columns)
		{
			foreach(string c in columns)
				items.Add(c + " DESC");
			return this;
		}

		public string SqlString
		{
			get
			{
				if(items.Count == 0)
					return "";
				return "ORDER BY " + string.Join(",", (string[])items.ToArray(typeof(string)));
			}
		}

		public override string ToString()
		{
			return SqlString;
		}
	}
}
