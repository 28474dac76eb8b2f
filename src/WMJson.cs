/*
 * JSON text to and from the plain types every caller casts to: Dictionary<string, object> for
 * objects, List<object> for arrays, string, long or double for numbers, bool and null.
 * System.Text.Json does the reading and writing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

public static class WMJson
{
    public static object Deserialize(string json)
    {
        // A null text gives null, and malformed JSON throws from JsonDocument.Parse.
        if (json == null) return null;
        using (var doc = JsonDocument.Parse(json))
        {
            return ToObject(doc.RootElement);
        }
    }

    static object ToObject(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                var dic = new Dictionary<string, object>();
                foreach (var p in e.EnumerateObject()) dic[p.Name] = ToObject(p.Value);
                return dic;
            case JsonValueKind.Array:
                var list = new List<object>();
                foreach (var item in e.EnumerateArray()) list.Add(ToObject(item));
                return list;
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Number:
                long l;
                // Whole numbers that fit a long come back as long and all others as double: "7"
                // gives 7L and "7.5" gives 7.5.
                if (e.TryGetInt64(out l)) return l;
                return e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }

    public static string Serialize(object obj)
    {
        using (var stream = new MemoryStream())
        {
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                Write(writer, obj);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    static void Write(Utf8JsonWriter w, object obj)
    {
        switch (obj)
        {
            case null: w.WriteNullValue(); break;
            case string s: w.WriteStringValue(s); break;
            case bool b: w.WriteBooleanValue(b); break;
            // Floats and doubles go out raw in round-trip form with the invariant culture, so the
            // decimal point is "." whatever the machine's locale.
            case float f: w.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture)); break;
            case double d: w.WriteRawValue(d.ToString("R", CultureInfo.InvariantCulture)); break;
            case decimal m: w.WriteNumberValue(m); break;
            case System.Enum en: w.WriteNumberValue(System.Convert.ToInt64(en)); break;
            // The smaller integer types are widened to long, while ulong keeps its own overload so
            // that large values are not wrapped.
            case sbyte _: case byte _: case short _: case ushort _: case int _: case uint _: case long _:
                w.WriteNumberValue(System.Convert.ToInt64(obj)); break;
            case ulong u: w.WriteNumberValue(u); break;
            // Dictionaries must be matched before IEnumerable, which they also implement; each key
            // is written as its ToString text.
            case IDictionary dic:
                w.WriteStartObject();
                foreach (DictionaryEntry kv in dic)
                {
                    w.WritePropertyName(kv.Key.ToString());
                    Write(w, kv.Value);
                }
                w.WriteEndObject();
                break;
            // Strings were matched earlier, so they are never written as arrays of characters.
            case IEnumerable list:
                w.WriteStartArray();
                foreach (var item in list) Write(w, item);
                w.WriteEndArray();
                break;
            // Any other object is written as the string its ToString returns.
            default: w.WriteStringValue(obj.ToString()); break;
        }
    }
}
