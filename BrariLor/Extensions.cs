using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Collections;
using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Collections.Generic
{
    /// <summary>
    /// Declared in System.Collections.Generic so these extensions are visible wherever that
    /// namespace is imported.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// If possible, adds the specified collection to the end of a List instance ensuring capacity.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="collection"></param>
        public static void AddRange<T>(this List<T> list, IEnumerable<T> collection, int collectionCount)
        {
            // Grows the capacity once, before adding. For example, Count 10 and collectionCount 5
            // give Capacity 15. If collectionCount is too small, List.AddRange still grows the
            // list as needed.
            if (list.Capacity < list.Count + collectionCount) list.Capacity = list.Count + collectionCount;
            // With two arguments this binds to the List<T> instance method, not back to this
            // extension.
            list.AddRange(collection);
        }

        /// <summary>
        /// Converts List to JSON format.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        public static string ToJson<T>(this List<T> list)
        {
            return JsonConvert.SerializeObject(list);
        }
    }

    static class IListExtensions
    {
        /// <summary>
        /// Elvis (?) operator for IList
        /// </summary>
        /// <typeparam name="T">The list item type.</typeparam>
        /// <param name="list">The list instance that extends IList</param>
        /// <param name="index">The index to access.</param>
        /// <returns>An item at an index of a list or the last list item if the index is outside the bounds of the list.</returns>
        public static T ElementAtOrLast<T>(this IList<T> list, int index)
        {
            int count = list.Count;
            // Only indices past the end are clamped. Example: count 3 and index 7 return list[2].
            if (index >= count)
            {
                // An empty list yields default(T).
                return count > 0 ? list[count - 1] : default(T);
            }
            return list[index];
        }
    }

    public static class EnumerableExtensions
    {
        /// <summary>
        /// Coerces values to type T. If an incompatible item is encountered, default(T) is returned instead.
        /// </summary>
        /// <typeparam name="T">Type to coerces.</typeparam>
        /// <param name="values">List to interate.</param>
        /// <returns></returns>
        public static IEnumerable<T> As<T>(this System.Collections.IEnumerable values)
        {
            foreach (var value in values)
            {
                // Only an exact type match passes, and there is no numeric conversion.
                // As<double>() over {1.5, 2} yields 1.5 and 0, because a boxed int is not a
                // double. Nulls also yield default(T).
                yield return value is T ? (T)value : default(T);
            }
        }

        /// <summary>
        /// Gets the first value of a IEnumbrable list, otherwise returns the given "value" value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="values"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static T FirstOr<T>(this IEnumerable<T> values, T value)
        {
            // An IList is indexed directly. Any other sequence is advanced by one step only, so
            // lazy sources evaluate just their first element.
            var list = values as IList<T>;
            if (list != null)
            {
                if (list.Count > 0) return list[0];
            }
            else
            {
                using (var e = values.GetEnumerator())
                {
                    if (e.MoveNext()) return e.Current;
                }
            }
            // Reached only for an empty sequence. A null first element is returned as it is.
            return value;
        }
    }

    public static class ArchivableDictionaryExtensions
    {
        /// <summary>
        /// Converts ArchivableDictionary to Dictionary.
        /// </summary>
        /// <param name="archDict"></param>
        public static Dictionary<string, string> ToDictionary(this ArchivableDictionary archDict)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            // Every value is stored as its ToString text.
            foreach (var entry in archDict)
                dictionary.Add(entry.Key.ToString(), entry.Value.ToString());
            return dictionary;
        }

        /// <summary>
        /// Converts Dictionary to ArchivableDictionary.
        /// </summary>
        /// <param name="dict"></param>
        public static ArchivableDictionary FromDictionary(this Dictionary<string, string> dict)
        {
            ArchivableDictionary archDict = new ArchivableDictionary();

            foreach (var entry in dict)
                archDict.Set(entry.Key, entry.Value);
            return archDict;
        }

        /// <summary>
        /// Converts Dictionary to ArchivableDictionary.
        /// </summary>
        /// <param name="dict"></param>
        public static ArchivableDictionary FromDictionary(this Dictionary<string, object> dict)
        {
            // Accepts the shapes produced by JObjectExtensions.ToDictionary: string, double, long,
            // bool, List<object> and Dictionary<string, object>. Values of any other type are
            // skipped.
            ArchivableDictionary archDict = new ArchivableDictionary();

            foreach (var entry in dict)
            {
                if (entry.Value is string)
                {
                    archDict.Set(entry.Key, entry.Value.ToString());
                }
                else if (entry.Value is double)
                {
                    archDict.Set(entry.Key, (double)entry.Value);
                }
                else if (entry.Value is int || entry.Value is long)
                {
                    // Convert.ToInt32 throws OverflowException for a long outside the int range.
                    archDict.Set(entry.Key, Convert.ToInt32(entry.Value));
                }
                else if (entry.Value is bool)
                {
                    archDict.Set(entry.Key, (bool)entry.Value);
                }
                else if (entry.Value is List<object>)
                {
                    // List items are stored as their ToString text.
                    archDict.Set(entry.Key, (entry.Value as List<object>).Select(x => x.ToString()).ToList());
                }
                else if (entry.Value is Dictionary<string, object>)
                {
                    Dictionary<string, object> dictIn = entry.Value as Dictionary<string, object>;
                    ArchivableDictionary archDictIn = new ArchivableDictionary();

                    // Only one level of nesting is converted. A long becomes an int, and any other
                    // value is unboxed as double; a failed unbox is caught and stored as 0.
                    // Example: {a: 3L, b: 2.5, c: "x", d: 4 (int)} gives a=3, b=2.5, c=0, d=0.
                    foreach (var entryIn in dictIn)
                    {
                        try
                        {
                            if (entryIn.Value is long) archDictIn.Set(entryIn.Key, Convert.ToInt32(entryIn.Value));
                            else archDictIn.Set(entryIn.Key, (double)entryIn.Value);
                        }
                        catch
                        {
                            archDictIn.Set(entryIn.Key, 0d);
                        }
                    }
                    archDict.Set(entry.Key, archDictIn);
                }
            }
            return archDict;
        }

        /// <summary>
        /// Converts ArchivableDictionary to JSON format.
        /// </summary>
        /// <param name="archDict"></param>
        public static string ToJson(this ArchivableDictionary archDict, bool uniform = false)
        {
            // Changes go to the clone so the loop can keep enumerating archDict and the caller's
            // top-level entries stay untouched.
            ArchivableDictionary cleanDict = archDict.Clone();

            foreach (var entry in archDict)

            {
                // NaN entries are dropped. The double case below leaves them alone, since NaN > 0
                // is false.
                if (entry.Value is double.NaN) cleanDict.Remove(entry.Key);
                switch (entry.Value)
                {
                    case double v:
                        // Positive doubles are rounded to 2 places, e.g. 3.14159 becomes 3.14.
                        // Zero and negative values are kept unrounded.
                        if (v > 0)
                            cleanDict[entry.Key] = Math.Round(v, 2);
                        break;
                    case int v:
                        if (v > 0)
                            cleanDict[entry.Key] = v;
                        break;
                    default:
                        // Other positive numeric values, such as float or long, become rounded
                        // doubles. Strings and bools are excluded and stay as they are.
                        if (entry.Value is IConvertible && !(entry.Value is string || entry.Value is bool) && Convert.ToDouble(entry.Value) > 0)
                            cleanDict[entry.Key] = Math.Round(Convert.ToDouble(entry.Value), 2);
                        break;
                }
            }

            return JsonConvert.SerializeObject(cleanDict);
        }
    }

    public static class JObjectExtensions
    {
        public static IDictionary<string, object> ToDictionary(this JObject @object)
        {
            // Json.NET leaves nested objects as JObject and arrays as JArray here. They are
            // replaced below.
            var result = @object.ToObject<Dictionary<string, object>>();

            // Keys are gathered into lists before any value is replaced, so result is never
            // changed while it is being enumerated.
            var jsonObjectKeys = result
                .Select(r => new { r, r.Key })
                .Select(c => new { c, value = c.r.Value })
                .Where(c => c.value?.GetType() == typeof(JObject))
                .Select(c => c.c.Key)
                .ToList();

            var jsonArrayKeys = result
                .Select(r => new { r, r.Key })
                .Select(c => new { c, value = c.r.Value })
                .Where(c => c.value?.GetType() == typeof(JArray))
                .Select(c => c.c.Key)
                .ToList();

            // Arrays become List<object> of their raw values. Objects recurse, so nested objects
            // are converted at every depth.
            jsonArrayKeys.ForEach(key => result[key] = ((JArray)result[key]).Values().Select(x => ((JValue)x).Value).ToList());
            jsonObjectKeys.ForEach(key => result[key] = ((JObject)result[key]).ToDictionary());

            return result;
        }
    }

    public static class DictionaryExtensions
    {
        /// <summary>
        /// Converts from dict Object to dict String.
        /// </summary>
        /// <param name="dict"></param>
        public static Dictionary<string, string> FromDictToAnother(this Dictionary<string, object> dict)
        {
            Dictionary<string, string> transit_dict = new Dictionary<string, string>();

            foreach (var entry in dict)
                transit_dict.Add(entry.Key, entry.Value?.ToString());
            return transit_dict;
        }
    }
}
