/*
 * Each public stat method starts from a class base value, adds per-level growth where the stat has
 * it, then hands off to characterGetParameter. That method adds flat equipment and booster amounts
 * and multiplies the sum by one plus the summed percentage of passives and Percentage boosters.
 * Passives come from characterGetPassive, which reads skill levels from the character's dataSkill.
 * Integer stats are rounded only at the end, so fractional percentages carry through the whole
 * sum. The wave score and reward methods are plain integer arithmetic.
 */
using System;
using UnityEngine;

/// <summary>
/// The battle formulas: a character's stats from its class, level, equipment, passive skills and
/// boosters, and the score and reward of a cleared wave.
/// </summary>
public static class ProcessManager
{
    public static int characterGetParameter_HPMax(bool isPlayer, DataBaseCharacter characterBase, DataStateCharacter characterData, DataStateItemEquipment[] equipmentList, int[] boosterList = null)
    {
        // Level 1 gets the base alone: base 500, growth 50 and lv 5 give 700 before equipment and
        // boosts.
        float value = characterBase.statusBaseHP + characterBase.statusGrowthHP * (characterData.lv - 1);
        return Mathf.RoundToInt(characterGetParameter(isPlayer, value, characterData, equipmentList, boosterList, equipment => equipment.statusHP, DataBaseItemUsable.Effect.Boosts.HP, DataBaseSkill.Effects.HP));
    }

    public static int characterGetParameter_Attack(bool isPlayer, DataBaseCharacter characterBase, DataStateCharacter characterData, DataStateItemEquipment[] equipmentList, int[] boosterList = null)
    {
        float value = characterBase.statusBaseAttack + characterBase.statusGrowthAttack * (characterData.lv - 1);
        return Mathf.RoundToInt(characterGetParameter(isPlayer, value, characterData, equipmentList, boosterList, equipment => equipment.statusAttack, DataBaseItemUsable.Effect.Boosts.Attack, DataBaseSkill.Effects.Attack));
    }

    public static int characterGetParameter_Defend(bool isPlayer, DataBaseCharacter characterBase, DataStateCharacter characterData, DataStateItemEquipment[] equipmentList, int[] boosterList = null)
    {
        float value = characterBase.statusBaseDefence + characterBase.statusGrowthDefence * (characterData.lv - 1);
        return Mathf.RoundToInt(characterGetParameter(isPlayer, value, characterData, equipmentList, boosterList, equipment => equipment.statusDefence, DataBaseItemUsable.Effect.Boosts.Defence, DataBaseSkill.Effects.Defence));
    }

    public static float characterGetParameter_CriticalRate(bool isPlayer, DataBaseCharacter characterBase, DataStateCharacter characterData, DataStateItemEquipment[] equipmentList, int[] boosterList = null)
    {
        // The critical rate does not grow with level.
        return characterGetParameter(isPlayer, characterBase.statusBaseCriticalRate, characterData, equipmentList, boosterList, equipment => equipment.statusCriticalRate, DataBaseItemUsable.Effect.Boosts.CriticalRate, DataBaseSkill.Effects.CriticalRate);
    }

    /// <summary>
    /// FinalDamage passives give a flat amount, rounded, with no base stat and no boosters.
    /// </summary>
    public static int characterGetParameter_AdditionalDamage(bool isPlayer, DataStateCharacter characterData)
    {
        return Mathf.RoundToInt(characterGetPassive(isPlayer, characterData, DataBaseSkill.Effects.FinalDamage));
    }

    public static float characterGetParameter_IgnoreDefencePercentage(bool isPlayer, DataStateCharacter characterData)
    {
        return characterGetPassive(isPlayer, characterData, DataBaseSkill.Effects.IgnoreDefence);
    }

