// Stand-in for NVelocity (not served by any package registry): a parsed template and its
// language: $name and ${name} references with property, key and method chains ($!name prints
// nothing when unset), #set, #if / #elseif / #else / #end, #foreach ($velocityCount and
// $velocityHasNext inside), ## and #* *# comments. A line holding only a directive or a comment
// leaves no line in the output.
namespace NVelocity
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using NVelocity.Exception;

    public class Template
    {
        private static readonly Regex DirectiveLine = new Regex(
            @"^[ \t]*(#\{?(set|if|elseif|foreach)\}?\s*\(.*\)|#\{?(else|end)\}?|##.*|#\*.*\*#)[ \t]*\r?$");
        private readonly string name;
        private readonly ArrayList nodes;

        /// <summary>
        /// NVelocity gets templates from its engine's resource loaders; here the text is passed in
        /// and parsed at once, so a ParseErrorException comes from this constructor.
        /// </summary>
        public Template(string name, string text)
        {
            this.name = name;
            Parser p = new Parser(JoinDirectiveLines(text), name);
            nodes = p.ParseBlock(null);
        }

        public void Merge(VelocityContext context, TextWriter writer)
        {
            Render(nodes, context, writer);
        }

        /// <summary>
        /// Drops the indent and the line break of each line that holds only a directive.
        /// </summary>
        private static string JoinDirectiveLines(string text)
        {
            string[] lines = text.Split('\n');
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (!DirectiveLine.IsMatch(lines[i]))
                    sb.Append(lines[i]).Append(i < lines.Length - 1 ? "\n" : "");
                else if (line == "#else" || line == "#end")
                    sb.Append("#{").Append(line.Substring(1)).Append("}");
                else if (!line.StartsWith("##") && !line.StartsWith("#*"))
                    sb.Append(line);
            }
            return sb.ToString();
        }

        internal static void Render(ArrayList nodes, VelocityContext ctx, TextWriter w)
        {
            foreach (Node n in nodes)
                n.Render(ctx, w);
        }

        #region nodes
        internal abstract class Node
        {
            public abstract void Render(VelocityContext ctx, TextWriter w);
        }

        internal class TextNode : Node
        {
            public string Text;
            public override void Render(VelocityContext ctx, TextWriter w) { w.Write(Text); }
        }

        internal class RefNode : Node
        {
            public RefExpr Ref;
            public override void Render(VelocityContext ctx, TextWriter w)
            {
                object v = Ref.Eval(ctx);
                if (v != null)
                    w.Write(Convert.ToString(v, CultureInfo.InvariantCulture));
                else if (!Ref.Quiet)
                    w.Write(Ref.Source);
            }
        }

        internal class SetNode : Node
        {
            public string Name;
            public Expr Value;
            public override void Render(VelocityContext ctx, TextWriter w) { ctx.Put(Name, Value.Eval(ctx)); }
        }

        internal class IfNode : Node
        {
            public ArrayList Conditions = new ArrayList();
            public ArrayList Bodies = new ArrayList();
            public ArrayList Else;
            public override void Render(VelocityContext ctx, TextWriter w)
            {
                for (int i = 0; i < Conditions.Count; i++)
                    if (Expr.IsTrue(((Expr)Conditions[i]).Eval(ctx)))
                    {
                        Template.Render((ArrayList)Bodies[i], ctx, w);
                        return;
                    }
                if (Else != null)
                    Template.Render(Else, ctx, w);
            }
        }

        internal class ForeachNode : Node
        {
            public string Var;
            public Expr Source;
            public ArrayList Body;
            public override void Render(VelocityContext ctx, TextWriter w)
            {
                IEnumerable items = Source.Eval(ctx) as IEnumerable;
                if (items == null || items is string)
                    return;
                ArrayList list = new ArrayList();
                foreach (object o in items)
                    list.Add(o);
                for (int i = 0; i < list.Count; i++)
                {
                    ctx.Put(Var, list[i]);
                    ctx.Put("velocityCount", i + 1);
                    ctx.Put("velocityHasNext", i < list.Count - 1);
                    Template.Render(Body, ctx, w);
                }
            }
        }
        #endregion

        #region expressions
        internal abstract class Expr
        {
            public abstract object Eval(VelocityContext ctx);

            public static bool IsTrue(object v)
            {
                return v is bool ? (bool)v : v != null;
            }
        }

        internal class Literal : Expr
        {
            public object Value;
            public override object Eval(VelocityContext ctx) { return Value; }
        }

        /// <summary>
        /// A double-quoted string: its references are rendered into it.
        /// </summary>
        internal class Interpolated : Expr
        {
            public ArrayList Nodes;
            public override object Eval(VelocityContext ctx)
            {
                StringWriter sw = new StringWriter();
                Template.Render(Nodes, ctx, sw);
                return sw.ToString();
            }
        }

        internal class ListExpr : Expr
        {
            public ArrayList Items = new ArrayList();
            public override object Eval(VelocityContext ctx)
            {
                ArrayList list = new ArrayList();
                foreach (Expr e in Items)
                    list.Add(e.Eval(ctx));
                return list;
            }
        }

        internal class Unary : Expr
        {
            public Expr Operand;
            public override object Eval(VelocityContext ctx) { return !IsTrue(Operand.Eval(ctx)); }
        }

        internal class Binary : Expr
        {
            public string Op;
            public Expr Left, Right;

            public override object Eval(VelocityContext ctx)
            {
                if (Op == "&&")
                    return IsTrue(Left.Eval(ctx)) && IsTrue(Right.Eval(ctx));
                if (Op == "||")
                    return IsTrue(Left.Eval(ctx)) || IsTrue(Right.Eval(ctx));
                object l = Left.Eval(ctx), r = Right.Eval(ctx);
                bool numbers = IsNumber(l) && IsNumber(r);
                switch (Op)
                {
                    case "==": return numbers ? ToDecimal(l) == ToDecimal(r) : Equals(Text(l), Text(r));
                    case "!=": return numbers ? ToDecimal(l) != ToDecimal(r) : !Equals(Text(l), Text(r));
                    case "+":
                        if (!numbers)
                            return Text(l) + Text(r);
                        return Number(ToDecimal(l) + ToDecimal(r));
                }
                if (!numbers)
                    throw new InvalidOperationException("'" + Op + "' needs numbers");
                decimal a = ToDecimal(l), b = ToDecimal(r);
                switch (Op)
                {
                    case "<": return a < b;
                    case "<=": return a <= b;
                    case ">": return a > b;
                    case ">=": return a >= b;
                    case "-": return Number(a - b);
                    case "*": return Number(a * b);
                    case "/": return Number(a / b);
                    default: return Number(a % b);
                }
            }

            private static string Text(object o)
            {
                return o == null ? null : Convert.ToString(o, CultureInfo.InvariantCulture);
            }

            private static bool IsNumber(object o)
            {
                return o is int || o is long || o is short || o is byte || o is sbyte || o is uint || o is ulong
                    || o is ushort || o is decimal || o is double || o is float;
            }

            private static decimal ToDecimal(object o)
            {
                return Convert.ToDecimal(o, CultureInfo.InvariantCulture);
            }

            private static object Number(decimal d)
            {
                return d == decimal.Truncate(d) && d >= int.MinValue && d <= int.MaxValue ? (object)(int)d : d;
            }
        }

        /// <summary>
        /// $name followed by .Property, .Key or .Method(args) steps.
        /// </summary>
        internal class RefExpr : Expr
        {
            public string Name;
            public bool Quiet;
            public string Source;
            public ArrayList Members = new ArrayList();
            public ArrayList Args = new ArrayList();

            public override object Eval(VelocityContext ctx)
            {
                object v = ctx.Get(Name);
                for (int i = 0; i < Members.Count && v != null; i++)
                {
                    ArrayList args = (ArrayList)Args[i];
                    if (args == null)
                        v = GetMember(v, (string)Members[i]);
                    else
                    {
                        object[] values = new object[args.Count];
                        for (int k = 0; k < values.Length; k++)
                            values[k] = ((Expr)args[k]).Eval(ctx);
                        v = Call(v, (string)Members[i], values);
                    }
                }
                return v;
            }

            private static object GetMember(object target, string member)
            {
                Type t = target.GetType();
                const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
                PropertyInfo p = t.GetProperty(member, flags, null, null, Type.EmptyTypes, null);
                if (p != null)
                    return p.GetValue(target, null);
                FieldInfo f = t.GetField(member, flags);
                if (f != null)
                    return f.GetValue(target);
                IDictionary d = target as IDictionary;
                return d != null ? d[member] : null;
            }

            private static object Call(object target, string method, object[] args)
            {
                foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (!string.Equals(m.Name, method, StringComparison.OrdinalIgnoreCase) || ps.Length != args.Length)
                        continue;
                    object[] converted = new object[args.Length];
                    try
                    {
                        for (int i = 0; i < args.Length; i++)
                            converted[i] = args[i] == null || ps[i].ParameterType.IsInstanceOfType(args[i]) ? args[i]
                                : Convert.ChangeType(args[i], ps[i].ParameterType, CultureInfo.InvariantCulture);
                    }
                    catch (System.Exception)
                    {
                        continue;
                    }
                    return m.Invoke(target, converted);
                }
                return null;
            }
        }
        #endregion

        #region parser
        internal class Parser
        {
            private readonly string s;
            private readonly string name;
            private int pos;

            public Parser(string s, string name)
            {
                this.s = s;
                this.name = name;
            }

            private ParseErrorException Error(string message)
            {
                return new ParseErrorException(message + " at " + pos + " in " + name);
            }

            private bool At(string text)
            {
                return string.CompareOrdinal(s, pos, text, 0, text.Length) == 0;
            }

            private void SkipSpace()
            {
                while (pos < s.Length && char.IsWhiteSpace(s[pos]))
                    pos++;
            }

            private void Expect(string text)
            {
                SkipSpace();
                if (!At(text))
                    throw Error("'" + text + "' expected");
                pos += text.Length;
            }

            private string Ident()
            {
                int start = pos;
                while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '_'))
                    pos++;
                return s.Substring(start, pos - start);
            }

            /// <summary>
            /// Nodes up to the end of the text, or up to the #else, #elseif or #end that closes a
            /// block (its name then in terminator).
            /// </summary>
            public ArrayList ParseBlock(ArrayList terminator)
            {
                ArrayList nodes = new ArrayList();
                StringBuilder text = new StringBuilder();
                while (pos < s.Length)
                {
                    char c = s[pos];
                    // The backslash is always dropped here, unlike NVelocity, where \$name is
                    // written as it stands, backslash included, when name has no value.
                    if (c == '\\' && pos + 1 < s.Length && (s[pos + 1] == '$' || s[pos + 1] == '#'))
                    {
                        text.Append(s[pos + 1]);
                        pos += 2;
                    }
                    else if (At("##"))
                    {
                        while (pos < s.Length && s[pos] != '\n')
                            pos++;
                    }
                    else if (At("#*"))
                    {
                        int end = s.IndexOf("*#", pos + 2, StringComparison.Ordinal);
                        if (end < 0)
                            throw Error("unclosed comment");
                        pos = end + 2;
                    }
                    else if (c == '#' && pos + 1 < s.Length && (char.IsLetter(s[pos + 1]) || s[pos + 1] == '{'))
                    {
                        int start = pos;
                        pos++;
                        bool braced = At("{");
                        if (braced)
                            pos++;
                        string directive = Ident();
                        if (braced)
                            Expect("}");
                        if (directive == "else" || directive == "end" || directive == "elseif")
                        {
                            Flush(nodes, text);
                            if (terminator == null)
                                throw Error("#" + directive + " without #if or #foreach");
                            terminator.Add(directive);
                            return nodes;
                        }
                        Node n = Directive(directive);
                        if (n == null)
                        {
                            pos = start + 1;
                            text.Append('#');
                            continue;
                        }
                        Flush(nodes, text);
                        nodes.Add(n);
                    }
                    else if (c == '$')
                    {
                        int start = pos;
                        RefExpr r = Reference();
                        if (r == null)
                        {
                            pos = start + 1;
                            text.Append('$');
                            continue;
                        }
                        Flush(nodes, text);
                        RefNode rn = new RefNode();
                        rn.Ref = r;
                        nodes.Add(rn);
                    }
                    else
                    {
                        text.Append(c);
                        pos++;
                    }
                }
                Flush(nodes, text);
                if (terminator != null)
                    throw Error("#end expected");
                return nodes;
            }

            private static void Flush(ArrayList nodes, StringBuilder text)
            {
                if (text.Length == 0)
                    return;
                TextNode t = new TextNode();
                t.Text = text.ToString();
                nodes.Add(t);
                text.Length = 0;
            }

            private Node Directive(string directive)
            {
                // Only set, if and foreach are directives here, so any other #word, including
                // #macro, #parse and #include, stays as text; NVelocity runs those.
                if (directive != "set" && directive != "if" && directive != "foreach")
                    return null;
                Expect("(");
                if (directive == "set")
                {
                    SkipSpace();
                    RefExpr target = Reference();
                    if (target == null || target.Members.Count > 0)
                        throw Error("#set needs a $name");
                    Expect("=");
                    SetNode set = new SetNode();
                    set.Name = target.Name;
                    set.Value = Expression();
                    Expect(")");
                    return set;
                }
                if (directive == "foreach")
                {
                    SkipSpace();
                    RefExpr var = Reference();
                    if (var == null)
                        throw Error("#foreach needs a $name");
                    Expect("in");
                    ForeachNode loop = new ForeachNode();
                    loop.Var = var.Name;
                    loop.Source = Expression();
                    Expect(")");
                    loop.Body = Body("foreach");
                    return loop;
                }
                IfNode node = new IfNode();
                while (true)
                {
                    node.Conditions.Add(Expression());
                    Expect(")");
                    ArrayList terminator = new ArrayList();
                    node.Bodies.Add(ParseBlock(terminator));
                    string end = (string)terminator[0];
                    if (end == "end")
                        return node;
                    if (end == "else")
                    {
                        node.Else = Body("else");
                        return node;
                    }
                    Expect("(");
                }
            }

            private ArrayList Body(string owner)
            {
                ArrayList terminator = new ArrayList();
                ArrayList body = ParseBlock(terminator);
                if ((string)terminator[0] != "end")
                    throw Error("#" + terminator[0] + " inside #" + owner);
                return body;
            }

            /// <summary>
            /// A reference at pos, or null (pos unchanged) when '$' starts none.
            /// </summary>
            private RefExpr Reference()
            {
                int start = pos;
                pos++;
                RefExpr r = new RefExpr();
                if (At("!"))
                {
                    r.Quiet = true;
                    pos++;
                }
                bool braced = At("{");
                if (braced)
                    pos++;
                if (pos >= s.Length || !(char.IsLetter(s[pos]) || s[pos] == '_'))
                {
                    pos = start;
                    return null;
                }
                r.Name = Ident();
                while (pos + 1 < s.Length && s[pos] == '.' && (char.IsLetter(s[pos + 1]) || s[pos + 1] == '_'))
                {
                    pos++;
                    r.Members.Add(Ident());
                    ArrayList args = null;
                    if (At("("))
                    {
                        pos++;
                        args = new ArrayList();
                        SkipSpace();
                        if (At(")"))
                            pos++;
                        else
                        {
                            while (true)
                            {
                                args.Add(Expression());
                                SkipSpace();
                                if (At(")")) { pos++; break; }
                                Expect(",");
                            }
                        }
                    }
                    r.Args.Add(args);
                }
                if (braced)
                    Expect("}");
                r.Source = s.Substring(start, pos - start);
                return r;
            }

            private Expr Expression()
            {
                return BinaryLevel(0);
            }

            /// <summary>
            /// The only word operators here are "or ", "and " and, in Primary, "not "; NVelocity
            /// also takes eq, ne, lt, le, gt and ge, which fail to parse here.
            /// </summary>
            private static readonly string[][] Levels = new string[][] {
                new string[] { "||", "or " },
                new string[] { "&&", "and " },
                new string[] { "==", "!=", "<=", ">=", "<", ">" },
                new string[] { "+", "-" },
                new string[] { "*", "/", "%" } };

            private Expr BinaryLevel(int level)
            {
                if (level == Levels.Length)
                    return Primary();
                Expr left = BinaryLevel(level + 1);
                while (true)
                {
                    SkipSpace();
                    string op = null;
                    foreach (string candidate in Levels[level])
                        if (At(candidate)) { op = candidate; break; }
                    if (op == null)
                        return left;
                    pos += op.Length;
                    Binary b = new Binary();
                    b.Op = op == "or " ? "||" : op == "and " ? "&&" : op;
                    b.Left = left;
                    b.Right = BinaryLevel(level + 1);
                    left = b;
                }
            }

            private Expr Primary()
            {
                SkipSpace();
                if (pos >= s.Length)
                    throw Error("expression expected");
                char c = s[pos];
                if (c == '!' || At("not "))
                {
                    pos += c == '!' ? 1 : 4;
                    Unary u = new Unary();
                    u.Operand = Primary();
                    return u;
                }
                if (c == '(')
                {
                    pos++;
                    Expr e = Expression();
                    Expect(")");
                    return e;
                }
                if (c == '$')
                {
                    RefExpr r = Reference();
                    if (r == null)
                        throw Error("reference expected");
                    return r;
                }
                // Takes only comma-separated lists, unlike NVelocity, which also takes the range
                // form [1..3].
                if (c == '[')
                {
                    pos++;
                    ListExpr list = new ListExpr();
                    SkipSpace();
                    while (!At("]"))
                    {
                        list.Items.Add(Expression());
                        SkipSpace();
                        if (At(","))
                            pos++;
                        else if (!At("]"))
                            throw Error("']' expected");
                    }
                    pos++;
                    return list;
                }
                if (c == '"' || c == '\'')
                {
                    int end = s.IndexOf(c, pos + 1);
                    if (end < 0)
                        throw Error("unclosed string");
                    string text = s.Substring(pos + 1, end - pos - 1);
                    pos = end + 1;
                    if (c == '\'')
                    {
                        Literal l = new Literal();
                        l.Value = text;
                        return l;
                    }
                    Interpolated i = new Interpolated();
                    i.Nodes = new Parser(text, name).ParseBlock(null);
                    return i;
                }
                Literal lit = new Literal();
                if (char.IsDigit(c) || c == '-')
                {
                    int start = pos++;
                    while (pos < s.Length && (char.IsDigit(s[pos]) || s[pos] == '.'))
                        pos++;
                    string number = s.Substring(start, pos - start);
                    lit.Value = number.IndexOf('.') < 0 ? (object)int.Parse(number, CultureInfo.InvariantCulture)
                        : decimal.Parse(number, CultureInfo.InvariantCulture);
                    return lit;
                }
                string word = Ident();
                if (word == "true" || word == "false")
                    lit.Value = word == "true";
                else if (word != "null")
                    throw Error("unexpected '" + (word.Length > 0 ? word : c.ToString()) + "'");
                return lit;
            }
        }
        #endregion
    }
}
