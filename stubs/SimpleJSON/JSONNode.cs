// Stand-in for SimpleJSON's JSONNode (the game's bundled JSON library, not on NuGet): base of every node, with the reads, conversions and null-like equality the scripts use.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        // Indexing a string, number or bool gives a real null, as in SimpleJSON.
        public virtual JSONNode this[string key] { get { return null; } set { } }

        public virtual string Value => string.Empty;

        public virtual bool IsString => false;

        public virtual int AsInt
        {
            get
            {
                double d;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
            }
        }

        public virtual bool AsBool
        {
            get
            {
                bool b;
                return bool.TryParse(Value, out b) ? b : !string.IsNullOrEmpty(Value);
            }
        }

        public virtual JSONArray AsArray => this as JSONArray;

        public virtual JSONObject AsObject => this as JSONObject;

        internal abstract void Write(StringBuilder sb);

        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        public static implicit operator JSONNode(string s) => s == null ? (JSONNode)JSONNull.Instance : new JSONString(s);

        public static implicit operator string(JSONNode node) => node == null ? null : node.Value;

        public static implicit operator JSONNode(int n) => new JSONNumber(n);

        public static implicit operator int(JSONNode node) => node == null ? 0 : node.AsInt;

        public static implicit operator JSONNode(KeyValuePair<string, JSONNode> pair) => pair.Value;

        // A missing key or a JSON null equals null; other nodes compare through Equals.
        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = a is null || a is JSONNull;
            bool bNull = b is null || b is JSONNull;
            return aNull || bNull ? aNull && bNull : a.Equals(b);
        }

        public static bool operator !=(JSONNode a, object b) => !(a == b);

        public override bool Equals(object obj) => ReferenceEquals(this, obj);

        public override int GetHashCode() => base.GetHashCode();
    }
}
