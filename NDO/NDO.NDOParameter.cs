using System;
using System.Data;
using System.Collections;

namespace NDO
{
	/// <summary>
	/// NDOParameter 的摘要说明。
	/// </summary>
	public class NDOParameter
	{
		public NDOParameter()
		{
		}

        /// <summary>
        /// The type defaults to DbType.String, the direction to Input, and the size to
        /// DefaultSizeValue.
        /// </summary>
        public NDOParameter(string parameterName, object value)
		{
			this.ParameterName=parameterName;
			this.value=value;
		}

        public NDOParameter(string parameterName,object value,DbType type)
		{
			this.ParameterName=parameterName;
			this.value=value;
			this.dbType=type;
		}


        /// <summary>
        /// Creates a new  NDOParameter with given name, type, 
        /// parameter size, and parameter direction.
        /// </summary>
        /// <param name="parameterName"></param>
        /// <param name="type"></param>
        /// <param name="size"></param>
        /// <param name="direction"></param>
        public NDOParameter(string parameterName,DbType type, int size, ParameterDirection direction)
        {
            this.ParameterName = parameterName;
            this.dbType = type;
            this.direction = direction;
            this.size = size;
        }

        /// <summary>
        /// No value is set, so Value stays null.
        /// </summary>
        public NDOParameter(string parameterName, DbType type, int size)
        {
            this.ParameterName = parameterName;
            this.dbType = type;
            this.size = size;
        }

        public NDOParameter(string parameterName, object value, DbType type, int size, 
            ParameterDirection direction)
        {
            this.ParameterName=parameterName;
            this.value=value;
            this.dbType=type;
            this.direction=direction;
            this.size=size;
        }

		private string parameterName=null;
        /// <summary>
		/// the param name
		/// </summary>
		public string ParameterName 
		{	
            get { return parameterName; }
			set { parameterName = value; }
		}
		

		private object value=null;
		/// <summary>
		/// the Parameter Value
		/// </summary>
		public object Value 
		{	
			get{return this.value;}
			set{this.value=value;}
		}
		
        private DbType dbType = DbType.String;
		/// <summary>
		/// The .Net type used for the param.
		/// </summary>
		public DbType DbType 
		{	
            get { return dbType; }
			set {dbType=value;}
		}
		
		private ParameterDirection direction=ParameterDirection.Input;
		/// <summary>
		/// a ParameterDirection
		/// </summary>
		public ParameterDirection Direction 
		{	
			get{return direction;}
			set{this.direction=value;}
		}
        /// <summary>
        /// Marks a size that was never given explicitly.
        /// </summary>
        public const int DefaultSizeValue = -2;

        private int size=NDOParameter.DefaultSizeValue;

        /// <summary>
        /// The Size property is used for binary or text data, 
        /// and is the maximum size, in bytes or characters, of the data to be transmitted or received. 
        /// </summary>
        public int Size
        {
            get { return size; }
            set { size = value; }
        }

	}

    /// <summary>
    /// 存放多个DbParameter。
    /// </summary>
    public class NDOParameterCollection: CollectionBase
    {
        /// <summary>
        /// 判断是否存在相同的 DbParameter对象。
        /// </summary>
        /// <param name="paramName">DbParameter对象的名字</param>
        /// <returns>true:存在。</returns>
        private bool Contains(string paramName)
        {
            bool b = false;
            // Names are compared case-sensitively with Equals.
            foreach (NDOParameter p in InnerList)
                if (p.ParameterName.Equals(paramName))
                {
                    b = true;
                    break;
                }

            return b;
        }

        /// <summary>
        /// 添加一个 DbParameter对象。
        /// </summary>
        /// <param name="p">DbParameter对象</param>
        public void Add(NDOParameter p)
        {
            // Adding a name that is already present only copies the new Value. The first
            // parameter's type, size and direction are kept, and the count does not grow.
            if (!Contains(p.ParameterName))
                InnerList.Add(p);
            else
            {
                foreach (NDOParameter p1 in InnerList)
                    if (p1.ParameterName.Equals(p.ParameterName))
                        p1.Value = p.Value;
            }

        }
    }

}
