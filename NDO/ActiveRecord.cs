using System;
using System.Data;
using System.Xml;
using System.Data.SqlClient; 
using System.Reflection;
using System.Collections;
using System.Diagnostics;
using System.Text;
using NDO.Common.Log;
using NDO.Provider;
namespace NDO
{
	public class ActiveRecord 
	{
		private static ILog log = LogManager.GetLogger(typeof(ActiveRecord));

		internal IDictionary dirtyColumnSettings = new Hashtable();
		internal INDOManager Db = null;
		internal DBProvider provider = null;
		protected Query query = null;
		private string tableName;
		private bool IsLoaded = false;
		private bool isNew = true;
		private bool isDirty = false;
		private TableSchema table ;
		private ColumnSettingCollection settings = null;

		#region Constructors

		public ActiveRecord()
		{
			this.Init(this.GetType().Name);		
		}

		public ActiveRecord(INDOManager db)
		{
			this.Init(this.GetType().Name,db);
		}

		public ActiveRecord(string tableName)
		{
			this.Init(tableName);
		}

		public ActiveRecord(string tableName, INDOManager db)
		{
			this.Init(tableName,db);
		}

		public ActiveRecord(string tableName,string connectionString)
		{
			this.Init(tableName, NDOManager.GetInstance(connectionString));
		}

		#endregion
		protected void Init(string tableName)
		{
			this.Init(tableName,NDOManager.Instance);			
		}
		protected void Init(string tableName,INDOManager db)
		{
			// Order matters: the provider must be set before TableName, whose setter reads the
			// schema through it, and SetDefaults needs that schema before the query is built.
			this.Db = (db==null?NDOManager.Instance:db);
			this.provider = Db.DBProvider;
			this.TableName = tableName;
			this.SetDefaults();
			this.query = new ARQuery(this);
			// A fresh record counts as new, so the first Save inserts.
			MarkNew();
		}
		
		/// <summary>
		/// Pushes default parameters into the Syste
		/// </summary>
		protected void SetDefaults()
		{
		
			// Each column gets a type-based default, which leaves no column of the schema unset.
			for (int Idx = 0; Idx < this.table.Columns.Count; Idx++)
			{
				//Set our default value, and update our internal hashtable of columns that have been modified
				this.SetValue(this.table.Columns[Idx].Name, this.GetDefaultValue(this.table.Columns[Idx]));

			}

			//Immediately remove everything from the ModifiedParameters table
			this.isDirty = false;
			// SetValue marks every default as dirty, so the dirty state is reset here and defaults
			// alone never count as a change.
			this.dirtyColumnSettings.Clear();
		}

		public Condition NewCondition(string columnName)
		{
			Condition condition = new Condition(tableName,columnName);
			condition.Query = query;
			return condition;
		}

		public Query Query
		{
			get
			{
				return query;
			}
		}



		public string Inspect()
		{
			return(Inspect(true));
		}

		/// <summary>
		/// Basic inspection that lists out every column, and its contents, in either
		/// HTML or a format more useful for output to a text based interface.
		/// </summary>
		/// <param name="useHtml">Are you going to use this info in an HTML, or textual based app?</param>
		/// <returns></returns>
		public string Inspect(bool useHtml)
		{
			StringBuilder output = new StringBuilder();
			string info = "";
			if(useHtml)
			{
				output.Append("<table><tr><td colspan=2><h3>"+this.Table.Name+" Inspection</h3></td></tr>");
				for (int Idx = 0; Idx < this.table.Columns.Count; Idx++)
				{
					object columnValue = this.GetValue(this.table.Columns[Idx].Name);
					// A column that was never set shows as "NULL".
					string tempValue = (columnValue == null ? "NULL" : columnValue.ToString());
					output.Append("<tr><td><b>" + this.table.Columns[Idx].Name + "</b></td><td>" + tempValue + "</td></tr>");
				}
				output.Append("</table>");	

				info = output.ToString();
			}
			else
			{
				output.Append("#################"+this.Table.Name+" Inspection ####################\r\n");
				for (int Idx = 0; Idx < this.table.Columns.Count; Idx++)
				{
					object columnValue = this.GetValue(this.table.Columns[Idx].Name);
					string tempValue = (columnValue == null ? "NULL" : columnValue.ToString());
					output.Append(this.table.Columns[Idx].Name + ": " + tempValue + "\r\n");
				}
				output.Append("#############################################################################\r\n");
				info = output.ToString();
			}
			return(info);
		}
		/// <summary>
		/// Lists only the columns set since the last load or default reset, with their new values.
		/// </summary>
		public string InspectDirtyColumn(bool useHtml)
		{
			StringBuilder output = new StringBuilder();
			string info = "";
			if(useHtml)
			{
				output.Append("<table><tr><td colspan=2><h3>"+this.Table.Name+" Dirty Columns Inspection</h3></td></tr>");
				foreach (DictionaryEntry de in this.dirtyColumnSettings)				
				{					
					output.Append("<tr><td><b>" + de.Key.ToString() + "</b></td><td>" + de.Value.ToString() + "</td></tr>");
				}
				output.Append("</table>");	

				info = output.ToString();
			}
			else
			{
				output.Append("#################"+this.Table.Name+"  Dirty Columns Inspection ####################\r\n");
				foreach (DictionaryEntry de in this.dirtyColumnSettings)				
				{					
					output.Append(de.Key.ToString() + ": " + de.Value.ToString() + "\r\n");
				}
				output.Append("#############################################################################\r\n");
				info = output.ToString();
			}
			return(info);
		}

