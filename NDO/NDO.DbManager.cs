using System;
using System.Data;
using NDO.Provider;
using NDO.Common.Log;
using NDO.Common;

namespace NDO
{
    /// <summary>
    /// DbManager provides commmon data access operations with database.
    /// This is the base class for database specifics-specific DbManager objects (for example: NDOManager).
    /// </summary>
    public class DbManager : IDbManager, IDisposable
    {
        /// <summary>
        /// Base class for provider-specific managers. It owns one connection and at most one active
        /// transaction.
        /// </summary>
        private static ILog _logger = LogManager.GetLogger(typeof(NDOManager));

        public DbManager()
            : this(NDO.Provider.DBProvider.Instance)
        { }

        private bool isAutoClose = true;
        private int commandTimeout = 30; //The time in seconds to wait for the command to execute.
        private bool isEnableParamCache = true;

        internal IDbConnection conn = null;
        internal IDbTransaction tran = null;
        internal NDO.Provider.DBProvider provider = null;

        /// <summary>
        /// Creates the connection at construction, but does not open it.
        /// </summary>
        public DbManager(NDO.Provider.DBProvider provider)
        {
            try
            {
                ArgumentValidation.CheckForNullReference(provider, "db");
                this.provider = provider;

                //Create connection
                conn = provider.CreateConnection();
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gets or sets the time in seconds to wait for a command to execute.
        /// </summary>
        public int CommandTimeout
        {
            get { return commandTimeout; }
            // 0 is accepted as a timeout. Negative values throw.
            set { if (value < 0) throw new ArgumentException("设置命令超时时间必须是大于或等于0！"); commandTimeout = value; }
        }

        /// <summary>
        /// Get the associated database connection.
        /// </summary>
        public IDbConnection Connection
        {
            get { return conn; }
        }

        /// <summary>
        /// Get the associated IDbTransaction 
        /// </summary>
        public IDbTransaction Transaction
        {
            get { return tran; }
        }

        /// <summary>
        /// Get or set the whether to automation close the database connetion after database operation.
        /// </summary>
        public bool AutoClose
        {
            get { return isAutoClose; }
            set { isAutoClose = value; }
        }

        /// <summary>
        /// Gets or Sets the whether use the parameters cache.
        /// </summary>
        public bool IsEnableParamCache
        {
            get { return isEnableParamCache; }
            set { isEnableParamCache = value; }
        }

        /// <summary>
        /// Get the associated NDO.Provider.DBProvider 
        /// </summary>
        public DBProvider DBProvider
        {
            get { return provider; }
        }

        /// <summary>
        /// Gets a DbManager open status with the database
        /// </summary>
        /// <returns>true=the connection is open.</returns>
        public bool IsOpen()
        {
            if (conn == null) return false;
            return conn.State == ConnectionState.Open ? true : false;
        }

        /// <summary>
        /// Explicitly creates and opens a connection to a datasource represented by the DbManager object.
        /// </summary>
        public void Open()
        {
            // Reuses the existing connection when there is one. An empty connection string is
            // refilled from the provider before opening.
            if (conn == null)
            {
                //create connection
                conn = provider.CreateConnection();
                try
                {
                    //open connection
                    conn.Open();
                    if (_logger.IsDebugEnabled)
                        _logger.Debug(string.Format("Open Connection \"{0}\"", conn.GetHashCode().ToString()));
                }
                catch (Exception ex)
                {
                    throw new DataAccessException("Unable to open connection", ex);
                }
            }
            else if (conn.State != ConnectionState.Open)
            {
                try
                {
                    if (conn.ConnectionString == null || conn.ConnectionString.Trim() == "")
                    {
                        ArgumentValidation.CheckForEmptyString(provider.ConnectionString, "ConnectionString");
                        conn.ConnectionString = provider.ConnectionString;
                    }
                    conn.Open();
                    if (_logger.IsDebugEnabled)
                        _logger.Debug(string.Format("Open Connection \"{0}\"", conn.GetHashCode().ToString()));
                }
                catch (Exception ex)
                {
                    throw new DataAccessException("Unable to open connection", ex);
                }
            }

        }

        /// <summary>
        /// Closes the connection to the database.
        /// </summary>
        public void Close()
        {
            // Commits any pending transaction before closing. Closing therefore never discards
            // work done inside a transaction.
            try
            {
                //close transaction
                try
                {
                    if (tran != null)
                    {
                        tran.Commit();
                        if (_logger.IsDebugEnabled)
                            _logger.Debug("Commit Transaction");
                        tran.Dispose();
                        tran = null;
                    }
                }
                catch (Exception ex)
                {
                    throw new DataAccessException("Unable to Commit Transaction!", ex);
                }

                //close connection
                if (conn != null && conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                    if (_logger.IsDebugEnabled)
                        _logger.Debug(string.Format("Close Connection \"{0}\" ", conn.GetHashCode().ToString()));
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Unable to Close Connection!", ex);
            }
        }

        /// <summary>
        ///  Release the data reader.
        /// </summary>
        /// <param name="reader">the IDataReader.</param>
        public void CloseReader(ref IDataReader reader)
        {
            try
            {
                reader.Close();
                _logger.Info("Close DataReader");
            }
            finally
            {
                reader = null;
            }
        }

        /// <summary>
        /// start a transaction.
        /// </summary>
        public IDbTransaction BeginTransaction()
        {
            try
            {
                //create a connection
                if (conn == null || conn.State != ConnectionState.Open)
                    Open();

                // Replaces the stored transaction. A transaction begun earlier is no longer
                // referenced by this manager.
                tran = conn.BeginTransaction();
                if (_logger.IsDebugEnabled)
                    _logger.Debug("Begin Transaction");
            }
            catch (Exception ex)
            {
                throw new DataAccessException("unable to begin Transaction!", ex);
            }

            return tran;
        }

        /// <summary>
        /// start a transaction.
        /// </summary>
        /// <param name="il"></param>
        public IDbTransaction BeginTransaction(IsolationLevel il)
        {
            try
            {
                //create a connection
                if (conn == null || conn.State != ConnectionState.Open)
                    Open();

                tran = conn.BeginTransaction(il);
                if (_logger.IsDebugEnabled)
                    _logger.Debug("Begin Transaction");
            }
            catch (Exception ex)
            {
                throw new DataAccessException("unable to begin Transaction!", ex);
            }

            return tran;
        }

        /// <summary>
        /// commit a transaction.
        /// </summary>
        public void Commit()
        {
            // Commit also closes the connection, even when there was no transaction to commit.
            try
            {
                if (tran != null)
                {
                    tran.Commit();
                    if (_logger.IsDebugEnabled)
                        _logger.Debug("Commit Transaction");
                    tran.Dispose();
                    tran = null;
                }
                Close();
            }
            catch (Exception ex)
            {
                throw new DataAccessException("unable to Commit Transaction", ex);
            }
        }

        /// <summary>
        /// Abort transaction and close connection.
        /// </summary>
        public void RollBack()
        {
            try
            {
                // The connection is closed only when a transaction existed. Without one, the
                // connection is left as it is.
                if (tran != null)
                {
                    tran.Rollback();
                    if (_logger.IsDebugEnabled)
                        _logger.Debug("Rollback Transaction");
                    tran.Dispose();
                    tran = null;
                    Close();
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("unable to rollback Transaction", ex);
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposing commits an open transaction. Otherwise it closes the connection.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                if (tran != null && conn.State != ConnectionState.Closed)
                    Commit();
                else
                    Close();
        }

        #endregion
    }
}
