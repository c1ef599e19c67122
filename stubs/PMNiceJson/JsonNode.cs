// Stands in for PMNiceJson (the NiceJson copy of the plugins template): JsonNode.ParseJsonString,
// ContainsKey, the key and index indexers and the int cast. Parsing is handed to Newtonsoft.Json.
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PMNiceJson
{
    public class JsonNode
    {
        private readonly JToken _token;

        private JsonNode(JToken token)
        {
            _token = token;
        }

        public static JsonNode ParseJsonString(string jsonString)
        {
            using (var reader = new JsonTextReader(new StringReader(jsonString)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                return new JsonNode(JToken.ReadFrom(reader));
            }
        }

        public bool ContainsKey(string key)
        {
            return _token is JObject o && o.ContainsKey(key);
        }

        /// <summary>An object's member, or null when the object has no such key.</summary>
        public JsonNode this[string key]
        {
            get
            {
                if (!(_token is JObject o)) throw new InvalidCastException("Not a JSON object");
                JToken value;
                return o.TryGetValue(key, out value) ? new JsonNode(value) : null;
            }
        }

        /// <summary>An array's item; an index outside the array throws ArgumentOutOfRangeException.</summary>
        public JsonNode this[int index]
        {
            get
            {
                if (!(_token is JArray a)) throw new InvalidCastException("Not a JSON array");
                if (index < 0 || index >= a.Count) throw new ArgumentOutOfRangeException("index");
                return new JsonNode(a[index]);
            }
        }

        public static explicit operator int(JsonNode node)
        {
            return Convert.ToInt32(((JValue)node._token).Value, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return _token.ToString(Formatting.None);
        }
    }
}
