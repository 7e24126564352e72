using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Data.Common;
using System.Text;
using NDO.Common;

namespace NDO.Impl
{
	/// <summary>
	/// IStatement 接口的基类实现.
	/// </summary>
	/// <remarks>
	/// 	<list type="">
	/// 		<item>支持可变参数查询</item>
	/// 		<item>支持事务操作</item>
	/// 		<item>支持 Prepare 方法</item>
	/// 	</list>
	/// </remarks>
	public abstract class AbstractStatement : IStatement, IDisposable
	{
		#region Class Members

		/// <summary>
		/// DbManager 的实例，提供数据库访问的基础属性和方法
		/// </summary>
		protected IDbManager Db = null ;

		/// <summary>
		/// Command 主体对象
		/// </summary>
		protected IDbCommand cmd = null ;

		/// <summary>
		/// Connection 主体连接对像
		/// </summary>
		protected IDbConnection conn = null ;

		/// <summary>
		/// Command 的参数 (可变)
		/// </summary>
		protected IDictionary parameters = Hashtable.Synchronized( new Hashtable( ) ) ;

		/// <summary>
		/// Prepare 标记, 设置该标记, 在 PrepareCommand 方法时, 调用 Prepare ( 即由数据库对预执行计划进行缓存 )
		/// </summary>
		protected bool isPrepare = false ;

		/// <summary>
		/// auto 标记, 设置该标记, 执行 GetReader 等方法前自动开启事务
		/// </summary>
		protected bool autoTrans = false ;

		/// <summary>
		/// 缓存被声明的参数, 避免重复建立 Parameter 对像
		/// </summary>
		protected static IDictionary paramCache = Hashtable.Synchronized( new Hashtable( ) ) ;

		#endregion

		/// <summary>
		/// Abstract property when set or get decide the type of command that the statement object used
		/// </summary>
		public abstract CommandType CommandType{get ;}

		#region Construction

		/// <summary>
		/// Initializes a new Statement instance.
		/// </summary>
		/// <param name="db"></param>
		public AbstractStatement(IDbManager  db)
		{
			// db is validated before use, because its connection and provider are read straight
			// away.
			ArgumentValidation.CheckForNullReference( db , "db" ) ;
			Db = db ;
			conn = db.Connection ;
			// The command is created by the database's provider, so the parameter and adapter
			// types match that provider.
			cmd = db.DBProvider.CreateCommand( ) ;
			// CommandType is an abstract property read from inside the constructor, so a subclass
			// override must not depend on its own constructor having run.
			cmd.CommandType = CommandType ;
		}

		/// <summary>
		/// Initializes a new Statement instance.
		/// </summary>
		/// <param name="db"></param>
		/// <param name="commandText"></param>
		public AbstractStatement(IDbManager db,string commandText):this(db)
		{
			// Empty command text is rejected when the statement is built, not at execution time.
			ArgumentValidation.CheckForEmptyString( commandText , "commandText" ) ;
			cmd.CommandText = commandText ;
		}

		/// <summary>
		/// Initializes a new Statement instance.
		/// </summary>
		/// <param name="connectionString"></param>
		public AbstractStatement(string connectionString)
		{
			ArgumentValidation.CheckForEmptyString( connectionString , "connectionString" ) ;
			// The result is cast with "as NDOManager", so any other IDbManager returned here
			// becomes null and is rejected on the next line.
			Db = NDOManager.GetInstance( connectionString ) as NDOManager ;
			ArgumentValidation.CheckForNullReference( Db , "db" ) ;
			conn = Db.Connection ;
			cmd = Db.DBProvider.CreateCommand( ) ;
			cmd.CommandType = CommandType ;
		}

		/// <summary>
		/// Initializes a new Statement instance.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="commandText"></param>
		public AbstractStatement(string connectionString,string commandText):this(connectionString)
		{
			ArgumentValidation.CheckForEmptyString( commandText , "commandText" ) ;
			cmd.CommandText = commandText ;
		}

		/// <summary>
		/// Initializes a new Statement instance.
		/// </summary>
		public AbstractStatement()
		{
			// The parameterless form uses the shared NDOManager.Instance and its connection.
			Db = NDOManager.Instance ;
			ArgumentValidation.CheckForNullReference( Db , "db" ) ;
			conn = Db.Connection ;
			cmd = Db.DBProvider.CreateCommand( ) ;
			cmd.CommandType = CommandType ;
		}

		#endregion

		#region General Methods

		/// <summary>
		/// Use override statement the excute some logic code after Query 
		/// </summary>
		protected virtual void PostExecuted()
		{
		}

		/// <summary>
		/// Convert the NDOParameters to System.Collection.HashTable
		/// </summary>
		/// <param name="parameters"></param>
		protected void ConvertNDOParameters( NDOParameter[] parameters )
		{
			// Entries are keyed by ParameterName, so a later NDOParameter with the same name
			// replaces an earlier one. A null or empty array adds nothing.
			if ( parameters != null && parameters.Length > 0 )
			{
				// These entries are merged into the existing dictionary, so parameters added
				// earlier through MakeParam are kept alongside them.
				foreach ( NDOParameter param in parameters )
					this.parameters[ param.ParameterName ] = param ;
			}
		}

		/// <summary>
		/// 将指定的参数数组以指定的 key 值 cache 起来 , 后续的相同的查询语句直接从 cache 中取 ,以提高性能
		/// </summary>
		/// <param name="key">Cache Key</param>
		/// <param name="cachedParameters">Parameter 数组</param>
		protected void CacheParameters( string key , IDataParameter[] cachedParameters )
		{
			// The first array stored under a key wins. Later arrays for the same key are dropped,
			// not overwritten.
			if ( !paramCache.Contains( key ) )
				paramCache[ key ] = cachedParameters ;
		}

		/// <summary>
		/// Get the Cached commandtext and parameters key
		/// </summary>
		/// <returns></returns>
		private string GetCachedKey( )
		{
			// The key joins the connection string, the command text, the parameter count and every
			// parameter name. For connection "cs", text "select * from t where id=@id" and one
			// parameter "@id", the key is "cs:select * from t where id=@id1:@id". The count is
			// appended straight after the text with no separator.
			StringBuilder sb = new StringBuilder( ).Append( conn.ConnectionString ).Append( ":" ).Append( CommandText ).Append( parameters.Count.ToString( ) ) ;
			// Names are appended in Hashtable enumeration order, so the same set of names added in
			// a different order can still produce the same key.
			foreach ( DictionaryEntry de in parameters )
				sb.Append( ":" ).Append( de.Key.ToString( ) ) ;
			return sb.ToString( ) ;
		}

		/// <summary>
		/// 根据查询语句和参数暗号, 创建并返回参数数组中的对像.
		/// </summary>
		/// <returns>参数数组</returns>
		protected virtual IDataParameter[] GetCachedParameterSet( )
		{
			// The cached array is only a template. Callers always receive clones, so values
			// assigned for one execution never leak into the shared array held in the static
			// cache.
			string key = GetCachedKey( ) ;

			IDataParameter[] cachedParameters = null;
			// Contains followed by a separate store is not one atomic step. Two threads may both
			// build a set, but CacheParameters keeps whichever is stored first, and both threads
			// then read back the same entry.
			if ( !paramCache.Contains( key ) )
			{
				cachedParameters = CreateParameterSet( ) ;
				CacheParameters( key , cachedParameters ) ;
			}
			// The array is read back from the cache even after it was just created here, so every
			// caller gets the stored copy.
			cachedParameters = paramCache[ key ] as IDataParameter[ ] ;
			
			// An empty cached set gives null, and PrepareCommand treats null as a failure. This
			// path is only reached when at least one parameter exists.
			if ( cachedParameters == null || cachedParameters.Length < 1 ) return null ;
			else return CloneParameters( cachedParameters ) ;
		}

		/// <summary>
		/// 创建参数对像数组
		/// </summary>
		/// <returns>参数对像数组</returns>
		private IDataParameter[ ] CreateParameterSet( )
		{
			IDataParameter[ ] cachedParameters = new IDataParameter[ parameters.Count ] ;
			int k = 0;
			foreach ( DictionaryEntry de in parameters )
			{
				// Entries added through MakeParam hold an NDOParameter, so the provider can build
				// the parameter with its type, size and direction. Plain values from MakeInParam
				// get a parameter built from the name alone, and the provider decides its type.
				if ( de.Value is NDOParameter )
				{
					NDOParameter param = (NDOParameter)de.Value;
					cachedParameters[k] = Db.DBProvider.CreateParameter( param );
				}
				else
					cachedParameters[k] = Db.DBProvider.CreateParameter( de.Key.ToString() );

				// k follows the enumeration position, so slot k matches the k-th value later
				// copied from parameters.Values.
				k++ ;
			}
			return cachedParameters ;
		}

