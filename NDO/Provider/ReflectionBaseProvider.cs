using System.Data;
using System;
using System.Reflection;
using System.IO;
namespace NDO.Provider
{
	#region 反射型Provider基类
	/// <summary>
	/// Base for drivers whose ADO.NET types are found by name at run time, so the driver assembly
	/// need not be referenced when compiling.
	/// </summary>
	public abstract class ReflectionBaseProvider:DBProvider 
	{
		private Type connectionType=null;
		private Type commandType=null;		
		private Type dataAdapterType=null;
		private Type dataParameterType=null;
		
		#region construction
		public ReflectionBaseProvider(string providerAssemblyName
									,string connectionTypeName
									,string dataParameterTypeName
									,string commandType
									,string dataAdapterType) 
		{
			Init(providerAssemblyName
				,connectionTypeName
				,dataParameterTypeName
				,commandType
				,dataAdapterType);
		}

		private void Init(string providerAssemblyName
						,string connectionTypeName
						,string dataParameterTypeName
						,string commandTypeName
						,string dataAdapterTypeName)
		{
			//检查当前加载的Assembly类型
			Assembly[] asms=System.AppDomain.CurrentDomain.GetAssemblies();
			// The first assembly whose simple name matches supplies all four types, and the search
			// stops there even if some of those types are not found in it.
			foreach(Assembly asm in asms)
			{
				if(SearchProviderType(asm,providerAssemblyName
										,connectionTypeName
										,dataParameterTypeName
										,commandTypeName
										,dataAdapterTypeName))break;
			}
			//如果没有找到，尝试在Bin下手动加载
			if(this.connectionType==null)
			{
				// This is reached only when no loaded assembly matched. Every file ending in
				// ".dll" in the base directory is loaded in turn until one matches.
				string binPath=System.AppDomain.CurrentDomain.BaseDirectory;
				foreach(string file in Directory.GetFiles(binPath))
				{
					if(file.ToLower().EndsWith(".dll"))
					{
						// A native library is no assembly and cannot hold the driver: it is passed over.
						Assembly asm;
						try { asm=Assembly.LoadFile(file); }
						catch(BadImageFormatException) { continue; }
						if(SearchProviderType(asm,providerAssemblyName
												,connectionTypeName
												,dataParameterTypeName
												,commandTypeName
												,dataAdapterTypeName))break;
					}
				}
			}

			// Only the connection type is checked. The command, adapter and parameter types may
			// still be null after a match.
			if(this.connectionType==null)
				throw new NullReferenceException("Not Found "+providerAssemblyName+" Assembly");
		}

		private bool SearchProviderType(Assembly asm
										,string providerAssemblyName
										,string connectionTypeName
										,string dataParameterTypeName
										,string commandTypeName
										,string dataAdapterTypeName)
		{
			if(asm.GetName().Name==providerAssemblyName)
			{
				connectionType=asm.GetType(connectionTypeName);
				dataParameterType=asm.GetType(dataParameterTypeName);
				commandType=asm.GetType(commandTypeName);
				dataAdapterType=asm.GetType(dataAdapterTypeName);
				return true;
			}
			else
				return false;
		}
		#endregion


		public System.Type ConnectionType 
		{
			get { return connectionType; }
		}

		public System.Type DbCommandType 
		{
			get { return commandType; }
		}

		public System.Type DataParameterType 
		{
			get { return dataParameterType; }
		}

		public System.Type DataAdapterType 
		{
			get { return dataAdapterType; }
		}

		#region create the ado.net object
		/// <summary>
		/// Each provider keeps its own templates, of its own driver's types.
		/// </summary>
		private IDbConnection conn=null;
		private IDbCommand cmd=null;
		private IDbDataAdapter adp=null;

		/// <summary>
		/// 创建连接
		/// </summary>
		/// <returns></returns>
		public override System.Data.IDbConnection CreateConnection() 
		{
			if (conn == null) 
			{
				conn = Activator.CreateInstance(this.ConnectionType) as IDbConnection;
				conn.ConnectionString = this.ConnectionString;
			}
			// Each call returns a clone, so callers never share the template instance itself. The
			// provider's string may have changed since the template was made, so each clone takes
			// the current one.
			IDbConnection clone = (conn as ICloneable).Clone() as IDbConnection;
			clone.ConnectionString = this.ConnectionString;
			return clone;
		}

		/// <summary>
		/// 创建Command
		/// </summary>
		/// <returns></returns>
		public override System.Data.IDbCommand CreateCommand() 
		{
			if (cmd == null)
				cmd = Activator.CreateInstance(this.DbCommandType) as IDbCommand;
			return (cmd as ICloneable).Clone() as IDbCommand;
		}

		/// <summary>
		/// 创建DataAdapter
		/// </summary>
		/// <returns></returns>
		public override System.Data.IDbDataAdapter CreateDataAdapter() 
		{
			if (adp == null)
				adp =Activator.CreateInstance(this.DataAdapterType) as IDbDataAdapter;
			return (adp as ICloneable).Clone() as IDbDataAdapter;
		}
		
		/// <summary>
		/// 创建Parameter: a new one each time, not a clone, since a driver's clone keeps a fixed type
		/// and a new parameter takes its type from its value.
		/// </summary>
		/// <returns></returns>
		public override IDataParameter CreateParameter() 
		{
			return Activator.CreateInstance(this.DataParameterType) as IDataParameter;
		}
		

		/// <summary>
		/// Size is set by reflection because IDataParameter does not expose it. This fails if the
		/// runtime type has no settable Size property.
		/// </summary>
		public override IDataParameter CreateParameter(string paramName,DbType dbType,int size,ParameterDirection direction)
		{
			IDataParameter idp = base.CreateParameter(paramName,dbType,direction);
			Type t = idp.GetType();
			MethodInfo m = t.GetProperty("Size").GetSetMethod();
			m.Invoke(idp,new Object[]{size});
			return idp;
		}
		#endregion
		
	}
	#endregion
}
