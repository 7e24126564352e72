/*
 * Contract for running one SQL command through a database manager. It can execute the command for
 * an int or bool result, or read its rows as a data reader, DataSet, DataTable, DataView, single
 * DataRow or scalar. It can also fill DataSet, DataTable or list objects the caller already holds,
 * or build lists and single objects for a given entity type. Nearly every operation comes as a set
 * of overloads: with or without its own command text, and with parameters either as an IDictionary
 * or as an NDOParameter array. The statement is IDisposable, so callers dispose it when they are
 * done.
 */
using System;
using System.Collections;
using System.Data;

namespace NDO
{
	/// <summary>
	/// IStatement 是 SQL 语句的执行接口, 由 NDO.Impl.AbstractStatement 实现.
	/// </summary>
	public interface IStatement : IDisposable
	{
		CommandType CommandType{get;}
		bool IsPrepare{get;set;}
		bool AutoTrans{get;set;}
		IDbManager DbManager{get;}
		/// <summary>
		/// The whole parameter set can be read or replaced as one IDictionary, and the ByParams
		/// overloads also take parameters with each call.
		/// </summary>
		IDictionary Parameters{get;set;}
		/// <summary>
		/// Overloads without a commandText argument get no SQL in the call; the example builds a
		/// statement from SQL text and then calls Update() with no arguments.
		/// </summary>
		string CommandText{get;set;}

