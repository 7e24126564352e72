using System;
using System.Threading;
using System.Collections;
using NDO.Provider;
using NDO.Impl;
using NDO.Common;
using NDO.Common.Log;

namespace NDO
{
	/// <summary>
	/// NDOManager handles all static information related to objects being tracked.
    /// it provided data access object with convenient CRUD methods.
    /// </summary>
    public class NDOManager : DbManager, INDOManager
    {
        /// <summary>
        /// The constructors are private, so instances come only from the static per-thread
        /// accessors below.
        /// </summary>
        private NDOManager()
            : base()
        { 
        
        }

        private NDOManager(DBProvider provider)
            : base(provider)
        { }
        #region INDOManager Methods

        /// <summary>
        /// Creates a IStatement which provided accessing database with statement mode.
        /// </summary>
        /// <param name="commandText">Command sql text.</param>
        /// <returns>A IStatement instance.</returns>
        public IStatement CreateStatement(string commandText)
        {
            return new Statement(this, commandText);
        }

        /// <summary>
        /// Creates a IStatement which provided accessing database with statement mode.
        /// </summary>
        /// <returns>A IStatement instance.</returns>
        public IStatement CreateStatement()
        {
            return new Statement(this);
        }

        /// <summary>
        /// Creates a IProcedure which provided accessing database with procedure mode.
        /// </summary>
        /// <param name="commandText">procedure's name.</param>
        /// <returns>A IProcedure instance.</returns>
        public IProcedure CreateProcedure(string commandText)
        {
            return new Procedure(this, commandText);
        }

        /// <summary>
        /// Creates a IProcedure which provided accessing database with procedure mode.
        /// </summary>
        /// <returns>A IProcedure instance.</returns>
        public IProcedure CreateProcedure()
        {
            return new Procedure(this);
        }

        /// <summary>
        /// Creates a NDO.Query which represented a data query with the speicified table.
        /// </summary>
        /// <param name="tableName">a table name.</param>
        /// <returns></returns>
        public Query CreateQuery(string tableName)
        {
            return new Query(tableName, this);
        }


        /// <summary>
        /// Creates a NDO.Query which represented a data query with the speicified table
        /// and the speicified table alias.
        /// </summary>
        /// <param name="tableName">a table name.</param>
        /// <param name="tableAlias">a table alias.</param>
        /// <returns></returns>
        public Query CreateQuery(string tableName, string tableAlias)
        {
            return new Query(tableName, tableAlias, this);

        }

        /// <summary>
        /// Creates a ActiveRecord which is a data access object(DAO) that provides 
        /// the CRUD method model and included mapping target with the given table.
        /// </summary>
        /// <param name="tableName">the given table.</param>
        /// <returns></returns>
        public ActiveRecord CreateActiveRecord(string tableName)
        {
            return new ActiveRecord(tableName, this);
        }
        #endregion

        #region static methods
        private static IDictionary nmCaches = new Hashtable();
        private static readonly object objLock = new object();

        /// <summary>
        /// The cache key is the current thread's hash code. One manager is kept per key.
        /// </summary>
        private static int CurrentThreadID
        {
            get
            {
                return Thread.CurrentThread.GetHashCode();
            }
        }

        public static INDOManager CurrentInstance
        {
            get
            {
                // Returns null instead of creating a manager.
                if (nmCaches.Contains(CurrentThreadID))
                    return nmCaches[CurrentThreadID] as INDOManager;
                else
                    return null;
            }
        }

        public static INDOManager Instance
        {
            get
            {
                if (nmCaches.Contains(CurrentThreadID))
                    return nmCaches[CurrentThreadID] as INDOManager;
                else
                {
                    INDOManager nm = null;
                    // The lock guards writes to the shared Hashtable. Reads do not take it.
                    lock (objLock)
                    {
                        nm = new NDOManager();
                        nmCaches[CurrentThreadID] = nm;
                    }

                    return nm;
                }
            }
        }

        public static INDOManager GetInstance(string connectionString)
        {
            INDOManager nm = null;
            // The cached manager is reused only when its connection string matches, ignoring case
            // and surrounding spaces. Otherwise a new manager replaces it in the cache, and the
            // old one is not closed here.
            if (nmCaches.Contains(CurrentThreadID))
            {
                nm = nmCaches[CurrentThreadID] as INDOManager;
                if ( nm.Connection.ConnectionString.Trim().ToLower() == connectionString.Trim().ToLower())
                    return nm;
            }

            lock (objLock)
            {
                nm = new NDOManager(DBProvider.GetInstance(connectionString));
                nmCaches[CurrentThreadID] = nm;
            }
            return nm;
        }

        public static INDOManager GetInstance(DBProvider provider)
        {
            INDOManager nm = null;
            // Same reuse rule as above, comparing against the provider's connection string.
            if (nmCaches.Contains(CurrentThreadID))
            {
                nm = nmCaches[CurrentThreadID] as INDOManager;
                if (nm.Connection.ConnectionString.Trim().ToLower() == provider.ConnectionString.Trim().ToLower())
                    return nm;
            }
            lock (objLock)
            {
                nm = new NDOManager(provider);
                nmCaches[CurrentThreadID] = nm;
            }
            return nm;
        }
        #endregion
    }
}
