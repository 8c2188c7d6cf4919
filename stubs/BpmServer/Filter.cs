// Stands in for the company's BPM server (OData v2 entity data service): its $filter expressions and value comparison.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Newtonsoft.Json.Linq;

namespace BpmServer
{
    /// <summary>
    /// Parses an OData v2 $filter (eq ne gt ge lt le, and or not, parentheses, startswith, substringof,
    /// literals, paths) into a predicate over entities; paths are read through the given resolver.
    /// </summary>
    public class Filter
    {
        /// <summary>
        /// OData v2 also defines the arithmetic operators add, sub, mul, div and mod. This stub
        /// knows only these six comparisons, so a $filter that uses arithmetic is rejected with a
        /// FormatException.
        /// </summary>
        private static readonly string[] Operators = { "eq", "ne", "gt", "ge", "lt", "le" };

        private readonly List<object[]> tokens = new List<object[]>();
        private readonly Func<JObject, string[], object> resolve;
        private int position;

        private Filter(string text, Func<JObject, string[], object> resolve)
        {
            this.resolve = resolve;
            Tokenize(text);
        }

        public static Func<JObject, bool> Parse(string text, Func<JObject, string[], object> resolve)
        {
            var parser = new Filter(text, resolve);
            var expression = parser.Or();
            if (parser.position < parser.tokens.Count)
            {
                throw new FormatException("Unexpected '" + parser.tokens[parser.position][1] + "' in $filter");
            }
            return e => expression(e) is bool b && b;
        }

        /// <summary>Orders two values as the server compares them: guids without case, strings exactly; null when they cannot be compared.</summary>
        public static int? Compare(object a, object b)
        {
            if (a == null || b == null)
            {
                return a == null && b == null ? 0 : (int?)null;
            }
            if (a is Guid || b is Guid)
            {
                return Guid.TryParse(a.ToString(), out var x) && Guid.TryParse(b.ToString(), out var y) ? x.CompareTo(y) : (int?)null;
            }
            if (a is DateTime || b is DateTime)
            {
                var x = ToDate(a);
                var y = ToDate(b);
                return x.HasValue && y.HasValue ? x.Value.Ticks.CompareTo(y.Value.Ticks) : (int?)null;
            }
            if (a is decimal da && b is decimal db)
            {
                return da.CompareTo(db);
            }
            if (a is bool ba && b is bool bb)
            {
                return ba.CompareTo(bb);
            }
            if (a is string sa && b is string sb)
            {
                return string.CompareOrdinal(sa, sb);
            }
            return null;
        }

        /// <summary>A JSON value as a plain value: string, decimal, bool, DateTime or null.</summary>
        public static object Value(JToken token)
        {
            switch (token?.Type)
            {
                case JTokenType.String: case JTokenType.Guid: case JTokenType.Uri: return token.ToString();
                case JTokenType.Integer: case JTokenType.Float: return token.Value<decimal>();
                case JTokenType.Boolean: return token.Value<bool>();
                case JTokenType.Date: return token.Value<DateTime>();
                default: return null;
            }
        }

        private static DateTime? ToDate(object value)
        {
            if (value is DateTime d)
            {
                return d;
            }
            return DateTime.TryParse(value as string, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var parsed) ? parsed : (DateTime?)null;
        }

        #region Tokens