		#region Property -isNew ,-isDirty

		public bool IsNew
		{
			get
			{
				return isNew;
			}
		}
		public bool IsDirty
		{
			get
			{
				return isDirty ;
			}
		}

		private void MarkNew() { this.isNew = true; }
		private void MarkDirty() { this.isDirty = true; }
		private void MarkOld() { this.isNew = false; }

		#endregion 

		/// <summary>
		/// Gets and sets the name of the table currently being manipulated.  
		/// Will read the schema, and set the number of columns.
		/// </summary>
		public string TableName
		{
			get { return this.tableName; }
			set 
			{
				// The schema is read again only when the name actually changes.
				if (this.tableName != value)
				{
					this.table = provider.GetTableSchema(value);
					//Save our new value
					this.tableName = value;
				}
			}
		}
		

		/// <summary>
		/// Returns the correct default value data type for a given databaseer.
		/// </summary>
		/// <param name="column">Column that you want a default value for</param>
		/// <returns>Default value for the parameter or columnname that was passed in</returns>
		public object GetDefaultValue( TableSchema.ColumnSchema column)
		{
			// Column types not listed below also fall back to 0.
			object DefaultValue = 0;
			switch (column.DbType) 
			{
				case DbType.Binary:
				case DbType.Byte:
				case DbType.Object:
				case DbType.Xml:
				case DbType.VarNumeric:
				{
					DefaultValue = 0;
					break;
				}
				case DbType.Date:
				case DbType.DateTime:
				{
					// Date columns default to 1900-01-01 rather than a null.
					DefaultValue = new System.DateTime(1900, 1, 1);
					break;
				}
				case DbType.Boolean:
				{
					DefaultValue = false;
					break;
				}
				case DbType.String:
				case DbType.StringFixedLength:
				case DbType.AnsiStringFixedLength:
				case DbType.AnsiString:
				{
					DefaultValue = String.Empty;
					break;
				}
				case DbType.Guid:
				{
					// A new Guid is made on every call, so two calls for the same column give
					// different values.
					DefaultValue = Guid.NewGuid();
					break;
				}
				case DbType.Time:
				{
					DefaultValue = 0;
					break;
				}
				case DbType.UInt16:
				case DbType.UInt32:
				case DbType.UInt64:
				case DbType.SByte:
				case DbType.Int16:
				case DbType.Int32:
				case DbType.Int64:
				case DbType.Single:
				case DbType.Double:
				case DbType.Decimal:
				case DbType.Currency:
				{
					DefaultValue = 0;
					break;
				}
			}
			return(DefaultValue);
		}
		/// <summary>
		/// Returns the current default_value of the column name that was passed in.
		/// </summary>
		/// <param name="columnName">Column Name you would like a default value for</param>
		/// <returns>default value for the passed in columnName</returns>
		public object GetDefaultValue(string columnName)
		{
			return(this.GetDefaultValue(this.table.Columns[columnName]));
		}

		/// <summary>
		/// Table Schema object that we'll be working with
		/// </summary>
		public TableSchema Table
		{
			get { return this.table; }
			set {  this.table = value; }
		}

