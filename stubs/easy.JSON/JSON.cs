// Stand-in for easy.JSON: JSON text to Hashtable (objects), ArrayList (arrays), string, int, double, bool and null,
// and back. Decoding reads the first value, ignores any text after it and gives null for malformed input;
// encoding writes compact JSON with non-ASCII characters as \uXXXX and gives null for a value it cannot write.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace easy
{
    public static class JSON
    {
        public static object JsonDecode(string json)
        {
            if (json == null) return null;
            int index = 0;
            try
            {
                return ParseValue(json, ref index);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string JsonEncode(object json)
        {
            var builder = new StringBuilder();
            return WriteValue(builder, json) ? builder.ToString() : null;
        }

        static object ParseValue(string s, ref int i)
        {
            SkipSpace(s, ref i);
            char c = s[i];
            if (c == '{' || c == '[')
            {
                bool isObject = c == '{';
                char close = isObject ? '}' : ']';
                var table = new Hashtable();
                var list = new ArrayList();
                i++;
                SkipSpace(s, ref i);
                if (s[i] == close)
                {
                    i++;
                }
                else
                {
                    while (true)
                    {
                        if (isObject)
                        {
                            SkipSpace(s, ref i);
                            if (s[i] != '"') throw new FormatException();
                            string key = ParseString(s, ref i);
                            SkipSpace(s, ref i);
                            if (s[i++] != ':') throw new FormatException();
                            table[key] = ParseValue(s, ref i);
                        }
                        else
                        {
                            list.Add(ParseValue(s, ref i));
                        }
                        SkipSpace(s, ref i);
                        c = s[i++];
                        if (c == close) break;
                        if (c != ',') throw new FormatException();
                    }
                }
                return isObject ? (object)table : list;
            }
            if (c == '"') return ParseString(s, ref i);
            foreach (var word in new[] { "true", "false", "null" })
            {
                if (string.CompareOrdinal(s, i, word, 0, word.Length) == 0)
                {
                    i += word.Length;
                    return word == "null" ? null : (object)(word == "true");
                }
            }
            int start = i;
            while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
            string number = s.Substring(start, i - start);
            // Whole numbers come back as int (the scripts cast them so), others as double.
            if (int.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int whole)) return whole;
            return double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        static string ParseString(string s, ref int i)
        {
            var builder = new StringBuilder();
            i++;
            while (true)
            {
                char c = s[i++];
                if (c == '"') return builder.ToString();
                if (c == '\\')
                {
                    c = s[i++];
                    switch (c)
                    {
                        case '"': case '\\': case '/': break;
                        case 'b': c = '\b'; break;
                        case 'f': c = '\f'; break;
                        case 'n': c = '\n'; break;
                        case 'r': c = '\r'; break;
                        case 't': c = '\t'; break;
                        case 'u': c = (char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture); i += 4; break;
                        default: throw new FormatException();
                    }
                }
                builder.Append(c);
            }
        }

        static void SkipSpace(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
        }

        static bool WriteValue(StringBuilder builder, object value)
        {
            if (value == null)
            {
                builder.Append("null");
            }
            else if (value is string || value is char)
            {
                WriteString(builder, value.ToString());
            }
            else if (value is bool)
            {
                builder.Append((bool)value ? "true" : "false");
            }
            else if (value is IDictionary)
            {
                builder.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    if (!first) builder.Append(',');
                    first = false;
                    WriteString(builder, entry.Key.ToString());
                    builder.Append(':');
                    if (!WriteValue(builder, entry.Value)) return false;
                }
                builder.Append('}');
            }
            else if (value is IList)
            {
                builder.Append('[');
                bool first = true;
                foreach (object item in (IList)value)
                {
                    if (!first) builder.Append(',');
                    first = false;
                    if (!WriteValue(builder, item)) return false;
                }
                builder.Append(']');
            }
            else if (value is double || value is float || value is decimal || value is int || value is long || value is short
                || value is byte || value is sbyte || value is uint || value is ulong || value is ushort)
            {
                builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else
            {
                return false;
            }
            return true;
        }

        static void WriteString(StringBuilder builder, string text)
        {
            builder.Append('"');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ' || c > '~') builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        else builder.Append(c);
                        break;
                }
            }
            builder.Append('"');
        }
    }
}
