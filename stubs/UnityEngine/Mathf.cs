// Stand-in for the Unity engine, which is not here: its math and random number helpers.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public static int RoundToInt(float f)
        {
            // Halves go to the even neighbour, as in the engine.
            return (int)Math.Round(f, MidpointRounding.ToEven);
        }

        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }

        public static float value
        {
            get { return (float)random.NextDouble(); }
        }
    }
}