		/// <summary>
		/// 克隆一组参数对像 
		/// </summary>
		/// <param name="originalParameters">原始参数数组</param>
		/// <returns>克隆出来的参数数组</returns>
		protected IDataParameter[ ] CloneParameters( IDataParameter[ ] originalParameters )
		{
			IDataParameter[ ] clonedParameters = new IDataParameter[ originalParameters.Length ] ;

			for ( int i = 0; i < originalParameters.Length; i++ )
				clonedParameters[ i ] = ( IDataParameter ) ( ( ICloneable ) originalParameters[ i ] ).Clone( ) ;

			return clonedParameters ;
		}

		/// <summary>
		/// 清空参数缓存
		/// </summary>
		protected void ClearCache( )
		{
			// The cache is static and shared by every statement and every connection, so clearing
			// it affects all of them.
			paramCache.Clear( ) ;
		}

		/// <summary>
		/// 将参数对像附加到 IDbCommand 命令中.
		/// </summary>
		/// <param name="commandParameters">参数对像数组</param>
		private void AttachParameters( IDataParameter[ ] commandParameters )
		{
			if ( this.cmd == null )
				throw new ArgumentNullException( "command" );
			
			if ( commandParameters != null )
			{
				foreach ( IDataParameter p in commandParameters )
				{
					if ( p != null )
					{
						cmd.Parameters.Add( p );
					}
				}
			}
		}

		/// <summary>
		/// Assign commond parameters ' value from parameter value array
		/// </summary>
		/// <param name="commandParameters"></param>
		/// <param name="parameterValues"></param>
		private void AssignParameterValues( IDataParameter[ ] commandParameters , object[ ] parameterValues )
		{
			if ( ( commandParameters == null ) || ( parameterValues == null ) ) return ;

			// The two arrays are matched by position, so their lengths must be equal.
			if ( commandParameters.Length != parameterValues.Length )
				throw new ArgumentException( "Parameter count does not match Parameter Value count." ) ;

			int i = 0;
			for ( int j = commandParameters.Length; i < j; i ++ )
			{
				// A null value is sent to the database as DBNull.Value, because ADO.NET does not
				// treat a null Value as SQL NULL.
				if ( parameterValues[ i ] == null )
					commandParameters[ i ].Value = DBNull.Value ;
				else if ( parameterValues[ i ] is NDOParameter )
				{
					// Output parameters keep whatever value the provider created them with, since
					// their value comes back from the database.
					if ( ( ( NDOParameter ) parameterValues[ i ] ).Direction != ParameterDirection.Output )
						commandParameters[ i ].Value = ( ( NDOParameter ) parameterValues[ i ] ).Value ;
				}
				else
				{
					// A parameter made from its name alone takes its type from its value, as a
					// new one does; a cached parameter's clone would keep the type it had.
					if ( commandParameters[ i ] is DbParameter ) ( ( DbParameter ) commandParameters[ i ] ).ResetDbType( ) ;
					commandParameters[ i ].Value = parameterValues[ i ] ;
				}
			}
		}

		/// <summary>
		/// Prepare the command for Excute
		/// </summary>
		protected virtual void PrepareCommand( )
		{
			// A ByParams call given null leaves no dictionary: the statement gets a new one, which
			// the execution's finally clears and later calls fill.
			if ( parameters == null ) parameters = Hashtable.Synchronized( new Hashtable( ) ) ;
			//查询语句总得有吧.
			ArgumentValidation.CheckForEmptyString( cmd.CommandText , "CommandText" ) ;

			//Connection 赋值
			cmd.Connection = conn;
			// The timeout is copied on every execution, so a change to Db.CommandTimeout applies
			// to the next call on the same statement.
			cmd.CommandTimeout = Db.CommandTimeout ;

			// 设置事务
			if( autoTrans ) Db.BeginTransaction( ) ;
			else Db.Open( );

			// The transaction is attached after BeginTransaction or Open has run. An earlier
			// transaction on Db is also picked up when autoTrans is false.
			if ( Db.Transaction != null )
				cmd.Transaction = Db.Transaction;
			
			//参数赋值
			if ( parameters != null && parameters.Count > 0 )
			{
				IDataParameter[ ] commandParameters = null ;
				// With caching off, a new parameter set is built on every execution and nothing is
				// stored in the static cache.
				if ( Db.IsEnableParamCache )
					commandParameters = GetCachedParameterSet( ) ;
				else
					commandParameters = CreateParameterSet( ) ;

				if ( commandParameters == null ) 
					throw new ArgumentException( "创建 Sql Parameter 失败！" );
				// This guards the positional match between the parameters and their values. A
				// cached set under a colliding key, or a provider that returns fewer parameters,
				// fails here instead of binding values to the wrong parameters.
				if ( commandParameters.Length != parameters.Count )
					throw new ArgumentException( "Sql Parameter count does not match Parameter count." );
				
				object[ ] parameterValues = new object[ commandParameters.Length ] ;
				// Values are copied in this dictionary's own enumeration order, the same order
				// CreateParameterSet walks, so index i of the value array lines up with index i of
				// a freshly created parameter array.
				parameters.Values.CopyTo( parameterValues , 0 ) ;
				AssignParameterValues( commandParameters , parameterValues ) ;
				AttachParameters( commandParameters ) ;
			}

			//预执行执划
			if ( isPrepare && Db.DBProvider.SupportPrepareCommand ) cmd.Prepare( );
		}

		/// <summary>
		///  Create the sql data adapter and excute it
		/// </summary>
		/// <returns></returns>
		protected virtual IDbDataAdapter PrepareAdapter( )
		{
			IDbDataAdapter da = null;
			// As in PrepareCommand, which a provider without an adapter never reaches.
			if ( parameters == null ) parameters = Hashtable.Synchronized( new Hashtable( ) ) ;

			try
			{
				da = Db.DBProvider.CreateDataAdapter( );
				// A provider without an adapter makes the Get and Fill methods return null or do
				// nothing, without touching the connection.
				if ( da==null ) return null;
				
				// PrepareCommand opens the connection or starts the transaction before the adapter
				// gets the command. Because the connection is already open, Fill leaves it open,
				// and the callers close it themselves when AutoClose is set.
				PrepareCommand( );
				if ( cmd == null ) return null ;
				
				da.SelectCommand = cmd;
			}
			catch ( Exception ex )
			{
				throw ex ;
			}
			return da;
		}

		#endregion

		#region IStatement 成员

		/// <summary>
		/// 是否设置预编译查询.
		/// </summary>
		/// <remarks>
		/// <list type="table">
		/// <item>
		/// <term>true</term>
		/// <description>
		/// 设置为预编译查询
		/// </description>
		/// </item>
		/// <item>
		/// <term>false</term>
		/// <description>
		/// 非预编译查询
		/// </description>
		/// </item>
		/// </list>
		/// </remarks>
		public bool IsPrepare 
		{
			get { return isPrepare ; }
			set { isPrepare = value ; }
		}

		/// <summary>
		/// 是否自动启用事务.
		/// </summary>
		/// <remarks>
		/// <list type="table">
		/// <item>
		/// <term>true</term>
		/// <description>
		/// 自动开启
		/// </description>
		/// </item>
		/// <item>
		/// <term>false</term>
		/// <description>
		/// 不自动开启
		/// </description>
		/// </item>
		/// </list>
		/// </remarks>
		public bool AutoTrans
		{
			get {return autoTrans ;}
			set {autoTrans = value ;}
		}

		/// <summary>
		/// Statement 封装的 DbManager 对像.
		/// </summary>
		public IDbManager DbManager
		{
			get { return Db ; }
		}

		/// <summary>
		/// 需要传入 Statement 的参数, 可重复调用.
		/// </summary>
		public IDictionary Parameters
		{
			get { return parameters ; }
			set { parameters=value ; }
		}
	
		/// <summary>
		/// SQL 语句
		/// </summary>
		public string CommandText
		{
			get {return cmd.CommandText;}
			set 
			{
				// The setter rejects empty text, so every overload that takes commandText
				// validates it before any execution starts.
				ArgumentValidation.CheckForEmptyString( value , "CommandText" );
				cmd.CommandText = value ;
			}
		}

