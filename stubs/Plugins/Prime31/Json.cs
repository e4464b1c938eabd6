// Replaces Prime31's Json helper and its JsonObject / JsonArray collections (namespace Prime31), handing on to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace Prime31
{
    public class JsonObject : Dictionary<string, object> { }

    public class JsonArray : List<object> { }

    public static class Json
    {
        static readonly JsonSerializerOptions ReadOptions = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };

        // Gives jsonObject itself when it already is a T; otherwise reads T from JSON text, or from a dictionary
        // (written to JSON first), with System.Text.Json (public fields included). null gives default(T).
        public static T decodeObject<T>(object jsonObject)
        {
            if (jsonObject == null) return default(T);
            if (jsonObject is T) return (T)jsonObject;
            string text = jsonObject as string ?? JsonTree.Write(jsonObject);
            return JsonSerializer.Deserialize<T>(text, ReadOptions);
        }

        // Parses JSON text the way the plug-in hands graph results over: objects as JsonObject, arrays as JsonArray.
        internal static object decode(string json)
        {
            return JsonTree.Parse(json, () => new JsonObject(), () => new JsonArray());
        }

        // Copies dictionaries and lists (at any depth) into JsonObject / JsonArray; other values stay as they are.
        internal static object toPluginTree(object value)
        {
            if (value is string) return decode((string)value);
            return Copy(value);
        }

        static object Copy(object value)
        {
            IDictionary map = value as IDictionary;
            if (map != null)
            {
                JsonObject o = new JsonObject();
                foreach (DictionaryEntry e in map) o[e.Key.ToString()] = Copy(e.Value);
                return o;
            }
            if (value is IList)
            {
                JsonArray a = new JsonArray();
                foreach (object item in (IList)value) a.Add(Copy(item));
                return a;
            }
            return value;
        }
    }
}
