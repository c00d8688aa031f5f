/*
 * Thin wrappers over Newtonsoft.Json's JsonConvert that turn objects into JSON text and back, two
 * of them as extension methods.
 */
namespace DALMELIO.Framework
{
    /// <summary>
    /// Json序列化处理
    /// </summary>
    public static class JsonHelper
    {
        public static string SerializeObject(this object obj)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(obj);
        }
        public static string SerializeObject(object obj,System.Type type)
        {
            // The null settings argument selects the JsonConvert overload that takes a type.
            // Serialization then uses the given type for the root object.
            return Newtonsoft.Json.JsonConvert.SerializeObject(obj, type, (Newtonsoft.Json.JsonSerializerSettings)null);
        }

        public static T DeserializeObject<T>(this string value)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(value);
        }
        /// <summary>
        /// Unlike the generic overload, this one logs a failure and returns null, so callers cannot
        /// tell bad input from JSON that holds null.
        /// </summary>
        public static object DeserializeObject(string value, System.Type type)
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject(value, type);
            }
            catch(System.Exception ex)
            {
                ServiceManager.LogError(ex);
                return null;
            }
        }
    }
}
