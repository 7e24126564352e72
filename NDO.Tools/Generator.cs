/*
 * Base for code generators configured in the "generator" provider section. GetInstance creates
 * each named generator once, initializes it from its configuration entry, attaches the database
 * driver and output language, and caches it for later calls. Subclasses implement preview and file
 * generation and can use the static helpers to create the output directory and write files.
 */
using System;
using System.IO;
using NDO.Configuration;

namespace NDO.Tools
{
    public abstract class Generator
    {
        public static readonly string TemplatePath = "Templates" + Path.DirectorySeparatorChar;
        public static readonly string ComponengPath = Path.Combine("Templates", "Components") + Path.DirectorySeparatorChar;
        private static readonly object objLock = new object();

        private static System.Collections.Hashtable Caches = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
        /// <summary>
        /// Field initializers run before the static constructor, so this lookup happens first. A
        /// missing section makes the constructor throw, and the type then cannot be used at all.
        /// </summary>
        public static ProviderConfiguration providerConfig = ProviderConfiguration.GetProviderConfiguration("generator");

        static Generator()
        {
            if (providerConfig == null)
            {
                throw new NotFoundException("请正确的配置generator 节点!");
            }
        }

        /// <summary>
        /// 获取生成器的实现
        /// </summary>
        public static Generator GetInstance(string providerName)
        {
            if (!providerConfig.ContainsKey(providerName))
            {
                throw new NotFoundException("请确保 " + providerName + " 已经配置!");
            }
            // Fast path outside the lock: Caches is a synchronized Hashtable, and a hit returns
            // the cached generator without locking.
            if (Caches.ContainsKey(providerName))
            {
                return Caches[providerName] as Generator;
            }
            Generator gener = null;
            lock (objLock)
            {
                // Another caller may have created it while this one waited for the lock.
                gener = Caches[providerName] as Generator;
                if (gener == null)
                {
                    // Init runs before Driver is assigned, so an Init implementation cannot use
                    // Driver.
                    gener = ProviderFactory.CreateProvider("generator", providerName) as Generator;
                    gener.Init(providerConfig[providerName]);
                    gener.Driver = NDO.Provider.DBProvider.Instance;
                    gener.outLanguage = providerConfig[providerName]["outLanguage"];
                    // The outLanguage setting is trimmed and upper-cased, so " csharp " becomes
                    // "CSHARP"; a missing or blank value defaults to "CSHARP".
                    if (gener.outLanguage != null && gener.outLanguage.Trim() != "")
                    {
                        gener.outLanguage = gener.outLanguage.ToUpper().Trim();
                    }
                    else
                    {
                        gener.outLanguage = "CSHARP";
                    }
                    // Stored only after full setup, so the unlocked fast path never returns a
                    // half-initialized generator.
                    Caches[providerName] = gener;
                }
            }
            return gener;
        }

        /// <summary>
        /// 代码生成器实例　
        /// 按照　configuration 中配置中 default 指定的生成器．
        /// </summary>
        public static Generator Instance
        {
            get
            {
                // Each read goes through GetInstance, so the default generator is built once and
                // then served from the cache.
                return Generator.GetInstance(providerConfig.DefaultProviderName);
            }
        }

        public NDO.Provider.DBProvider Driver = null;
        public string LogInfo;
        private string outLanguage;
        public string OutLanguage
        {
            get { return outLanguage; }
        }

        /// <summary>
        /// 生成代码的预览
        /// </summary>
        /// <param name="tbNames"></param>
        /// <returns>get速览代码</returns>
        public abstract string GeneratePreviewCode(string[] tbNames);

        /// <summary>
        /// 依据选择的表名生成CS模型
        /// </summary>
        /// <param name="tbNames">表名</param>
        public abstract void Generate(string[] tbNames);

        /// <summary>
        /// 初始化
        /// </summary>
        public abstract void Init(NDO.Configuration.Provider p);

        /// <summary>
        /// 依据条件新建一个目录
        /// </summary>
        /// <param name="dirName">目录名称</param>
        protected static bool CheckDirectory(string dirName)
        {
            // Returns false for a null or blank name without touching the file system; otherwise
            // it creates the directory, with any missing parents, when it is absent.
            if (dirName != null && dirName.Trim() != "")
            {
                if (!System.IO.Directory.Exists(dirName))
                {
                    System.IO.Directory.CreateDirectory(dirName);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 写文件
        /// </summary>
        /// <param name="tpName">文件名</param>
        /// <param name="code">写入的代码</param>
        protected static void WriteFile(string tpName, string code)
        {
            if (System.IO.File.Exists(tpName))
            {
                System.IO.File.Delete(tpName);
            }
            // File.Create leaves an empty file and its handle is closed at once, so the
            // StreamWriter below can open the same path.
            using (System.IO.File.Create(tpName)) { }
            using (TextWriter tw = new StreamWriter(tpName))
            {
                tw.Write(code);
                tw.Flush();
            }
        }

    }
}
