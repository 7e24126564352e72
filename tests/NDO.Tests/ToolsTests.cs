/*
 * Tests NDO.Tools code generation: Generator instances read from configuration, preview and
 * per-table file output built from table schemas, and the text helpers CSHelper, JavaHelper,
 * RailHelper and StringHelper. Before each test the constructor recreates two tables and a view.
 * The tables include a commented column and identity, char, datetime and bigint columns, to
 * exercise the type mapping. The generated C# is checked with ShellTests.CompileErrors.
 */
using System;
using System.Data;
using System.IO;
using NDO;
using NDO.Provider;
using NDO.Tools;
using Xunit;

namespace NDO.Tests
{
    public class ToolsTests
    {
        public ToolsTests()
        {
            Db.Exec("DROP VIEW IF EXISTS gt_view", "DROP TABLE IF EXISTS gt_a", "DROP TABLE IF EXISTS gt_b",
                "CREATE TABLE gt_a (id INT AUTO_INCREMENT PRIMARY KEY, title VARCHAR(40) NOT NULL COMMENT 'the title', price DECIMAL(8,2) NULL)",
                "CREATE TABLE gt_b (code CHAR(4) PRIMARY KEY, made DATETIME NULL, big BIGINT NOT NULL)",
                "CREATE VIEW gt_view AS SELECT title FROM gt_a");
        }

        [Fact]
        public void ConfiguredGenerators()
        {
            Generator cs = Generator.GetInstance("cs");
            Assert.IsType<SimpleGenerator>(cs);
            // GetInstance("cs") returns the same object as Generator.Instance, so cs is the
            // default configuration. Its driver is the shared DBProvider, and each output file is
            // named after its table inside the generated folder.
            Assert.Same(cs, Generator.Instance);
            Assert.Same(DBProvider.Instance, cs.Driver);
            Assert.Equal("CSHARP", cs.OutLanguage);
            Assert.IsType<NDOHelper>(((SimpleGenerator)cs).Helper);
            Assert.Equal(Path.Combine("Templates", "CSEntity.vm"), ((SimpleGenerator)cs).TemplateName);
            Assert.Equal(Path.Combine("generated", "gt_a.cs"), ((SimpleGenerator)cs).GetOutFileName("gt_a"));
            // An unknown configuration name throws NotFoundException rather than returning null.
            Assert.Throws<NotFoundException>(() => Generator.GetInstance("nope"));

            // The nohelper configuration names a helper class that cannot be loaded. Generation
            // still runs and logs that name, then finishes with CSHelper as the fallback.
            SimpleGenerator fallback = (SimpleGenerator)Generator.GetInstance("nohelper");
            Assert.Equal("JAVA", fallback.OutLanguage);
            // The helper that does not load is named in the run's log.
            fallback.GeneratePreviewCode(new[] { "gt_a" });
            Assert.Contains("No.Such.Helper", fallback.LogInfo);
            Assert.Contains("Generate Done!", fallback.LogInfo);
            Assert.IsType<CSHelper>(fallback.Helper);
            // Without outExtensionName the files keep the default extension.
            Assert.Equal(".cs", ((SimpleGenerator)Generator.GetInstance("blank")).ExtensionName);
        }

        [Fact]
        public void PreviewCoversTablesAndViews()
        {
            Generator g = Generator.Instance;
            // Views are accepted and logged as gt_view is generated. A commented column gets a doc
            // comment line, and the id property converts the indexer value with Convert.ToInt32.
            string code = g.GeneratePreviewCode(new[] { "gt_a", "gt_b", "gt_view" });
            Assert.Contains("namespace Gen.Tools", code);
            Assert.Contains("public class gt_a : ActiveRecord", code);
            Assert.Contains("public class gt_b : ActiveRecord", code);
            Assert.Contains("public object Title", code);
            Assert.Contains("/// the title", code);
            Assert.Contains("get { return System.Convert.ToInt32(this[\"id\"]); }", code);
            Assert.Contains("Generate gt_view", g.LogInfo);
            Assert.Equal(new string[0], ShellTests.CompileErrors(code));
        }

