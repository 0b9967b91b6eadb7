/*
 * Holds game configuration decoded from JSON as typed value lists and nested dictionaries, all
 * keyed by a uint hash of a string name. FillDatas loads the string, int and double arrays into a
 * store for each type. It turns each dict entry into a child GameDictData that is filled the same
 * way. Readers pass a path of names: every name except the last selects a child through
 * Utility.GetStringHash, and the last selects a list in that child's store for the requested type.
 * Lookups never return null; a missing path gives an empty list, a default value or an empty
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal class GameDictData
{
    /// <summary>
    /// Maps each element type T to a Dictionary&lt;uint, List&lt;T&gt;&gt;. AddValue and
    /// AddValueFromValue create the inner dictionary the first time a type is used.
    /// </summary>
    private Dictionary<Type, object> _dicts = new Dictionary<Type, object> ();

    /// <summary>
    /// Child dictionaries, keyed by name hash.
    /// </summary>
    private Dictionary<uint, GameDictData> _dictcache = new Dictionary<uint, GameDictData> ();

    public GameDictData ()
    {

    }

    /// <summary>
    /// Missing arrays are skipped, so a partial JSON object fills in only what it contains.
    /// </summary>
    public void FillDatas (JsonObject data)
    {
        var strDatas = JsonObjectUtility.GetArray (data, "strData");
        if (strDatas != null) {
            foreach (JsonObject item in strDatas) {
                AddValue<string> (JsonObjectUtility.Get<uint> (item, "hash"), JsonObjectUtility.GetArray (item, "values"));
            }
        }
        var intDatas = JsonObjectUtility.GetArray (data, "intData");
        if (intDatas != null) {
            foreach (JsonObject item in intDatas) {
                AddValue<int> (JsonObjectUtility.Get<uint> (item, "hash"), JsonObjectUtility.GetArray (item, "values"));
            }
        }
        var doubleDatas = JsonObjectUtility.GetArray (data, "doubleData");
        if (doubleDatas != null) {

            foreach (JsonObject item in doubleDatas) {
                AddValue<double> (JsonObjectUtility.Get<uint> (item, "hash"), JsonObjectUtility.GetArray (item, "values"));
            }
        }
        var dictDatas = JsonObjectUtility.GetArray (data, "dictData");
        if (dictDatas != null) {
            foreach (JsonObject item in dictDatas) {
                var values = JsonObjectUtility.GetArray (item, "values");
                // Only the first element of values is used as the child's JSON. An empty or
                // missing values array adds no child.
                if (values != null && values.Count > 0) {
                    AddDict (JsonObjectUtility.Get<uint> (item, "hash"), (JsonObject)values [0]);
                }
            }
        }
    }

    /// <summary>
    /// Appends rather than replaces, so a hash seen twice keeps both sets of values. A null array
    /// still registers the key with an empty list.
    /// </summary>
    public void AddValue<T> (uint key, JsonArray value)
    {
        IDictionary<uint, List<T>> items = null;
        var type = typeof(T);
        if (!_dicts.ContainsKey (type)) {
            _dicts.Add (type, new Dictionary<uint, List<T>> ());
        }

        items = _dicts [type] as IDictionary<uint, List<T>>;
        
        if (items != null) {
            if (!items.ContainsKey (key)) {
                items.Add (key, new List<T> ());
            }
            var values = items [key];
            if (value == null) {
                return;
            }
            for (int i = 0; i < value.Count; i++) {
                // An element that can't be cast to T is stored as default(T), which keeps the
                // indexes in line with the JSON array.
                try {
                    values.Add ((T)value [i]);
                } catch {
                    values.Add (default(T));
                }
            }
        }
    }

    public void AddValueFromValue<T> (uint key, T value)
    {
        IDictionary<uint, List<T>> items = null;
        var type = typeof(T);
        if (!_dicts.ContainsKey (type)) {
            _dicts.Add (type, new Dictionary<uint, List<T>> ());
        }
        
        items = _dicts [type] as IDictionary<uint, List<T>>;
        
        if (items != null) {
            if (!items.ContainsKey (key)) {
                items.Add (key, new List<T> ());
            }
            var values = items [key];
            // A null value still leaves an empty list under the key.
            if (value == null) {
                return;
            }
            values.Add (value);
        }
    }

    /// <summary>
    /// A later dict with the same hash replaces the earlier child completely.
    /// </summary>
    public void AddDict (uint key, JsonObject value)
    {
        var dict = new GameDictData ();
        dict.FillDatas (value);
        if (_dictcache.ContainsKey (key)) {
            _dictcache [key] = dict;
        } else {
            _dictcache.Add (key, dict);
        }
    }

    /// <summary>
    /// Returns a fresh empty GameDictData, not linked to this one, when no keys are given or when
    /// any name along the path is missing.
    /// </summary>
    public GameDictData GetDict (params string[] keys)
    {
        if (keys.Length > 1) {
            var hash = Utility.GetStringHash (keys [0]);
            var dicts = _dictcache.ContainsKey (hash) ? _dictcache [hash] : null;
            if (dicts != null) {
                return dicts.GetDict (keys.Skip (1).ToArray ());
            }
        } else if (keys.Length == 1) {
            var key = Utility.GetStringHash (keys [0]);
            if (_dictcache.ContainsKey (key)) {
                return _dictcache [key];
            }
        }
        return new GameDictData ();
    }

    public T GetValue<T> (params string[] keys)
    {
        return GetValue<T> (0, keys);
    }

    public T GetValue<T> (int index, params string[] keys)
    {
        // An index past the end, including any index into an empty list, gives default(T). For
        // example, GetValue<int>(2, "a") on values [5, 7] returns 0.
        var items = GetValues<T> (keys);
        
        if (items.Count > index) {
            return items [index];
        }
        return default(T);
    }

    public bool HasKey<T> (string key)
    {
        // Looks only in this dictionary's own store, not in its children.
        var items = GetValues<T> (key);
        return items != null && items.Count > 0;
    }

    public T GetValueOrDefault<T> (T defaultValue, params string[] keys)
    {
        return GetValueOrDefault (defaultValue, 0, keys);
    }

    public T GetValueOrDefault<T> (T defaultValue, int index, params string[] keys)
    {
        var items = GetValues<T> (keys);
        if (items.Count > index) {
            return items [index];
        }
        return defaultValue;
    }

    /// <summary>
    /// For keys ("a", "b") this hashes "a", finds that child and asks it for "b". A list that is
    /// found is the stored list itself, so changing it changes this data. A missing one comes back
    /// as a new list.
    /// </summary>
    public List<T> GetValues<T> (params string[] keys)
    {
        if (keys.Length > 1) {
            var key = Utility.GetStringHash (keys [0]);
            var dicts = _dictcache.ContainsKey (key) ? _dictcache [key] : null;
            if (dicts != null) {
                return dicts.GetValues<T> (keys.Skip (1).ToArray ());
            }
        } else if (keys.Length == 1) {
            var key = Utility.GetStringHash (keys [0]);
            
            IDictionary<uint, List<T>> items = null;
            var type = typeof(T);
            if (_dicts.ContainsKey (type)) {
                items = _dicts [type] as IDictionary<uint, List<T>>;
            }
            if (items != null && items.ContainsKey (key)) {
                return items [key];
            }
        }
        return new List<T> ();
    }

    /// <summary>
    /// Unlike GetValues, this accepts an empty path. The names select a child, and then every list
    /// of type T in that child is flattened into one sequence.
    /// </summary>
    public IEnumerable<T> GetAllValues<T> (params string[] keys)
    {
        if (keys.Length > 0) {
            var key = Utility.GetStringHash (keys [0]);
            var dicts = _dictcache.ContainsKey (key) ? _dictcache [key] : null;
            if (dicts != null) {
                return dicts.GetAllValues<T> (keys.Skip (1).ToArray ());
            }
        } else {
            IDictionary<uint, List<T>> items = null;
            var type = typeof(T);
            if (_dicts.ContainsKey (type)) {
                items = _dicts [type] as IDictionary<uint, List<T>>;
            }
            if (items != null) {
                return items.Values.SelectMany (p => p);
            }
        }
        return new List<T> ();
    }
}
