// Stand-in for SimpleJSON's JSONObject (the game's bundled JSON library): keyed nodes in insertion order; a missing key reads as a node equal to null.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONObject : JSONNode
    {
        readonly Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode node;
                return items.TryGetValue(key, out node) ? node : JSONNull.Instance;
            }
            set { items[key] = value ?? JSONNull.Instance; }
        }

        public void Add(string key, JSONNode node)
        {
            this[key] = node;
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() => items.GetEnumerator();

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (var pair in items)
            {
                if (!first)
                    sb.Append(',');
                first = false;
                WriteString(sb, pair.Key);
                sb.Append(':');
                pair.Value.Write(sb);
            }
            sb.Append('}');
        }
    }
}
