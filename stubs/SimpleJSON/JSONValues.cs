// Stand-in for SimpleJSON's value nodes JSONString, JSONNumber, JSONBool and JSONNull (the game's bundled JSON library); JSONNull also stands for a missing key.
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONString : JSONNode
    {
        readonly string data;

        public JSONString(string data)
        {
            this.data = data;
        }

        public override string Value => data;

        public override bool IsString => true;

        internal override void Write(StringBuilder sb)
        {
            WriteString(sb, data);
        }

        public override bool Equals(object obj)
        {
            if (obj is string s)
                return s == data;
            return obj is JSONString other && other.data == data;
        }

        public override int GetHashCode() => data.GetHashCode();
    }

    public class JSONNumber : JSONNode
    {
        readonly double data;

        public JSONNumber(double data)
        {
            this.data = data;
        }

        public override string Value => data.ToString(CultureInfo.InvariantCulture);

        public override int AsInt => (int)data;

        public override bool AsBool => data != 0;

        internal override void Write(StringBuilder sb)
        {
            sb.Append(Value);
        }
    }

    public class JSONBool : JSONNode
    {
        readonly bool data;

        public JSONBool(bool data)
        {
            this.data = data;
        }

        public override string Value => data.ToString();

        public override bool AsBool => data;

        internal override void Write(StringBuilder sb)
        {
            sb.Append(data ? "true" : "false");
        }
    }

    // One shared node for a JSON null and for any missing key or index: it equals null, reads as
    // "", 0 and false, indexes to itself and gives empty containers, so chained reads never throw.
    public class JSONNull : JSONNode
    {
        internal static readonly JSONNull Instance = new JSONNull();

        JSONNull()
        {
        }

        public override JSONNode this[string key] { get { return this; } set { } }

        public override JSONArray AsArray => new JSONArray();

        public override JSONObject AsObject => new JSONObject();

        internal override void Write(StringBuilder sb)
        {
            sb.Append("null");
        }
    }
}
