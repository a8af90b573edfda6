/*
 * Holds loaded configuration assets: Config keeps a user config and a system config that are
 * loaded once, when the class is first used, while ConfigCharacter and ConfigAccount each load
 * lazily through GetData.
 */
using System;
using UnityEngine;

public static class Config
{
    [Serializable]
    public class UserConfig
    {
    }

    public class SystemConfig : ScriptableObject
    {
        // Asset bundle mirrors, picked by DataManager.assetBundleLoad_MirrorIndex.
        public string[] bundleAndroid;
        public string[] bundleiOS;
    }

    public static UserConfig userConfig = new UserConfig();
    public static SystemConfig systemConfig = Resources.Load<SystemConfig>("Config/SystemConfig");
}

public class ConfigCharacter : ScriptableObject
{
    // Seconds for one stamina point to come back.
    public int staminaRegen;

    static ConfigCharacter data;

    public static ConfigCharacter GetData()
    {
        // A failed load leaves data null, so the next call reads the file again instead of keeping
        // the miss.
        if (data == null)
        {
            data = Resources.Load<ConfigCharacter>("Config/ConfigCharacter");
        }
        return data;
    }
}

public class ConfigAccount : ScriptableObject
{
    // A new guest's account.
    public DataStateAccount defaultData;

    static ConfigAccount data;

    public static ConfigAccount GetData()
    {
        if (data == null)
        {
            data = Resources.Load<ConfigAccount>("Config/ConfigAccount");
        }
        return data;
    }
}
