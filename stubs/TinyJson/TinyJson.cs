// Stand-in for the outside TinyJson library the SDK imports (`using TinyJson;`), which no registry
// serves. Only the two members the code calls; parsing is handed on to System.Text.Json.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace TinyJson
{
    public static class JSONParser
    {
        /// <summary>
        /// Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, whole numbers
        /// long (double when they have a fraction or exponent), then strings, booleans and null.
        /// </summary>
        public static T FromJson<T>(this string json)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return (T)ToObject(document.RootElement);
            }
        }

        private static object ToObject(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        dictionary[property.Name] = ToObject(property.Value);
                    }
                    return dictionary;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(ToObject(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long number;
                    return element.TryGetInt64(out number) ? (object)number : element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }

    public static class JSONWriter
    {
        public static string ToJson(this object item)
        {
            return JsonSerializer.Serialize(item);
        }
    }
}
