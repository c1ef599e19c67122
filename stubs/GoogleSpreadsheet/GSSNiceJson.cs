// Stands in for GSSNiceJson, the JSON classes bundled with the GoogleSpreadsheet plugin
// (JsonNode, JsonObject, JsonArray and their casts). Parsing is handed to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GSSNiceJson
{
    /// <summary>A parsed JSON value: an object, an array or a plain value (JsonBasic).</summary>
    public abstract class JsonNode
    {
        internal JToken Token;

        /// <summary>An object's member, or null when the object has no such key.</summary>
        public virtual JsonNode this[string key]
        {
            get { throw new InvalidCastException("Not a JSON object: " + ToJsonString()); }
        }

        public virtual JsonNode this[int index]
        {
            get { throw new InvalidCastException("Not a JSON array: " + ToJsonString()); }
        }

        public virtual bool ContainsKey(string key)
        {
            return false;
        }

        public string ToJsonString()
        {
            return Token.ToString(Formatting.None);
        }

        public override string ToString()
        {
            return ToJsonString();
        }

        public static JsonNode ParseJsonString(string jsonString)
        {
            using (var reader = new JsonTextReader(new StringReader(jsonString)))
            {
                // Without this, Newtonsoft.Json turns date-like strings into DateTime values, so
                // such a cell would no longer come back as its own text through the string cast.
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Double;
                return FromToken(JToken.ReadFrom(reader));
            }
        }

        internal static JsonNode FromToken(JToken token)
        {
            if (token is JObject o) return new JsonObject(o);
            if (token is JArray a) return new JsonArray(a);
            return new JsonBasic((JValue)token);
        }

        /// <summary>The plain value: a string, a number or a bool (null for JSON null).</summary>
        public virtual object ValueObject
        {
            get { return ToJsonString(); }
        }

        // Casts convert the value the way a sheet cell is read: "5" and 5 both give the int 5.
        public static explicit operator string(JsonNode node)
        {
            if (node == null) return null;
            object value = node.ValueObject;
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static explicit operator int(JsonNode node)
        {
            return Convert.ToInt32(Value(node), CultureInfo.InvariantCulture);
        }

        public static explicit operator long(JsonNode node)
        {
            return Convert.ToInt64(Value(node), CultureInfo.InvariantCulture);
        }

        public static explicit operator float(JsonNode node)
        {
            return Convert.ToSingle(Value(node), CultureInfo.InvariantCulture);
        }

        public static explicit operator double(JsonNode node)
        {
            return Convert.ToDouble(Value(node), CultureInfo.InvariantCulture);
        }

        public static explicit operator bool(JsonNode node)
        {
            return Convert.ToBoolean(Value(node), CultureInfo.InvariantCulture);
        }

        private static object Value(JsonNode node)
        {
            if (node == null) throw new NullReferenceException("Missing JSON value");
            return node.ValueObject;
        }
    }

    /// <summary>A string, number, bool or null.</summary>
    public class JsonBasic : JsonNode
    {
        public JsonBasic(JValue value)
        {
            Token = value;
        }

        public override object ValueObject
        {
            get { return ((JValue)Token).Value; }
        }
    }

    public class JsonObject : JsonNode, IEnumerable<KeyValuePair<string, JsonNode>>
    {
        private readonly Dictionary<string, JsonNode> _members = new Dictionary<string, JsonNode>();

        public JsonObject(JObject value)
        {
            Token = value;
            foreach (var property in value.Properties())
                _members[property.Name] = FromToken(property.Value);
        }

        public override JsonNode this[string key]
        {
            get { JsonNode node; return _members.TryGetValue(key, out node) ? node : null; }
        }

        public override bool ContainsKey(string key)
        {
            return _members.ContainsKey(key);
        }

        public ICollection<string> Keys
        {
            get { return _members.Keys; }
        }

        public int Count
        {
            get { return _members.Count; }
        }

        public IEnumerator<KeyValuePair<string, JsonNode>> GetEnumerator()
        {
            return _members.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class JsonArray : JsonNode, IEnumerable<JsonNode>
    {
        private readonly List<JsonNode> _items = new List<JsonNode>();

        public JsonArray(JArray value)
        {
            Token = value;
            foreach (var item in value)
                _items.Add(FromToken(item));
        }

        public override JsonNode this[int index]
        {
            get { return _items[index]; }
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public IEnumerator<JsonNode> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
