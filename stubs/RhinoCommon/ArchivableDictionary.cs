// Stand-in for RhinoCommon's Rhino.Collections.ArchivableDictionary: string keys to typed values.
// Simplifications: kept in memory only (nothing is archived to a 3dm file); entries keep their
// insertion order; Json.NET sees it as an IDictionary<string, object>, so it is written as a plain
// JSON object of its entries. Reads and writes take a lock, so several threads may use one dictionary.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.Collections
{
    public class ArchivableDictionary : IDictionary<string, object>, ICloneable
    {
        private readonly List<string> order = new List<string>();
        private readonly Dictionary<string, object> items = new Dictionary<string, object>();

        public ArchivableDictionary()
        {
        }

        public int Count
        {
            get { lock (items) return items.Count; }
        }

        public string[] Keys
        {
            get { lock (items) return order.ToArray(); }
        }

        public object[] Values
        {
            get { lock (items) return order.Select(k => items[k]).ToArray(); }
        }

        public object this[string key]
        {
            get
            {
                lock (items)
                {
                    if (!items.TryGetValue(key, out object value))
                        throw new KeyNotFoundException(key);
                    return value;
                }
            }
            set
            {
                if (!(value is int || value is long || value is bool || value is double || value is string || value is GeometryBase))
                    throw new NotSupportedException("ArchivableDictionary cannot store a " + (value?.GetType().Name ?? "null") + " through the indexer");
                SetItem(key, value);
            }
        }

        /// <summary>
        /// A null key gives false here, and the same holds for Remove and the IDictionary
        /// TryGetValue below. The IDictionary contract throws ArgumentNullException for a null key
        /// in these calls.
        /// </summary>
        public bool ContainsKey(string key)
        {
            lock (items) return key != null && items.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            lock (items)
            {
                if (key == null || !items.Remove(key))
                    return false;
                order.Remove(key);
                return true;
            }
        }

        private bool SetItem(string key, object value)
        {
            if (string.IsNullOrEmpty(key) || value == null)
                return false;
            lock (items)
            {
                if (!items.ContainsKey(key))
                    order.Add(key);
                items[key] = value;
            }
            return true;
        }

        public bool Set(string key, string value) => SetItem(key, value);
        public bool Set(string key, double value) => SetItem(key, value);
        public bool Set(string key, int value) => SetItem(key, value);
        public bool Set(string key, long value) => SetItem(key, value);
        public bool Set(string key, bool value) => SetItem(key, value);
        public bool Set(string key, float value) => SetItem(key, value);
        public bool Set(string key, Guid value) => SetItem(key, value);
        public bool Set(string key, Point3d value) => SetItem(key, value);
        public bool Set(string key, GeometryBase value) => SetItem(key, value);
        public bool Set(string key, IEnumerable<string> value) => SetItem(key, value);
        public bool Set(string key, ArchivableDictionary value) => SetItem(key, value);

        private T Get<T>(string key)
        {
            object value = this[key];
            if (!(value is T))
                throw new NotSupportedException("The value of \"" + key + "\" is a " + value.GetType().Name + ", not a " + typeof(T).Name);
            return (T)value;
        }

        private bool TryGet<T>(string key, out T value)
        {
            lock (items)
            {
                if (key != null && items.TryGetValue(key, out object found) && found is T typed)
                {
                    value = typed;
                    return true;
                }
            }
            value = default;
            return false;
        }

        public string GetString(string key) => Get<string>(key);
        public double GetDouble(string key) => Get<double>(key);
        public int GetInteger(string key) => Get<int>(key);
        public Point3d GetPoint3d(string key) => Get<Point3d>(key);
        public ArchivableDictionary GetDictionary(string key) => Get<ArchivableDictionary>(key);

        public bool TryGetString(string key, out string value) => TryGet(key, out value);
        public bool TryGetDouble(string key, out double value) => TryGet(key, out value);
        public bool TryGetInteger(string key, out int value) => TryGet(key, out value);
        public bool TryGetFloat(string key, out float value) => TryGet(key, out value);
        public bool TryGetBool(string key, out bool value) => TryGet(key, out value);
        public bool TryGetGuid(string key, out Guid value) => TryGet(key, out value);
        public bool TryGetPoint3d(string key, out Point3d value) => TryGet(key, out value);
        public bool TryGetDictionary(string key, out ArchivableDictionary value) => TryGet(key, out value);

        public ArchivableDictionary Clone()
        {
            var copy = new ArchivableDictionary();
            foreach (var pair in this)
            {
                object value = pair.Value;
                if (value is ArchivableDictionary dictionary)
                    value = dictionary.Clone();
                else if (value is List<string> list)
                    value = new List<string>(list);
                else if (value is GeometryBase geometry)
                    value = geometry.Duplicate();
                copy.SetItem(pair.Key, value);
            }
            return copy;
        }

        object ICloneable.Clone() => Clone();

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            List<KeyValuePair<string, object>> snapshot;
            lock (items)
                snapshot = order.Select(k => new KeyValuePair<string, object>(k, items[k])).ToList();
            return snapshot.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        ICollection<string> IDictionary<string, object>.Keys => Keys;
        ICollection<object> IDictionary<string, object>.Values => Values;
        bool ICollection<KeyValuePair<string, object>>.IsReadOnly => false;

        /// <summary>
        /// Adding a key that is already present replaces its value, and a null or empty key or a
        /// null value is dropped without an error. The IDictionary contract has Add throw for a
        /// null key or a key that is already present.
        /// </summary>
        void IDictionary<string, object>.Add(string key, object value) => SetItem(key, value);
        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) => SetItem(item.Key, item.Value);

        bool IDictionary<string, object>.TryGetValue(string key, out object value) => TryGet(key, out value);

        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item)
        {
            return TryGet(item.Key, out object value) && Equals(value, item.Value);
        }

        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item)
        {
            return ((ICollection<KeyValuePair<string, object>>)this).Contains(item) && Remove(item.Key);
        }

        void ICollection<KeyValuePair<string, object>>.Clear()
        {
            lock (items)
            {
                items.Clear();
                order.Clear();
            }
        }

        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            foreach (var pair in this)
                array[arrayIndex++] = pair;
        }
    }
}
