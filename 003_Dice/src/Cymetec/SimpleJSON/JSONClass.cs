/*
 * Keeps a JSON object's members in a dictionary for lookup, plus a key list that records the order
 * in which keys were first added, which Keys returns.
 */
using System.Collections.Generic;

namespace Cymetec_SimpleJSON
{
    /// <summary>
    /// A JSON object; keys keep their order.
    /// </summary>
    public class JSONClass : JSONNode
    {
        private readonly List<string> _keys = new List<string>();
        private readonly Dictionary<string, JSONNode> _values = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode node;
                // Dictionary.TryGetValue throws on a null key, so the check makes a null key give
                // null, as a missing key does.
                return key != null && _values.TryGetValue(key, out node) ? node : null;
            }
        }

        public IEnumerable<string> Keys
        {
            get { return _keys; }
        }

        /// <summary>
        /// A repeated key keeps its last value.
        /// </summary>
        internal void Add(string key, JSONNode value)
        {
            // A key is appended only when it is new, so adding "a", "b", "a" leaves Keys as a, b.
            if (!_values.ContainsKey(key))
            {
                _keys.Add(key);
            }
            _values[key] = value;
        }
    }
}