    public static float characterGetParameter_Cooldown(bool isPlayer, DataBaseSkill skill, DataStateCharacter characterData)
    {
        // The Cooldown passive is a percent cut: 10 seconds with 20 percent gives 8 seconds.
        return skill.cooldown * (1 - characterGetPassive(isPlayer, characterData, DataBaseSkill.Effects.Cooldown) / 100);
    }

    /// <summary>
    /// Flat amounts (equipment, Fixed boosters) are added first; passives and Percentage boosters
    /// then scale the sum together.
    /// </summary>
    static float characterGetParameter(bool isPlayer, float value, DataStateCharacter characterData, DataStateItemEquipment[] equipmentList, int[] boosterList, Func<DataBaseItemEquipment, float> equipmentStatus, DataBaseItemUsable.Effect.Boosts boost, DataBaseSkill.Effects effect)
    {
        // equipmentList may hold null entries, and ids with no data file are skipped, so empty
        // slots add nothing.
        for (int i = 0; i < equipmentList.Length; i++)
        {
            DataBaseItemEquipment equipment = equipmentList[i] != null ? DataBase.AccessData<DataBaseItemEquipment>(equipmentList[i].id) : null;
            if (equipment != null)
            {
                value += equipmentStatus(equipment);
            }
        }
        // Passives and Percentage boosters share one sum, so they add rather than multiply: 10 and
        // 10 give a factor of 1.2, not 1.21.
        float percentage = characterGetPassive(isPlayer, characterData, effect);
        if (boosterList != null)
        {
            for (int i = 0; i < boosterList.Length; i++)
            {
                DataBaseItemUsable booster = DataBase.AccessData<DataBaseItemUsable>(boosterList[i]);
                // A booster id with no data file is skipped; a null boosterList means no boosters
                // at all.
                if (booster == null)
                {
                    continue;
                }
                for (int k = 0; k < booster.effects.Count; k++)
                {
                    if (booster.effects[k].boosterDefine == boost)
                    {
                        if (booster.effects[k].valueDefine == DataBaseItemUsable.Effect.Values.Fixed)
                        {
                            value += booster.effects[k].value;
                        }
                        else
                        {
                            percentage += booster.effects[k].value;
                        }
                    }
                }
            }
        }
        // Base 100, equipment 20, a Fixed booster of 10, a 10 percent passive and a 10 percent
        // booster give 130 times 1.2, which is 156.
        return value * (1 + percentage / 100);
    }

    /// <summary>
    /// The summed amount of the set passives with this effect: each skill's value times its level
    /// in dataSkill. The player uses its passive set; a mercenary its one mercenary passive.
    /// </summary>
    static float characterGetPassive(bool isPlayer, DataStateCharacter characterData, DataBaseSkill.Effects effect)
    {
        // A mercenary has one passive slot, wrapped in an array so that the same loop serves both
        // cases.
        int[] passiveSet = isPlayer ? characterData.skillPassiveSet : new int[] { characterData.mercSkillPassiveSet };
        float amount = 0;
        for (int i = 0; i < passiveSet.Length; i++)
        {
            int id = passiveSet[i];
            DataBaseSkill skill = id > -1 ? DataBase.AccessData<DataBaseSkill>(id) : null;
            // A skill set in a slot but missing from dataSkill adds nothing; value 2 at level 3
            // adds 6.
            DataStateSkill learned = characterData.dataSkill.Find(s => s.id == id);
            if (skill != null && skill.effect == effect && learned != null)
            {
                amount += skill.value * learned.lv;
            }
        }
        return amount;
    }

    /// <summary>
    /// timeRemain is in milliseconds, so each remaining tenth of a second adds one point.
    /// </summary>
    public static int getWaveScore(int wave, int timeRemain)
    {
        // Wave 3 with 4560 ms left gives 3000 plus 45, which is 3045; integer division drops the
        // last 60 ms.
        return wave * 1000 + timeRemain / 100;
    }

    public static int getWaveReward(int score)
    {
        // A tenth of the score, rounded down: 3045 gives 304.
        return score / 10;
    }
}
