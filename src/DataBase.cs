/*
 * Reads game data tables from Resources on demand and defines their record types: character
 * classes, player levels, usable and equipment items, skills and battle spawn groups. AccessData
 * builds a path from the record type's name and an id, and caches whatever the load returns, so
 * every later call for the same type and id gets the same instance or the same null. The record
 * classes hold plain data, and their few methods derive values without touching the cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game data tables under Resources/DataBase, one file an entry.
/// </summary>
public static class DataBase
{
    // Misses are kept too, so each entry is read from disk once.
    static Dictionary<string, ScriptableObject> loaded = new Dictionary<string, ScriptableObject>();

    public static T AccessData<T>(int id) where T : ScriptableObject
    {
        // The path is the type name plus the id, so AccessData<DataBaseSkill>(5) reads
        // DataBase/DataBaseSkill/5.
        string path = "DataBase/" + typeof(T).Name + "/" + id;
        ScriptableObject data;
        if (!loaded.TryGetValue(path, out data))
        {
            data = Resources.Load<T>(path);
            // A null result is stored too, so a missing file is not looked up again; the cast then
            // returns null for T.
            loaded.Add(path, data);
        }
        return (T)data;
    }
}

public class DataBaseCharacter : ScriptableObject
{
    /// <summary>
    /// Empty is zero, the default value of an unset field of this type.
    /// </summary>
    public enum types
    {
        Empty = 0,
        Swordsman = 100,
        Archer = 200,
        Magician = 300
    }
    /// <summary>
    /// A stat at level lv is base plus growth times (lv - 1), as ProcessManager computes it.
    /// </summary>
    public int statusBaseHP;
    public int statusGrowthHP;
    public int statusBaseAttack;
    public int statusGrowthAttack;
    public int statusBaseDefence;
    public int statusGrowthDefence;
    public float statusBaseCriticalRate;
    public float statusBaseHPRegeneration;

    // Indexed by class: 0 Swordsman, 1 Archer, 2 Magician.
    public static int[] defaultWeapon = new int[] { 300000, 301000, 302000 };
    public static int[] defaultEquipment = new int[] { 350000, 351000, 352000 };
    public static int[] defaultWeaponAvatar = new int[] { 380000, 381000, 382000 };
    public static int[] defaultEquipmentAvatar = new int[] { 380001, 381001, 382001 };

    /// <summary>
    /// Each call returns a new array, so callers may change it; an unlisted type such as Empty gets
    /// an empty array.
    /// </summary>
    public static int[] getSkillActiveList(types type)
    {
        switch (type)
        {
            case types.Swordsman:
                return new int[] { 110000, 120000, 130000 };
            case types.Archer:
                return new int[] { 210000, 220000, 230000 };
            case types.Magician:
                return new int[] { 310000, 320000, 330000 };
        }
        return new int[] { };
    }

    public static int[] getSkillPassiveList(types type)
    {
        switch (type)
        {
            case types.Swordsman:
                return new int[] { 140000, 150000, 160000 };
            case types.Archer:
                return new int[] { 240000, 250000, 260000 };
            case types.Magician:
                return new int[] { 340000, 350000, 360000 };
        }
        return new int[] { };
    }

    public static int[] getMercenarySkillPassiveList()
    {
        return new int[] { 910000, 920000 };
    }
}

public class DataBasePlayer : ScriptableObject
{
    // exp[lv] is the exp needed to pass level lv.
    public int[] exp;
    public int staminaBase;
    public int staminaPerLevel;

    /// <summary>
    /// Unlike the character stats, the level is not reduced by one: base 50, 2 per level and lv 10
    /// give 70.
    /// </summary>
    public int GetStaminaMax(int lv)
    {
        return staminaBase + staminaPerLevel * lv;
    }
}

public class DataBaseItemUsable : ScriptableObject
{
    public int stack;
    public float cooldown;
    public List<Effect> effects = new List<Effect>();

    [Serializable]
    public class Effect
    {
        public enum Boosts
        {
            HP,
            Attack,
            Defence,
            CriticalRate,
            OverdriveGauge,
            ChargeDamage
        }
        public enum Values
        {
            Percentage,
            Fixed
        }
        /// <summary>
        /// Which stat the effect raises, and whether value is a flat amount or a percent;
        /// ProcessManager adds Fixed values to the stat and Percentage values to its multiplier.
        /// </summary>
        public Boosts boosterDefine;
        public Values valueDefine;
        public int value;
    }
}

public class DataBaseItemEquipment : ScriptableObject
{
    public int statusHP;
    public int statusAttack;
    public int statusDefence;
    public float statusCriticalRate;
}

public class DataBaseSkill : ScriptableObject
{
    public enum Effects
    {
        None,
        HP,
        Attack,
        Defence,
        CriticalRate,
        FinalDamage,
        IgnoreDefence,
        Cooldown
    }
    // Active skills: seconds between uses.
    public float cooldown;
    // Passive skills: what they raise, and by how much per skill level.
    public Effects effect;
    public float value;
}

public class DataBaseBattle : ScriptableObject
{
    public List<Group> groups = new List<Group>();

    [Serializable]
    public class SpawnData
    {
        public int monsterID;
        /// <summary>
        /// A relative weight in the data; in the copies from GetSpawnMonsterData, a cumulative
        /// threshold between 0 and 1.
        /// </summary>
        public float spawnRate;
    }

    [Serializable]
    public class Group
    {
        public List<SpawnData> spawnMonsters = new List<SpawnData>();
        public int[] spawnMonsterRandomLevel;
        public int[] spawnPattern;
        public float spawnUnitInterval;
        public float spawnWaveInterval;
        public bool spawnBossEnabled;
        public SpawnData spawnBoss;
        public int[] spawnBossRandomLevel;

        /// <summary>
        /// The data gives spawn weights; the copies hold rising thresholds, the running total over
        /// the sum, so the last is 1.
        /// </summary>
        public SpawnData[] GetSpawnMonsterData()
        {
            // Weights 1 and 3 give thresholds 0.25 and 1, so the first monster covers a quarter of
            // the range; an empty list gives an empty array.
            float total = 0;
            for (int i = 0; i < spawnMonsters.Count; i++)
            {
                total += spawnMonsters[i].spawnRate;
            }
            SpawnData[] thresholds = new SpawnData[spawnMonsters.Count];
            float running = 0;
            for (int i = 0; i < spawnMonsters.Count; i++)
            {
                running += spawnMonsters[i].spawnRate;
                // New objects are made so the cached asset keeps its weights; changing the copies
                // leaves the loaded data intact.
                thresholds[i] = new SpawnData() { monsterID = spawnMonsters[i].monsterID, spawnRate = running / total };
            }
            return thresholds;
        }
    }
}
