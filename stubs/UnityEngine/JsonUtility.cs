// Stand-in for Unity's JsonUtility: public fields by their names, through System.Text.Json.
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), Options);
    }
}
