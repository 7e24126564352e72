using System;
using NDO.Provider;

namespace NDO
{
	/// <summary>
	/// FilterParser 过滤器: a WHERE expression written as SQL, its parameters as @name.
	/// </summary>
	public class FilterParser
	{
		private TableSchema table;
		private DBProvider provider;
		private string filter = "";

		public FilterParser(TableSchema table, DBProvider provider)
		{
			this.table = table;
			this.provider = provider;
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
