using System;
using System.Data;
using NDO.Provider;

namespace NDO
{
	/// <summary>
	/// IDbManager 的摘要说明.
	/// </summary>
	public interface IDbManager : IDisposable
	{
		/// <summary>
		/// Get DBProvider.
		/// </summary>
		DBProvider			DBProvider
		{
			get;
		}
		
		/// <summary>
		/// Get IDbTransaction.
		/// </summary>
		IDbTransaction		Transaction
		{
			get;
		}

		/// <summary>
		/// Get IDbConnection
		/// </summary>
		IDbConnection		Connection
		{
			get;
		}
		
		/// <summary>
		/// If you set true then will auto keep params cache in application.
		/// </summary>
		bool IsEnableParamCache{get;set;}
		/// <summary>
		/// enable auto close connection after commond execute
		/// </summary>
		bool AutoClose{get;set;}
		
		/// <summary>
		/// Command Execute Timeout.
		/// </summary>
		int CommandTimeout{get;set;}

		/// <summary>
		/// If Connection is open then return true.Otherwise return false.
		/// </summary>
		/// <returns></returns>
		bool			IsOpen();
		/// <summary>
		/// Open connection.
		/// </summary>
		void			Open();
		void			Close();

		/// <summary>
		/// Taken by ref, so an implementation can change the caller's own variable, for example set
		/// it to null after closing.
		/// </summary>
		void			CloseReader(ref IDataReader reader);
	
		/// <summary>
		/// In a function,if you want to anto commit transaction
		/// ,you can call this method at begin and end.call Commit and RollBack.
		/// <code>
		///  dbc.BeginTransaction();
		///  try{
		///   dbc.Commit();
		///  }catch(){
		///   dbc.RollBack();
		///  }
		/// </code>
		/// </summary>
		/// <returns></returns>
		IDbTransaction		BeginTransaction();
		/// <summary>
		///  Set IsolationLevel
		/// </summary>
		/// <param name="il"></param>
		/// <returns></returns>
		IDbTransaction		BeginTransaction(IsolationLevel il);
		/// <summary>
		/// RollBack and Commit end the transaction begun by BeginTransaction; the summary above
		/// shows one of them called after each begin.
		/// </summary>
		void			RollBack();
		void			Commit();
	}
}
