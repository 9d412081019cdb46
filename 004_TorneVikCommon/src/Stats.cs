using System.Collections.Generic;

namespace TorneVik.Common
{
    /// <summary>
    /// Named integer statistics; a name not yet set counts as 0 for Increment and is simply
    /// stored by SetMin and SetMax.
    /// </summary>
    public class Stats
    {
        private readonly Dictionary<string, int> _values = new Dictionary<string, int>();

        public void Increment(string name, int value)
        {
            int current;
            _values.TryGetValue(name, out current);
            _values[name] = current + value;
        }

        public void Set(string name, int value)
        {
            _values[name] = value;
        }

        public void SetMin(string name, int value)
        {
            int current;
            if (!_values.TryGetValue(name, out current) || value < current)
            {
                _values[name] = value;
            }
        }

        public void SetMax(string name, int value)
        {
            int current;
            if (!_values.TryGetValue(name, out current) || value > current)
            {
                _values[name] = value;
            }
        }
    }
}
