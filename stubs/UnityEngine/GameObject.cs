// Stand-in for the Unity engine, which is not here: a GameObject holds its components and its
// active state.
namespace UnityEngine
{
    public class GameObject
    {
        public string name;
        public bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            T component = new T();
            component.gameObject = this;
            // As in the engine, Awake runs at once, before AddComponent returns.
            PlayerLoop.Register(component);
            return component;
        }
    }
}
