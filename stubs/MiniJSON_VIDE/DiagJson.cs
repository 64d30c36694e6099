// Stand-in for MiniJSON as shipped with VIDE Dialogues (MiniJSON_VIDE.DiagJson), handing on to
// Newtonsoft.Json. Deserialize gives MiniJSON's shapes: Dictionary<string, object> for objects,
// List<object> for arrays, long or double for numbers, string, bool or null; null for bad JSON.
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON_VIDE
{
    public static class DiagJson
    {
        public static object Deserialize(string json)
        {
            try
            {
                return ToPlain(JToken.Parse(json));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    return ((JObject) token).Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
                case JTokenType.Array:
                    return token.Select(ToPlain).ToList();
                case JTokenType.Integer:
                    return token.Value<long>();
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Null:
                    return null;
                default:
                    return ((JValue) token).Value;
            }
        }
    }
}
