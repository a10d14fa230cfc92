// Stand-in for MiniJSON (the JSON encoder/decoder the game's framework uses): the called members
// only, handing the work on to Newtonsoft.Json. Decoded arrays are ArrayLists, objects Hashtables,
// numbers long or double.
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class MiniJSON
{
    public static string jsonEncode(object json)
    {
        return JsonConvert.SerializeObject(json);
    }
}

public static class MiniJsonExtensions
{
    /// <summary>The array a JSON text holds, or null when it holds none (or is empty or broken).</summary>
    public static ArrayList arrayListFromJson(this string json)
    {
        if (string.IsNullOrEmpty(json))
            return null;
        try
        {
            return ToPlain(JToken.Parse(json)) as ArrayList;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object ToPlain(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Array:
                var list = new ArrayList();
                foreach (JToken item in token)
                    list.Add(ToPlain(item));
                return list;
            case JTokenType.Object:
                var table = new Hashtable();
                foreach (JProperty property in ((JObject)token).Properties())
                    table[property.Name] = ToPlain(property.Value);
                return table;
            case JTokenType.Null:
                return null;
            default:
                return ((JValue)token).Value;
        }
    }
}
