// Replacement for JsonFx (JsonFx.Json): JSON reading handed on to Newtonsoft.Json, with JsonFx's plain objects for untyped values.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
    public class JsonReader
    {
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None,
        };

        public static T Deserialize<T>(string value)
        {
            return (T)Deserialize(value, typeof(T));
        }

        /// <summary>
        /// Reads the JSON as the given type. Where the type says object (or is a dictionary of objects), values
        /// come as JsonFx gives them: Dictionary&lt;string, object&gt; for objects, object[] for arrays, and numbers,
        /// strings, booleans or null.
        /// </summary>
        public static object Deserialize(string value, Type type)
        {
            if (type == typeof(object) || type == typeof(Dictionary<string, object>))
            {
                var token = JsonConvert.DeserializeObject<JToken>(value, _settings);
                return ToPlain(token);
            }
            return JsonConvert.DeserializeObject(value, type, _settings);
        }

        private static object ToPlain(JToken token)
        {
            switch (token)
            {
                case null:
                    return null;
                case JObject o:
                    return o.Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
                case JArray a:
                    return a.Select(ToPlain).ToArray();
                case JValue v:
                    return v.Value;
                default:
                    return token.ToString();
            }
        }
    }
}
