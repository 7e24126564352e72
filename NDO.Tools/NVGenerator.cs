/*
 * Generates C# and NVelocity source from database table schemas by rendering NVelocity templates.
 * Each method asks Provider for a TableSchema per table name, puts values into a new
 * NVelocityShell, and then calls Invoke to render. Preview output is returned as one string, while
 * model, controller and view output is written to files through WriteFile. LogInfo is reset at the
 * start of each run and appended to as each file is produced.
 */
using System;
using System.IO;
using System.Collections;
using NDO.Tools;
using NDO.Shell;


namespace NDO.Tools
{

	public class NVGenerator : Generator
	{
		/// <summary>
		/// Renders every requested table through one preview template and returns the text without
		/// writing any files. The other template names are passed in as strings so the preview
		/// template can refer to them.
		/// </summary>
		public override string GeneratePreviewCode(string[] tbNames,bool isIncludeMetaData,bool isRails)
		{
			CheckDirectory(ViewOutDir);
			// All schemas are loaded before rendering, because the preview template is given the
			// whole list as "tbs".
			ArrayList tbs = new ArrayList(tbNames.Length);
			foreach(string name in tbNames)
			{
				tbs.Add(Provider.GetTableSchema(name));
			}			
			LogInfo = "Generating Preview Code .......";
			NVelocityShell nshell = new NVelocityShell(this.PreviewTemplateName);
			nshell.Put("ns",ModelNameSpace);
			nshell.Put("helper",new StringHelper());
			nshell.Put("tbs",tbs);
			nshell.Put("isRails",isRails);
			nshell.Put("isInMeta",isIncludeMetaData);
			nshell.Put("enVM",this.ModelComponentTemplateName);
			nshell.Put("ctrVM",this.ControllerComponentTemplateName);
			nshell.Put("newVM",this.NewTemplateName);
			nshell.Put("editVM",this.EditTemplateName);
			nshell.Put("listVM",this.ListTemplateName);
			string code = nshell.Invoke();
			LogInfo += "\nDone!";
			return code;
		}

		/// <summary>
		/// Deletes any existing file and creates an empty one before the StreamWriter opens the
		/// path, so whatever was there before is replaced by the rendered code.
		/// </summary>
		private void WriteFile(string tpName,string code)
		{
			if(File.Exists(tpName)) File.Delete(tpName);
			using(File.Create(tpName)){}
			using(StreamWriter sw = new StreamWriter(tpName))
			{
				sw.Write(code);
				sw.Flush();
			}
		}

		/// <summary>
		/// Writes one model file per table name, making a new shell for each table so that no
		/// values carry over from the previous one.
		/// </summary>
		public override void GenerateModel(string[] tbNames,bool isIncludeMetaData)
		{
			// If the model output directory fails CheckDirectory, the exception is thrown before
			// any file is written.
			if(!CheckDirectory(ModelOutDir)) throw new Exception("必须正确的配置模型的输出目录！");
			CheckDirectory(ViewOutDir);
			TableSchema ts = null;
			LogInfo = "Generating Preview Code .......";
			NVelocityShell nshell;
			foreach(string name in tbNames)
			{
				ts = Provider.GetTableSchema(name);
				nshell = new NVelocityShell(ModelTemplateName);
				nshell.Put("ns",ModelNameSpace);
				nshell.Put("tb",ts);			
				nshell.Put("helper",new StringHelper());
				nshell.Put("isInMeta",isIncludeMetaData);
				nshell.Put("enVM",this.ModelComponentTemplateName);
				this.WriteFile(this.GetModelOutFileName(name),nshell.Invoke());
				this.LogInfo += "\n Creating " + name + " Model \n\t" + ModelOutDir + @"\"+ name+ ".cs";
			}
			LogInfo += "\n Done! ";
		}

		/// <summary>
		/// For each table, writes a model, a controller, and list, new and edit views, in that
		/// order, all from one schema fetch.
		/// </summary>
		public override void GenerateMonoRail(string[] tbNames,bool isIncludeMetaData)
		{
			// All three output directories are checked before the loop, so a bad setting stops the
			// run before any output exists.
			if(!CheckDirectory(ModelOutDir)) throw new Exception("必须正确的配置模型的输出目录！");
			if(!CheckDirectory(ControllerOutDir)) throw new Exception("必须正确的配置控制器的输出目录！");
			if(!CheckDirectory(ViewOutDir)) throw new Exception("必须正确的配置视图的输出目录！");
			LogInfo = "Generating Preview Code .......";
			TableSchema ts = null;
			NVelocityShell nshell;
			foreach(string name in tbNames)
			{
				ts = Provider.GetTableSchema(name);
				nshell = new NVelocityShell(ModelTemplateName);
				nshell.Put("ns",ModelNameSpace);
				nshell.Put("tb",ts);			
				nshell.Put("helper",new StringHelper());
				nshell.Put("isInMeta",isIncludeMetaData);
				nshell.Put("enVM",this.ModelComponentTemplateName);
				this.WriteFile(this.GetModelOutFileName(name),nshell.Invoke());
				LogInfo += "\n Creating " + name + "  Model \n\t" + ModelOutDir + @"\"+ name+ ".cs";


				//controller
				nshell = new NVelocityShell(this.ControllerTemplateName);
				nshell.Put("ctrNS",ControllerNameSpace);
				nshell.Put("enNS",ModelNameSpace);
				nshell.Put("tb",ts);			
				nshell.Put("helper",new StringHelper());
				nshell.Put("ctrVM",this.ControllerComponentTemplateName);
				this.WriteFile(this.GetControllerOutFileName(name),nshell.Invoke());
				LogInfo += "\n Creating " + name + "  Controller \n\t" + ControllerOutDir + @"\"+ name+ "Controller.cs";

				//views
				//list.vm
				CheckDirectory(ViewOutDir+"/"+name);
				nshell = new NVelocityShell(this.ListTemplateName);
				nshell.Put("tb",ts);			
				nshell.Put("helper",new StringHelper());
				this.WriteFile(this.GetListOutFileName(name),nshell.Invoke());
				// The logged path is built by hand with backslashes; the file itself is written to
				// the path GetListOutFileName returns.
				LogInfo += "\n Creating " + name + "  list.vm \n\t" + ViewOutDir + @"\"+ name+                   @"\list.vm";

				//new.vm
				nshell = new NVelocityShell(this.NewTemplateName);
				nshell.Put("tb",ts);			
				nshell.Put("helper",new StringHelper());
				this.WriteFile(this.GetNewOutFileName(name),nshell.Invoke());
				LogInfo += "\n Creating " + name + "  new.vm \n\t" + ViewOutDir + @"\"+ name+                   @"\new.vm";

				//edit.vm
				nshell = new NVelocityShell(this.EditTemplateName);
				nshell.Put("tb",ts);			
				nshell.Put("helper",new StringHelper());
				this.WriteFile(this.GetEditOutFileName(name),nshell.Invoke());
				LogInfo += "\n Creating " + name + "  edit.vm \n\t" + ViewOutDir + @"\"+ name+                   @"\edit.vm";
			}
			LogInfo += "\n Done! ";
		}
	}
}
