// Replaces the old MiniJSON (Prime31 / Calvin Rien variant, global class): jsonDecode gives Hashtable and ArrayList,
// jsonEncode writes JSON text. Both hand on to System.Text.Json (see JsonTree).
using System.Collections;

public class MiniJSON
{
    // Returns a Hashtable, ArrayList, string, long, double, bool or null; null also for text that is not JSON.
    public static object jsonDecode(string json)
    {
        return JsonTree.Parse(json, () => new Hashtable(), () => new ArrayList());
    }

    public static string jsonEncode(object json)
    {
        return JsonTree.Write(json);
    }
}
