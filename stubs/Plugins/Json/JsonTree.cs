// Stand-in for the parsing and writing core of the MiniJSON libraries (MiniJSON, TPMiniJSON, Prime31's Json):
// it hands the text on to System.Text.Json and turns the result into the collection types each caller casts to.
using System;
using System.Collections;
using System.Text.Encodings.Web;
using System.Text.Json;

internal static class JsonTree
{
    static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    // Parses json into objects made by newObject and arrays made by newArray; integers become long, other numbers double.
    // Returns null when the text is not valid JSON, as MiniJSON does.
    internal static object Parse(string json, Func<IDictionary> newObject, Func<IList> newArray)
    {
        if (json == null) return null;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
                return Convert(doc.RootElement, newObject, newArray);
        }
        catch (JsonException) { return null; }
    }

    internal static object Convert(JsonElement e, Func<IDictionary> newObject, Func<IList> newArray)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                IDictionary map = newObject();
                foreach (JsonProperty p in e.EnumerateObject()) map[p.Name] = Convert(p.Value, newObject, newArray);
                return map;
            case JsonValueKind.Array:
                IList list = newArray();
                foreach (JsonElement item in e.EnumerateArray()) list.Add(Convert(item, newObject, newArray));
                return list;
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Number:
                long l;
                if (e.TryGetInt64(out l)) return l;
                return e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }

    // Writes dictionaries (Hashtable or generic) as objects, lists as arrays, and strings, numbers, bools and null as such.
    internal static string Write(object value)
    {
        return JsonSerializer.Serialize<object>(value, WriteOptions);
    }
}
