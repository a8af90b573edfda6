// Stand-in for the Unity engine, which is not here: the UI widgets the game writes to.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }
}
