namespace Cymetec_SimpleJSON
{
    /// <summary>
    /// A string, number, true, false or null, kept as its text ("null" for null).
    /// </summary>
    public class JSONData : JSONNode
    {
        private readonly string _value;

        public JSONData(string value)
        {
            _value = value;
        }

        public override string Value
        {
            get { return _value; }
        }
    }
}
