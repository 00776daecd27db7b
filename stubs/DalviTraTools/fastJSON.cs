// 替身：fastJSON（未在 NuGet 提供），交给 Newtonsoft.Json。
using Newtonsoft.Json;

namespace fastJSON
{
    public static class JSON
    {
        public static T ToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Unlike fastJSON's default, writes no $type fields.
        /// </summary>
        public static string ToJSON(object data)
        {
            return JsonConvert.SerializeObject(data);
        }
    }
}