		/// <summary>
		/// 非查询方法，包括updae、insert、delete、statementproccedure等
		/// </summary>
		/// <returns>
		/// <para>0 或 -1 表示执行有误 , >0 表示执行成功</para>
		/// <para>只针对于同类但语句影响记录数不同的成批查询语句，不适用于不同类查询的查询结果判断，如 update/delete/insert。</para>
		/// </returns>
		public int Update( )
		{          
			// -1 is returned only when no execution took place. ExecuteNonQuery itself may also
			// return -1 for statements that report no row count.
			int i=-1;
			try
			{
				PrepareCommand() ;
				if ( cmd == null ) return i ;
				
				i = cmd.ExecuteNonQuery();
                // The connection is closed only when AutoClose is set. Otherwise it stays open for
                // the next statement or for the open transaction.
                if ( Db.AutoClose ) Db.Close();
				PostExecuted( ) ;
			}
			catch( Exception e )
			{
                if ( Db.AutoClose ) Db.Close();
                Debug.WriteLine( e.Message );
				throw e ;
			}
			finally
			{
				// Both the command's parameter collection and the pending parameter dictionary are
				// emptied after every execution, whether it succeeds or fails. Each call must
				// therefore supply its parameters again.
				cmd.Parameters.Clear( );
				// When parameters was replaced by a caller's dictionary through a ByParams
				// overload, this clears the caller's own dictionary.
				parameters.Clear() ;
			}

			return i;
		}

		/// <summary>
		/// 不带参数的非查询方法，包括update、insert、delete、statementproccedure等
		/// </summary>
		/// <returns>
		///  <para>0 或 -1 表示执行有误 , >0 表示执行成功</para>
		/// <para>只针对于同类但语句影响记录数不同的成批查询语句，不适用于不同类查询的查询结果判断，如 update/delete/insert。</para>
		/// </returns>
		public int Update(string commandText)
		{
			CommandText = commandText ;
			// The text set here stays on the statement for later calls that do not pass new text.
			return Update( ) ;
		}

		/// <summary>
		/// 带参数的非查询方法，包括update、insert、delete等
		/// </summary>
		/// <param name="parameters"></param>
		/// <returns>
		///  <para>0 或 -1 表示执行有误 , >0 表示执行成功</para>
		/// <para>只针对于同类但语句影响记录数不同的成批查询语句，不适用于不同类查询的查询结果判断，如 update/delete/insert。</para>
		/// </returns>
		public int UpdateByParams( IDictionary parameters )
		{
			// The caller's dictionary becomes the statement's parameter store, and it is cleared
			// in place after execution.
			this.parameters = parameters ;
			return Update( ) ;
		}

		/// <summary>
		/// 带参数的非查询方法，包括update、insert、delete等
		/// </summary>
		/// <returns>
		///  <para>0 或 -1 表示执行有误 , >0 表示执行成功</para>
		/// <para>只针对于同类但语句影响记录数不同的成批查询语句，不适用于不同类查询的查询结果判断，如 update/delete/insert。</para>
		/// </returns>
		public int UpdateByParams(string commandText , IDictionary parameters)
		{
			CommandText = commandText ;
			this.parameters = parameters ;
			return Update( ) ;
		}

		/// <summary>
		/// NonQuery , return bool value.
		/// </summary>
		/// <returns>
		/// <para>True For Success</para>
		/// </returns>
		public bool NonQueryBool( NDOParameter[ ] parameters )
		{
			ConvertNDOParameters( parameters ) ;
			// True means at least one row was affected. Zero rows and -1 both give false.
			return Update( ) > 0 ;
		}

		/// <summary>
		/// NonQuery , return bool value.
		/// </summary>
		/// <returns>
		/// <para>True For Success</para>
		/// </returns>
		public bool NonQueryBool( string commandText , NDOParameter[ ] parameters )
		{
			CommandText = commandText ;
			ConvertNDOParameters( parameters ) ;
			return Update( ) > 0 ;
		}

		/// <summary>
		/// 非查询方法, 有可变参数，包括update、insert、delete等
		/// </summary>
		/// <param name="parameters">参数 NDOParameter[] </param>
		/// <returns>
		///  <para>0 或 -1 表示执行有误 , >0 表示执行成功</para>
		/// <para>只针对于同类但语句影响记录数不同的成批查询语句，不适用于不同类查询的查询结果判断，如 update/delete/insert。</para>
		/// </returns>
		public int Update( NDOParameter[ ] parameters )
		{
			ConvertNDOParameters( parameters ) ;
			return Update( ) ;
		}

		/// <summary>
		/// 非查询方法, 有可变参数，包括update、insert、delete等
		/// </summary>
		/// <param name="commandText">SQL 语句</param>
		/// <param name="parameters">参数 NDOParameter[] </param>
		/// <returns>
		///  <para>0 或 -1 表示执行有误 , >0 表示执行成功</para>
		/// <para>只针对于同类但语句影响记录数不同的成批查询语句，不适用于不同类查询的查询结果判断，如 update/delete/insert。</para>
		/// </returns>
		public int Update( string commandText , NDOParameter[ ] parameters )
		{
			CommandText = commandText ;
			ConvertNDOParameters( parameters ) ;
			return Update( ) ;
		}

		/// <summary>
		/// 不接收参数，返回一个只读的IDataReader对象
		/// </summary>
		/// <param name="commandText">SQL 语句</param>
		/// <returns>返回一个只读的IDataReader对象</returns>
		public IDataReader GetReader( string commandText )
		{
			CommandText = commandText ;
			return( GetReader( ) ) ;
		}

		/// <summary>
		/// 不接收参数，返回一个只读的IDataReader对象
		/// <para>需要传入 Statement 的参数, 可重复调用</para>
		/// </summary>
		/// <returns>返回一个只读的IDataReader对象</returns>
		public IDataReader GetReader( )
		{
			IDataReader dataReader = null;

			try
			{
				PrepareCommand() ;
				if ( cmd == null ) return null ;
				
				// With AutoClose the reader owns the connection through CloseConnection, so
				// closing the reader closes the connection. Without it, the connection stays open
				// after the reader is closed.
				if ( Db.AutoClose )
					dataReader = cmd.ExecuteReader( CommandBehavior.CloseConnection );
				else
					dataReader = cmd.ExecuteReader( );

				PostExecuted( ) ;
			}
			catch ( Exception e )
			{
                // The connection is closed on failure only under AutoClose, because no reader
                // exists yet to close it.
                if ( Db.AutoClose ) Db.Close();
				Debug.WriteLine( e.Message );
				throw e ;
			}
			finally
			{
				// Clearing command parameters here runs while the returned reader may still be
				// open. Output parameter values are therefore not readable through cmd after this
				// call.
				cmd.Parameters.Clear( );
				parameters.Clear() ;
			}
			
			return dataReader ;
		}

		/// <summary>
		/// 梆参数，带参数，返回一个只读的IDataReader对象
		/// </summary>
		/// <param name="parameters">参数 IDictionary</param>
		/// <returns>返回一个只读的IDataReader对象</returns>
		public IDataReader GetReaderByParams( IDictionary parameters )
		{
			this.parameters = parameters ;
			return GetReader( );
		}

		/// <summary>
		/// 带参数，返回一个只读的IDataReader对象
		/// </summary>
		/// <param name="parameters">参数 NDOParameter[]</param>
		/// <returns>返回一个只读的IDataReader对象</returns>
		public IDataReader GetReaderByParams( NDOParameter[] parameters )
		{
			ConvertNDOParameters( parameters ) ;
			return GetReader( ) ;
		}

		/// <summary>
		/// 带参数，返回一个只读的IDataReader对象
		/// </summary>
		/// <param name="commandText">SQL 语句</param>
		/// <param name="parameters">参数 IDictionary</param>
		/// <returns>返回一个只读的IDataReader对象</returns>
		public IDataReader GetReaderByParams(string commandText , IDictionary parameters)
		{
			CommandText = commandText ;
			this.parameters = parameters ;
			return GetReader( ) ;
		}

		/// <summary>
		/// 带参数，返回一个只读的IDataReader对象
		/// </summary>
		/// <param name="commandText">SQL 语句</param>
		/// <param name="parameters">参数 NDOParameter[]</param>
		/// <returns>返回一个只读的IDataReader对象</returns>
		public IDataReader GetReaderByParams(string commandText , NDOParameter[] parameters)
		{
			CommandText = commandText ;
			ConvertNDOParameters( parameters ) ;
			return GetReader( ) ;
		}

