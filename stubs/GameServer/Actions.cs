// Stand-in for the game's server (gate and connector): the builder of action objects (the client's
// GameDictData format). A value is filed under the hash of its name (the client's
// Utility.GetStringHash) in the section of its type: strData, intData, doubleData or dictData.
using System;
using System.Collections;
using System.Globalization;

namespace GameServer
{
    public static class Actions
    {
        static readonly string[] Sections = { "strData", "intData", "doubleData", "dictData" };

        /// <summary>
        /// The client's key of a name: h = 5381; for each UTF-16 unit from last to first
        /// h = (h * 33) ^ c, wrapping in 32 bits; the bits read as unsigned.
        /// </summary>
        public static uint Hash(string name)
        {
            unchecked
            {
                var hash = 5381;
                for (var i = name.Length - 1; i >= 0; i--)
                {
                    hash = ((hash << 5) + hash) ^ name[i];
                }
                return (uint)hash;
            }
        }

        /// <summary>
        /// An action of the given type whose data is {name: value or [values]}; each name goes to
        /// the section of its values' type (string, integer, fraction, object for a nested dict).
        /// </summary>
        public static JsonObject Make(string type, JsonObject data)
        {
            var action = MakeDict(data);
            action["type"] = type;
            return action;
        }

        /// <summary>
        /// The same for a nested dict (no type).
        /// </summary>
        public static JsonObject MakeDict(JsonObject data)
        {
            var dict = new JsonObject();
            foreach (var pair in data)
            {
                var values = AsArray(pair.Value);
                var first = values.Count > 0 ? values[0] : "";
                string section;
                if (first is JsonObject)
                {
                    section = "dictData";
                    var nested = new JsonArray();
                    foreach (var item in values)
                    {
                        nested.Add(MakeDict((JsonObject)item));
                    }
                    values = nested;
                }
                else if (first is double || first is float)
                {
                    section = "doubleData";
                }
                else if (first is int || first is long || first is uint || first is bool)
                {
                    section = "intData";
                }
                else
                {
                    section = "strData";
                }
                AddEntry(dict, section, pair.Key, values);
            }
            return dict;
        }

        /// <summary>
        /// An action typed by hand: a section given as {name: value or [values]} becomes the
        /// [{hash, values}] array, each value made the section's type; a section already in that
        /// form passes through.
        /// </summary>
        public static JsonObject Normalize(JsonObject action)
        {
            foreach (var section in Sections)
            {
                object value;
                if (!action.TryGetValue(section, out value) || !(value is JsonObject))
                {
                    continue;
                }
                var named = (JsonObject)value;
                action.Remove(section);
                foreach (var pair in named)
                {
                    AddEntry(action, section, pair.Key, AsArray(pair.Value));
                }
            }
            return action;
        }

        static void AddEntry(JsonObject dict, string section, string name, JsonArray values)
        {
            var converted = new JsonArray();
            foreach (var value in values)
            {
                converted.Add(Convert(section, value));
            }
            object existing;
            JsonArray entries;
            if (dict.TryGetValue(section, out existing) && existing is JsonArray)
            {
                entries = (JsonArray)existing;
            }
            else
            {
                entries = new JsonArray();
                dict[section] = entries;
            }
            var entry = new JsonObject();
            entry.Add("hash", Hash(name));
            entry.Add("values", converted);
            entries.Add(entry);
        }

        static object Convert(string section, object value)
        {
            switch (section)
            {
                case "intData":
                    return value is bool ? ((bool)value ? 1 : 0) : System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case "doubleData":
                    return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case "dictData":
                    return value is JsonObject ? Normalize((JsonObject)value) : value;
                default:
                    return value is string ? value : System.Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        static JsonArray AsArray(object value)
        {
            var array = value as JsonArray;
            if (array != null)
            {
                return array;
            }
            array = new JsonArray();
            if (value is IList)
            {
                foreach (var item in (IList)value)
                {
                    array.Add(item);
                }
            }
            else
            {
                array.Add(value);
            }
            return array;
        }
    }
}
