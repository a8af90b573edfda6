/*
 * Holds the device key and a log list on a static main instance set in Awake, and loads skill and
 * item icon sprites from Resources by number.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClientManager : MonoBehaviour
{
    public static ClientManager main;
    // The key of this device's save files.
    public string localkey;
    public List<string> logs = new List<string>();

    void Awake()
    {
        main = this;
        localkey = SystemInfo.deviceUniqueIdentifier;
    }

    public static Sprite getSkillIcon(int icon)
    {
        return Resources.Load<Sprite>("Icon/Skill/" + icon);
    }

    public static Sprite getItemIcon(int id)
    {
        return Resources.Load<Sprite>("Icon/Item/" + id);
    }
}
