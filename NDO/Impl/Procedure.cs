/*
 * Runs stored procedures over the command, connection and manager held by AbstractStatement.
 * Values arrive in three forms: positional values matched to parameters derived from the database
 * and optionally cached per connection and procedure, NDOParameter objects converted by the base,
 * or names and values registered beforehand with MakeInParam, MakeParam and MakeOutParam. Every
 * execution method follows one path: PrepareSPCommand or PrepareSPAdapter, then execution, then
 * closing the connection when Db.AutoClose is set, then PostExecuted to copy output values into
 * outParameters, and finally clearing cmd.Parameters. GetReader alone leaves its parameters on the
 * command until the next preparation, so output values can be read once the reader is closed.
 */
using System;
using System.Data;
using System.Collections;
using System.Text;

using NDO.Common;

namespace NDO.Impl
{
    public class Procedure : AbstractStatement, IProcedure
    {
        /// <summary>
        /// Output, input-output and return values from the last execution, keyed by the parameter
        /// names on the command; only PostExecuted fills it.
        /// </summary>
        private IDictionary outParameters = new System.Collections.Specialized.HybridDictionary();
        #region constructors
        public Procedure() : base() { }

        public Procedure(IDbManager db) : base(db) { }

        public Procedure(IDbManager db, string commandText) : base(db, commandText) { }

        public Procedure(string connectionString) : base(connectionString) { }

        public Procedure(string connectionString, string commandText) : base(connectionString, commandText) { }
        #endregion

        /// <summary>
        /// Parameters still on the command belong to a reader, whose out values arrive when it is
        /// closed, so they are read again here.
        /// </summary>
        public IDictionary OutParams
        {
            get
            {
                if (this.cmd.Parameters.Count > 0)
                    PostExecuted();
                return this.outParameters;
            }
        }

        /// <summary>
        /// Returned as CommandType.StoredProcedure, so CommandText names the procedure rather than
        /// holding SQL.
        /// </summary>
        public override CommandType CommandType
        {
            get { return CommandType.StoredProcedure; }
        }
        #region private methods

        /// <summary>
        /// Joins connection string and procedure name with a colon, e.g. connection cs1 and
        /// procedure p1 give cs1:p1, so one procedure reached through different connections is
        /// cached separately.
        /// </summary>
        private string GetSPCacheKey()
        {
            return new StringBuilder().Append(this.conn.ConnectionString).Append(":").Append(this.CommandText).ToString();
        }

        /// <summary>
        /// Adds clones of the cached parameters, leaving the cached array itself untouched for
        /// later commands. An absent or empty entry adds nothing, and the count check in
        /// PrepareSPParameter then throws.
        /// </summary>
        private void AddParametersFromCache()
        {
            string key = this.GetSPCacheKey();
            IDataParameter[] cachedParameters = null;
            cachedParameters = AbstractStatement.paramCache[key] as IDataParameter[];

            if (cachedParameters == null || cachedParameters.Length < 1)
                return;

            IDataParameter[] paramClone = CloneParameters(cachedParameters);
            foreach (IDataParameter param in paramClone)
                this.cmd.Parameters.Add(param);
        }

        /// <summary>
        /// Maps values by position after the provider's start index: with a start index of 1,
        /// values[0] goes to Parameters[1] and values[2] to Parameters[3]. The caller has already
        /// checked that the counts match.
        /// </summary>
        private void AssignParameterValues(object[] values)
        {
            int startIndex = this.Db.DBProvider.UserParametersStartIndex;
            for (int i = 0; i < values.Length; i++)
            {
                int index = i + startIndex;
                IDataParameter parameter = this.cmd.Parameters[index] as IDataParameter;
                Db.DBProvider.SetParameterValue(parameter, values[i]);
            }
        }


        /// <summary>
        /// Fills cmd with the procedure's parameters, from the database or from the cache, then
        /// checks the count and writes the values. With caching on, the first call for a key
        /// derives and caches, and later calls clone from the cache; with caching off every call
        /// derives again.
        /// </summary>
        private void PrepareSPParameter(object[] ps)
        {
            if (ps == null || ps.Length < 1)
                return;


            if (Db.IsEnableParamCache)
            {
                string key = this.GetSPCacheKey();
                if (!AbstractStatement.paramCache.Contains(key))
                {
                    Db.DBProvider.DeriveParameters(this.cmd);

                    // The cached array holds the same parameter objects that stay on cmd for this
                    // execution.
                    IDataParameter[] paramsCache = new IDataParameter[cmd.Parameters.Count];
                    cmd.Parameters.CopyTo(paramsCache, 0);

                    CacheParameters(key, paramsCache);
                }
                else
                    this.AddParametersFromCache();
            }
            else
            {
                Db.DBProvider.DeriveParameters(this.cmd);
            }

            // Positional values must cover every parameter after the start index: with start index
            // 1 and three values the command needs exactly four parameters, otherwise
            // ArgumentException is thrown.
            if (this.cmd.Parameters.Count != ps.Length + Db.DBProvider.UserParametersStartIndex)
                throw new ArgumentException("Sql Parameter count does not match Parameter count.");


            AssignParameterValues(ps);
        }