        [Fact]
        public void GenerateWritesOneFilePerTable()
        {
            Generator g = Generator.Instance;
            // A preview runs first, so Generate must not carry over its output: gt_a.cs has no
            // mention of gt_b, and each written path is logged.
            g.GeneratePreviewCode(new[] { "gt_a" });
            g.Generate(new[] { "gt_a", "gt_b" });
            string a = File.ReadAllText(Path.Combine("generated", "gt_a.cs"));
            string b = File.ReadAllText(Path.Combine("generated", "gt_b.cs"));
            Assert.Contains("public class gt_a", a);
            Assert.DoesNotContain("gt_b", a);
            Assert.Contains("public long Big", b);
            Assert.Contains(Path.Combine("generated", "gt_b.cs"), g.LogInfo);
            Assert.Equal(new string[0], ShellTests.CompileErrors(a, b));

            // The blank configuration has no usable output directory, so Generate logs the
            // expected message and writes no file.
            Generator blank = Generator.GetInstance("blank");
            blank.Generate(new[] { "gt_a" });
            Assert.Contains("必须正确的配置输出目录", blank.LogInfo);
            Assert.False(File.Exists(Path.Combine(" ", "gt_a")));
        }

        [Fact]
        public void HelpersWriteTheirText()
        {
            // Helpers take a ColumnSchema; only Name and DbType are set, and the field name is the
            // property name with a lower-case first letter.
            TableSchema.ColumnSchema col = new TableSchema.ColumnSchema();
            col.Name = "UserName";
            col.DbType = DbType.String;
            CSHelper cs = new CSHelper();
            Assert.Equal("private string userName;", cs.Field(col));
            Assert.Equal("public string UserName\n\t\t{\n\t\t\tget { return userName;}\n\t\t\tset { userName = value;} \n\t\t}", cs.Property(col));
            Assert.Equal("得到或设置 UserName", cs.PropComment(col));
            Assert.Equal("float", cs.DbTypeToCS(DbType.Single));
            Assert.Equal("sbyte", cs.DbTypeToCS(DbType.SByte));
            // PrefixAndSuffix capitalises the name and the suffix and joins them after the prefix:
            // user, get and info give getUserInfo.
            Assert.Equal("getUserInfo", cs.PrefixAndSuffix("user", "get", "info"));

            JavaHelper java = new JavaHelper();
            // Getter has a string overload that returns only the accessor name and a column
            // overload that returns the whole method.
            Assert.Equal("getUserName", java.Getter("userName"));
            Assert.Equal("private String userName;", java.Field(col));
            Assert.Contains("public String getUserName()", java.Getter(col));
            Assert.Contains("public void setUserName(String userName)", java.Setter(col));
            Assert.Contains("this.userName = userName;", java.Setter(col));
            // Only types that Java has.
            Assert.Equal("BigDecimal", java.DbTypeToJava(DbType.Decimal));
            Assert.Equal("UUID", java.DbTypeToJava(DbType.Guid));
            Assert.Equal("Object", java.DbTypeToJava(DbType.Object));
            // UInt32 maps to long, the next wider signed type.
            Assert.Equal("long", java.DbTypeToJava(DbType.UInt32));

            string link = "$htmlHelper.LinkTo(\"Delete\",\"user\",\"delete\",$u.ID)";
            // RailHelper takes the entity variable name, while StringHelper.LinkToDelete uses $en,
            // so the expected link is the same text with $u replaced.
            Assert.Equal(link, new RailHelper().LinkToDelete("user", "u"));
            NDO.Tools.StringHelper sh = new NDO.Tools.StringHelper();
            Assert.Equal(link.Replace("$u", "$en"), sh.LinkToDelete("user"));
            // This StringHelper also trims its input; NUMBER maps to long and real to decimal.
            Assert.Equal("long", sh.DbTypeToCS(" NUMBER "));
            Assert.Equal("decimal", sh.DbTypeToCS("real"));
        }
    }
}
