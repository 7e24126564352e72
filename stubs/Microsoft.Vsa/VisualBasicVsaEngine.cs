// Stand-in for Microsoft.VisualBasic.Vsa (the VB script engine, which no longer exists): code
// items compile through Roslyn's Visual Basic compiler into an assembly under RootNamespace.
namespace Microsoft.VisualBasic.Vsa
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.VisualBasic;
    using Microsoft.Vsa;

    public class VsaEngine : VsaEngineBase
    {
        private static readonly Regex TypeHeader = new Regex(
            @"^[ \t]*((Public|Friend|Private)[ \t]+)?(Module|Class)[ \t]+\w+[^\n]*\n",
            RegexOptions.IgnoreCase | RegexOptions.Multiline);

        /// <summary>
        /// References: the runtime's own assemblies, the reference items and the assemblies of
        /// the globals' and event sources' types. Each global becomes a field of a module; each
        /// event source a WithEvents field of its code item's first module or class, so that
        /// Handles can name it.
        /// </summary>
        protected override Assembly Build()
        {
            Dictionary<string, MetadataReference> refs = new Dictionary<string, MetadataReference>(StringComparer.OrdinalIgnoreCase);
            string runtime = Path.GetDirectoryName(typeof(object).Assembly.Location);
            foreach (string file in Directory.GetFiles(runtime, "*.dll"))
                AddReference(refs, file);
            List<SyntaxTree> trees = new List<SyntaxTree>();
            List<int[]> injected = new List<int[]>();
            StringBuilder globals = new StringBuilder();
            foreach (VsaItem item in (VsaItems)Items)
            {
                if (item.ItemType == VsaItemType.Reference)
                    AddReference(refs, item.AssemblyName);
                else if (item.ItemType == VsaItemType.AppGlobal)
                    globals.Append("    Public ").Append(item.Name).Append(" As ").Append(TypeName(refs, item.TypeString)).Append("\n");
                else
                {
                    string code = item.SourceText.Replace("\r\n", "\n");
                    Match header = TypeHeader.Match(code);
                    if (item.EventSources.Count > 0 && header.Success)
                    {
                        StringBuilder fields = new StringBuilder();
                        string shared = header.Groups[3].Value.ToLower() == "module" ? "" : "Shared ";
                        foreach (string source in item.EventSources.Keys)
                            fields.Append("Public ").Append(shared).Append("WithEvents ").Append(source).Append(" As ")
                                .Append(TypeName(refs, (string)item.EventSources[source])).Append("\n");
                        code = code.Insert(header.Index + header.Length, fields.ToString());
                        injected.Add(new int[] { code.Substring(0, header.Index).Split('\n').Length, item.EventSources.Count });
                    }
                    else
                        injected.Add(new int[] { int.MaxValue, 0 });
                    trees.Add(VisualBasicSyntaxTree.ParseText(code, path: item.Name));
                }
            }
            if (globals.Length > 0)
                trees.Add(VisualBasicSyntaxTree.ParseText("Public Module " + GlobalsModule + "\n" + globals + "End Module\n"));

            VisualBasicCompilation compilation = VisualBasicCompilation.Create(
                "vsa" + Guid.NewGuid().ToString("N"), trees, refs.Values,
                new VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary, rootNamespace: RootNamespace ?? ""));
            using (MemoryStream pe = new MemoryStream())
            {
                var result = compilation.Emit(pe);
                if (result.Success)
                    return Assembly.Load(pe.ToArray());
                foreach (Diagnostic d in result.Diagnostics)
                {
                    if (d.Severity != DiagnosticSeverity.Error)
                        continue;
                    FileLinePositionSpan span = d.Location.GetLineSpan();
                    int line = span.StartLinePosition.Line;
                    string text = d.Location.SourceTree == null ? "" : d.Location.SourceTree.GetText().Lines[line].ToString();
                    int tree = trees.IndexOf(d.Location.SourceTree);
                    // Lines after the injected WithEvents lines keep the numbers of the script.
                    if (tree >= 0 && tree < injected.Count && line >= injected[tree][0])
                        line -= injected[tree][1];
                    if (!Site.OnCompilerError(new VsaError(line + 1, span.StartLinePosition.Character + 1, text, d.GetMessage())))
                        break;
                }
                return null;
            }
        }

        private static void AddReference(Dictionary<string, MetadataReference> refs, string file)
        {
            if (string.IsNullOrEmpty(file) || refs.ContainsKey(Path.GetFileName(file)))
                return;
            try
            {
                using (FileStream fs = File.OpenRead(file))
                using (System.Reflection.PortableExecutable.PEReader pe = new System.Reflection.PortableExecutable.PEReader(fs))
                    if (!pe.HasMetadata)
                        return;
                refs[Path.GetFileName(file)] = MetadataReference.CreateFromFile(file);
            }
            catch (BadImageFormatException)
            {
            }
        }

        /// <summary>
        /// The VB name of a loaded type, whose assembly and its base types' become references.
        /// </summary>
        private static string TypeName(Dictionary<string, MetadataReference> refs, string typeString)
        {
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = asm.GetType(typeString);
                if (t != null)
                {
                    for (; t != null; t = t.BaseType)
                        AddReference(refs, t.Assembly.Location);
                    break;
                }
            }
            return "Global." + typeString.Replace('+', '.');
        }
    }
}
