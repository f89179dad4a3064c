// Stand-in for SQL Server's dialect in SQLite: rewrites the T-SQL constructs the project's raw SQL uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Abp.EntityFrameworkCore.SqlServerStandIn
{
    /// <summary>
    /// T-SQL to SQLite: TOP n (LIMIT n), ISNULL (IFNULL), LEN (LENGTH), GETDATE(), CONVERT(type, x[, style]),
    /// string concatenation with + (||), N'..' literals, dbo. prefixes, WITH (NOLOCK). NEWID() is a registered function.
    /// </summary>
    public static class TSqlRewriter
    {
        private enum Kind { Space, Str, Word, Punct, Expr }

        private class Tok
        {
            public Kind Kind;
            public string Text;
            public bool StringIsh; // an Expr known to yield text
            public Tok(Kind kind, string text, bool stringIsh = false) { Kind = kind; Text = text; StringIsh = stringIsh; }
            public bool Is(string word) => (Kind == Kind.Word || Kind == Kind.Punct) && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
            public override string ToString() => Text;
        }

        private static readonly HashSet<string> CharTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "varchar", "nvarchar", "char", "nchar", "text", "ntext" };
        private static readonly HashSet<string> StringFunctions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "LTRIM", "RTRIM", "TRIM", "SUBSTRING", "SUBSTR", "LEFT", "RIGHT", "REPLACE", "UPPER", "LOWER", "CHAR", "NCHAR", "CONCAT", "STUFF", "FORMAT", "TSQL_DATEFMT" };
        private static readonly HashSet<string> ChainBreakers = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { ",", ";", "=", "<", ">", "<=", ">=", "<>", "!=", "select", "from", "where", "and", "or", "not", "on", "as", "then", "when", "else", "case",
              "in", "is", "like", "between", "group", "order", "by", "having", "union", "all", "join", "inner", "left", "right", "outer", "cross",
              "asc", "desc", "distinct", "top", "exists", "into", "values", "set", "update", "insert", "delete" };

        public static string Rewrite(string sql)
        {
            if (string.IsNullOrEmpty(sql)) return sql;
            var toks = Tokenize(sql);
            SimpleReplacements(toks);
            RewriteConverts(toks);
            RewriteConcatenation(toks);
            RewriteTop(toks);
            return string.Concat(toks.Select(t => t.Text));
        }

        // ---- tokenizer ----

        private static List<Tok> Tokenize(string s)
        {
            var list = new List<Tok>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                int start = i;
                if (char.IsWhiteSpace(c))
                {
                    while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                    list.Add(new Tok(Kind.Space, s.Substring(start, i - start)));
                }
                else if (c == '-' && i + 1 < s.Length && s[i + 1] == '-')
                {
                    while (i < s.Length && s[i] != '\n') i++;
                    list.Add(new Tok(Kind.Space, s.Substring(start, i - start)));
                }
                else if (c == '/' && i + 1 < s.Length && s[i + 1] == '*')
                {
                    var end = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? s.Length : end + 2;
                    list.Add(new Tok(Kind.Space, s.Substring(start, i - start)));
                }
                else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < s.Length && s[i + 1] == '\'' && (i == 0 || !IsWordChar(s[i - 1]))))
                {
                    if (c != '\'') i++; // N'..' -> '..'
                    int litStart = i;
                    i++;
                    while (i < s.Length)
                    {
                        if (s[i] == '\'' && i + 1 < s.Length && s[i + 1] == '\'') { i += 2; continue; }
                        if (s[i] == '\'') { i++; break; }
                        i++;
                    }
                    list.Add(new Tok(Kind.Str, s.Substring(litStart, i - litStart)));
                }
                else if (c == '[')
                {
                    var end = s.IndexOf(']', i);
                    i = end < 0 ? s.Length : end + 1;
                    list.Add(new Tok(Kind.Word, s.Substring(start, i - start)));
                }
                else if (IsWordChar(c) || c == '@' || c == '#')
                {
                    i++;
                    while (i < s.Length && (IsWordChar(s[i]) || (s[i] == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1]) && char.IsDigit(s[start])))) i++;
                    list.Add(new Tok(Kind.Word, s.Substring(start, i - start)));
                }
                else
                {
                    var two = i + 1 < s.Length ? s.Substring(i, 2) : null;
                    if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "||") { list.Add(new Tok(Kind.Punct, two)); i += 2; }
                    else { list.Add(new Tok(Kind.Punct, c.ToString())); i++; }
                }
            }
            return list;
        }

        private static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '$';

        // ---- helpers over the token list ----

        private static int NextNonSpace(List<Tok> t, int i) { i++; while (i < t.Count && t[i].Kind == Kind.Space) i++; return i < t.Count ? i : -1; }
        private static int PrevNonSpace(List<Tok> t, int i) { i--; while (i >= 0 && t[i].Kind == Kind.Space) i--; return i; }

        private static int MatchClose(List<Tok> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].Is("(")) depth++;
                else if (t[i].Is(")") && --depth == 0) return i;
            }
            return -1;
        }

        private static int MatchOpen(List<Tok> t, int close)
        {
            int depth = 0;
            for (int i = close; i >= 0; i--)
            {
                if (t[i].Is(")")) depth++;
                else if (t[i].Is("(") && --depth == 0) return i;
            }
            return -1;
        }

        /// <summary>Top-level comma-separated arguments between open and close (exclusive), as text.</summary>
        private static List<List<Tok>> SplitArgs(List<Tok> t, int open, int close)
        {
            var args = new List<List<Tok>> { new List<Tok>() };
            int depth = 0;
            for (int i = open + 1; i < close; i++)
            {
                if (t[i].Is("(")) depth++;
                if (t[i].Is(")")) depth--;
                if (depth == 0 && t[i].Is(",")) { args.Add(new List<Tok>()); continue; }
                args[args.Count - 1].Add(t[i]);
            }
            return args;
        }

        private static string Text(List<Tok> toks) => string.Concat(toks.Select(x => x.Text)).Trim();

        // ---- passes ----

        private static void SimpleReplacements(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                var n = NextNonSpace(t, i);
                bool call = n >= 0 && t[n].Is("(");
                // ISNULL becomes IFNULL, which keeps the type of whichever argument it returns,
                // while SQL Server's ISNULL converts to the first argument's type; LENGTH, unlike
                // SQL Server's LEN, counts trailing spaces.
                if (t[i].Is("ISNULL") && call) t[i].Text = "IFNULL";
                else if (t[i].Is("LEN") && call) t[i].Text = "LENGTH";
                else if (t[i].Is("GETDATE") && call)
                {
                    var close = MatchClose(t, n);
                    // GETDATE() becomes local time as text with milliseconds, flagged as text, so
                    // a + beside it turns into concatenation, whereas in SQL Server GETDATE() + 1
                    // adds a day.
                    t[i] = new Tok(Kind.Expr, "strftime('%Y-%m-%d %H:%M:%f','now','localtime')", true);
                    t.RemoveRange(i + 1, close - i);
                }
                else if ((t[i].Is("dbo") || t[i].Is("[dbo]")) && i + 1 < t.Count && t[i + 1].Is("."))
                    t.RemoveRange(i--, 2);
                else if (t[i].Is("with") && call && n + 1 < t.Count && NextNonSpace(t, n) is int w && w >= 0 && t[w].Is("nolock"))
                {
                    var close = MatchClose(t, n);
                    t.RemoveRange(i, close - i + 1);
                    i--;
                }
            }
        }

        // CONVERT(type, x[, style]), innermost first (the last one in the text has no unrewritten CONVERT inside).
        private static void RewriteConverts(List<Tok> t)
        {
            while (true)
            {
                int i = t.FindLastIndex(x => x.Is("CONVERT"));
                if (i < 0) return;
                int open = NextNonSpace(t, i);
                if (open < 0 || !t[open].Is("(")) { t[i].Kind = Kind.Expr; continue; } // not a call: leave
                int close = MatchClose(t, open);
                var args = SplitArgs(t, open, close);
                var typeToks = args[0].Where(x => x.Kind != Kind.Space).ToList();
                var typeName = typeToks.Count > 0 ? typeToks[0].Text.Trim('[', ']') : "";
                var sizes = typeToks.Where(x => x.Kind == Kind.Word && x.Text.All(char.IsDigit)).Select(x => int.Parse(x.Text)).ToList();
                var value = args.Count > 1 ? Text(args[1]) : "NULL";
                string expr;
                bool stringIsh = false;
                if (CharTypes.Contains(typeName))
                {
                    // A third argument is always passed on as a date style, and a char type
                    // without a length is not cut, while SQL Server's CONVERT(varchar, x) without
                    // a length keeps at most 30 characters.
                    expr = args.Count > 2 ? $"TSQL_DATEFMT({value}, {Text(args[2])})" : $"CAST({value} AS TEXT)";
                    if (sizes.Count > 0) expr = $"substr({expr}, 1, {sizes[0]})";
                    stringIsh = true;
                }
                else if (typeName.Equals("numeric", StringComparison.OrdinalIgnoreCase) || typeName.Equals("decimal", StringComparison.OrdinalIgnoreCase))
                    expr = sizes.Count > 1 && sizes[1] > 0 ? $"round(CAST({value} AS REAL), {sizes[1]})" : $"CAST(round({value}) AS INTEGER)";
                else if (typeName.Equals("int", StringComparison.OrdinalIgnoreCase) || typeName.Equals("bigint", StringComparison.OrdinalIgnoreCase)
                         || typeName.Equals("smallint", StringComparison.OrdinalIgnoreCase) || typeName.Equals("bit", StringComparison.OrdinalIgnoreCase))
                    expr = $"CAST({value} AS INTEGER)";
                else if (typeName.Equals("float", StringComparison.OrdinalIgnoreCase) || typeName.Equals("real", StringComparison.OrdinalIgnoreCase))
                    expr = $"CAST({value} AS REAL)";
                else if (typeName.Equals("date", StringComparison.OrdinalIgnoreCase))
                    expr = $"TSQL_DATEFMT({value}, 23)";
                else if (typeName.StartsWith("datetime", StringComparison.OrdinalIgnoreCase))
                    expr = $"TSQL_DATEFMT({value}, 121)";
                else if (typeName.Equals("uniqueidentifier", StringComparison.OrdinalIgnoreCase))
                    expr = $"upper({value})";
                else
                    expr = value;
                // uniqueidentifier only upper-cases the value without checking it, and a type not
                // listed above leaves the value unconverted, where SQL Server would convert or
                // reject it.
                t[i] = new Tok(Kind.Expr, expr, stringIsh);
                t.RemoveRange(i + 1, close - i);
            }
        }

        // a + b where either side is text: a || b, for the whole chain of + it belongs to.
        private static void RewriteConcatenation(List<Tok> t)
        {
            var chains = new Dictionary<int, List<int>>(); // depth -> + tokens of the current chain
            var result = new List<List<int>>();
            int depth = 0;
            void EndChain(int d) { if (chains.TryGetValue(d, out var c) && c.Count > 0) result.Add(c); chains[d] = new List<int>(); }
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Is("(")) { depth++; EndChain(depth); continue; }
                if (t[i].Is(")")) { EndChain(depth); depth--; continue; }
                if (t[i].Is("+"))
                {
                    if (!chains.ContainsKey(depth)) chains[depth] = new List<int>();
                    chains[depth].Add(i);
                }
                else if (ChainBreakers.Contains(t[i].Text)) EndChain(depth);
            }
            foreach (var d in chains.Keys.ToList()) EndChain(d);
            // A chain becomes || only when some operand is visibly text; two plain text columns
            // keep +, which SQLite adds as numbers, and '1' + 2 gives '12' where SQL Server
            // converts the text to int and gives 3.
            foreach (var chain in result)
                if (chain.Any(p => IsStringOperandBefore(t, p) || IsStringOperandAfter(t, p)))
                    foreach (var p in chain) t[p].Text = "||";
        }

        private static bool IsStringOperandBefore(List<Tok> t, int plus)
        {
            int p = PrevNonSpace(t, plus);
            if (p < 0) return false;
            if (t[p].Kind == Kind.Str || t[p].StringIsh) return true;
            if (t[p].Is(")"))
            {
                int open = MatchOpen(t, p);
                return open >= 0 && IsStringCall(t, PrevNonSpace(t, open), open, p);
            }
            if (t[p].Is("end"))
            {
                int depth = 0; // find the matching case
                for (int i = p; i >= 0; i--)
                {
                    if (t[i].Is("end")) depth++;
                    else if (t[i].Is("case") && --depth == 0) return CaseYieldsText(t, i, p);
                }
            }
            return false;
        }

        private static bool IsStringOperandAfter(List<Tok> t, int plus)
        {
            int n = NextNonSpace(t, plus);
            if (n < 0) return false;
            if (t[n].Kind == Kind.Str || t[n].StringIsh) return true;
            if (t[n].Is("(")) return IsStringCall(t, -1, n, MatchClose(t, n));
            if (t[n].Kind == Kind.Word)
            {
                int open = NextNonSpace(t, n);
                if (open >= 0 && t[open].Is("(")) return IsStringCall(t, n, open, MatchClose(t, open));
                if (t[n].Is("case"))
                {
                    int depth = 0;
                    for (int i = n; i < t.Count; i++)
                    {
                        if (t[i].Is("case")) depth++;
                        else if (t[i].Is("end") && --depth == 0) return CaseYieldsText(t, n, i);
                    }
                }
            }
            return false;
        }

        // name(...) yields text: a string function, CAST(.. AS varchar), ISNULL/COALESCE with a text argument, or (..) holding text.
        private static bool IsStringCall(List<Tok> t, int name, int open, int close)
        {
            if (close < 0) return false;
            var fn = name >= 0 && t[name].Kind == Kind.Word ? t[name].Text : null;
            if (fn != null && StringFunctions.Contains(fn)) return true;
            var args = SplitArgs(t, open, close);
            if (fn != null && fn.Equals("CAST", StringComparison.OrdinalIgnoreCase))
            {
                var words = args[0].Where(x => x.Kind == Kind.Word).ToList();
                int asIdx = words.FindLastIndex(x => x.Is("as"));
                return asIdx >= 0 && asIdx + 1 < words.Count && CharTypes.Contains(words[asIdx + 1].Text);
            }
            bool anyText = args.Any(a => a.Any(x => x.Kind == Kind.Str || x.StringIsh || x.Is("||")));
            if (fn == null || fn.Equals("IFNULL", StringComparison.OrdinalIgnoreCase) || fn.Equals("ISNULL", StringComparison.OrdinalIgnoreCase)
                || fn.Equals("COALESCE", StringComparison.OrdinalIgnoreCase))
                return anyText;
            return false;
        }

        // CASE .. END whose THEN/ELSE results are text literals.
        private static bool CaseYieldsText(List<Tok> t, int caseIdx, int endIdx)
        {
            for (int i = caseIdx; i < endIdx; i++)
                if (t[i].Is("then") || t[i].Is("else"))
                {
                    int n = NextNonSpace(t, i);
                    if (n >= 0 && (t[n].Kind == Kind.Str || t[n].StringIsh)) return true;
                }
            return false;
        }

        // SELECT [DISTINCT] TOP n / TOP (n) ... -> SELECT [DISTINCT] ... LIMIT n at the end of that select.
        private static void RewriteTop(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Is("top")) continue;
                int p = PrevNonSpace(t, i);
                // Only a TOP right after SELECT or DISTINCT is rewritten; TOP in UPDATE, DELETE or
                // INSERT stays as written.
                if (p < 0 || !(t[p].Is("select") || t[p].Is("distinct"))) continue;
                int n = NextNonSpace(t, i);
                int last;
                string count;
                if (n >= 0 && t[n].Is("(")) { last = MatchClose(t, n); count = Text(t.GetRange(n + 1, last - n - 1)); }
                else { last = n; count = t[n].Text; }
                int after = NextNonSpace(t, last);
                if (after >= 0 && t[after].Is("percent")) continue; // not used by the project
                t.RemoveRange(i, last - i + 1);
                // end of this select: the ) closing its level, a ; at its level, or the end
                int depth = 0, end = t.Count;
                for (int j = i; j < t.Count; j++)
                {
                    if (t[j].Is("(")) depth++;
                    else if (t[j].Is(")")) { if (depth == 0) { end = j; break; } depth--; }
                    else if (depth == 0 && t[j].Is(";")) { end = j; break; }
                }
                // LIMIT goes before the closing ) or ; of this level, so after a UNION it limits
                // the whole compound select, while SQL Server's TOP limits only the select it
                // stands in.
                t.Insert(end, new Tok(Kind.Expr, " LIMIT " + count + " "));
            }
        }
    }
}
