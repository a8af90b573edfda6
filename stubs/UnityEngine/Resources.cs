// Stand-in for the Unity engine, which is not here: assets under Resources/ beside the program,
// JSON files read into their type and PNG files as sprites.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : class
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (typeof(T) == typeof(Sprite))
            {
                return File.Exists(file + ".png") ? new Sprite() as T : null;
            }
            if (!File.Exists(file + ".json"))
            {
                return null;
            }
            return JsonUtility.FromJson<T>(File.ReadAllText(file + ".json"));
        }
    }

    public class Sprite
    {
    }
}
