namespace NDO.Shell
{
	using System.Collections;
	using NDO.Provider;

	/// <summary>
	/// ARBuilder 根据数据表创建对象相应的类。
	/// </summary>
	public class ARBuilder
	{
		/// <summary>
		/// Set once by the constructor; every schema lookup in both Create overloads goes through
		/// it.
		/// </summary>
		private DBProvider provider = null;

		/// <summary>
		/// 创建默认数据库的Builder实例.
		/// 使用当前程序集的配置文件。
		/// </summary>
		public ARBuilder()
		{
			// Uses the provider configured for the application rather than an explicit connection
			// string.
			provider = DBProvider.Instance;
		}

		/// <summary>
		/// 创建指定数据库的Builder实例。
		/// </summary>
		/// <param name="connectionString"></param>
		public ARBuilder(string connectionString)
		{
			provider = DBProvider.GetInstance(connectionString);
		}

		/// <summary>
		/// 根据数据表创建对象相应的类。
		/// </summary>
		/// <param name="tbName"></param>
		/// <param name="ns"></param>
		/// <param name="className"></param>
		/// <returns></returns>
		public string Create(string tbName, string ns, string className)
		{
			// The schema is read before the template runs, so a missing table fails here, not
			// during rendering.
			TableSchema tb = provider.GetTableSchema(tbName);

			NVelocityShell sh = new NVelocityShell("Entity.vm");
			sh.Put("ns", ns);
			sh.Put("className", className);
			sh.Put("tbName", tb.Name);
			sh.Put("columns", tb.Columns.AllValues);
			sh.Put("provider", provider);
			// Ordinal, case-sensitive comparison: "Order" and "order" give false.
			sh.Put("isSame", tbName == className);

			return sh.Invoke();
		}

		/// <summary>
		/// 根据数据表创建对象相应的类。
		/// </summary>
		/// <param name="tbNames"></param>
		/// <param name="ns"></param>
		/// <returns></returns>
		public string Create(string[] tbNames, string ns)
		{
			// Schemas keep the order of tbNames. Duplicate names are each looked up and added
			// again.
			ArrayList tbs = new ArrayList(tbNames.Length);
			foreach (string n in tbNames)
			{
				tbs.Add(provider.GetTableSchema(n));
			}
			NVelocityShell sh = new NVelocityShell("Entity.vm");
			sh.Put("ns", ns);
			// This overload gives the template "ns", "helper" and "tbs", not the single-table keys
			// set by the other overload.
			sh.Put("helper", new StringHelper());
			sh.Put("tbs", tbs);

			return sh.Invoke();
		}
	}
}
