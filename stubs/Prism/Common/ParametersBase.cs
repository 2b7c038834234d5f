// Stand-in for Prism 8's Prism.Common.ParametersBase (package not served here): only the members the WPF program calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Prism.Common
{
    /// <summary>Named values passed along with a navigation, in the order they were added.</summary>
    public abstract class ParametersBase : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        protected ParametersBase()
        {
        }

        /// <summary>The value of the first entry with the key, or null.</summary>
        public object this[string key]
        {
            get
            {
                foreach (var entry in _entries)
                {
                    if (string.Equals(entry.Key, key, StringComparison.Ordinal))
                        return entry.Value;
                }
                return null;
            }
        }

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        /// <summary>
        /// The value of the first entry with the key as <typeparamref name="T"/>. False when the
        /// key is absent or the value is not a <typeparamref name="T"/>.
        /// </summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var entry in _entries)
            {
                if (!string.Equals(entry.Key, key, StringComparison.Ordinal))
                    continue;
                return TryConvert(entry.Value, out value);
            }

            value = default;
            return false;
        }

        /// <summary>The value of the first entry with the key as <typeparamref name="T"/>, or default when absent.</summary>
        public T GetValue<T>(string key)
        {
            foreach (var entry in _entries)
            {
                if (!string.Equals(entry.Key, key, StringComparison.Ordinal))
                    continue;
                if (TryConvert(entry.Value, out T value))
                    return value;
                throw new InvalidCastException($"The parameter '{key}' is a {entry.Value?.GetType()}, not a {typeof(T)}.");
            }
            return default;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private static bool TryConvert<T>(object stored, out T value)
        {
            value = default;
            switch (stored)
            {
                case T typed:
                    value = typed;
                    return true;
                case null:
                    return !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null;
                default:
                    return false;
            }
        }
    }
}