		/// <summary>
		/// This sets the value of the columnSchema[columnName] according to the oParam.  
		/// This method will convert the oParam values to the correct datatype
		/// and truncate it to its maximum length.
		/// </summary>
		/// <param name="columnName">Column Name</param>
		/// <param name="oValue">Value you wish to set</param>
		public void SetValue(string columnName, object oValue)
		{
			// The value store is created on first use, which is normally the SetValue call from
			// SetDefaults.
			if (this.settings == null) {
				this.settings = new ColumnSettingCollection();
			}

			// A null value is ignored, so SetValue can never turn a column back to null.
			object defaultValue = this.GetDefaultValue(columnName);
			if (oValue != null)
			{
				this.MarkDirty();
				// Save our value into our hashtable
				this.settings[columnName] = oValue;
				// The value is kept twice: in the full store and in the dirty set used for inserts
				// and updates.
				this.dirtyColumnSettings[columnName] = oValue;
			}
		}

		/// <summary>
		/// Gets a value stored in the columnSchema hashtable.
		/// </summary>
		/// <param name="columnName">Column's value you would like to retrieve</param>
		/// <returns>Column's value</returns>
		public object GetValue(string columnName)
		{
			// A column that was never set, or was skipped as DB null on load, reads as null.
			object value = null;
			TableSchema.ColumnSchema column = this.Table.Columns[columnName];
			if (this.settings != null)
			{
				value = this.settings[columnName];
			}
			return (value);
		}
		
		/// <summary>
		/// Sets a value in the columnSchema hashtable that will be pulled out and 
		/// inserted or updated when calling the appropriate method.
		/// </summary>
		/// <param name="columnName">Column's value you would like to set</param>
		public object this[string columnName]
		{
			get
			{
				return GetValue(columnName);
			}
			set
			{
				SetValue(columnName, value);
			}
		}
		/// <summary>
		/// Only the first column of the primary key is used, so a compound key is not fully
		/// covered.
		/// </summary>
		public object ID 
		{
			get { return GetPrimaryKeyValue(); }
			set { SetPrimaryKey(value); }
		}

		private void SetPrimaryKey(object oValue)
		{
			// As in SetValue, a null key value is ignored.
			object defaultValue = this.GetDefaultValue(table.key.Columns[0]);
			if ( oValue != null) {
	
				this.MarkDirty();
				this.settings[table.key.Columns[0].Name] = oValue;
				this.dirtyColumnSettings[table.key.Columns[0].Name] = oValue;
			}
		}
		private object GetPrimaryKeyValue()
		{
			return (this.settings[table.Key.Columns[0].Name]);
		}

		/// <summary>
		/// Loads the first row that matches the criteria set.
		/// </summary>
		public void Load()
		{
			// The record is marked old before reading and marked new again when no row matches, so
			// a later Save inserts.
			this.MarkOld();
			IDataReader dr = null;
			try
			{
				dr = this.GetReader();
				if (dr.Read())
				{
					this.Load(dr);
				}
				else
				{
					this.MarkNew();
				}
			}
			finally 
			{
				// The reader is closed even when loading fails; there is none when getting it failed.
				if (dr != null) dr.Close();
			}
		}

		/// <summary>
		/// Load the record with Primary Key value.
		/// </summary>
		/// <param name="key"></param>
		public void LoadByKey(object key)
		{
			this.MarkOld();
			IDataReader dr = null;
			try
			{
				// The key condition is added to this record's query before the reader is taken.
				query.Where(this.Table.key.Columns[0].Name, key);
				dr = query.GetReader();
				if (dr.Read())
				{
					this.Load(dr);
				}
				else
				{
					this.MarkNew();
				}
			}
			finally 
			{
				if (dr != null) dr.Close();
			}
		}

		/// <summary>
		/// Load an activerecord from an IDataReader
		/// </summary>
		/// <param name="dr"></param>
		public void Load(IDataReader dr)
		{
			//Clear any old settings info
			this.dirtyColumnSettings.Clear();
			// Old values are dropped first, so columns that come back as DB null stay unset and
			// are not left over from an earlier row.
			this.settings.Clear();
			try
			{
				//Loop through all fields that came back, and pump them into our hashtable
				for (int Idx = 0; Idx < dr.FieldCount; Idx++)
				{
					// Fields are matched by the reader's column names, not by the schema, and DB
					// nulls are skipped.
					if (!dr.IsDBNull(Idx)) 
						{
							this.SetValue(dr.GetName(Idx), dr[Idx]);
					}
				}



			}
			catch (Exception ex)
			{
				// A failure while reading fields is written to the debug output and thrown again,
				// so a half-loaded record is not marked as loaded.
				Debug.WriteLine(ex.Message);
				throw;
			}
			//After a load the column settings will be cleared
			this.dirtyColumnSettings.Clear();
			IsLoaded = true;
			this.isDirty = false;
		}

