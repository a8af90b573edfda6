// Stand-in for the Unity engine, which is not here: a MonoBehaviour and its coroutines, which
// PlayerLoop resumes each frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour
    {
        public GameObject gameObject;
        internal bool started;
        List<IEnumerator> coroutines = new List<IEnumerator>();

        public void StartCoroutine(IEnumerator routine)
        {
            // The routine runs to its first yield at once, as in the engine.
            if (routine.MoveNext())
            {
                coroutines.Add(routine);
            }
        }

        internal void ResumeCoroutines()
        {
            foreach (IEnumerator routine in coroutines.ToArray())
            {
                WaitForSeconds wait = routine.Current as WaitForSeconds;
                if (wait != null && Time.time < wait.endTime)
                {
                    continue;
                }
                if (!routine.MoveNext())
                {
                    coroutines.Remove(routine);
                }
            }
        }
    }

    public class WaitForSeconds
    {
        internal float endTime;

        public WaitForSeconds(float seconds)
        {
            endTime = Time.time + seconds;
        }
    }
}
