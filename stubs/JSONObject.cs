// Replacement for the JSONObject library (global namespace): builds and parses JSON object text through System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

public class JSONObject
{
    static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    readonly JsonObject fields;

    public JSONObject() { fields = new JsonObject(); }

    /// <summary>
    /// maxDepth, storeExcessLevels and strict are ignored in this stub, so no depth limit or
    /// strict-mode check applies as it does in the JSONObject library.
    /// </summary>
    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        fields = JsonNode.Parse(str) as JsonObject ?? throw new JsonException("JSON object text expected");
    }

    public void AddField(string name, string val) => fields.Add(name, val);
    public void AddField(string name, int val) => fields.Add(name, val);
    public void AddField(string name, bool val) => fields.Add(name, val);

    public override string ToString() => fields.ToJsonString(options);

    public Dictionary<string, object> ToDictionary() => fields.ToDictionary(f => f.Key, f => ToValue(f.Value));

    static object ToValue(JsonNode node)
    {
        if (!(node is JsonValue value)) return node?.ToJsonString(options);
        var element = value.GetValue<JsonElement>();
        switch (element.ValueKind)
        {
            case JsonValueKind.String: return element.GetString();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            case JsonValueKind.Number: return element.TryGetInt64(out var l) ? l : (object)element.GetDouble();
            default: return null;
        }
    }
}