		/// <summary>
		/// Execute forms that return an int, each offered bare, with its own command text, and with
		/// IDictionary or NDOParameter[] parameters.
		/// </summary>
		int Update( );
		int Update(string commandText);
		int UpdateByParams( IDictionary parameters );
		int UpdateByParams(string commandText , IDictionary parameters);
		/// <summary>
		/// Execute forms that report a bool instead of Update's int; they exist only for
		/// NDOParameter arrays.
		/// </summary>
		bool NonQueryBool( NDOParameter[ ] parameters );
		bool NonQueryBool( string commandText , NDOParameter[ ] parameters );
		int Update( NDOParameter[ ] parameters );
		int Update( string commandText , NDOParameter[ ] parameters );
		/// <summary>
		/// IDataReader is IDisposable, so callers close or dispose every reader they receive.
		/// </summary>
		IDataReader GetReader( string commandText );
		IDataReader GetReader( );
		IDataReader GetReaderByParams( IDictionary parameters );
		IDataReader GetReaderByParams( NDOParameter[] parameters );
		IDataReader GetReaderByParams(string commandText , IDictionary parameters);
		IDataReader GetReaderByParams(string commandText , NDOParameter[] parameters);
		/// <summary>
		/// In these paged forms, tableName, startRecord and length always come together; the
		/// shorter GetDataSet overloads take none of them.
		/// </summary>
		DataSet GetDataSet( string tableName , int startRecord , int length );
		DataSet GetDataSet( string commandText , string tableName , int startRecord , int length );
		DataSet GetDataSet( );
		DataSet GetDataSet( string commandText );
		DataSet GetDataSetByParams( string commandText , IDictionary parameters , string tableName , int startRecord , int length );
		DataSet GetDataSetByParams( IDictionary parameters , string tableName , int startRecord , int length );
		DataSet GetDataSetByParams( string commandText , NDOParameter[] parameters , string tableName , int startRecord , int length );
		DataSet GetDataSetByParams( NDOParameter[] parameters , string tableName , int startRecord , int length );
		DataSet GetDataSetByParams( IDictionary parameters );
		DataSet GetDataSetByParams( string commandText , IDictionary parameters );
		DataSet GetDataSetByParams( NDOParameter[] parameters );
		DataSet GetDataSetByParams( string commandText , NDOParameter[] parameters );
		DataTable GetDataTable( string commandText );
		DataTable GetDataTable( );
		DataTable GetDataTableByParams( string commandText , IDictionary parameters );
		DataTable GetDataTableByParams( IDictionary parameters );
		DataTable GetDataTableByParams( string commandText , NDOParameter[] parameters );
		DataTable GetDataTableByParams( NDOParameter[] parameters );
		DataView GetDataView( string commandText );
		DataView GetDataView( );
		DataView GetDataViewByParams( IDictionary parameters );
		DataView GetDataViewByParams( string commandText , IDictionary parameters );
		DataView GetDataViewByParams( NDOParameter[] parameters );
		DataView GetDataViewByParams( string commandText , NDOParameter[] parameters );
		DataRow GetDataRow( string commandText );
		DataRow GetDataRow( );
		DataRow GetDataRowByParams( IDictionary parameters );
		DataRow GetDataRowByParams( string commandText , IDictionary parameters );
		DataRow GetDataRowByParams( NDOParameter[] parameters );
		DataRow GetDataRowByParams( string commandText , NDOParameter[] parameters );
		object GetScalar( string commandText );
		object GetScalar( );
		object GetScalarByParams( IDictionary parameters );
		object GetScalarByParams( string commandText , IDictionary parameters );
		object GetScalarByParams( NDOParameter[] parameters );
		object GetScalarByParams( string commandText , NDOParameter[] parameters );
		/// <summary>
		/// Fill forms load rows into a DataSet or DataTable the caller passes in instead of
		/// returning one; only the DataSet forms also take tableName.
		/// </summary>
		void FillDataSet( string commandText , DataSet ds , string tableName );
		void FillDataSet( DataSet ds , string tableName );
		void FillDataSetByParams( IDictionary parameters , DataSet ds , string tableName );
		void FillDataSetByParams( string commandText , IDictionary parameters , DataSet ds , string tableName );
		void FillDataSetByParams( NDOParameter[] parameters , DataSet ds , string tableName );
		void FillDataSetByParams( string commandText , NDOParameter[] parameters , DataSet ds , string tableName );
		void FillDataTable( string commandText , DataTable tb );
		void FillDataTable( DataTable tb );
		void FillDataTableByParams( IDictionary parameters , DataTable tb );
		void FillDataTableByParams( string commandText , IDictionary parameters , DataTable tb );
		void FillDataTableByParams(  NDOParameter[] parameters , DataTable tb );
		void FillDataTableByParams( string commandText , NDOParameter[] parameters , DataTable tb );
		/// <summary>
		/// Parameter builders return an IStatement, so calls can chain, e.g. st.MakeInParam("a",
		/// 1).MakeInParam("b", 2).Update(); another form takes its name and type from a
		/// TableSchema.ColumnSchema.
		/// </summary>
		IStatement MakeInParam( string parameterName , object value );
		IStatement MakeParam( NDOParameter parameter );
		/// <summary>
		/// Unlike the MakeInParam forms, this one takes a ParameterDirection argument.
		/// </summary>
		IStatement MakeParam( string parameterName , object value , DbType dbType , int size , ParameterDirection direction );
		/// <summary>
		/// The argument order differs from MakeParam: here the value comes last, after dbType and
		/// size, while MakeParam takes it second.
		/// </summary>
		IStatement MakeInParam(string parameterName, DbType dbType, int size, object value);
		IStatement MakeInParam( TableSchema.ColumnSchema col , object value );
		/// <summary>
		/// ForList forms return an IList for entityType, and FillList forms fill a list the caller
		/// passes in; both have paged forms with startRecord and length but no tableName.
		/// </summary>
		IList ForList( Type entityType );
		IList ForList( Type entityType , string commandText );
		IList ForList( Type entityType , NDOParameter[] parameters );
		IList ForList(Type entityType , string commandText , NDOParameter[] parameters);
		IList ForList( Type entityType , IDictionary parameters );
		IList ForList( Type entityType, string commandText , IDictionary parameters );
		IList ForList( Type entityType , int startRecord , int length );
		IList ForList( Type entityType , string commandText , int startRecord , int length );
		IList ForList( Type entityType , NDOParameter[] parameters , int startRecord , int length );
		IList ForList( Type entityType , string commandText , NDOParameter[] parameters , int startRecord , int length );
		IList ForList( Type entityType , IDictionary parameters , int startRecord , int length );
		IList ForList( Type entityType , string commandText , IDictionary parameters , int startRecord , int length );
		void FillList( IList list , Type entityType );
		void FillList( IList list , Type entityType , string commandText );
		void FillList( IList list , Type entityType , NDOParameter[] parameters );
		void FillList( IList list , Type entityType , string commandText , NDOParameter[] parameters );
		void FillList( IList list , Type entityType , IDictionary parameters );
		void FillList( IList list , Type entityType , string commandText , IDictionary parameters );
		void FillList( IList list , Type entityType , int startRecord , int length );
		void FillList( IList list , Type entityType , string commandText , int startRecord , int length );
		void FillList( IList list , Type entityType , NDOParameter[] parameters , int startRecord , int length );
		void FillList( IList list , Type entityType , string commandText , NDOParameter[] parameters , int startRecord , int length );
		void FillList( IList list , Type entityType , IDictionary parameters , int startRecord , int length );
		void FillList( IList list , Type entityType , string commandText , IDictionary parameters , int startRecord , int length );
		/// <summary>
		/// ForEntity returns one result typed only as object, so callers cast it to entityType;
		/// unlike ForList, it has no paged form.
		/// </summary>
		object ForEntity( Type entityType );
		object ForEntity( Type entityType , string commandText );
		object ForEntity( Type entityType , NDOParameter[] parameters );
		object ForEntity( Type entityType , string commandText , NDOParameter[] parameters );
		object ForEntity( Type entityType , IDictionary parameters );
		object ForEntity( Type entityType , string commandText , IDictionary parameters );
	}
}
