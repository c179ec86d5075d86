// Stand-in for the Access database engine, which doesn't run here: it runs the Jet SQL that the
// report forms build on a SQLite database file, handing the work on to Mono.Data.Sqlite. It adds
// only what these queries need and SQLite lacks, and follows Jet where the two differ.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Stubs
{
    /// <summary>
    /// The provider that App.config names: SQLite connections whose data adapter takes Jet SQL.
    /// </summary>
    public sealed class JetFactory : DbProviderFactory
    {
        public static readonly JetFactory Instance = new JetFactory();

        static JetFactory()
        {
            foreach (Type function in typeof(JetFactory).GetNestedTypes(System.Reflection.BindingFlags.NonPublic))
                SqliteFunction.RegisterFunction(function);
        }

        public override DbConnection CreateConnection() { return new SqliteConnection(); }
        public override DbDataAdapter CreateDataAdapter() { return new JetDataAdapter(); }

        private static DateTime Date(object value) { return DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture); }

        [SqliteFunction(Name = "DATEVALUE", Arguments = 1)]
        private class DateValue : SqliteFunction
        {
            public override object Invoke(object[] args) { return args[0] is DBNull ? null : Date(args[0]).ToString("yyyy-MM-dd"); }
        }

        [SqliteFunction(Name = "YEAR", Arguments = 1)]
        private class Year : SqliteFunction
        {
            public override object Invoke(object[] args) { return args[0] is DBNull ? null : (object)Date(args[0]).Year; }
        }

        /// <summary>
        /// DateDiff("yyyy", a, b): the number of year boundaries from a to b.
        /// </summary>
        [SqliteFunction(Name = "DATEDIFF", Arguments = 3)]
        private class DateDiff : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if ((string)args[0] != "yyyy") throw new NotSupportedException("DateDiff " + args[0]);
                return args[1] is DBNull || args[2] is DBNull ? null : (object)(Date(args[2]).Year - Date(args[1]).Year);
            }
        }

        /// <summary>
        /// Format(date, "mmdd"): Jet's m is the month.
        /// </summary>
        [SqliteFunction(Name = "FORMAT", Arguments = 2)]
        private class Format : SqliteFunction
        {
            public override object Invoke(object[] args) { return args[0] is DBNull ? null : Date(args[0]).ToString(((string)args[1]).Replace('m', 'M')); }
        }

        [SqliteFunction(Name = "INT", Arguments = 1)]
        private class Int : SqliteFunction
        {
            public override object Invoke(object[] args) { return args[0] is DBNull ? null : (object)(long)Math.Floor(Convert.ToDouble(args[0])); }
        }

        [SqliteFunction(Name = "NOW", Arguments = 0)]
        private class Now : SqliteFunction
        {
            public override object Invoke(object[] args) { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); }
        }

        /// <summary>
        /// IIF with no false part gives Null.
        /// </summary>
        [SqliteFunction(Name = "IIF", Arguments = 2)]
        private class Iif : SqliteFunction
        {
            public override object Invoke(object[] args) { return !(args[0] is DBNull) && Convert.ToDouble(args[0]) != 0 ? args[1] : null; }
        }
    }

    internal class JetDataAdapter : DbDataAdapter
    {
        protected override int Fill(DataTable[] dataTables, int startRecord, int maxRecords, IDbCommand command, CommandBehavior behavior)
        {
            command.CommandText = Jet.ToSqlite(command.CommandText);
            return base.Fill(dataTables, startRecord, maxRecords, command, behavior);
        }
    }

    /// <summary>
    /// Rewrites Jet SQL as SQLite's.
    /// </summary>
    public static class Jet
    {
        private static readonly Regex Tokens = new Regex(@"'(?:[^']|'')*'|""[^""]*""|#[^#]*#|\[[^\]]*\]|[\w.]+|<=|>=|<>|\s+|.");
        private static readonly string[] Comparisons = { "<", ">", "=", "<=", ">=", "<>" };

        public static string ToSqlite(string jet)
        {
            List<string> t = Tokens.Matches(jet).Cast<Match>().Select(m => m.Value).ToList();
            // #date# and "text" are string literals.
            for (int i = 0; i < t.Count; i++)
                if (t[i][0] == '#' || t[i][0] == '"')
                    t[i] = "'" + t[i].Substring(1, t[i].Length - 2).Replace("'", "''") + "'";
            for (int i = 0; i < t.Count; i++)
            {
                // + beside a string joins strings.
                if (t[i] == "+" && (Next(t, i, -1).StartsWith("'") || Next(t, i, 1).StartsWith("'")))
                    t[i] = "||";
                // A comparison used as a number is Jet's True, -1.
                if (t[i].Equals("Int", StringComparison.OrdinalIgnoreCase) && Next(t, i, 1) == "(")
                {
                    int open = t.IndexOf("(", i), close = open;
                    bool comparison = false;
                    for (int depth = 1; depth > 0; )
                    {
                        close++;
                        depth += t[close] == "(" ? 1 : t[close] == ")" ? -1 : 0;
                        comparison |= depth == 1 && Comparisons.Contains(t[close]);
                    }
                    if (comparison)
                    {
                        t[open] = "(-(";
                        t[close] = "))";
                    }
                }
            }
            for (int i = 0; i < t.Count; i++)
                if (t[i].Equals("SELECT", StringComparison.OrdinalIgnoreCase))
                    UseAliases(t, i + 1);
            return string.Concat(t);
        }

        /// <summary>
        /// Jet lets a SELECT list use the aliases it defines; SQLite doesn't, so each use gets the
        /// aliased expression in its place.
        /// </summary>
        private static void UseAliases(List<string> t, int start)
        {
            var items = new List<List<int>> { new List<int>() };
            for (int k = start, depth = 0; k < t.Count; k++)
            {
                if (depth == 0 && t[k].Equals("FROM", StringComparison.OrdinalIgnoreCase)) break;
                depth += t[k].StartsWith("(") ? 1 : t[k].EndsWith(")") ? -1 : 0;
                if (depth == 0 && t[k] == ",") items.Add(new List<int>());
                else items[items.Count - 1].Add(k);
            }
            var aliases = new Dictionary<string, List<int>>(StringComparer.OrdinalIgnoreCase);
            foreach (List<int> item in items)
            {
                List<int> words = item.Where(k => !string.IsNullOrWhiteSpace(t[k])).ToList();
                if (words.Count > 2 && t[words[words.Count - 2]].Equals("AS", StringComparison.OrdinalIgnoreCase))
                    aliases[t[words[words.Count - 1]]] = item.TakeWhile(k => k != words[words.Count - 2]).ToList();
            }
            var uses = aliases.SelectMany(alias => alias.Value.Select(k => new { k, text = Use(t, aliases, k,
                new HashSet<string>(StringComparer.OrdinalIgnoreCase) { alias.Key }) })).ToList();
            foreach (var use in uses) t[use.k] = use.text;
        }

        /// <summary>
        /// Token k's text: an alias that the expression being expanded doesn't already stand in
        /// becomes its own expression, in brackets.
        /// </summary>
        private static string Use(List<string> t, Dictionary<string, List<int>> aliases, int k, HashSet<string> seen)
        {
            if (!aliases.ContainsKey(t[k]) || seen.Contains(t[k]) || Next(t, k, 1) == "(") return t[k];
            var inner = new HashSet<string>(seen, StringComparer.OrdinalIgnoreCase) { t[k] };
            return "(" + string.Concat(aliases[t[k]].Select(j => Use(t, aliases, j, inner))) + ")";
        }

        private static string Next(List<string> t, int i, int step)
        {
            for (i += step; i >= 0 && i < t.Count; i += step)
                if (!string.IsNullOrWhiteSpace(t[i])) return t[i];
            return string.Empty;
        }
    }
}