		/// <summary>
		/// 不接收参数，返回一个指定范围的DataSet对象
		/// </summary>
		/// <param name="tableName">DataSet内表名</param>
		/// <param name="startRecord">从哪条记录开始</param>
		/// <param name="length">共取多少条记录</param>
		/// <returns>返回一个指定范围的DataSet对象</returns>
		public DataSet GetDataSet( string tableName , int startRecord , int length )
		{
			DataSet ds = null ;
			try
			{
				IDbDataAdapter da = null;
				da = PrepareAdapter( );
				if ( da == null ) return null ;

				ds = new DataSet();
				((DbDataAdapter)da).Fill(ds, startRecord , length, tableName);
				
                if ( Db.AutoClose ) Db.Close() ;
				PostExecuted( ) ;
			}
			catch ( Exception e )
			{
				Debug.WriteLine( e.Message );
                if ( Db.AutoClose ) Db.Close();
				throw e ;
			}
			finally
			{
				cmd.Parameters.Clear( );
				parameters.Clear() ;
			}
			
			return( ds ) ;
		}

		/// <summary>
		/// 不接收参数，返回一个指定范围的DataSet对象
		/// </summary>
		/// <param name="commandText">SQL 语句</param>
		/// <param name="tableName">DataSet内表名</param>
		/// <param name="startRecord">从哪条记录开始</param>
		/// <param name="length">共取多少条记录</param>
		/// <returns>返回一个指定范围的DataSet对象</returns>
		public DataSet GetDataSet( string commandText , string tableName , int startRecord , int length )
		{
			CommandText = commandText ;
			return GetDataSet( tableName, startRecord, length ) ;
		}

		/// <summary>
		/// 不接收参数，返回一个完整的DataSet对像
		/// </summary>
		/// <returns>返回一个完整的DataSet对像</returns>
		public DataSet GetDataSet( )
		{
			DataSet ds = null ;
			IDbDataAdapter da = null ;
			try
			{
				da = PrepareAdapter( );
				if ( da == null ) return null ;

				ds = new DataSet();
				da.Fill( ds );
				
                if ( Db.AutoClose ) Db.Close();
				PostExecuted( ) ;
			}
			catch ( Exception e )
			{
                if ( Db.AutoClose ) Db.Close();
				Debug.WriteLine( e.Message );
				throw e ;
			}
			finally
			{
				cmd.Parameters.Clear( );
				parameters.Clear() ;
			}
			
			return ( ds ) ;
		}

		/// <summary>
		/// 不接收参数，返回一个完整的DataSet对象
		/// </summary>
		/// <param name="commandText">SQL 语句</param>
		/// <returns>返回一个完整的DataSet对像</returns>
		public DataSet GetDataSet( string commandText )
		{
			CommandText = commandText ;
			return GetDataSet( ) ;
		}

		/// <summary>
		/// 带参数，返回一个完整的DataSet对像
		/// </summary>
		/// <param name="parameters">参数 IDictionary</param>
		/// <param name="commandText">SQL 语句</param>
		/// <param name="tableName">DataSet内表名</param>
		/// <param name="startRecord">从哪条记录开始</param>
		/// <param name="length">共取多少条记录</param>
		/// <returns>返回一个完整的DataSet对像</returns>
		public DataSet GetDataSetByParams( string commandText , IDictionary parameters , string tableName , int startRecord , int length )
		{
			CommandText = commandText ;
			this.parameters = parameters ;
			return GetDataSet( tableName , startRecord , length ) ;
		}

		/// <summary>
		/// 带参数，返回一个完整的DataSet对像
		/// </summary>
		/// <param name="parameters">参数 IDictionary</param>
		/// <param name="tableName">DataSet内表名</param>
		/// <param name="startRecord">从哪条记录开始</param>
		/// <param name="length">共取多少条记录</param>
		/// <returns>返回一个完整的DataSet对像</returns>
		public DataSet GetDataSetByParams( IDictionary parameters , string tableName , int startRecord , int length )
		{
			this.parameters = parameters ;
			return GetDataSet( tableName , startRecord , length ) ;
		}

		/// <summary>
		/// 带参数，返回一个完整的DataSet对像
		/// </summary>
		/// <param name="commandText">SQL 语句</param>
		/// <param name="parameters">参数 NDOParameter[]</param>
		/// <param name="tableName">DataSet内表名</param>
		/// <param name="startRecord">从哪条记录开始</param>
		/// <param name="length">共取多少条记录</param>
		/// <returns>返回一个完整的DataSet对像</returns>
		public DataSet GetDataSetByParams( string commandText , NDOParameter[] parameters , string tableName , int startRecord , int length )
		{
			CommandText = commandText ;
			ConvertNDOParameters( parameters ) ;
			return GetDataSet( tableName , startRecord , length ) ;
		}

		/// <summary>
		/// 带参数，返回一个完整的DataSet对像
		/// </summary>
		/// <param name="parameters">参数 NDOParameter[]</param>
		/// <param name="tableName">DataSet内表名</param>
		/// <param name="startRecord">从哪条记录开始</param>
		/// <param name="length">共取多少条记录</param>
		/// <returns>返回一个完整的DataSet对像</returns>
		public DataSet GetDataSetByParams( NDOParameter[] parameters , string tableName , int startRecord , int length )
		{
			ConvertNDOParameters( parameters ) ;
			return GetDataSet( tableName , startRecord , length ) ;
		}

		/// <summary>
		/// 带参数，返回一个完整的DataSet对像
		/// </summary>
		/// <param name="parameters">参数 IDictionary</param>
		/// <returns>返回一个完整的DataSet对像</returns>
		public virtual DataSet GetDataSetByParams( IDictionary parameters )
		{
			this.parameters = parameters ;
			return GetDataSet( ) ;
		}

		/// <summary>
		/// 带参数，返回一个完整的DataSet对像
		/// </summary>
		/// <param name="commandText">SQL 语句</param>
		/// <param name="parameters">参数 IDictionary</param>
		/// <returns>返回一个完整的DataSet对像</returns>
		public DataSet GetDataSetByParams( string commandText , IDictionary parameters )
		{
			CommandText = commandText ;
			this.parameters = parameters ;
			return GetDataSet( ) ;
		}

		/// <summary>
		/// 带参数，返回一个完整的DataSet对像
		/// </summary>
		/// <param name="parameters">参数 NDOParameter[]</param>
		/// <returns>返回一个完整的DataSet对像</returns>
		public virtual DataSet GetDataSetByParams( NDOParameter[] parameters )
		{
			ConvertNDOParameters( parameters ) ;
			return GetDataSet( ) ;
		}

		/// <summary>
		/// 带参数，返回一个完整的DataSet对像
		/// </summary>
		/// <param name="commandText">SQL 语句</param>
		/// <param name="parameters">参数 NDOParameter[]</param>
		/// <returns>返回一个完整的DataSet对像</returns>
		public DataSet GetDataSetByParams( string commandText , NDOParameter[] parameters )
		{
			CommandText = commandText ;
			ConvertNDOParameters( parameters ) ;
			return GetDataSet( ) ;
		}

		/// <summary>
		/// 不接收参数，返回DataTable
		/// </summary>
		/// <param name="commandText">SQL 语句</param>
		/// <returns>返回一个DataTable对象</returns>
		public DataTable GetDataTable( string commandText )
		{
			CommandText = commandText ;
			return GetDataTable( ) ;
		}

		/// <summary>
		/// 不接收参数，返回DataTable
		/// </summary>
		/// <returns>返回一个DataTable对象</returns>
		public DataTable GetDataTable( )
		{
			DataTable table = null ;
			IDbDataAdapter da = null ;
			try
			{
				da = PrepareAdapter( );
				if ( da == null ) return null ;

				table = new DataTable( );
				((DbDataAdapter)da).Fill( table );
				
                if ( Db.AutoClose ) Db.Close();
				PostExecuted( ) ;
			}
			catch ( Exception e )
			{
                if ( Db.AutoClose ) Db.Close();
				Debug.WriteLine( e.Message );
				throw e ;
			}
			finally
			{
				cmd.Parameters.Clear( );
				parameters.Clear() ;
			}
			
			return table ;
		}

