/*
 * An ordered list of child nodes, filled through the internal Add as ParseArray does; reading a
 * position outside 0 to Count-1 gives null instead of throwing.
 */
using System.Collections.Generic;

namespace Cymetec_SimpleJSON
{
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> _items = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < _items.Count ? _items[index] : null; }
        }

        public int Count
        {
            get { return _items.Count; }
        }

        internal void Add(JSONNode item)
        {
            _items.Add(item);
        }
    }
}
