/*
 * Defines the exceptions of the data access layer as one hierarchy. DataAccessException derives
 * from ApplicationException, NotFoundException and ActiveRecordException derive from it, and
 * ColumnValueNullException derives from ActiveRecordException. Every constructor only forwards its
 * message, inner exception or serialization data to the base class.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.Serialization;

namespace NDO
{
    /// <summary>
    /// Catching DataAccessException also catches each of the other exceptions defined here, since
    /// they all derive from it.
    /// </summary>
    [Serializable]
    public class DataAccessException : ApplicationException
    {
        public DataAccessException()
            : base("NDO DataAccess component caused an exception.")
        {
        }

        public DataAccessException(Exception ex)
            : base("NDO DataAccess framework caused an exception.", ex)
        {
        }

        public DataAccessException(string message)
            : base(message)
        {
        }

        public DataAccessException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data; the derived classes pass their own
        /// serialization data on to this constructor.
        /// </summary>
        protected DataAccessException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { 
        }
    }

    [Serializable]
    public class NotFoundException : DataAccessException
    {
        public NotFoundException(string message)
            : base(message)
        {
        }

        public NotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public NotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    public class ActiveRecordException : DataAccessException
    {
        public ActiveRecordException(string message)
            : base(message)
        {
        }

        public ActiveRecordException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public ActiveRecordException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Handlers written for ActiveRecordException or DataAccessException also catch this type.
    /// </summary>
    public class ColumnValueNullException : ActiveRecordException
    {
        public ColumnValueNullException(string message)
            : base(message)
        {}

        public ColumnValueNullException(string message, Exception innerException)
            : base(message, innerException)
        {}

        public ColumnValueNullException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