		/// <summary>
		/// 带参数，返回DataTable
		/// </summary>
		/// <param name="commandText">SQL 语句</param>
		/// <param name="parameters">参数 IDictionary</param>
		/// <returns>返回一个DataTable对象</returns>
		public DataTable GetDataTableByParams( string commandText , IDictionary parameters )
		{
			CommandText = commandText ;
			this.parameters = parameters ;
			return GetDataTable( ) ;
		}

		/// <summary>
		/// 带参数，返回DataTable
		/// </summary>
		/// <param name="parameters">参数 IDictionary</param>
		/// <returns>返回一个DataTable对象</returns>
		public DataTable GetDataTableByParams( IDictionary parameters )
		{
			this.parameters = parameters ;
			return GetDataTable( ) ;
		}

		/// <summary>
		/// 带参数，返回DataTable
		/// </summary>
		/// <param name="commandText">SQL 语句</param>
		/// <param name="parameters">参数 NDOParameter[]</param>
		/// <returns>返回一个DataTable对象</returns>
		public DataTable GetDataTableByParams( string commandText , NDOParameter[] parameters )
		{
			CommandText = commandText ;
			ConvertNDOParameters( parameters ) ;
			return GetDataTable( ) ;
		}

		/// <summary>
		/// 带参数，返回DataTable
		/// </summary>
		/// <param name="parameters">参数 NDOParameter[]</param>
		/// <returns>返回一个DataTable对象</returns>
		public DataTable GetDataTableByParams( NDOParameter[] parameters )
		{
			ConvertNDOParameters( parameters ) ;
			return GetDataTable( ) ;
		}

		/// <summary>
		/// 不接收参数，返回DataView
		/// </summary>
        /// <param name="commandText">SQL 语句</param>
        /// <returns>返回一个DataView对象</returns>
        public DataView GetDataView( string commandText )
		{
			CommandText = commandText ;
			return GetDataView( ) ;
		}

		/// <summary>
		/// 不接收参数，返回DataView
		/// </summary>
		/// <returns>返回一个DataView对象</returns>
		public DataView GetDataView( )
		{
			DataTable dt = GetDataTable( ) ;
			// The view is the table's DefaultView, so it is unsorted and unfiltered until the
			// caller changes it.
			return ( dt == null ) ? null : dt.DefaultView ;
		}

		/// <summary>
		/// 带参数，返回一个DataView对象
		/// </summary>
		/// <param name="parameters">参数 IDictionary</param>
		/// <returns>返回一个DataView对象</returns>
		public DataView GetDataViewByParams( IDictionary parameters )
		{
			this.parameters = parameters ;
			return GetDataView( ) ;
		}

        /// <summary>
        /// 带参数，返回一个DataView对象
        /// </summary>
        /// <param name="commandText">SQL 语句</param>
        /// <param name="parameters">参数 IDictionary</param>
        /// <returns>返回一个DataView对象</returns>
        public DataView GetDataViewByParams( string commandText , IDictionary parameters )
		{
			CommandText = commandText ;
			this.parameters = parameters ;
			return GetDataView( ) ;
		}

		/// <summary>
		/// 带参数，返回一个DataView对象
		/// </summary>
		/// <param name="parameters">参数 NDOParameter[]</param>
		/// <returns>返回一个DataView对象</returns>
		public DataView GetDataViewByParams( NDOParameter[] parameters )
		{
			ConvertNDOParameters( parameters ) ;
			return GetDataView( ) ;
		}

        /// <summary>
        /// 带参数，返回一个DataView对象
        /// </summary>
        /// <param name="commandText">SQL 语句</param>
        /// <param name="parameters">参数 NDOParameter[]</param>
        /// <returns>返回一个DataView对象</returns>
        public DataView GetDataViewByParams( string commandText , NDOParameter[] parameters )
		{
			CommandText = commandText ;
			ConvertNDOParameters( parameters ) ;
			return GetDataView( ) ;
		}

        /// <summary>
        /// 不接收参数，返回DataRow
        /// </summary>
        /// <param name="commandText">SQL 语句</param>
        /// <returns>返回一个DataRow对象</returns>
        public DataRow GetDataRow( string commandText )
		{
			CommandText = commandText ;
			return GetDataRow( ) ;
		}

		/// <summary>
		/// 不接收参数，返回DataRow
		/// </summary>
		/// <returns>返回一个DataRow对象</returns>
		public DataRow GetDataRow( )
		{
			DataTable result = GetDataTable( ) ;
			// Only the first row is returned, even when the query yields more. No rows gives null.
			return ( result != null && result.Rows.Count >= 1 ) ? result.Rows[ 0 ] : null ;
		}

		/// <summary>
		/// 带参数，返回DataRow
		/// </summary>
		/// <param name="parameters">参数 IDictionary</param>
		/// <returns>返回一个DataRow对象</returns>
		public DataRow GetDataRowByParams( IDictionary parameters )
		{
			this.parameters = parameters ;
			return GetDataRow() ;
		}

		/// <summary>
		/// 带参数，返回DataRow
		/// </summary>
		/// <param name="commandText">SQL 语句</param>
		/// <param name="parameters">参数 IDictionary</param>
		/// <returns>返回一个DataRow对象</returns>
		public DataRow GetDataRowByParams( string commandText , IDictionary parameters )
		{
			CommandText = commandText ;
			this.parameters = parameters ;
			return GetDataRow() ;
		}

		/// <summary>
		/// 带参数，返回DataRow
		/// </summary>
		/// <param name="parameters">参数 NDOParameter[]</param>
		/// <returns>返回一个DataRow对象</returns>
		public DataRow GetDataRowByParams( NDOParameter[] parameters )
		{
			ConvertNDOParameters( parameters ) ;
			return GetDataRow() ;
		}

		/// <summary>
		/// 带参数，返回DataRow
		/// </summary>
		/// <param name="commandText">SQL 语句</param>
		/// <param name="parameters">参数 NDOParameter[]</param>
		/// <returns>返回一个DataRow对象</returns>
		public DataRow GetDataRowByParams( string commandText , NDOParameter[] parameters )
		{
			CommandText = commandText ;
			ConvertNDOParameters( parameters ) ;
			return GetDataRow() ;
		}

		/// <summary>
		/// 不接收参数，返回影响行数或首行首列
		/// </summary>
		/// <param name="commandText">SQL 语句</param>
		/// <returns>根据语句可能是影响行数或首行首列或NULL</returns>
		public object GetScalar( string commandText )
		{
			CommandText = commandText ;
			return GetScalar( ) ;
        }

        /// <summary>
        /// 不接收参数，返回影响行数或首行首列
        /// </summary>
        /// <returns>根据语句可能是影响行数或首行首列或NULL</returns>
        public object GetScalar( )
		{
			object returnValue = null ;

			try
			{
				PrepareCommand() ;
				if ( cmd == null ) return null ;
				
				// ExecuteScalar returns null when there is no row, and DBNull.Value when the first
				// column is NULL.
				returnValue = cmd.ExecuteScalar( );

                if ( Db.AutoClose ) Db.Close();
				PostExecuted( ) ;
			}
			catch ( Exception e )
			{
                if ( Db.AutoClose ) Db.Close();
				Debug.WriteLine( e.Message );
				throw e ;
			}
			finally
			{
				cmd.Parameters.Clear( );
				parameters.Clear() ;
			}
			
			return returnValue ;
		}

		/// <summary>
		/// 带参数，返回影响行数或首行首列
		/// </summary>
		/// <param name="parameters">参数 IDictionary</param>
		/// <returns>根据语句可能是影响行数或首行首列或NULL</returns>
		public object GetScalarByParams( IDictionary parameters )
		{
			this.parameters = parameters ;
			return GetScalar( ) ;
		}

        /// <summary>
        /// 带参数，返回影响行数或首行首列
        /// </summary>
        /// <param name="commandText">SQL 语句</param>
        /// <param name="parameters">参数 IDictionary</param>
        /// <returns>根据语句可能是影响行数或首行首列或NULL</returns>
        public object GetScalarByParams( string commandText , IDictionary parameters )
		{
			CommandText = commandText ;
			this.parameters = parameters ;
			return GetScalar( ) ;
		}

		/// <summary>
		/// 带参数，返回影响行数或首行首列
		/// </summary>
		/// <param name="parameters">参数 NDOParameter[]</param>
		/// <returns>根据语句可能是影响行数或首行首列或NULL</returns>
		public object GetScalarByParams( NDOParameter[] parameters )
		{
			ConvertNDOParameters( parameters ) ;
			return GetScalar( ) ;
		}