        /// <summary>
        /// Chooses how parameters reach the command. No values leaves them to the base preparation,
        /// a first value of type NDOParameter sends all values through ConvertNDOParameters, and
        /// anything else is treated as positional values for derived parameters.
        /// </summary>
        private void PrepareSPCommand(object[] ps)
        {
            // A reader's parameters stay on the command until the next execution (see GetReader).
            cmd.Parameters.Clear();
            if (ps == null || ps.Length == 0)
                base.PrepareCommand();
            else if (ps[0] is NDOParameter)
            {
                // ps is an object[] when the NDOParameters are passed one by one, so each is cast.
                ConvertNDOParameters(Array.ConvertAll(ps, p => (NDOParameter)p));
                base.PrepareCommand();
            }
            else
            {
                // The positional path prepares the command itself: CommandText must be set, and
                // the connection and timeout are taken from the manager.
                ArgumentValidation.CheckForEmptyString(cmd.CommandText, "CommandText");
                cmd.Connection = conn;
                cmd.CommandTimeout = Db.CommandTimeout;

                // With autoTrans a transaction is begun, otherwise the connection is only opened;
                // either way this happens before parameters are derived below.
                if (this.autoTrans)
                    Db.BeginTransaction();
                else
                    Db.Open();

                // The command joins the manager's transaction whenever one is active, including
                // one begun by an earlier call.
                if (Db.Transaction != null)
                    cmd.Transaction = Db.Transaction;

                PrepareSPParameter(ps);
                // Prepare runs only after the parameters have been derived and given their values.
                if (this.isPrepare)
                    cmd.Prepare();

            }
        }

        /// <summary>
        /// Makes the same three-way choice as PrepareSPCommand and returns a data adapter whose
        /// SelectCommand is cmd. A null adapter from the provider makes callers return without
        /// filling anything.
        /// </summary>
        private IDbDataAdapter PrepareSPAdapter(object[] ps)
        {
            // Removes parameters a previous GetReader may have left on the command.
            cmd.Parameters.Clear();
            if (ps == null || ps.Length == 0)
                return base.PrepareAdapter();
            else if (ps[0] is NDOParameter)
            {
                ConvertNDOParameters(Array.ConvertAll(ps, p => (NDOParameter)p));
                return base.PrepareAdapter();
            }

            IDbDataAdapter adapter = null;
            try
            {
                adapter = Db.DBProvider.CreateDataAdapter();
                if (adapter == null)
                    return null;

                PrepareSPCommand(ps);

                if (this.cmd == null)
                    return null;

                adapter.SelectCommand = this.cmd;
            }
            catch (Exception err)
            {
                throw err;
            }

            return adapter;
        }

        #region abstract method of AbstractStatement interface
        /// <summary>
        /// Clear runs first so that names from an earlier call cannot collide or linger; Add on the
        /// hybrid dictionary throws ArgumentException if two parameters share a name.
        /// </summary>
        protected override void PostExecuted()
        {

            this.outParameters.Clear();

            foreach (IDataParameter param in this.cmd.Parameters)
                if (param.Direction != ParameterDirection.Input)
                    this.outParameters.Add(param.ParameterName, param.Value);
        }
        #endregion
        #endregion

        #region Interface Method
        /// <summary>
        /// Wraps the value with its type and size in an input NDOParameter and applies MakeParam's
        /// checks.
        /// </summary>
        public IProcedure MakeInParam(string parameterName, DbType dbType, int size, object value)
        {
            return MakeParam(new NDOParameter(parameterName, value, dbType, size, ParameterDirection.Input));
        }

