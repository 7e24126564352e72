/*
 * Tests the NDO.Shell tools: the NVelocity template shell, the ARBuilder entity generator, the
 * Visual Basic script shell and engine, and StringHelper's database type mapping. Generated C# is
 * checked by compiling it in memory with Roslyn against the runtime's System assemblies and the
 * NDO assembly. For identity keys, the compiled entity is also loaded and saved through
 * ActiveRecord. Several tests first drop and recreate tables through Db.Exec, using MySQL-style
 * SQL, so they need the database that DBProvider is configured for. ToolsTests also uses
 * CompileErrors to check the code that Generator writes.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using NDO.Provider;
using NDO.Shell;
using Xunit;

namespace NDO.Tests
{
    /// <summary>
    /// Event source for ScriptEngineWithObjectsReferencesAndEvents: the script's OnTick handler is
    /// bound to Tick and counts its calls in the public Ticks field, so the test can read how many
    /// raises reached the script.
    /// </summary>
    public class Ticker
    {
        public event EventHandler Tick;
        public int Ticks;

        /// <summary>
        /// Calls the delegate directly; the test raises it only after engine.Run has attached the
        /// script's handler.
        /// </summary>
        public void Raise()
        {
            Tick(this, EventArgs.Empty);
        }
    }

    public class ShellTests
    {
        /// <summary>
        /// Compiles C# source against NDO and the runtime; returns the errors.
        /// </summary>
        public static string[] CompileErrors(params string[] sources)
        {
            // Keeps only Error-severity diagnostics, so warnings in generated code do not fail a
            // test; an empty array means all the sources compile together as one assembly.
            return Compile(sources).GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error).Select(d => d.ToString()).ToArray();
        }

        /// <summary>
        /// Builds a Roslyn compilation of a library named generated. References are every
        /// System*.dll next to the running corlib, plus netstandard.dll and the assembly holding
        /// NDO.ActiveRecord. Files that AssemblyName.GetAssemblyName rejects are not managed
        /// assemblies and cannot be metadata references, so they are dropped.
        /// </summary>
        private static CSharpCompilation Compile(params string[] sources)
        {
            string runtime = Path.GetDirectoryName(typeof(object).Assembly.Location);
            var refs = Directory.GetFiles(runtime, "System*.dll").Concat(new[] { typeof(NDO.ActiveRecord).Assembly.Location, Path.Combine(runtime, "netstandard.dll") })
                .Where(f => { try { AssemblyName.GetAssemblyName(f); return true; } catch { return false; } })
                .Select(f => MetadataReference.CreateFromFile(f));
            return CSharpCompilation.Create("generated", sources.Select(s => CSharpSyntaxTree.ParseText(s)), refs,
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
        }

        [Fact]
        public void TemplateRendersItsContext()
        {
            NVelocityShell sh = new NVelocityShell("Shell.vm");
            sh.Put("name", "Ann");
            sh.Put("cols", new[] { "int", "varchar" });
            sh.Put("helper", new StringHelper());
            // The expected text shows both the $name and ${name} forms replaced, each cols entry
            // with its 1-based position, and an unknown reference such as $missing.Name kept as
            // written rather than rendered empty.
            Assert.Equal("Hello Ann and Ann!\n1:INT=int,\n2:VARCHAR=string\ntwo\n$missing.Name \n", sh.Invoke());
            // Once the key is removed from the context, both references stay literal instead of
            // becoming empty text.
            sh.Remove("name");
            Assert.StartsWith("Hello $name and ${name}!", sh.Invoke());

            // A missing template does not throw: Invoke returns an empty string and writes a
            // message to Trace. A listener captures that message and is removed in finally, so
            // later tests do not write into this StringWriter.
            StringWriter log = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(log);
            Trace.Listeners.Add(listener);
            try
            {
                Assert.Equal("", new NVelocityShell("NoSuch.vm").Invoke());
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            Assert.Contains("cannot find template NoSuch.vm", log.ToString());
        }

        [Fact]
        public void ARBuilderWritesEntitiesThatCompile()
        {
            // The two tables cover an identity key, NOT NULL and nullable columns of several
            // types, and a BIGINT key with a TEXT column, so the generated property types can be
            // checked.
            Db.Exec("DROP TABLE IF EXISTS ab_item", "DROP TABLE IF EXISTS ab_tag",
                "CREATE TABLE ab_item (id INT AUTO_INCREMENT PRIMARY KEY, title VARCHAR(40) NOT NULL, price DECIMAL(8,2) NULL, made DATETIME NULL, flag BIT NULL)",
                "CREATE TABLE ab_tag (tag_id BIGINT PRIMARY KEY, label TEXT NULL)");
            // The three-argument Create sets the class name for one table. The generated class
            // passes the table name to the ActiveRecord base constructor and reads columns through
            // the indexer by column name.
            string one = new ARBuilder().Create("ab_item", "Gen.One", "Item");
            Assert.Contains("public class Item : ActiveRecord", one);
            Assert.Contains("base(\"ab_item\")", one);
            Assert.Contains("public decimal Price", one);
            Assert.Contains("public DateTime Made", one);
            Assert.Contains("this[\"title\"]", one);

            // The list overload, given a connection string, uses each table name as the class name
            // and capitalises only the first letter of a property, so tag_id becomes Tag_id.
            string two = new ARBuilder(DBProvider.Instance.ConnectionString).Create(new[] { "ab_item", "ab_tag" }, "Gen.Two");
            Assert.Contains("public class ab_tag : ActiveRecord", two);
            Assert.Contains("public long Tag_id", two);
            Assert.Contains("public string Label", two);
            // Both outputs are compiled together, so they must not clash; they use separate
            // namespaces, Gen.One and Gen.Two.
            Assert.Equal(new string[0], CompileErrors(one, two));
        }

        [Fact]
        public void ARBuilderEntitiesReadTheirIdentityKeyAfterSave()
        {
            Db.Exec("DROP TABLE IF EXISTS ab_key", "CREATE TABLE ab_key (id INT AUTO_INCREMENT PRIMARY KEY, title VARCHAR(40) NOT NULL)");
            ARBuilder builder = new ARBuilder();
            int expected = 0;
            // The single-table and list overloads are both tried on the same freshly recreated
            // table. The AUTO_INCREMENT id continues across the two iterations, so the first save
            // must give 1 and the second 2.
            foreach (string source in new[] { builder.Create("ab_key", "Gen.Key", "Item"), builder.Create(new[] { "ab_key" }, "Gen.Keys") })
            {
                // Each source is emitted to memory and loaded as its own assembly; its single
                // ActiveRecord subclass is created through the parameterless constructor.
                MemoryStream dll = new MemoryStream();
                Assert.True(Compile(source).Emit(dll).Success);
                Type type = Assembly.Load(dll.ToArray()).GetTypes().Single(t => t.IsSubclassOf(typeof(NDO.ActiveRecord)));
                NDO.ActiveRecord item = (NDO.ActiveRecord)Activator.CreateInstance(type);
                item["title"] = "t";
                item.Save();
                // Id is read by reflection because the type is known only at run time; equal to
                // expected means Save read the generated key back into the entity.
                Assert.Equal(++expected, type.GetProperty("Id").GetValue(item));
            }
        }

        [Fact]
        public void ScriptShellRunsVisualBasic()
        {
            // A script body runs as a function: locals and Return work, and the result comes back
            // as an object, 6 here.
            Assert.Equal(6, new ScriptShell().Invoke("Dim a As Integer = 2\nReturn a * 3"));

            ScriptShell shell = new ScriptShell();
            // Context entries are visible in the script by name and are the same object: Add
            // changes this ArrayList, so IndexOf then gives 2.
            shell.Context["list"] = new ArrayList { "a", "b" };
            Assert.Equal(2, shell.Invoke("list.Add(\"c\")\nReturn list.IndexOf(\"c\")"));
            // NDO.dll is listed in the config's "vsa" section.
            Assert.Equal("\t", shell.Invoke("Return NDO.Cons.NewLineTab.Substring(NDO.Cons.NewLine.Length)"));

            // Compile errors raise ScriptCompileException; its message starts with the line and
            // column, then repeats the offending source line.
            ScriptCompileException ex = Assert.Throws<ScriptCompileException>(() => new ScriptShell().Invoke("Return nothere + 1"));
            Assert.StartsWith("Error on line 9, col 16\r\n        Return nothere + 1\r\n", ex.Message);
            // A failure while running keeps the place where it was raised.
            Exception thrown = Assert.ThrowsAny<Exception>(() => new ScriptShell().Invoke("Throw New System.InvalidOperationException(\"x\")"));
            Assert.Contains("ScriptEngine.Invoke", thrown.StackTrace);

            ScriptShell js = new ScriptShell();
            js.LanguageType = ScriptLanguageType.js;
            // Setting LanguageType to js fails at compile time, with a message naming JScript.
            Assert.Contains("JScript", Assert.Throws<ScriptCompileException>(() => js.Invoke("return 1;")).Message);
        }

        [Fact]
        public void VsaSectionNeedsEachLocation()
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml("<vsa><reference location=\"NDO.dll\" /><reference location=\" \" /></vsa>");
            // One reference element with a blank location makes the section handler throw
            // ArgumentNullException, even though the other reference is valid.
            Assert.Throws<ArgumentNullException>(() => new ScriptShellHandler().Create(null, null, doc.DocumentElement));
        }

        [Fact]
        public void ScriptEngineWithObjectsReferencesAndEvents()
        {
            ScriptEngine engine = new ScriptEngine("tests");
            // Binding an event source to a module whose code has not been added yet throws
            // InvalidOperationException, so AddCode must come first.
            Assert.Throws<InvalidOperationException>(() => engine.AddEventSourceObject("Main", "ticker", new Ticker()));
            // References can be given as an assembly name, a type, or an Assembly.
            engine.AddReference("System.Collections");
            engine.AddReference(typeof(Ticker));
            engine.AddReference(typeof(NDO.Cons).Assembly);
            Ticker ticker = new Ticker();
            // AddObject makes greeting a global name, usable from a class as well as a module, as
            // Greeter.Greet shows.
            engine.AddObject("greeting", "hi");
            engine.AddCode("Main", "Public Module Main\n"
                + "    Public Function Twice(s As String) As String\n        Return s & s\n    End Function\n"
                + "    Sub OnTick(sender As Object, e As System.EventArgs) Handles ticker.Tick\n        ticker.Ticks += 1\n    End Sub\n"
                + "End Module\n"
                + "Public Class Greeter\n    Public Function Greet() As String\n        Return greeting & \"!\"\n    End Function\nEnd Class\n");
            // Binding the ticker to module Main lets its Handles ticker.Tick clause attach; after
            // Run, each Raise reaches OnTick.
            engine.AddEventSourceObject("Main", "ticker", ticker);
            engine.Run();
            ticker.Raise();
            ticker.Raise();
            Assert.Equal(2, ticker.Ticks);
            // Invoke names the member as Module.Method or Class.Method and passes an argument
            // array, which is empty when there are no arguments.
            Assert.Equal("abab", engine.Invoke("Main.Twice", new object[] { "ab" }));
            Assert.Equal("hi!", engine.Invoke("Greeter.Greet", new object[0]));
            engine.Close();
        }

        [Fact]
        public void DbTypeToCSAsTheTemplatesUseIt()
        {
            StringHelper h = new StringHelper();
            // Input is trimmed and case-insensitive, so " NVarChar " gives string; float maps to
            // decimal, and blank input gives an empty string rather than throwing.
            Assert.Equal("string", h.DbTypeToCS(" NVarChar "));
            Assert.Equal("DateTime", h.DbTypeToCS("datetime"));
            Assert.Equal("decimal", h.DbTypeToCS("float"));
            Assert.Equal("byte[]", h.DbTypeToCS("blob"));
            Assert.Equal("Guid", h.DbTypeToCS("uniqueidentifier"));
            Assert.Equal("string", h.DbTypeToCS("xml"));
            Assert.Equal("", h.DbTypeToCS(" "));
        }
    }
}
