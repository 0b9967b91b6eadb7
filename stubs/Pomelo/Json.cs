// Stand-in for the JSON types of the Pomelo .NET client (SimpleJson's JsonObject and JsonArray, in the
// global namespace). Parsing is handed on to System.Text.Json; integers are boxed as Int32 (Int64
// only when too big), fractions as Double, and a double is always written with a fraction so that it
// reads back as one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JsonObject : Dictionary<string, object>
{
    public void Add(KeyValuePair<string, object> item)
    {
        Add(item.Key, item.Value);
    }

    public static JsonObject Parse(string json)
    {
        using (var document = JsonDocument.Parse(json))
            return (JsonObject)Json.FromElement(document.RootElement);
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        Json.Write(sb, this);
        return sb.ToString();
    }
}

public class JsonArray : List<object>
{
    public override string ToString()
    {
        var sb = new StringBuilder();
        Json.Write(sb, this);
        return sb.ToString();
    }
}

static class Json
{
    // Writes non-ASCII text as it is (not as \uXXXX), so the server's log of the messages reads plainly.
    static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static object FromElement(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                var obj = new JsonObject();
                foreach (var p in e.EnumerateObject())
                    obj[p.Name] = FromElement(p.Value);
                return obj;
            case JsonValueKind.Array:
                var array = new JsonArray();
                array.AddRange(e.EnumerateArray().Select(FromElement));
                return array;
            case JsonValueKind.String:
                return e.GetString();
            case JsonValueKind.Number:
                int i;
                long l;
                if (e.TryGetInt32(out i))
                    return i;
                if (e.TryGetInt64(out l))
                    return l;
                return e.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }

    public static void Write(StringBuilder sb, object value)
    {
        if (value == null)
        {
            sb.Append("null");
        }
        else if (value is string || value is char)
        {
            sb.Append(JsonSerializer.Serialize(value.ToString(), s_options));
        }
        else if (value is bool)
        {
            sb.Append((bool)value ? "true" : "false");
        }
        else if (value is double || value is float || value is decimal)
        {
            var d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            var text = value is float ? ((float)value).ToString("R", CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture);
            sb.Append(text.IndexOfAny(new[] { '.', 'E', 'e' }) < 0 ? text + ".0" : text);
        }
        else if (value is Enum)
        {
            sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
        }
        else if (value.GetType().IsPrimitive)
        {
            sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
        }
        else if (value is IDictionary)
        {
            sb.Append('{');
            bool first = true;
            foreach (DictionaryEntry entry in (IDictionary)value)
            {
                if (!first)
                    sb.Append(',');
                first = false;
                Write(sb, entry.Key.ToString());
                sb.Append(':');
                Write(sb, entry.Value);
            }
            sb.Append('}');
        }
        else if (value is IEnumerable)
        {
            sb.Append('[');
            bool first = true;
            foreach (var item in (IEnumerable)value)
            {
                if (!first)
                    sb.Append(',');
                first = false;
                Write(sb, item);
            }
            sb.Append(']');
        }
        else
        {
            Write(sb, value.ToString());
        }
    }
}