        /// <summary>
        /// CommandText must already be set, because an empty CommandText fails the check; the raw
        /// value is stored by name in the base's parameter collection.
        /// </summary>
        public IProcedure MakeInParam(string parameterName, object value)
        {
            ArgumentValidation.CheckForEmptyString(parameterName, "parameterName");
            ArgumentValidation.CheckForEmptyString(this.CommandText, "CommandText");
            this.parameters.Add(parameterName, value);
            return this;
        }

        /// <summary>
        /// Stores the NDOParameter under its own name; each of these methods returns this so calls
        /// can be chained.
        /// </summary>
        public IProcedure MakeParam(NDOParameter parameter)
        {
            ArgumentValidation.CheckForNullReference(parameter, "paramter");
            ArgumentValidation.CheckForEmptyString(parameter.ParameterName, "parameterName");
            ArgumentValidation.CheckForEmptyString(this.CommandText, "CommandText");

            this.parameters.Add(parameter.ParameterName, parameter);

            return this;
        }

        /// <summary>
        /// Registers an output parameter with no value; after execution its value is read by name
        /// through GetOutValue or the typed getters.
        /// </summary>
        public IProcedure MakeOutParam(string parameterName, DbType dbType, int size)
        {
            ArgumentValidation.CheckForEmptyString(parameterName, "parameterName");
            ArgumentValidation.CheckForEmptyString(this.CommandText, "CommandText");

            this.Parameters.Add(parameterName, new NDOParameter(parameterName, dbType, size, ParameterDirection.Output));
            return this;
        }

        public object this[string parameterName]
        {
            get
            {
                return GetOutValue(parameterName);
            }
        }

        /// <summary>
        /// Reading OutParams first re-reads values still on the command. When the provider puts its
        /// named prefix in parameter names, the name is formatted the same way before lookup. An
        /// unknown name, or no outputs at all, gives null.
        /// </summary>
        public object GetOutValue(string parameterName)
        {
            if (this.OutParams.Count >= 1)
            {
                if (Db.DBProvider.UseNamedPrefixInParameter)
                    parameterName = Db.DBProvider.FormatParameterNameForParameter(parameterName);
                if (this.outParameters.Contains(parameterName))
                    return this.outParameters[parameterName];
            }

            return null;
        }

        /// <summary>
        /// Null and DBNull give the type's default here and in the getters below, so a missing
        /// output and a real false, zero or empty value look the same.
        /// </summary>
        public bool GetBoolean(string name)
        {
            object val = GetOutValue(name);
            if (val != null && !Convert.IsDBNull(val))
                return Convert.ToBoolean(val);
            else
                return false;
        }

        public byte GetByte(string name)
        {
            object val = GetOutValue(name);
            if (val != null && !Convert.IsDBNull(val))
                return Convert.ToByte(val);
            else
                return byte.MinValue;
        }

        /// <summary>
        /// Any value that is not a byte array also gives null.
        /// </summary>
        public byte[] GetBytes(string name)
        {
            object val = GetOutValue(name);
            if (val != null && !Convert.IsDBNull(val))
                return val as byte[];
            else
                return null;
        }

        public char GetChar(string name)
        {
            object val = GetOutValue(name);
            if (val != null && !Convert.IsDBNull(val))
                return Convert.ToChar(val);
            else
                return char.MinValue;
        }

        /// <summary>
        /// A missing value gives DateTime.MinValue rather than null.
        /// </summary>
        public DateTime GetDateTime(string name)
        {
            object val = GetOutValue(name);
            if (val != null && !Convert.IsDBNull(val))
                return Convert.ToDateTime(val);
            else
                return DateTime.MinValue;
        }

        public decimal GetDecimal(string name)
        {
            object val = GetOutValue(name);
            if (val != null && !Convert.IsDBNull(val))
                return Convert.ToDecimal(val);
            else
                return decimal.Zero;
        }

        public double GetDouble(string name)
        {
            object val = GetOutValue(name);
            if (val != null && !Convert.IsDBNull(val))
                return Convert.ToDouble(val);
            else
                return 0d;
        }

        public float GetFloat(string name)
        {
            object val = GetOutValue(name);
            if (val != null && !Convert.IsDBNull(val))
                return Convert.ToSingle(val);
            else
                return 0f;
        }

        /// <summary>
        /// The value is parsed from its string form, so a value whose text is not a GUID throws
        /// FormatException.
        /// </summary>
        public Guid GetGuid(string name)
        {
            object val = GetOutValue(name);
            if (val != null && !Convert.IsDBNull(val))
                return new Guid(val.ToString());
            else
                return Guid.Empty;
        }