		/// <summary>
		/// Load an activeRecode from a DataTable
		/// </summary>
		/// <param name="tbl"></param>
		public void Load(System.Data.DataTable tbl)
		{
			// Only the first row is used, and an empty table leaves the record as it was.
			if (tbl.Rows.Count > 0)
			{
				//reuse it
				DataRow rs = tbl.Rows[0];
				this.Load(rs);
				IsLoaded = true;
			}
		}
		/// <summary>
		/// Load an activerecord from a datarow
		/// </summary>
		/// <param name="dr"></param>
		public void Load(DataRow dr)
		{
			this.settings.Clear();
			this.dirtyColumnSettings.Clear();
			// Unlike the reader overload, only columns that are in the schema are copied, and null
			// fields are skipped.
			for (int Idx = 0; Idx < this.table.Columns.Count; Idx++)
			{
				TableSchema.ColumnSchema column = this.table.Columns[Idx];
				if(!dr.IsNull(column.Name) )
					this.SetValue(this.table.Columns[Idx].Name,dr[this.table.Columns[Idx].Name]);
			}

			this.dirtyColumnSettings.Clear();
			IsLoaded = true;
			this.isDirty = false;
		}
		/// <summary>
		///  Gets a System.Data.DataTable based on the conditions
		///  set on the query.
		/// </summary>
		/// <returns></returns>
		public System.Data.DataTable GetDataTable()
		{
			return query.GetDataTable();			
		}

		public System.Data.DataTable GetDataTable(int currentPageIndex,int pageSize)
		{
			return query.GetDataTable(currentPageIndex,pageSize);
		}

		/// <summary>
		/// Gets a IDataReader based on the conditions
		///  set on the query.
		/// </summary>
		/// <returns></returns>
		public IDataReader GetReader()
		{
			return query.GetReader();
		}
		/// <summary>
		/// 按分页查找出来的一组对象，并初始化每个对象数据
		/// </summary>
		/// <param name="currentPageIndex"></param>
		/// <param name="pageSize"></param>
		/// <returns></returns>
		public IList Find(int currentPageIndex, int pageSize)
		{
			return PopulateList(query.GetDataTable(currentPageIndex, pageSize));
		}

		/// <summary>
		/// 根据查询条件查找出来的一组对象，并对赋予对应对象相应的数据
		/// Load the reader with a IList
		/// </summary>
		/// <returns></returns>
		public IList Find()
		{
			return PopulateList(GetReader());
		}
		/// <summary>
		///由查询结果集datareader 来组装一个对象集合
		/// </summary>
		/// <param name="dr"></param>
		/// <returns></returns>
		public IList PopulateList(IDataReader dr)
		{
			IList list = new ArrayList();
			try
			{
				ActiveRecord r;
				while (dr.Read())
				{
					// Each row gets its own instance of the runtime type, so that type needs a
					// public parameterless constructor.
					r = Activator.CreateInstance(this.GetType()) as ActiveRecord;
					r.Load(dr);
					list.Add(r);
				}
			}
			finally
			{
				// A row that fails to load ends the call with its error; the reader, and with it
				// the connection, is closed either way.
				dr.Close();
			}

			return (list);	
		}
		/// <summary>
		/// 由查询结果集，来组装一个对象集合
		/// </summary>
		/// <param name="tb"></param>
		/// <returns></returns>
		public IList PopulateList(DataTable tb)
		{
			// A null table gives null rather than an empty list.
			if (tb == null || tb.Rows.Count <0 )
				return null;
			IList list = new ArrayList();
			// A row that fails to load ends the call with its error, not with a shorter list.
			ActiveRecord r;
			foreach(DataRow dr in tb.Rows){
				r = Activator.CreateInstance(this.GetType()) as ActiveRecord;
				r.Load(dr);
				list.Add(r);
			}
			return list; 
		}

		/// <summary>
		/// 如果是新记录则插入记录，返回受影响的行数，否则更新，也返回受影响的行数
		/// </summary>
		/// <returns></returns>
		public int Save()
		{
			// Insert or update is chosen from IsNew, and the record is then marked old so the next
			// Save updates.
			int result = -1;

			if (IsNew)
			{
				result = query.Insert();
			}
			else
			{
				result = query.Update();
			}

			MarkOld();

			return(result);
		}

