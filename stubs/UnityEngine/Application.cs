// Stand-in for the Unity engine, which is not here: the facts the engine gives about the device.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Program")).FullName;
        public static bool isEditor = false;
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
        IPhonePlayer
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier = Environment.MachineName;
    }
}