        public short GetInt16(string name)
        {
            object val = GetOutValue(name);
            if (val != null && !Convert.IsDBNull(val))
                return Convert.ToInt16(val);
            else
                return 0;
        }

        public int GetInt32(string name)
        {
            object val = GetOutValue(name);
            if (val != null && !Convert.IsDBNull(val))
                return Convert.ToInt32(val);
            else
                return 0;
        }

        public long GetInt64(string name)
        {
            object val = GetOutValue(name);
            if (val != null && !Convert.IsDBNull(val))
                return Convert.ToInt64(val);
            else
                return 0;
        }

        /// <summary>
        /// Unlike the value-type getters, a missing value gives null.
        /// </summary>
        public string GetString(string name)
        {
            object val = GetOutValue(name);
            if (val != null && !Convert.IsDBNull(val))
                return Convert.ToString(val);
            else
                return null;
        }

        /// <summary>
        /// Returns ExecuteNonQuery's count, or -1 when no command is available. The connection may
        /// be closed before PostExecuted runs, because the output values are already in the
        /// parameters once the call has finished.
        /// </summary>
        public int Update(params object[] ps)
        {
            int i = -1;
            try
            {
                PrepareSPCommand(ps);

                if (this.cmd == null)
                    return i;

                i = this.cmd.ExecuteNonQuery();

                if (Db.AutoClose)
                    Db.Close();

                PostExecuted();
            }
            catch (Exception err)
            {
                if (Db.AutoClose)
                    Db.Close();
                System.Diagnostics.Debug.WriteLine(err.Message);
                throw err;
            }
            finally
            {
                // Clearing here means the next call rebuilds parameters from scratch, while
                // outParameters keeps the copied values.
                cmd.Parameters.Clear();
            }

            return i;
        }

        /// <summary>
        /// True only for a positive count, so 0 and -1 both give false.
        /// </summary>
        public bool NonQueryBool(params object[] ps)
        {
            return Update(ps) > 0;
        }

        public IDataReader GetReader(params object[] ps)
        {
            IDataReader reader = null;
            try
            {
                PrepareSPCommand(ps);

                if (this.cmd == null)
                    return null;

                // With AutoClose the connection is tied to the reader and closes when the reader
                // is closed, so closing the connection is left to whoever closes the reader.
                if (Db.AutoClose)
                    reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                else
                    reader = cmd.ExecuteReader();

                PostExecuted();
            }
            catch (Exception err)
            {
                if (Db.AutoClose)
                    Db.Close();
                System.Diagnostics.Debug.WriteLine(err.Message);
                throw err;
            }
            finally
            {
                // The driver writes the out values into the parameters when the reader is closed,
                // so a returned reader keeps them; OutParams reads them then.
                if (reader == null)
                    cmd.Parameters.Clear();
            }

            return reader;
        }

        /// <summary>
        /// Returns the first column of the first row, or null when cmd is missing or ExecuteScalar
        /// itself gives null.
        /// </summary>
        public object GetScalar(params object[] ps)
        {
            object scalar = null;
            try
            {
                PrepareSPCommand(ps);
                if (this.cmd == null)
                    return null;

                scalar = cmd.ExecuteScalar();

                if (Db.AutoClose)
                    Db.Close();

                PostExecuted();
            }
            catch (Exception err)
            {
                if (Db.AutoClose)
                    Db.Close();
                System.Diagnostics.Debug.WriteLine(err.Message);
                throw err;
            }
            finally
            {
                cmd.Parameters.Clear();
            }

            return scalar;
        }

        /// <summary>
        /// Fills a new DataSet with every result set of the procedure and returns it; the result is
        /// null when no adapter could be made.
        /// </summary>
        public DataSet GetDataSet(params object[] ps)
        {
            DataSet ds = null;
            IDbDataAdapter adapter = null;
            try
            {
                adapter = PrepareSPAdapter(ps);
                if (adapter == null)
                    return null;

                ds = new DataSet();

                adapter.Fill(ds);

                if (Db.AutoClose)
                    Db.Close();

                PostExecuted();
            }
            catch (Exception err)
            {
                if (Db.AutoClose)
                    Db.Close();
                System.Diagnostics.Debug.WriteLine(err.Message);
                throw err;
            }
            finally
            {
                adapter = null;
                cmd.Parameters.Clear();
            }

            return ds;
        }