		/// <summary>
		/// Updates a record.
		/// </summary>
		/// <returns></returns>
		public int Update()
		{
			int result = -1;

			result = query.Update();

			// The dirty flag is not reset here, only the new state.
			MarkOld();

			return(result);
		}

		/// <summary>
		/// Deletes a record
		/// </summary>
		/// <returns></returns>
		public int Delete()
		{
			return(query.Delete());
		}

		/// <summary>
		/// Deletes a record by its key
		/// </summary>
		/// <param name="id">记录的Primary Key</param>
		/// <returns></returns>
		public int Delete(object id)
		{
			// The key condition goes on this record's query, so earlier conditions on it also
			// apply.
			return(query.Where(table.key.Columns[0].Name, id).Delete());
		}


		/// <summary>
		/// Deletes all records returned by the condition 
		/// </summary>
		/// <returns></returns>
		public int DeleteAll()
		{
			return (query.DeleteAll());
		}

		public long Count()
		{
			return query.Count();
		}

		private static void EnsureInitialized(Type type)
		{
			// Guards the static helpers, which create the type by reflection and cast it to
			// ActiveRecord.
			if (!typeof(ActiveRecord).IsAssignableFrom(type)) throw new ActiveRecordException  
				(type.Name + " ,不是ActiveRecord类型!");
		}




		#region Static Method
		/// <summary>
		/// Errors are logged and null is returned. If no row matches, the record comes back with
		/// IsNew still true.
		/// </summary>
		public static object FindById(Type targetType, object id)
		{
			EnsureInitialized(targetType);
			try
			{
				ActiveRecord r = Activator.CreateInstance(targetType) as ActiveRecord;
				r.LoadByKey(id);
				return r;
			}
			catch (Exception ex)
			{
				log.Error(ex.Message, ex);
			}
			return null;
		}
		/// <summary>
		/// Same as FindById, except that errors are logged and then thrown again.
		/// </summary>
		public static object FindById_(Type targetType, object id)
		{
			EnsureInitialized(targetType);
			try
			{
				ActiveRecord r = Activator.CreateInstance(targetType) as ActiveRecord;
				r.LoadByKey(id);
				return r;
			}
			catch (Exception ex)
			{
				log.Error(ex.Message, ex);
				throw;
			}
		}
		public static object FindById(string tableName, object id)
		{
			try
			{
				ActiveRecord r = new ActiveRecord(tableName);
				r.LoadByKey(id);
				return r;
			}
			catch (Exception ex)
			{
				log.Error(ex.Message, ex);
			}
			return null;
		}
		/// <summary>
		/// Unlike the type-based overload, this one returns null on error instead of throwing.
		/// </summary>
		public static object FindById_(string tableName, object id)
		{
			try
			{
				ActiveRecord r = new ActiveRecord(tableName);
				r.LoadByKey(id);
				return r;
			}
			catch (Exception ex)
			{
				log.Error(ex.Message, ex);
				return null;
			}
		}


		/// <summary>
		/// Errors are logged and -1 is returned, so -1 means failure and not a row count.
		/// </summary>
		public static int DeleteById(Type targetType, object id)
		{
			EnsureInitialized(targetType);
			try
			{
				ActiveRecord r = Activator.CreateInstance(targetType) as ActiveRecord;
				return r.Delete(id);
			}
			catch (Exception ex)
			{
				log.Error(ex.Message, ex);
			}
			return -1;
		}
		/// <summary>
		/// Same as DeleteById, except that errors are logged and then thrown again.
		/// </summary>
		public static int DeleteById_(Type targetType, object id)
		{
			EnsureInitialized(targetType);
			try
			{
				ActiveRecord r = Activator.CreateInstance(targetType) as ActiveRecord;
				return r.Delete(id);
			}
			catch (Exception ex)
			{
				log.Error(ex.Message, ex);
				throw;
			}
		}
		public static int DeleteById(string tableName, object id)
		{
			try
			{
				ActiveRecord r = new ActiveRecord(tableName);
				return r.Delete(id);
			}
			catch (Exception ex)
			{
				log.Error(ex.Message, ex);
			}
			return -1;
		}
		/// <summary>
		/// Unlike the type-based overload, this one returns -1 on error instead of throwing.
		/// </summary>
		public static int DeleteById_(string tableName, object id)
		{
			try
			{
				ActiveRecord r = new ActiveRecord(tableName);
				return r.Delete(id);
			}
			catch (Exception ex)
			{
				log.Error(ex.Message, ex);
				return -1;
			}
		}
		#endregion
	}
}
