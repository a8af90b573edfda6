// Stand-in for the Unity engine, which is not here: the base of the game's data assets.
namespace UnityEngine
{
    public class ScriptableObject
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }
}