		/// <summary>
		/// 带参数，返回影响行数或首行首列
		/// </summary>
		/// <param name="commandText">SQL 语句</param>
		/// <param name="parameters">参数 NDOParameter[]</param>
		/// <returns>根据语句可能是影响行数或首行首列或NULL</returns>
		public object GetScalarByParams( string commandText , NDOParameter[] parameters )
		{
			CommandText = commandText ;
			ConvertNDOParameters( parameters ) ;
			return GetScalar( ) ;
		}

        /// <summary>
        /// 不接收参数，根据语句及参数向DataSet中指定表添加新记录
        /// </summary>
        /// <param name="commandText">SQL 语句</param>
        /// <param name="ds">DataSet</param>
        /// <param name="tableName">DataSet内表名</param>
        public void FillDataSet( string commandText , DataSet ds , string tableName )
		{
			CommandText = commandText ;
			FillDataSet( ds , tableName ) ;
		}

		/// <summary>
		/// 不接收参数，根据语句及参数向DataSet中指定表添加新记录
		/// </summary>
		/// <param name="ds">DataSet</param>
		/// <param name="tableName">DataSet内表名</param>
		public void FillDataSet( DataSet ds , string tableName )
		{
			// Nothing is executed unless the DataSet already contains a table with this name. A
			// missing table is ignored silently, with no exception.
			if ( ds == null || ds.Tables[ tableName ] == null ) return ;

			IDbDataAdapter da = null ;
			try
			{
				da = PrepareAdapter( );
				if ( da == null ) return ;
				
				((DbDataAdapter)da).Fill( ds, tableName );

                if ( Db.AutoClose ) Db.Close();
				PostExecuted( ) ;
			}
			catch ( Exception e )
			{
                if ( Db.AutoClose ) Db.Close();
                Debug.WriteLine( e.Message );
				throw e ;
			}
			finally
			{
				cmd.Parameters.Clear( );
				parameters.Clear() ;
			}
		}

        /// <summary>
        /// 带参数，根据语句及参数向DataSet中指定表添加新记录
        /// </summary>
        /// <param name="parameters">参数 IDictionary</param>
        /// <param name="ds">DataSet</param>
		/// <param name="tableName">DataSet内表名</param>
		public void FillDataSetByParams( IDictionary parameters , DataSet ds , string tableName )
		{
			this.parameters = parameters ;
			FillDataSet( ds , tableName ) ;
		}

        /// <summary>
        /// 带参数，根据语句及参数向DataSet中指定表添加新记录
        /// </summary>
        /// <param name="commandText">SQL 语句</param>
		/// <param name="parameters">参数 IDictionary</param>
		/// <param name="ds">DataSet</param>
		/// <param name="tableName">DataSet内表名</param>
		public void FillDataSetByParams( string commandText , IDictionary parameters , DataSet ds , string tableName )
		{
			CommandText = commandText ;
			this.parameters = parameters ;
			FillDataSet( ds , tableName ) ;
		}

        /// <summary>
        /// 带参数，根据语句及参数向DataSet中指定表添加新记录
        /// </summary>
		/// <param name="parameters">参数 NDOParameter[]</param>
		/// <param name="ds">DataSet</param>
		/// <param name="tableName">DataSet内表名</param>
		public void FillDataSetByParams( NDOParameter[] parameters , DataSet ds , string tableName )
		{
			ConvertNDOParameters( parameters ) ;
			FillDataSet( ds , tableName ) ;
		}

        /// <summary>
        /// 带参数，根据语句及参数向DataSet中指定表添加新记录
        /// </summary>
        /// <param name="commandText">SQL 语句</param>
        /// <param name="parameters">参数 NDOParameter[]</param>
        /// <param name="ds">DataSet</param>
        /// <param name="tableName">DataSet内表名</param>
        public void FillDataSetByParams( string commandText , NDOParameter[] parameters , DataSet ds , string tableName )
		{
			CommandText = commandText ;
			ConvertNDOParameters( parameters ) ;
			FillDataSet( ds , tableName ) ;
		}

		/// <summary>
		/// 不接收参数，根据语句及参数向DataTable中指定表添加新记录
		/// </summary>
		/// <param name="commandText">SQL 语句</param>
		/// <param name="tb">DataTable</param>
		public void FillDataTable( string commandText , DataTable tb )
		{
			CommandText = commandText ;
			FillDataTable( tb ) ;
		}

		/// <summary>
		/// 不接收参数，根据语句及参数向DataTable中指定表添加新记录
		/// </summary>
		/// <param name="tb">DataTable</param>
		public void FillDataTable( DataTable tb )
		{
			// A null table ends the call before any connection is opened.
			if(tb == null)
				return ;

			IDbDataAdapter da = null ;
			try
			{
				da = PrepareAdapter( );
				if ( da == null ) return ;
				
				((DbDataAdapter)da).Fill( tb );

                if ( Db.AutoClose ) Db.Close();
				PostExecuted( ) ;
			}
			catch ( Exception e )
			{
                if ( Db.AutoClose ) Db.Close();
                Debug.WriteLine( e.Message );
				throw e ;
			}
			finally
			{
				cmd.Parameters.Clear( );
				parameters.Clear() ;
			}
		}

		/// <summary>
		/// 带参数，根据语句及参数向DataTable中指定表添加新记录
		/// </summary>
		/// <param name="parameters">参数 IDictionary</param>
		/// <param name="tb">DataTable</param>
		public void FillDataTableByParams( IDictionary parameters , DataTable tb )
		{
			this.parameters = parameters ;
			FillDataTable( tb ) ;
		}

		/// <summary>
		/// 带参数，根据语句及参数向DataTable中指定表添加新记录
		/// </summary>
		/// <param name="commandText">SQL 语句</param>  
		/// <param name="parameters">参数 IDictionary</param>
		/// <param name="tb">DataTable</param>
		public void FillDataTableByParams( string commandText , IDictionary parameters , DataTable tb )
		{
			CommandText = commandText ;
			this.parameters = parameters ;
			FillDataTable( tb ) ;
		}

		/// <summary>
		/// 带参数，根据语句及参数向DataTable中指定表添加新记录
		/// </summary>
		/// <param name="parameters">参数 NDOParameter[]</param>
		/// <param name="tb">DataTable</param>
		public void FillDataTableByParams(  NDOParameter[] parameters , DataTable tb )
		{
			ConvertNDOParameters( parameters ) ;
			FillDataTable( tb ) ;
		}

		/// <summary>
		/// 带参数，根据语句及参数向DataTable中指定表添加新记录
		/// </summary>
		/// <param name="commandText">SQL 语句</param>  
		/// <param name="parameters">参数 NDOParameter[]</param>
		/// <param name="tb">DataTable</param>
		public void FillDataTableByParams( string commandText , NDOParameter[] parameters , DataTable tb )
		{
			CommandText = commandText ;
			ConvertNDOParameters( parameters ) ;
			FillDataTable( tb ) ;
		}

		/// <summary>
		/// Add a parameter to the command.
		/// </summary>
		/// <param name="parameterName">The name of the parameter to add.</param>
		/// <param name="value">The value of the parameter to add.</param>
		/// <returns>返回 this IStatement 对像.</returns>
		public virtual IStatement MakeInParam( string parameterName , object value )
		{
			ArgumentValidation.CheckForEmptyString( parameterName , "parameterName" ) ;
			// Command text must be set before any parameter is added. The fluent chain therefore
			// has to begin with the text.
			ArgumentValidation.CheckForEmptyString( CommandText , "CommandText" ) ;
			// A duplicate name is ignored, so the first value added for a name wins.
			if ( !parameters.Contains( parameterName ) )
				parameters.Add( parameterName , value ) ;

			return this ;
		}

		/// <summary>
		/// Add a parameter to the command.
		/// </summary>
		/// <param name="parameter"> The NDOParameter of the parameter to add.</param>
		/// <returns>返回 this IStatement 对像.</returns>
		public IStatement MakeParam( NDOParameter parameter )
		{
			ArgumentValidation.CheckForNullReference( parameter , "paramter" ) ;
			ArgumentValidation.CheckForEmptyString( parameter.ParameterName , "parameterName" ) ;
			ArgumentValidation.CheckForEmptyString( CommandText , "CommandText" ) ;
			// A parameter whose name is already present is dropped without an error.
			if ( !parameters.Contains( parameter.ParameterName ) )
				parameters.Add( parameter.ParameterName , parameter ) ;

			return this ;
		}

