// Stand-in for SimpleJSON's JSON.Parse (the game's bundled JSON library): reads standard JSON and, like SimpleJSON, also unquoted or single-quoted tokens; malformed structure throws.
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            // A null text is read as empty and gives the null node; SimpleJSON's own Parse throws
            // on null.
            return new Parser(text ?? string.Empty).ParseRoot();
        }

        class Parser
        {
            readonly string text;
            int pos;

            public Parser(string text)
            {
                this.text = text;
            }

            char Peek => pos < text.Length ? text[pos] : '\0';

            // Empty or blank text gives the null node.
            public JSONNode ParseRoot()
            {
                SkipWhitespace();
                if (pos >= text.Length)
                    return JSONNull.Instance;
                JSONNode node = ParseValue();
                SkipWhitespace();
                if (pos < text.Length)
                    throw Error("unexpected '" + text[pos] + "' after the value");
                return node;
            }

            JSONNode ParseValue()
            {
                switch (Peek)
                {
                    case '{': return ParseObject();
                    case '[': return ParseArray();
                    case '"':
                    case '\'': return new JSONString(ParseString());
                }
                string token = ReadToken();
                switch (token.ToLowerInvariant())
                {
                    case "true": return new JSONBool(true);
                    case "false": return new JSONBool(false);
                    case "null": return JSONNull.Instance;
                }
                double number;
                if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    return new JSONNumber(number);
                return new JSONString(token);
            }

            JSONObject ParseObject()
            {
                pos++;
                var obj = new JSONObject();
                while (true)
                {
                    SkipWhitespace();
                    if (Peek == '}')
                    {
                        pos++;
                        return obj;
                    }
                    string key = Peek == '"' || Peek == '\'' ? ParseString() : ReadToken();
                    SkipWhitespace();
                    // SimpleJSON's own parser never checks for a colon, a comma or text after the
                    // root, and throws only on too many closing brackets or an unclosed quote;
                    // this stub throws on each of these.
                    if (Peek != ':')
                        throw Error("expected ':'");
                    pos++;
                    SkipWhitespace();
                    obj[key] = ParseValue();
                    SkipSeparator('}');
                }
            }

            JSONArray ParseArray()
            {
                pos++;
                var array = new JSONArray();
                while (true)
                {
                    SkipWhitespace();
                    if (Peek == ']')
                    {
                        pos++;
                        return array;
                    }
                    array.Add(ParseValue());
                    SkipSeparator(']');
                }
            }

            // After a member: a comma (a trailing one is allowed) or the closing bracket.
            void SkipSeparator(char close)
            {
                SkipWhitespace();
                if (Peek == ',')
                    pos++;
                else if (Peek != close)
                    throw Error("expected ',' or '" + close + "'");
            }

            string ParseString()
            {
                char quote = text[pos++];
                var sb = new StringBuilder();
                while (true)
                {
                    if (pos >= text.Length)
                        throw Error("unterminated string");
                    char c = text[pos++];
                    if (c == quote)
                        return sb.ToString();
                    if (c != '\\')
                    {
                        sb.Append(c);
                        continue;
                    }
                    if (pos >= text.Length)
                        throw Error("unterminated string");
                    char e = text[pos++];
                    switch (e)
                    {
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            int code;
                            if (pos + 4 > text.Length || !int.TryParse(text.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                                throw Error("bad \\u escape");
                            sb.Append((char)code);
                            pos += 4;
                            break;
                        default: sb.Append(e); break;
                    }
                }
            }

            // An unquoted token runs up to whitespace or a structural character.
            string ReadToken()
            {
                int start = pos;
                while (pos < text.Length && !char.IsWhiteSpace(text[pos]) && ",:[]{}\"'".IndexOf(text[pos]) < 0)
                    pos++;
                if (pos == start)
                    throw Error(pos < text.Length ? "unexpected '" + text[pos] + "'" : "unexpected end");
                return text.Substring(start, pos - start);
            }

            void SkipWhitespace()
            {
                while (pos < text.Length && (char.IsWhiteSpace(text[pos]) || text[pos] == '\uFEFF'))
                    pos++;
            }

            Exception Error(string message)
            {
                // SimpleJSON throws a plain Exception; this stub throws a FormatException that
                // carries the position.
                return new FormatException("JSON parse error at " + pos + ": " + message);
            }
        }
    }
}
