/*
 * Thin wrappers over Json.NET's JsonConvert with default settings: one serializes an object to
 * JSON, the other deserializes JSON into a given type.
 */
using Newtonsoft.Json;

namespace Util
{
    /// <summary>
    /// JSON 序列化
    /// </summary>
    public class JSONConvert
    {
        public static string Newtonsoft_GetJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T Newtonsoft_JsonDeserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
