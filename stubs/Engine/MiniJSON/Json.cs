// Stand-in for MiniJSON: Json.Deserialize / Json.Serialize done with System.Text.Json.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        // Objects become Dictionary<string, object>, arrays List<object>, numbers long or double; malformed JSON gives null.
        public static object Deserialize(string json)
        {
            if (json == null)
                return null;
            try
            {
                using JsonDocument document = JsonDocument.Parse(json);
                return ToObject(document.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static object Deserialize(TextReader reader) => Deserialize(reader.ReadToEnd());

        /// <summary>
        /// System.Text.Json writes other objects from their public properties, whereas MiniJSON
        /// writes anything not a string, number, bool, char, list or dictionary as its ToString
        /// text.
        /// </summary>
        public static string Serialize(object obj) => JsonSerializer.Serialize(obj);

        static object ToObject(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var dictionary = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                        dictionary[property.Name] = ToObject(property.Value);
                    return dictionary;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                        list.Add(ToObject(item));
                    return list;
                case JsonValueKind.String: return element.GetString();
                case JsonValueKind.Number: return element.TryGetInt64(out long l) ? (object)l : element.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