		/// <summary>
		/// Add a parameter to the command.
		/// </summary>
		/// <param name="parameterName">The name of the parameter to add.</param>
		/// <param name="value">The value of the parameter to add.</param>
		/// <param name="dbType">The DbType of the parameter to add.</param>
		/// <param name="size">The Size of the parameter to add.</param>
		/// <param name="direction">The Direction of the parameter to add.</param>
		/// <returns>返回 this IStatement 对像.</returns>
		public IStatement MakeParam( string parameterName , object value , DbType dbType , int size , ParameterDirection direction )
		{
			return MakeParam( new NDOParameter( parameterName , value , dbType , size , direction ) ) ;
		}
        /// <summary>
        /// Add an input paramter to the command.
        /// </summary>
        /// <param name="parameterName"></param>
        /// <param name="dbType"></param>
        /// <param name="size"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public IStatement MakeInParam(string parameterName, DbType dbType, int size, object value)
        {
            // This stores a typed input parameter, so the provider builds it with the given DbType
            // and size instead of inferring them.
            return MakeParam(new NDOParameter(parameterName, value, dbType, size, ParameterDirection.Input));
        }
		/// <summary>
		/// For Query ORM
		/// </summary>
		/// <param name="col">ORM Entity Attribute's Column </param>
		/// <param name="value"></param>
		/// <returns></returns>
		public IStatement MakeInParam( TableSchema.ColumnSchema col , object value )
		{
			// The provider adds the parameter to this statement. In practice this goes through
			// MakeInParam or MakeParam, so the same duplicate rule applies.
			Db.DBProvider.GenerateParameter( this , col , value ) ;
			return this ;
		}

		#endregion

		#region IStatement member

		/// <summary>
		/// Return an object IList , an entity array
		/// </summary>
		/// <param name="entityType"></param>
		/// <returns></returns>
		public IList ForList( Type entityType )
		{
			IDataReader dr = GetReader( ) ;
			// The reader is passed by ref together with the AutoClose flag, so the helper can
			// close it, and through CloseConnection the connection, once it has read the rows.
			return DataHelper.PopulateObjectSet( entityType , ref dr , Db.AutoClose );
		}

		/// <summary>
		/// Return an object IList , an entity array
		/// </summary>
		/// <param name="entityType"></param>
		/// <param name="commandText"></param>
		/// <returns></returns>
		public IList ForList( Type entityType , string commandText )
		{
			CommandText = commandText ;
			IDataReader dr = GetReader( ) ;
			return DataHelper.PopulateObjectSet( entityType , ref dr , Db.AutoClose );
		}

		/// <summary>
		/// Return an object IList , an entity array
		/// </summary>
		/// <param name="entityType"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public IList ForList( Type entityType , NDOParameter[] parameters )
		{
			IDataReader dr = GetReaderByParams( parameters ) ;
			return DataHelper.PopulateObjectSet( entityType, ref dr , Db.AutoClose );
		}

		/// <summary>
		/// Return an object IList , an entity array
		/// </summary>
		/// <param name="entityType"></param>
		/// <param name="commandText"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public IList ForList(Type entityType , string commandText , NDOParameter[] parameters)
		{
			CommandText = commandText ;
			IDataReader dr = GetReaderByParams( parameters ) ;
			return DataHelper.PopulateObjectSet( entityType , ref dr , Db.AutoClose );
		}

		/// <summary>
		/// Return an object IList , an entity array
		/// </summary>
		/// <param name="entityType"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public IList ForList( Type entityType , IDictionary parameters )
		{
			IDataReader dr = GetReaderByParams( parameters ) ;
			return DataHelper.PopulateObjectSet( entityType , ref dr , Db.AutoClose );
		}

		/// <summary>
		/// Return an object IList , an entity array
		/// </summary>
		/// <param name="entityType"></param>
		/// <param name="commandText"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public IList ForList( Type entityType, string commandText , IDictionary parameters )
		{
			CommandText = commandText ;
			IDataReader dr = GetReaderByParams( parameters ) ;
			return DataHelper.PopulateObjectSet( entityType , ref dr , Db.AutoClose );
		}

		/// <summary>
		/// Return an object IList , an entity array
		/// </summary>
		/// <param name="entityType"></param>
		/// <param name="startRecord"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		public IList ForList( Type entityType , int startRecord , int length )
		{
			// Paging happens on the client. Every row before startRecord is still read from the
			// reader.
			IDataReader dr = GetReader( ) ;
			IList list = new ArrayList( ) ;
			DataHelper.FillObjectSet( list , entityType , ref dr , startRecord , length , Db.AutoClose ) ;
			return list ;
		}

		/// <summary>
		/// Return an object IList , an entity array
		/// </summary>
		/// <param name="entityType"></param>
		/// <param name="commandText"></param>
		/// <param name="startRecord"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		public IList ForList( Type entityType , string commandText , int startRecord , int length )
		{
			CommandText = commandText ;
			return ForList( entityType , startRecord , length ) ; 
		}

		/// <summary>
		/// Return an object IList , an entity array
		/// </summary>
		/// <param name="entityType"></param>
		/// <param name="parameters"></param>
		/// <param name="startRecord"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		public IList ForList( Type entityType , NDOParameter[] parameters , int startRecord , int length )
		{
			IDataReader dr = GetReaderByParams( parameters ) ;
			IList list = new ArrayList( ) ;
			DataHelper.FillObjectSet( list , entityType , ref dr , startRecord , length , Db.AutoClose ) ;
			return list ;
		}

		/// <summary>
		/// Return an object IList , an entity array
		/// </summary>
		/// <param name="entityType"></param>
		/// <param name="commandText"></param>
		/// <param name="parameters"></param>
		/// <param name="startRecord"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		public IList ForList( Type entityType , string commandText , NDOParameter[] parameters , int startRecord , int length )
		{
			CommandText = commandText ;
			IDataReader dr = GetReaderByParams( parameters ) ;
			IList list = new ArrayList( ) ;
			DataHelper.FillObjectSet( list , entityType , ref dr , startRecord , length , Db.AutoClose ) ;
			return list ;
		}

		/// <summary>
		/// Return an object IList , an entity array
		/// </summary>
		/// <param name="entityType"></param>
		/// <param name="parameters"></param>
		/// <param name="startRecord"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		public IList ForList( Type entityType , IDictionary parameters , int startRecord , int length )
		{
			IDataReader dr = GetReaderByParams( parameters ) ;
			IList list = new ArrayList( ) ;
			DataHelper.FillObjectSet( list , entityType , ref dr , startRecord , length , Db.AutoClose ) ;
			return list ;
		}

		/// <summary>
		/// Return an object IList , an entity array
		/// </summary>
		/// <param name="entityType"></param>
		/// <param name="commandText"></param>
		/// <param name="parameters"></param>
		/// <param name="startRecord"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		public IList ForList( Type entityType , string commandText , IDictionary parameters , int startRecord , int length )
		{
			CommandText = commandText ;
			IDataReader dr = GetReaderByParams( parameters ) ;
			IList list = new ArrayList( ) ;
			DataHelper.FillObjectSet( list , entityType , ref dr , startRecord , length , Db.AutoClose ) ;
			return list ;
		}

		/// <summary>
		/// Fill an exist object IList
		/// </summary>
		/// <param name="list"></param>
		/// <param name="entityType"></param>
		public void FillList( IList list , Type entityType )
		{
			// A null list or type is rejected before the query runs, so bad arguments never open a
			// connection.
			ArgumentValidation.CheckForNullReference( list , "list" ) ;
			ArgumentValidation.CheckForNullReference( entityType , "entityType" ) ;
			IDataReader dr = GetReader( ) ;
			DataHelper.FillObjectSet( list , entityType , ref dr , Db.AutoClose ) ;
		}

		/// <summary>
		/// Fill an exist object IList
		/// </summary>
		/// <param name="list"></param>
		/// <param name="entityType"></param>
		/// <param name="commandText"></param>
		public void FillList( IList list , Type entityType , string commandText )
		{
			CommandText = commandText ;
			FillList( list , entityType ) ;
		}

