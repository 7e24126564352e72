using System;
using NDO.Provider;

namespace NDO
{
	/// <summary>
	/// FilterParser 过滤器: a WHERE expression written as SQL, its parameters as @name.
	/// </summary>
	public class FilterParser
	{
		private string filter = "";

		/// <summary>
		/// The filter is SQL as written, so neither the table nor the provider is needed to parse it.
		/// </summary>
		public FilterParser(TableSchema table, DBProvider provider)
		{
		}

		public string Filter
		{
			get{return filter;}
			set{filter = value;}
		}

		/// <summary>
		/// The expression for the WHERE clause; Query turns its @name tokens into the provider's.
		/// </summary>
		public string Parse()
		{
			return filter == null ? "" : filter.Trim();
		}
	}
}
