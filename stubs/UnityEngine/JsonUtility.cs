// Stand-in for the Unity engine, which is not here: its JSON reader and writer, over public fields.
using System;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), options);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        internal static object FromJson(string json, Type type)
        {
            return JsonSerializer.Deserialize(json, type, options);
        }
    }
}
