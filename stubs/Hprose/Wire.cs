// Replacement for Hprose (wire format): one call is an HTTP POST of a JSON object
// {"m": method name, "a": [arguments]}; the answer is {"r": result, "t": result type name} or
// {"e": error message}. Values go through Newtonsoft.Json.
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Hprose.RPC
{
    public static class Wire
    {
        static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            Converters = { new IntPtrConverter() },
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        });

        public static JToken ToToken(object value)
        {
            return value == null ? JValue.CreateNull() : JToken.FromObject(value, Serializer);
        }

        public static object FromToken(JToken token, Type type)
        {
            if (type == null || type == typeof(void)) return null;
            if (token == null || token.Type == JTokenType.Null)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (type == typeof(object)) return token is JValue v ? v.Value : token;
            return token.ToObject(type, Serializer);
        }

        /// <summary>Finds a type by the name the other side sent (assembly-qualified, then by full name in loaded assemblies).</summary>
        public static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var type = Type.GetType(name, false);
            if (type != null) return type;
            var fullName = name.Split(',')[0];
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = asm.GetType(fullName, false);
                if (type != null) return type;
            }
            return null;
        }

        public static string TypeName(Type type)
        {
            return type == null ? null : type.FullName + ", " + type.Assembly.GetName().Name;
        }

        public static byte[] Encode(JObject obj)
        {
            return Encoding.UTF8.GetBytes(obj.ToString(Formatting.None));
        }

        public static JObject Decode(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            using (var json = new JsonTextReader(reader) { DateParseHandling = DateParseHandling.None })
                return JObject.Load(json);
        }

        sealed class IntPtrConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(IntPtr) || objectType == typeof(UIntPtr);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                if (value is IntPtr p) writer.WriteValue(p.ToInt64());
                else writer.WriteValue(((UIntPtr)value).ToUInt64());
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var n = Convert.ToInt64(reader.Value ?? 0L);
                return objectType == typeof(IntPtr) ? (object)new IntPtr(n) : new UIntPtr((ulong)n);
            }
        }
    }
}