        /// <summary>
        /// Loads one page into a table named tableName: startRecord rows are skipped and at most
        /// length are kept, so startRecord 20 and length 10 keep rows 21 to 30. The adapter must
        /// derive from DbDataAdapter for this Fill overload.
        /// </summary>
        public DataSet GetDataSet(string tableName, int startRecord, int length, params object[] ps)
        {
            DataSet ds = null;
            IDbDataAdapter adapter = null;
            try
            {
                adapter = PrepareSPAdapter(ps);
                if (adapter == null)
                    return null;

                ds = new DataSet(tableName);

                ((adapter as System.Data.Common.DbDataAdapter)).Fill(ds, startRecord, length, tableName);

                if (Db.AutoClose)
                    Db.Close();

                PostExecuted();
            }
            catch (Exception err)
            {
                if (Db.AutoClose)
                    Db.Close();
                System.Diagnostics.Debug.WriteLine(err.Message);
                throw err;
            }
            finally
            {
                adapter = null;
                cmd.Parameters.Clear();
            }

            return ds;
        }

        /// <summary>
        /// Loads the first result set into a new DataTable; the direct cast needs a DbDataAdapter.
        /// </summary>
        public DataTable GetDataTable(params object[] ps)
        {
            DataTable tb = null;
            IDbDataAdapter adapter = null;
            try
            {
                adapter = PrepareSPAdapter(ps);
                if (adapter == null)
                    return null;

                tb = new DataTable();

                ((System.Data.Common.DbDataAdapter)adapter).Fill(tb);

                if (Db.AutoClose)
                    Db.Close();

                PostExecuted();
            }
            catch (Exception err)
            {
                if (Db.AutoClose)
                    Db.Close();
                System.Diagnostics.Debug.WriteLine(err.Message);
                throw err;
            }
            finally
            {
                adapter = null;
                cmd.Parameters.Clear();
            }

            return tb;
        }

        public DataView GetDataView(params object[] ps)
        {
            DataTable tb = GetDataTable(ps);

            return tb == null ? null : tb.DefaultView;
        }

        /// <summary>
        /// Only the first row is returned; an empty result gives null.
        /// </summary>
        public DataRow GetDataRow(params object[] ps)
        {
            DataTable tb = GetDataTable(ps);
            return tb != null && tb.Rows.Count >= 1 ? tb.Rows[0] : null;
        }

        /// <summary>
        /// The new CommandText stays set for later calls on this procedure.
        /// </summary>
        public void FillDataSet(string commandText, DataSet ds, string tableName, params object[] ps)
        {
            this.CommandText = commandText;
            FillDataSet(ds, tableName, ps);
        }

        /// <summary>
        /// The target table must already exist in ds, otherwise the call returns without executing
        /// anything.
        /// </summary>
        public void FillDataSet(DataSet ds, string tableName, params object[] ps)
        {
            if (ds == null || ds.Tables[tableName] == null)
                return;

            IDbDataAdapter adapter = null;
            try
            {
                adapter = PrepareSPAdapter(ps);

                if (adapter == null)
                    return;

                ((System.Data.Common.DbDataAdapter)adapter).Fill(ds, tableName);

                if (Db.AutoClose)
                    Db.Close();

                PostExecuted();
            }
            catch (Exception err)
            {
                if (Db.AutoClose)
                    Db.Close();
                System.Diagnostics.Debug.WriteLine(err.Message);
                throw err;
            }
            finally
            {
                adapter = null;
                cmd.Parameters.Clear();
            }
        }

        /// <summary>
        /// In this paged form, startRecord rows are skipped and at most length rows are appended to
        /// the existing table.
        /// </summary>
        public void FillDataSet(DataSet ds, string tableName, int startRecord, int length, params object[] ps)
        {
            if (ds == null || ds.Tables[tableName] == null)
                return;

            IDbDataAdapter adapter = null;
            try
            {
                adapter = PrepareSPAdapter(ps);
                if (adapter == null)
                    return;

                ((adapter as System.Data.Common.DbDataAdapter)).Fill(ds, startRecord, length, tableName);

                if (Db.AutoClose)
                    Db.Close();

                PostExecuted();
            }
            catch (Exception err)
            {
                if (Db.AutoClose)
                    Db.Close();
                System.Diagnostics.Debug.WriteLine(err.Message);
                throw err;
            }
            finally
            {
                adapter = null;
                cmd.Parameters.Clear();
            }
        }

        public void FillDataSet(string commandText, DataSet ds, string tableName, int startRecord, int length, params object[] ps)
        {
            this.CommandText = commandText;
            this.FillDataSet(ds, tableName, startRecord, length, ps);
        }

