namespace Cymetec_SimpleJSON
{
    /// <summary>
    /// A parsed JSON value. Indexing a key or position that is not there gives null, and a null
    /// node casts to a null string.
    /// </summary>
    public abstract class JSONNode
    {
        public virtual JSONNode this[string key]
        {
            get { return null; }
        }

        public virtual JSONNode this[int index]
        {
            get { return null; }
        }

        /// <summary>
        /// The text of a string, number or literal; null for objects and arrays.
        /// </summary>
        public virtual string Value
        {
            get { return null; }
        }

        public JSONClass AsObject
        {
            get { return this as JSONClass; }
        }

        public static implicit operator string(JSONNode node)
        {
            return node == null ? null : node.Value;
        }
    }
}
