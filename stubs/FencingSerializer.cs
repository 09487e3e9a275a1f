/*
 * Stand-in for the maker's DraviBex.FencingSerialization library, which is not available here:
 * serializes objects to JSON bytes and deep-copies them through JSON, on Newtonsoft.Json.
 */
using System.Text;
using Newtonsoft.Json;

namespace DraviBex.FencingSerialization
{
    public static class FencingSerializer
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static byte[] Serialize<T>(T obj)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj, Settings));
        }

        public static T Clone<T>(this T source)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source, Settings), Settings);
        }
    }
}
