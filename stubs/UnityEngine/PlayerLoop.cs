// Stand-in for the Unity engine, which is not here: its frame loop and clock. PlayerLoop.RunFrame
// plays the engine's part for one frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        internal static void Register(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            SendMessage(behaviour, "Awake");
        }

        public static void RunFrame(float deltaTime)
        {
            Time.time += deltaTime;
            // Behaviours added during the frame wait for the next one.
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.gameObject.activeSelf)
                {
                    continue;
                }
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    SendMessage(behaviour, "Start");
                }
                SendMessage(behaviour, "Update");
                behaviour.ResumeCoroutines();
            }
        }

        static void SendMessage(MonoBehaviour behaviour, string message)
        {
            // The engine finds its messages by name, private ones too.
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method != null)
            {
                method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }
    }

    public static class Time
    {
        public static float time;
    }
}