        private void Tokenize(string text)
        {
            var i = 0;
            while (i < text.Length)
            {
                var c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '(' || c == ')' || c == ',' || c == '/')
                {
                    tokens.Add(new object[] { "sym", c.ToString() });
                    i++;
                }
                else if (c == '\'')
                {
                    tokens.Add(new object[] { "lit", ReadString(text, ref i) });
                }
                else if (char.IsDigit(c) || (c == '-' && i + 1 < text.Length && char.IsDigit(text[i + 1])))
                {
                    var start = i++;
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.'))
                    {
                        i++;
                    }
                    var number = text.Substring(start, i - start);
                    if (i < text.Length && "mMdDfFlL".IndexOf(text[i]) >= 0)
                    {
                        i++;
                    }
                    tokens.Add(new object[] { "lit", decimal.Parse(number, CultureInfo.InvariantCulture) });
                }
                else if (char.IsLetter(c) || c == '_' || c == '$')
                {
                    var start = i;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '.'))
                    {
                        i++;
                    }
                    var word = text.Substring(start, i - start);
                    if (i < text.Length && text[i] == '\'')
                    {
                        var literal = ReadString(text, ref i);
                        tokens.Add(new object[] { "lit", word == "guid" ? Guid.Parse(literal) : word.StartsWith("datetime") ? (object)ToDate(literal) : literal });
                    }
                    else if (word == "true" || word == "false")
                    {
                        tokens.Add(new object[] { "lit", word == "true" });
                    }
                    else
                    {
                        tokens.Add(new object[] { word == "null" ? "lit" : "id", word == "null" ? null : word });
                    }
                }
                else
                {
                    throw new FormatException("Unexpected '" + c + "' in $filter");
                }
            }
        }

        private static string ReadString(string text, ref int i)
        {
            var sb = new StringBuilder();
            for (i++; i < text.Length; i++)
            {
                if (text[i] == '\'')
                {
                    if (i + 1 < text.Length && text[i + 1] == '\'')
                    {
                        sb.Append('\'');
                        i++;
                        continue;
                    }
                    i++;
                    return sb.ToString();
                }
                sb.Append(text[i]);
            }
            throw new FormatException("Unterminated string in $filter");
        }

        private bool Accept(string kind, string text)
        {
            if (position < tokens.Count && (string)tokens[position][0] == kind && (string)tokens[position][1] == text)
            {
                position++;
                return true;
            }
            return false;
        }

        private object[] Next(string kind)
        {
            if (position >= tokens.Count || (string)tokens[position][0] != kind)
            {
                throw new FormatException("Malformed $filter");
            }
            return tokens[position++];
        }

        #endregion

        #region Grammar

        private Func<JObject, object> Or()
        {
            var left = And();
            while (Accept("id", "or"))
            {
                var a = left;
                var b = And();
                left = e => a(e) is bool x && x || b(e) is bool y && y;
            }
            return left;
        }

        private Func<JObject, object> And()
        {
            var left = Unary();
            while (Accept("id", "and"))
            {
                var a = left;
                var b = Unary();
                left = e => a(e) is bool x && x && b(e) is bool y && y;
            }
            return left;
        }

        private Func<JObject, object> Unary()
        {
            if (Accept("id", "not"))
            {
                var operand = Unary();
                return e => !(operand(e) is bool x && x);
            }
            var left = Primary();
            if (position < tokens.Count && (string)tokens[position][0] == "id" && Array.IndexOf(Operators, tokens[position][1]) >= 0)
            {
                var op = (string)tokens[position++][1];
                var right = Primary();
                return e =>
                {
                    var order = Compare(left(e), right(e));
                    switch (op)
                    {
                        case "eq": return order == 0;
                        case "ne": return order != 0;
                        case "gt": return order > 0;
                        case "ge": return order >= 0;
                        case "lt": return order < 0;
                        default: return order <= 0;
                    }
                };
            }
            return left;
        }

        private Func<JObject, object> Primary()
        {
            if (Accept("sym", "("))
            {
                var inner = Or();
                Next("sym");
                return inner;
            }
            if (position < tokens.Count && (string)tokens[position][0] == "lit")
            {
                var value = tokens[position++][1];
                return e => value;
            }
            var name = (string)Next("id")[1];
            if (Accept("sym", "("))
            {
                var args = new List<Func<JObject, object>> { Or() };
                while (Accept("sym", ","))
                {
                    args.Add(Or());
                }
                Next("sym");
                return Function(name, args);
            }
            var path = new List<string> { name };
            while (Accept("sym", "/"))
            {
                path.Add((string)Next("id")[1]);
            }
            var segments = path.ToArray();
            return e => resolve(e, segments);
        }

        /// <summary>
        /// OData v2 also defines endswith, indexof, length, tolower, toupper, trim, substring and
        /// other functions. This stub evaluates only startswith and substringof with exactly two
        /// arguments, and throws FormatException for any other name or argument count.
        /// </summary>
        private static Func<JObject, object> Function(string name, List<Func<JObject, object>> args)
        {
            if (args.Count != 2)
            {
                throw new FormatException("Unsupported function " + name);
            }
            var a = args[0];
            var b = args[1];
            switch (name)
            {
                case "startswith": return e => a(e) is string s && b(e) is string p && s.StartsWith(p, StringComparison.Ordinal);
                case "substringof": return e => a(e) is string p && b(e) is string s && s.Contains(p);
                default: throw new FormatException("Unsupported function " + name);
            }
        }

        #endregion
    }
}
