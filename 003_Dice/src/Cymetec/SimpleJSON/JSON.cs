/*
 * A recursive-descent parser. Parse starts ParseValue at position 0, which looks at the first
 * non-blank character and hands off to ParseObject, ParseArray, ParseString or the bare-literal
 * branch; these call ParseValue again for nested values. All steps share one position passed by
 * ref, and each leaves it just past what it consumed, so the caller carries on from there. A
 * failure returns null, and every caller passes a null child straight up, so one bad token
 * anywhere makes the whole parse null.
 */
using System.Globalization;
using System.Text;

namespace Cymetec_SimpleJSON
{
    /// <summary>
    /// Parses JSON text into nodes. Malformed text, or text with anything after the value, gives
    /// null.
    /// </summary>
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            if (text == null)
            {
                return null;
            }
            var pos = 0;
            var node = ParseValue(text, ref pos);
            // Trailing blanks are allowed, but anything else left over makes the result null:
            // "true x" parses true and stops at x, short of the end.
            SkipWhitespace(text, ref pos);
            return node != null && pos == text.Length ? node : null;
        }

        private static JSONNode ParseValue(string s, ref int pos)
        {
            SkipWhitespace(s, ref pos);
            // Empty or all-blank text reaches the end here and gives null.
            if (pos >= s.Length)
            {
                return null;
            }
            switch (s[pos])
            {
                case '{':
                    return ParseObject(s, ref pos);
                case '[':
                    return ParseArray(s, ref pos);
                case '"':
                    var str = ParseString(s, ref pos);
                    return str == null ? null : new JSONData(str);
                default:
                    // Numbers and the three literals are read as one run of letters, digits, signs
                    // and dots, then checked as a whole: "-12.5e3" parses as a double, while "tru"
                    // or "1-" is rejected.
                    var start = pos;
                    while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '-' || s[pos] == '+' || s[pos] == '.'))
                    {
                        pos++;
                    }
                    var literal = s.Substring(start, pos - start);
                    double number;
                    if (literal == "true" || literal == "false" || literal == "null" ||
                        double.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    {
                        // The text is kept as written, so "1e3" stays "1e3", and a quoted "null"
                        // and the bare null both give a Value of "null".
                        return new JSONData(literal);
                    }
                    return null;
            }
        }

        /// <summary>
        /// Called with pos on the opening brace; returns with pos just past the closing one.
        /// </summary>
        private static JSONNode ParseObject(string s, ref int pos)
        {
            var result = new JSONClass();
            pos++;
            SkipWhitespace(s, ref pos);
            if (pos < s.Length && s[pos] == '}')
            {
                pos++;
                return result;
            }
            while (pos < s.Length)
            {
                SkipWhitespace(s, ref pos);
                // Each member must start with a quoted key, which also rejects a trailing comma
                // such as {"a":1,}.
                if (pos >= s.Length || s[pos] != '"')
                {
                    return null;
                }
                var key = ParseString(s, ref pos);
                SkipWhitespace(s, ref pos);
                if (key == null || pos >= s.Length || s[pos] != ':')
                {
                    return null;
                }
                pos++;
                var value = ParseValue(s, ref pos);
                if (value == null)
                {
                    return null;
                }
                result.Add(key, value);
                SkipWhitespace(s, ref pos);
                if (pos < s.Length && s[pos] == ',')
                {
                    pos++;
                }
                else if (pos < s.Length && s[pos] == '}')
                {
                    pos++;
                    return result;
                }
                else
                {
                    return null;
                }
            }
            // Reached when the text ends inside the object, as in {"a":1, with no closing brace.
            return null;
        }

        private static JSONNode ParseArray(string s, ref int pos)
        {
            var result = new JSONArray();
            pos++;
            SkipWhitespace(s, ref pos);
            if (pos < s.Length && s[pos] == ']')
            {
                pos++;
                return result;
            }
            while (pos < s.Length)
            {
                // A trailing comma such as [1,] fails here, because the bare ] reads as an empty
                // literal that is neither a keyword nor a number.
                var value = ParseValue(s, ref pos);
                if (value == null)
                {
                    return null;
                }
                result.Add(value);
                SkipWhitespace(s, ref pos);
                if (pos < s.Length && s[pos] == ',')
                {
                    pos++;
                }
                else if (pos < s.Length && s[pos] == ']')
                {
                    pos++;
                    return result;
                }
                else
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads a quoted string at pos with its escapes; null when it is not closed.
        /// </summary>
        private static string ParseString(string s, ref int pos)
        {
            var result = new StringBuilder();
            // Skips the opening quote the caller stands on; on success pos ends just past the
            // closing quote.
            pos++;
            while (pos < s.Length)
            {
                var c = s[pos++];
                if (c == '"')
                {
                    return result.ToString();
                }
                if (c != '\\')
                {
                    result.Append(c);
                    continue;
                }
                if (pos >= s.Length)
                {
                    return null;
                }
                var escape = s[pos++];
                switch (escape)
                {
                    case 'b': result.Append('\b'); break;
                    case 'f': result.Append('\f'); break;
                    case 'n': result.Append('\n'); break;
                    case 'r': result.Append('\r'); break;
                    case 't': result.Append('\t'); break;
                    case 'u':
                        int code;
                        if (pos + 4 > s.Length || !int.TryParse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                        {
                            return null;
                        }
                        result.Append((char)code);
                        pos += 4;
                        break;
                    // Covers \", \\ and \/, and keeps any other escaped character as itself, so \q
                    // gives q.
                    default: result.Append(escape); break;
                }
            }
            return null;
        }

        private static void SkipWhitespace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
            {
                pos++;
            }
        }
    }
}