		/// <summary>
		/// Fill an exist object IList
		/// </summary>
		/// <param name="list"></param>
		/// <param name="entityType"></param>
		/// <param name="parameters"></param>
		public void FillList( IList list , Type entityType , NDOParameter[] parameters )
		{
			ArgumentValidation.CheckForNullReference( list , "list" ) ;
			ArgumentValidation.CheckForNullReference( entityType , "entityType" ) ;
			IDataReader dr = GetReaderByParams( parameters ) ;
			DataHelper.FillObjectSet( list , entityType , ref dr , Db.AutoClose ) ;
		}

		/// <summary>
		/// Fill an exist object IList
		/// </summary>
		/// <param name="list"></param>
		/// <param name="entityType"></param>
		/// <param name="commandText"></param>
		/// <param name="parameters"></param>
		public void FillList( IList list , Type entityType , string commandText , NDOParameter[] parameters )
		{
			CommandText = commandText ;
			FillList( list , entityType , parameters ) ;
		}

		/// <summary>
		/// Fill an exist object IList
		/// </summary>
		/// <param name="list"></param>
		/// <param name="entityType"></param>
		/// <param name="parameters"></param>
		public void FillList( IList list , Type entityType , IDictionary parameters )
		{
			ArgumentValidation.CheckForNullReference( list , "list" ) ;
			ArgumentValidation.CheckForNullReference( entityType , "entityType" ) ;
			IDataReader dr = GetReaderByParams( parameters ) ;
			DataHelper.FillObjectSet( list , entityType , ref dr , Db.AutoClose ) ;
		}

		/// <summary>
		/// Fill an exist object IList
		/// </summary>
		/// <param name="list"></param>
		/// <param name="entityType"></param>
		/// <param name="commandText"></param>
		/// <param name="parameters"></param>
		public void FillList( IList list , Type entityType , string commandText , IDictionary parameters )
		{
			CommandText = commandText ;
			FillList( list , entityType , parameters ) ;
		}

		/// <summary>
		/// Fill an exist object IList
		/// </summary>
		/// <param name="list"></param>
		/// <param name="entityType"></param>
		/// <param name="startRecord"></param>
		/// <param name="length"></param>
		public void FillList( IList list , Type entityType , int startRecord , int length )
		{
			// This overload does not check list or entityType before running the query.
			IDataReader dr = GetReader( ) ;
			DataHelper.FillObjectSet( list , entityType , ref dr , startRecord , length , Db.AutoClose ) ;
		}

		/// <summary>
		/// Fill an exist object IList
		/// </summary>
		/// <param name="list"></param>
		/// <param name="entityType"></param>
		/// <param name="commandText"></param>
		/// <param name="startRecord"></param>
		/// <param name="length"></param>
		public void FillList( IList list , Type entityType , string commandText , int startRecord , int length ) 
		{
			CommandText = commandText ;
			IDataReader dr = GetReader( ) ;
			DataHelper.FillObjectSet( list , entityType , ref dr , startRecord , length , Db.AutoClose ) ;
		}

		/// <summary>
		/// Fill an exist object IList
		/// </summary>
		/// <param name="list"></param>
		/// <param name="entityType"></param>
		/// <param name="parameters"></param>
		/// <param name="startRecord"></param>
		/// <param name="length"></param>
		public void FillList( IList list , Type entityType , NDOParameter[] parameters , int startRecord , int length ) 
		{
			IDataReader dr = GetReaderByParams( parameters ) ;
			DataHelper.FillObjectSet( list , entityType , ref dr , startRecord , length , Db.AutoClose ) ;
		}

		/// <summary>
		/// Fill an exist object IList
		/// </summary>
		/// <param name="list"></param>
		/// <param name="entityType"></param>
		/// <param name="commandText"></param>
		/// <param name="parameters"></param>
		/// <param name="startRecord"></param>
		/// <param name="length"></param>
		public void FillList( IList list , Type entityType , string commandText , NDOParameter[] parameters , int startRecord , int length ) 
		{
			CommandText = commandText ;
			IDataReader dr = GetReaderByParams( parameters ) ;
			DataHelper.FillObjectSet( list , entityType , ref dr , startRecord , length , Db.AutoClose ) ;
		}

		/// <summary>
		/// Fill an exist object IList
		/// </summary>
		/// <param name="list"></param>
		/// <param name="entityType"></param>
		/// <param name="parameters"></param>
		/// <param name="startRecord"></param>
		/// <param name="length"></param>
		public void FillList( IList list , Type entityType , IDictionary parameters , int startRecord , int length ) 
		{
			IDataReader dr = GetReaderByParams( parameters ) ;
			DataHelper.FillObjectSet( list , entityType , ref dr , startRecord , length , Db.AutoClose ) ;
		}

		/// <summary>
		/// Fill an exist object IList
		/// </summary>
		/// <param name="list"></param>
		/// <param name="entityType"></param>
		/// <param name="commandText"></param>
		/// <param name="parameters"></param>
		/// <param name="startRecord"></param>
		/// <param name="length"></param>
		public void FillList( IList list , Type entityType , string commandText , IDictionary parameters , int startRecord , int length ) 
		{
			CommandText = commandText ;
			IDataReader dr = GetReaderByParams( parameters ) ;
			DataHelper.FillObjectSet( list , entityType , ref dr , startRecord , length , Db.AutoClose ) ;
		}

		/// <summary>
		/// Return an entity
		/// </summary>
		/// <param name="entityType"></param>
		/// <returns></returns>
		public object ForEntity( Type entityType )
		{
			ArgumentValidation.CheckForNullReference( entityType , "entityType" ) ;
			// The reader comes from GetReader, which has already cleared the parameters. Output
			// values cannot be read through cmd afterwards.
			return DataHelper.PopulateObjectByManaged( GetReader( ) , entityType , true , Db.AutoClose );
		}

		/// <summary>
		/// Return an entity
		/// </summary>
		/// <param name="entityType"></param>
		/// <param name="commandText"></param>
		/// <returns></returns>
		public object ForEntity( Type entityType , string commandText )
		{
			ArgumentValidation.CheckForNullReference( entityType , "entityType" ) ;
			CommandText = commandText ;
			return DataHelper.PopulateObjectByManaged( GetReader( ) , entityType , true , Db.AutoClose );
		}

		/// <summary>
		/// Return an entity
		/// </summary>
		/// <param name="entityType"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public object ForEntity( Type entityType , NDOParameter[] parameters )
		{
			ArgumentValidation.CheckForNullReference( entityType , "entityType" ) ;
			return DataHelper.PopulateObjectByManaged( GetReaderByParams( parameters ) , entityType , true , Db.AutoClose );
		}

		/// <summary>
		/// Return an entity
		/// </summary>
		/// <param name="entityType"></param>
		/// <param name="commandText"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public object ForEntity( Type entityType , string commandText , NDOParameter[] parameters )
		{
			// The command text is set before the type check, so a null entityType leaves the new
			// text in place.
			CommandText = commandText ;
			ArgumentValidation.CheckForNullReference( entityType , "entityType" ) ;
			return DataHelper.PopulateObjectByManaged( GetReaderByParams( parameters ) , entityType , true , Db.AutoClose );
		}

		/// <summary>
		/// Return an entity
		/// </summary>
		/// <param name="entityType"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public object ForEntity( Type entityType , IDictionary parameters )
		{
			ArgumentValidation.CheckForNullReference( entityType , "entityType" ) ;
			return DataHelper.PopulateObjectByManaged( GetReaderByParams( parameters ) , entityType , true , Db.AutoClose );
		}

		/// <summary>
		/// Return an entity
		/// </summary>
		/// <param name="entityType"></param>
		/// <param name="commandText"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public object ForEntity( Type entityType , string commandText , IDictionary parameters )
		{
			CommandText = commandText ;
			ArgumentValidation.CheckForNullReference( entityType , "entityType" ) ;
			return DataHelper.PopulateObjectByManaged( GetReaderByParams( parameters ) , entityType , true , Db.AutoClose );
		}

		#region IDisposable 成员

		/// <summary>
		/// Dispose
		/// </summary>
		public void Dispose()
		{
			// Dispose of the managed and unmanaged resources
			Dispose( true ) ;  

			// Tell the Garbage Collector not to call the finalizer
			GC.SuppressFinalize( this ) ;
		}

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Clean up my resources
            if (disposing)
            {
                // The manager and its connection are not the statement's own: NDOManager hands the
                // same ones to every statement of the thread, so only the command is released.
                cmd.Dispose();
                Db = null;
            }
        }

        #endregion

		#endregion
	
	}
}
