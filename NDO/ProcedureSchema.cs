/*
 * Models a stored procedure's metadata: owner, name, the database schema it belongs to, and its
 * parameters grouped in five lists, one for all of them and one per direction. The lists start
 * empty and are independent, so adding a parameter to one does not add it to any other.
 * ParameterSchemaCollection finds a parameter by exact name. ParameterSchema holds one parameter's
 * type, direction, size, scale, precision and nullability.
 */
using System;
using System.Data;
using System.Collections;

namespace NDO
{
	/// <summary>
	/// ProcedureSchema 存储过程结构类.
	/// </summary>
	public class ProcedureSchema
	{
		#region	Privates
		private DbSchema database=null ;
		private string owner = null;
		private string name= null;
		/// <summary>
		/// Written only by FullName, which recomputes it on each read.
		/// </summary>
		private string fullName=null;
		private ParameterSchemaCollection	parameters=new ParameterSchemaCollection();
		private ParameterSchemaCollection	inParameters=new ParameterSchemaCollection();
		private ParameterSchemaCollection	outParameters=new ParameterSchemaCollection();
		private ParameterSchemaCollection	inOutParameters=new ParameterSchemaCollection();
		private ParameterSchemaCollection	returnValueParameters=new ParameterSchemaCollection();
		#endregion
		#region	Construction
		/// <summary>
		/// Leaves owner, name and database null, so FullName then yields null.
		/// </summary>
		public ProcedureSchema()
		{

		}

		public ProcedureSchema (DbSchema database,string owner,string name)
		{
			this.database=database;
			this.owner=owner;
			this.name=name;
		}
		#endregion
	
		#region	Property
	 
		public	DbSchema	Database
		{
			get
			{
				return database;
			}
			set
			{
				database=value;
			}
		}
	 
		public	string Owner
		{
			get
			{
				return owner;
			}
			set
			{
				owner=value;
			}
		}
	 
		public	string Name
		{
			get
			{
				return name;
			}
			set
			{
				name=value;
			}
		}

		/// <summary>
		/// 取得存储过程的完整名称(所有者.存储过程名)
		/// </summary>
		public	string FullName
		{
			get
			{
				// Whitespace-only owners count as absent. Example: owner "dbo" and name
				// "GetOrders" give "dbo.GetOrders", and owner "  " gives "GetOrders"; a null name
				// with owner "dbo" gives "dbo." because concatenating null adds nothing.
				if(owner!=null&&owner.Trim()!="")
					fullName=owner+"."+name;
				else
					fullName=name;

				return fullName;
			}
		}

		/// <summary>
		/// 所有参数（包括输入参数，输出参数，输入输出参数和返回值参数）
		/// </summary>
		public	ParameterSchemaCollection	Parameters
		{
			get
			{
				return parameters;
			}
			// Replacing a list swaps the reference only; the other four lists are untouched.
			set
			{
				parameters=value;
			}
		}

		/// <summary>
		/// 输入参数
		/// </summary>
		public	ParameterSchemaCollection	InputParameters
		{
			get
			{
				return inParameters;
			}
			set
			{
				inParameters=value;
			}
		}

		/// <summary>
		/// 输出参数
		/// </summary>
		public	ParameterSchemaCollection	OutputParameters
		{
			get
			{
				return outParameters;
			}
			set
			{
				outParameters=value;
			}
		}

		/// <summary>
		/// 输入输出参数
		/// </summary>
		public	ParameterSchemaCollection	InputOutputParameters
		{
			get
			{
				return inOutParameters;
			}
			set
			{
				inOutParameters=value;
			}
		}

		/// <summary>
		/// 返回值
		/// </summary>
		public	ParameterSchemaCollection	ReturnValueParameters
		{
			get
			{
				return returnValueParameters;
			}
			set
			{
				returnValueParameters=value;
			}
		}
		#endregion
		#region		Class	ParameterSchemaCollection
		/// <summary>
		/// 参数集合.
		/// </summary>
		public class ParameterSchemaCollection : CollectionBase
		{
			#region	Construction
			public ParameterSchemaCollection(){}
			#endregion
			#region	Methods

			/// <summary>
			/// 添加到指定的参数
			/// </summary>
			/// <param name="param">参数</param>
			public	void	Add(ParameterSchema param)
			{
				// There is no duplicate check: two parameters with the same name can both be
				// stored, and the name indexer returns the first.
				InnerList.Add(param);
			}

			/// <summary>
			/// 通过名称查找指定的参数.
			/// </summary>
			/// <param name="name">名称.</param>
			public	ParameterSchema	this[string name]
			{
				get
				{
					// A null, empty or whitespace name returns null without scanning. Otherwise
					// the scan compares with ==, which is case-sensitive, so "@Id" does not find
					// "@id".
					if(name!=null&&name.Trim()!="")
						if(InnerList.Count>0){
							foreach(ParameterSchema para in InnerList){
								if(para.Name==name){
									return para;
								}
							}
						}
					
					// Also reached when no parameter matches, so callers must handle null.
					return null;
				}
			}
			#endregion
		}
		#endregion
	
		#region		Class	ParameterSchema
		/// <summary>
		/// 参数对象
		/// </summary>
		public class ParameterSchema
		{
			#region	Privates

			private	ProcedureSchema proc=null;
			private	string name=null;
			private	string nativeType=null;
			/// <summary>
			/// These are value-type fields: with the parameterless constructor the two enum fields
			/// and the ints hold 0 and isNullable is false.
			/// </summary>
			private	DbType dbType;
			private	ParameterDirection direction;
			private	int size;
			private	int scale;
			private	int precision;
			private	bool isNullable;

			#endregion

			#region		Construction

			public ParameterSchema()
			{

			}

			/// <summary>
			/// Sets every field at once; proc is stored, but the parameter is not added to any of
			/// that procedure's lists.
			/// </summary>
			public ParameterSchema(
				ProcedureSchema proc,
				string name,
				string nativeType,
				DbType dbType,
				ParameterDirection direction,
				int size,
				int scale,
				int precision,
				bool isNullable
				)
			{
				this.proc=proc;
				this.name=name;
				this.nativeType=nativeType;
				this.dbType=dbType;
				this.direction=direction;
				this.size=size;
				this.scale=scale;
				this.precision=precision;
				this.isNullable=isNullable;
			}

			#endregion

			#region		Property

			public ProcedureSchema Procedure
			{
				get
				{
					return proc;
				}
				set
				{
					proc=value;
				}
			}

			public	string Name
			{
				get
				{
					return name;
				}
				set
				{
					name=value;
				}
			}

			public	string NativeType
			{
				get
				{
					return nativeType;
				}
				set
				{
					nativeType=value;
				}
			}

			public	DbType DbType
			{
				get
				{
					return dbType;
				}
				set
				{
					dbType=value;
				}
			}

			public	ParameterDirection Direction
			{
				get
				{
					return direction;
				}
				set
				{
					direction=value;
				}
			}

			/// <summary>
			/// Size, Scale and Precision are stored as given, with no range check.
			/// </summary>
			public	int Size
			{
				get
				{
					return size;
				}
				set
				{
					size=value;
				}
			}

			public	int Scale
			{
				get
				{
					return scale;
				}
				set
				{
					scale=value;
				}
			}

			public	int Precision
			{
				get
				{
					return precision;
				}
				set
				{
					precision=value;
				}
			}	

			public	bool IsNullable
			{
				get
				{
					return isNullable;
				}
				set
				{
					isNullable=value;
				}
			}
			#endregion
		}
		#endregion
	}
}
