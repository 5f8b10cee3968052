// Stand-in for SimpleJSON's JSONArray (the game's bundled JSON library): an ordered list of nodes; iterating yields key/value pairs with an empty key.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> items = new List<JSONNode>();

        public int Count => items.Count;

        public JSONNode this[int index] => index >= 0 && index < items.Count ? items[index] : JSONNull.Instance;

        internal void Add(JSONNode node)
        {
            items.Add(node);
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            foreach (var node in items)
                yield return new KeyValuePair<string, JSONNode>(string.Empty, node);
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');
                items[i].Write(sb);
            }
            sb.Append(']');
        }
    }
}
