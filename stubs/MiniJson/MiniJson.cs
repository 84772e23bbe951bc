// Stand-in for the MiniJson parser: Deserialize hands the text on to System.Text.Json and gives
// back objects as Dictionary<string, object>, arrays as List<object>, whole numbers as long, other
// numbers as double, and strings, bools and null as themselves.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public static class MiniJson
{
    public static object Deserialize(string json)
    {
        if (json == null) return null;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
        }
        catch (JsonException) { return null; }
    }

    static object Convert(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
            case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }
}
