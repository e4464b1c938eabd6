// Replaces the newer MiniJSON (namespace TPMiniJSON, class Json): Deserialize gives Dictionary<string,object> and
// List<object>, Serialize writes JSON text. Both hand on to System.Text.Json (see JsonTree).
using System.Collections.Generic;

namespace TPMiniJSON
{
    public static class Json
    {
        // Returns a Dictionary<string,object>, List<object>, string, long, double, bool or null; null also for text that is not JSON.
        public static object Deserialize(string json)
        {
            return JsonTree.Parse(json, () => new Dictionary<string, object>(), () => new List<object>());
        }

        public static string Serialize(object obj)
        {
            return JsonTree.Write(obj);
        }
    }
}
