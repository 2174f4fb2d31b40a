/*
 * A text that JavaScriptSerializer writes as a bare JSON string. A converter has to return an
 * IDictionary<string, object>, and the serializer writes a Uri as its text, so this is a relative
 * Uri that is also an empty dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Jalnovik.EDS.ExcelAddIn.Core.Utils
{
    public class CustomString : Uri, IDictionary<string, object>
    {
        private readonly IDictionary<string, object> items = new Dictionary<string, object>();

        public CustomString(string value) : base(value, UriKind.Relative)
        {
        }

        public object this[string key] { get { return items[key]; } set { items[key] = value; } }
        public ICollection<string> Keys { get { return items.Keys; } }
        public ICollection<object> Values { get { return items.Values; } }
        public int Count { get { return items.Count; } }
        public bool IsReadOnly { get { return items.IsReadOnly; } }
        public void Add(string key, object value) { items.Add(key, value); }
        public void Add(KeyValuePair<string, object> item) { items.Add(item); }
        public void Clear() { items.Clear(); }
        public bool Contains(KeyValuePair<string, object> item) { return items.Contains(item); }
        public bool ContainsKey(string key) { return items.ContainsKey(key); }
        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) { items.CopyTo(array, arrayIndex); }
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() { return items.GetEnumerator(); }
        public bool Remove(string key) { return items.Remove(key); }
        public bool Remove(KeyValuePair<string, object> item) { return items.Remove(item); }
        public bool TryGetValue(string key, out object value) { return items.TryGetValue(key, out value); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
