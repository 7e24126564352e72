using System;

namespace NDO.Configuration
{
	/// <summary>
	/// ProviderFactory 按配置节中 provider 的 type 创建实例.
	/// </summary>
	public sealed class ProviderFactory
	{
		private ProviderFactory(){}

		/// <summary>
		/// Creates the class named by the type attribute of the named provider of the section.
		/// </summary>
		public static object CreateProvider(string sectionName, string providerName)
		{
			ProviderConfiguration config = ProviderConfiguration.GetProviderConfiguration(sectionName);
			if(config == null)
				throw new NotFoundException("配置节 " + sectionName + " 不存在!");
			if(!config.ContainsKey(providerName))
				throw new NotFoundException("请确保 " + providerName + " 已经配置!");
			return Activator.CreateInstance(NDO.Common.ReflectionInfo.ClassForName(config[providerName].Type));
		}
	}
}