        public void FillDataTable(string commandText, DataTable tb, params object[] ps)
        {
            this.CommandText = commandText;
            this.FillDataTable(tb, ps);
        }

        /// <summary>
        /// A null table returns without executing; otherwise rows are loaded into the given table.
        /// </summary>
        public void FillDataTable(DataTable tb, params object[] ps)
        {
            if (tb == null)
                return;

            IDbDataAdapter adapter = null;
            try
            {
                adapter = PrepareSPAdapter(ps);

                if (adapter == null)
                    return;

                ((System.Data.Common.DbDataAdapter)adapter).Fill(tb);

                if (Db.AutoClose)
                    Db.Close();

                PostExecuted();
            }
            catch (Exception err)
            {
                if (Db.AutoClose)
                    Db.Close();
                System.Diagnostics.Debug.WriteLine(err.Message);
                throw err;
            }
            finally
            {
                adapter = null;
                cmd.Parameters.Clear();
            }
        }

        /// <summary>
        /// The reader comes from GetReader, so its parameters stay on cmd for OutParams. It is
        /// passed by reference to DataHelper.FillObjectSet, together with a new ArrayList,
        /// entityType and the AutoClose setting.
        /// </summary>
        public IList ForList(Type entityType, params object[] ps)
        {
            IDataReader reader = GetReader(ps);
            IList objs = new ArrayList();
            DataHelper.FillObjectSet(objs, entityType, ref reader, Db.AutoClose);
            return objs;
        }

        public IList ForList(Type entityType, string commandText, params object[] ps)
        {
            CommandText = commandText;
            IDataReader reader = GetReader(ps);
            IList objs = new ArrayList();
            DataHelper.FillObjectSet(objs, entityType, ref reader, Db.AutoClose);
            return objs;
        }

        /// <summary>
        /// In this paged form, startRecord and length are passed on to FillObjectSet.
        /// </summary>
        public IList ForList(Type entityType, int startRecord, int length, params object[] ps)
        {
            IDataReader reader = GetReader(ps);
            IList objs = new ArrayList();
            DataHelper.FillObjectSet(objs, entityType, ref reader, startRecord, length, Db.AutoClose);
            return objs;
        }

        public IList ForList(Type entityType, string commandText, int startRecord, int length, params object[] ps)
        {
            CommandText = commandText;
            IDataReader reader = GetReader(ps);
            IList objs = new ArrayList();
            DataHelper.FillObjectSet(objs, entityType, ref reader, startRecord, length, Db.AutoClose);
            return objs;
        }

        /// <summary>
        /// Fills the caller's list instead of a new one.
        /// </summary>
        public void FillList(IList list, Type entityType, params object[] ps)
        {
            IDataReader reader = GetReader(ps);
            DataHelper.FillObjectSet(list, entityType, ref reader, Db.AutoClose);
        }

        public void FillList(IList list, Type entityType, string commandText, params object[] ps)
        {
            CommandText = commandText;
            IDataReader reader = GetReader(ps);
            DataHelper.FillObjectSet(list, entityType, ref reader, Db.AutoClose);
        }

        public void FillList(IList list, Type entityType, int startRecord, int length, params object[] ps)
        {
            IDataReader reader = GetReader(ps);
            DataHelper.FillObjectSet(list, entityType, ref reader, startRecord, length, Db.AutoClose);
        }

        public void FillList(IList list, Type entityType, string commandText, int startRecord, int length, params object[] ps)
        {
            CommandText = commandText;
            IDataReader reader = GetReader(ps);
            DataHelper.FillObjectSet(list, entityType, ref reader, startRecord, length, Db.AutoClose);
        }

        /// <summary>
        /// entityType is checked before the procedure runs, so a null type throws without touching
        /// the database; the reader then goes to DataHelper.PopulateObjectByManaged.
        /// </summary>
        public object ForEntity(Type entityType, params object[] ps)
        {
            ArgumentValidation.CheckForNullReference(entityType, "entityType");
            return DataHelper.PopulateObjectByManaged(GetReader(ps), entityType, true, Db.AutoClose);
        }

        public object ForEntity(Type entityType, string commandText, params object[] ps)
        {
            ArgumentValidation.CheckForNullReference(entityType, "entityType");
            CommandText = commandText;
            return DataHelper.PopulateObjectByManaged(GetReader(ps), entityType, true, Db.AutoClose);
        }
        #endregion
    }
}
