// Stand-in for Prism's navigation and dialog parameters (Prism.Core is not served by the package
// registry): an ordered key/value list whose lookups return the first entry of a key.
using System.Collections;
using System.Collections.Generic;

namespace Prism.Common
{
    public abstract class ParametersBase : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _entries = new();

        public void Add(string key, object value)
        {
            _entries.Add(new KeyValuePair<string, object>(key, value));
        }

        /// <summary>
        /// False, with the default value, when the key is missing or its first value is not a T.
        /// </summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            var index = _entries.FindIndex(e => e.Key == key);
            if (index >= 0 && _entries[index].Value is T typed)
            {
                value = typed;
                return true;
            }

            value = default;
            return false;
        }

        public T GetValue<T>(string key) => TryGetValue(key, out T value) ? value : default;

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
