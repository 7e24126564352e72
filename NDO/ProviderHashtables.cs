/*
 * Groups nine static Hashtables shared across the assembly. Nothing here creates them, so each is
 * null until assigned.
 */
using System.Collections;

namespace NDO
{
	#region		Class	ProviderHashtables
		/// <summary>
		/// ProviderHashtables 帮助类.
		/// </summary>
	internal class ProviderHashtables
	{
			internal static Hashtable dbtype;
			internal static Hashtable open;
			internal static Hashtable transaction;
			internal static Hashtable connstr;
			internal static Hashtable providers;
			internal static Hashtable dbProvider;
			internal static Hashtable paramCache;
			internal static Hashtable schemaCache;
			internal static Hashtable settings;
	}
		#endregion
}
