using System;
using System.Collections;
using System.IO;
using NDO.Shell;
using NDO.Common;
using NDO.Configuration;

namespace NDO.Tools
{
    /// <summary>
    /// Fills one NVelocity template per configured provider, either for all chosen tables at once
    /// (preview) or once per table into files.
    /// </summary>
    public class SimpleGenerator : Generator
    {
        private string templateName;
        //the path of the template file
        public string TemplateName
        {
            get
            {
                return templateName;
            }
        }

        private string outDir;
        //the directory of output files
        public string OutDir
        {
            get
            {
                return outDir;
            }
        }

        /// <summary>
        /// Init replaces this default with the configured outExtensionName when that key is given.
        /// </summary>
        private string extensionName = ".cs";
        public string ExtensionName
        {
            get
            {
                return extensionName;
            }
        }

        //获取输出文件名
        public string GetOutFileName(string modelName)
        {
            // Joins with the platform's separator: outDir "Out", model "User", ".cs" gives
            // "Out/User.cs" here ("Out\User.cs" on Windows).
            return Path.Combine(outDir, modelName + extensionName);
        }

        //获取一个String log信息
        protected StringWriter GetLog()
        {
            return new StringWriter();
        }

        //关闭此log.
        protected void CloseLog(StringWriter log)
        {
            log.Close();
        }

        private Helper helper = null;
        private string helperName = null;
        public Helper Helper
        {
            // Created lazily and cached; a blank helper name gives CSHelper.
            get
            {
                if (helper != null)
                {
                    return helper;
                }
                if (helperName == null || helperName.Trim() == "")
                {
                    helper = new CSHelper();
                }
                else
                {
                    try
                    {
                        Type type = ReflectionInfo.ClassForName(helperName);
                        helper = Activator.CreateInstance(type) as Helper;
                    }
                    catch (Exception ex)
                    {
                        // A helper type that cannot be loaded or created is logged in LogInfo,
                        // which a run then adds its own log to, and replaced by CSHelper, so
                        // generation continues with C# mappings.
                        LogInfo += ex.Message;
                        helper = new CSHelper();
                    }
                }
                return helper;
            }
        }

        private NVelocityShell vs = null;
        public override void Init(NDO.Configuration.Provider p)
        {
            // The template path is relative to TemplatePath.
            templateName = Generator.TemplatePath + p["templateName"];
            outDir = p["outDir"];
            helperName = p["helper"];
            if (p["outExtensionName"] != null)
                extensionName = p["outExtensionName"];
            vs = new NVelocityShell(templateName);
            // Every provider setting becomes a template variable under its own key, so templates
            // can read custom settings directly.
            foreach (string key in p.AllKeys)
            {
                vs.Put(key, p[key]);
            }
        }


        public override string GeneratePreviewCode(string[] tbNames)
        {
            StringWriter log = this.GetLog();
            LogInfo = null;
            log.WriteLine("Generating Preview Code .......");
            ArrayList list = new ArrayList(tbNames.Length);
            // Names not in the table list are treated as views.
            foreach (string name in tbNames)
            {
                if (Array.IndexOf(Driver.GetTableList(), name) != -1)
                {
                    list.Add(Driver.GetTableSchema(name));
                }
                else
                {
                    list.Add(Driver.GetViewSchema(name));
                }
                log.WriteLine("Generate " + name);
            }
            // The preview template receives the whole list as "tbs", while Generate gives one
            // schema per run as "tb"; each removes the other's value, so one template can serve
            // both modes.
            vs.Remove("tb");
            vs.Put("driver", Driver);
            vs.Put("tbs", list);
            vs.Put("helper", Helper);
            string result = vs.Invoke();
            log.WriteLine("Generate Done!");
            LogInfo += log.ToString();
            this.CloseLog(log);
            return result;
        }

        public override void Generate(string[] tbNames)
        {
            StringWriter log = this.GetLog();
            // Without a usable output folder nothing is written and the reason is left in LogInfo.
            if (Generator.CheckDirectory(this.outDir) == false)
            {
                log.WriteLine("必须正确的配置输出目录！");
                LogInfo = log.ToString();
                this.CloseLog(log);
                return;
            }
            object tableSchema = null;
            LogInfo = null;
            log.WriteLine("Generating Code .......");

            foreach (string name in tbNames)
            {
                // The schema is first read as a table for every name, views included, before the
                // branch below chooses the table or view read.
                tableSchema=Driver.GetTableSchema(name);
                if (Array.IndexOf(base.Driver.GetTableList(), name) != -1)
                {
                    tableSchema = Driver.GetTableSchema(name);
                }
                else
                {
                    tableSchema = Driver.GetViewSchema(name);
                }
                // The same shell is reused, so values put for the previous table stay until
                // overwritten here.
                vs.Remove("tbs");
                vs.Put("helper", Helper);
                vs.Put("tb", tableSchema);
                vs.Put("driver", Driver);
                // Each table overwrites any existing file named after it in outDir.
                Generator.WriteFile(this.GetOutFileName(name), vs.Invoke());
                log.WriteLine(String.Format("Create {0}", name));
                log.WriteLine("\t" + this.GetOutFileName(name));
            }
            log.WriteLine("Generate Done!");
            LogInfo += log.ToString();
            this.CloseLog(log);
        }
    }
}
