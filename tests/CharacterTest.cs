/*
 * Checks how DataManager builds the player's battle parameters and how ProcessManager and
 * DataManager apply passives, boosters, level-ups and stamina. Facts set fields on the character
 * from Character(), call characterBattleParameterInitialize, and compare the static
 * CharacterBattleParameter with numbers worked from the shipped Swordsman data. Other facts build
 * a CharacterBattleParameter or DataStateCharacter directly to check overdrive, hit-count levels,
 * rounding, and the level and stamina rules. Two facts create a UIPlay component and read its
 * widgets, since initializing and setting HP update that screen.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using HitLevel = DataManager.CharacterBattleParameter.hitCountLevels;

public class CharacterTest : GameTest
{
    // The shipped Swordsman: HP 1200 + 120/lv, Attack 100 + 10/lv, Defence 60 + 6/lv, critical 5;
    // its equipment adds HP 200, Attack 60, Defence 20, critical 1; passives at lv 1 add 2% HP,
    // 2% Attack and 10 final damage.
    [Fact]
    public void BattleParameterComesFromClassLevelEquipmentAndPassives()
    {
        // At level 11: HP 1200 + 120 × 10 + 200 = 2600, +2% = 2652; Attack 100 + 100 + 60 = 260,
        // +2% = 265.2, shown as 265; Defence 60 + 60 + 20 = 140; critical 5 + 1 = 6.
        Character().lv = 11;
        DataManager.characterBattleParameterInitialize();
        DataManager.CharacterBattleParameter parameter = DataManager.characterBattleParameter;

        Assert.Equal(new[] { 2652, 2652, 265, 140 }, new[] { parameter.HPMax, parameter.HP, parameter.Attack, parameter.Defence });
        Assert.Equal(6f, parameter.CriticalRate);
        Assert.Equal(10, parameter.FinalDamage);
        Assert.Equal(0.01f, parameter.HPRegenerationRate);
        Assert.Equal(new[] { 8f, 12f }, parameter.SkillCooldown);
        Assert.Equal(5f, parameter.ItemCooldown);
        Assert.Equal(5, parameter.ItemStock);
        Assert.Empty(parameter.boosterList);
    }

    [Theory]
    [InlineData(1, 1, 10f, 1568)]
    [InlineData(2, 2, 20f, 1708)]
    public void BoostGivesBoosterExtraTimeContinueAndTimeStock(int boostIndex, int booster, float extraTime, int hpMax)
    {
        // HP is 1200 + 200 = 1400 at this level; the percentages add before multiplying, so 1400 ×
        // (1 + 0.02 + 0.10) = 1568 for booster 1, and × 1.22 = 1708 for booster 2.
        Character().boostState = 1;
        Character().boostIndex = boostIndex;
        DataManager.characterBattleParameterInitialize();
        DataManager.CharacterBattleParameter parameter = DataManager.characterBattleParameter;

        Assert.Equal(new List<int> { booster }, parameter.boosterList);
        Assert.Equal(extraTime, parameter.boosterExtraTime);
        Assert.Equal(1, parameter.continueCredit);
        // The booster's extra seconds are added to the 60 s base time stock.
        Assert.Equal(60 + extraTime, DataManager.battleProgress.timeStock);
        Assert.Equal(hpMax, parameter.HPMax);
    }

    [Fact]
    public void OpenBattleScreenShowsHPSkillsItemAndBoosters()
    {
        UIPlay ui = new GameObject("UIPlay").AddComponent<UIPlay>();
        Character().boostState = 1;
        // A -1 skill slot hides that slot's icon.
        Character().skillActiveSet[1] = -1;
        DataManager.characterBattleParameterInitialize();

        Assert.Equal("1568/1568", ui.infoHP_Txt.text);
        Assert.NotNull(ui.skillIcon[0].sprite);
        Assert.True(ui.skillIcon[0].gameObject.activeSelf);
        Assert.False(ui.skillIcon[1].gameObject.activeSelf);
        Assert.NotNull(ui.itemIcon.sprite);
        Assert.Equal("5", ui.itemQuantity_Txt.text);
        Assert.NotNull(ui.boosterIcon[0].sprite);
        Assert.True(ui.boosterIcon[0].gameObject.activeSelf);
        Assert.False(ui.boosterIcon[1].gameObject.activeSelf);

        // With no item set, the item icon hides and the quantity shows 0.
        Character().itemSet = -1;
        DataManager.characterBattleParameterInitialize();
        Assert.False(ui.itemIcon.gameObject.activeSelf);
        Assert.Equal("0", ui.itemQuantity_Txt.text);
    }

    [Fact]
    public void HPDisplayShakesOnlyWhenHPDrops()
    {
        UIPlay ui = new GameObject("UIPlay").AddComponent<UIPlay>();
        DataManager.CharacterBattleParameter parameter = new DataManager.CharacterBattleParameter();
        parameter.HPMax = 100;
        parameter.HP = 100;
        parameter.HP = 100;
        // Setting the same value twice causes no shake; only a drop does.
        Assert.Equal(0f, ui.infoHPShakeEndTime);
        parameter.HP = 90;
        Assert.Equal(Time.time + 0.24f, ui.infoHPShakeEndTime);
        Assert.Equal("90/100", ui.infoHP_Txt.text);
    }

    [Theory]
    [InlineData(1, HitLevel.Normal, 1f)]
    [InlineData(5, HitLevel.Nice, 1.2f)]
    [InlineData(8, HitLevel.Great, 1.4f)]
    [InlineData(14, HitLevel.Excellent, 1.6f)]
    [InlineData(19, HitLevel.Awesome, 1.8f)]
    [InlineData(29, HitLevel.Amazing, 2f)]
    [InlineData(39, HitLevel.Exceed, 2.2f)]
    [InlineData(40, HitLevel.BlastBreaker, 2.4f)]
    public void HitCountSetsLevelAndOverdriveGainMultiplier(int hitCount, HitLevel level, float multiplier)
    {
        // The multiplier is 1 plus 0.2 for each level above Normal, up to 2.4 at BlastBreaker; the
        // rows are sample hit counts, not every boundary.
        DataManager.CharacterBattleParameter parameter = new DataManager.CharacterBattleParameter() { hitCount = hitCount };
        parameter.updateHitCountLevel();
        parameter.updateOverdrivePointGainMultiplier();
        Assert.Equal(level, parameter.hitCountLevel);
        Assert.Equal(multiplier, parameter.overdrivePointGainMultiplier);
    }

    [Fact]
    public void BoostedPerStackAndPerHitValuesRoundHalfToEven()
    {
        DataManager.CharacterBattleParameter parameter = new DataManager.CharacterBattleParameter() { damageChargePerStack = 10, damageChargePerStackBoost = 1.25f, overdrivePointGainPerHit = 3, overdrivePointGainBoost = 1.5f };
        // 10 × 1.25 = 12.5 rounds to 12, and 3 × 1.5 = 4.5 rounds to 4, both to the even
        // neighbour.
        Assert.Equal(12, parameter.damageChargePerStack);
        Assert.Equal(4, parameter.overdrivePointGainPerHit);
    }

    [Fact]
    public void OverdriveGaugeIsSpentWholeWhenFullAndByOneShareOtherwise()
    {
        DataManager.CharacterBattleParameter parameter = new DataManager.CharacterBattleParameter() { overdriveApplyXceed = true };
        // With no gauge the call changes nothing, and the flag stays set.
        parameter.overdriveGaugeConsume();
        Assert.True(parameter.overdriveApplyXceed);

        parameter.overdriveGauge = 2;
        parameter.overdrivePointCurrent = 700;
        // Below full, one gauge and one share of points go: 700 − 333 = 367, where 333 fits a
        // third of the 1000 held at three gauges; the flag is cleared.
        parameter.overdriveGaugeConsume();
        Assert.Equal((1, 367, false), (parameter.overdriveGauge, parameter.overdrivePointCurrent, parameter.overdriveApplyXceed));
        parameter.overdrivePointCurrent = 100;
        // 100 points is less than a share, so the points stop at 0 along with the last gauge.
        parameter.overdriveGaugeConsume();
        Assert.Equal((0, 0), (parameter.overdriveGauge, parameter.overdrivePointCurrent));

        parameter.overdriveGauge = 3;
        parameter.overdrivePointCurrent = 1000;
        // Three gauges at 1000 are spent whole and set the flag.
        parameter.overdriveGaugeConsume();
        Assert.Equal((0, 0, true), (parameter.overdriveGauge, parameter.overdrivePointCurrent, parameter.overdriveApplyXceed));
    }

    [Fact]
    public void AppliedBoostersAreKeptOnceAndRecomputeTheStats()
    {
        DataManager.characterBattleParameterInitialize();
        DataManager.CharacterBattleParameter parameter = DataManager.characterBattleParameter;
        parameter.HP = 10;
        // The duplicate 1 is dropped; 999 stays in the list but changes no stat. HP, set to 10
        // beforehand, comes back at the new maximum.
        parameter.applyBooster(new[] { 1, 2, 1, 999 });

        Assert.Equal(new List<int> { 1, 2, 999 }, parameter.boosterList);
        Assert.True(parameter.ChkBooster(2));
        Assert.False(parameter.ChkBooster(6));
        // HP 1400 +2% +10% +20%; Attack 160 +50 fixed, then +2% +10%; 999 is no item.
        Assert.Equal(new[] { 1848, 1848, 235 }, new[] { parameter.HPMax, parameter.HP, parameter.Attack });
        Assert.Equal(1.5, parameter.overdrivePointGainBoost, 3);
        Assert.Equal(1.45, parameter.damageChargePerStackBoost, 3);
    }

    [Fact]
    public void PassivesFollowThePlayerOrMercenarySetAndUnknownIdsArePassedOver()
    {
        DataBaseCharacter magician = DataBase.AccessData<DataBaseCharacter>(300);
        DataBaseSkill skill = DataBase.AccessData<DataBaseSkill>(310000);
        DataStateCharacter character = new DataStateCharacter() { lv = 1, skillPassiveSet = new[] { 360000, 999999, 260000 }, mercSkillPassiveSet = 910000 };
        character.dataSkill.Add(new DataStateSkill() { id = 360000, lv = 5 });
        character.dataSkill.Add(new DataStateSkill() { id = 260000, lv = 3 });
        character.dataSkill.Add(new DataStateSkill() { id = 910000, lv = 5 });
        DataStateItemEquipment[] equipment = new[] { null, new DataStateItemEquipment() { id = 999999 } };

        // The player's Cooldown passive, 2% a level, cuts 10%; the mercenary's Defence passive adds 10%.
        Assert.Equal(7.2, ProcessManager.characterGetParameter_Cooldown(true, skill, character), 3);
        Assert.Equal(8f, ProcessManager.characterGetParameter_Cooldown(false, skill, character));
        // Unknown passive 999999, the null equipment slot and the unknown equipment id add
        // nothing, leaving the magician's Defence at 40.
        Assert.Equal(40, ProcessManager.characterGetParameter_Defend(true, magician, character, equipment));
        // With false, the mercenary set is used: 910000 at level 5 gives 40 × 1.10 = 44; booster
        // 999 adds nothing.
        Assert.Equal(44, ProcessManager.characterGetParameter_Defend(false, magician, character, equipment, new[] { 999 }));
        // 260000 at level 3 gives 4.5%, which fits 1.5% a level.
        Assert.Equal(4.5f, ProcessManager.characterGetParameter_IgnoreDefencePercentage(true, character));

        // A passive set but not learned adds nothing.
        character.dataSkill.Clear();
        Assert.Equal(8f, ProcessManager.characterGetParameter_Cooldown(true, skill, character));
    }

    [Fact]
    public void LevelUpSpendsExpLevelByLevelAndClampsAtTheCap()
    {
        // Level lv takes lv * 100 exp to pass.
        DataStateCharacter character = new DataStateCharacter() { lv = 1, exp = 350 };
        // Of 350 exp, 100 passes level 1 and 200 passes level 2, leaving 50 at level 3; true means
        // the level changed.
        Assert.True(DataManager.UpdateCharacterLevel(character, 10));
        Assert.Equal((3, 50), (character.lv, character.exp));

        character.exp = 500;
        // At the cap the level holds and exp is cut to 300, the amount level 3 needs; the result
        // is false since the level did not change.
        Assert.False(DataManager.UpdateCharacterLevel(character, 3));
        Assert.Equal((3, 300), (character.lv, character.exp));

        character = new DataStateCharacter() { lv = 1, exp = 10000 };
        // A large surplus stops at the cap with the same 300.
        Assert.True(DataManager.UpdateCharacterLevel(character, 3));
        Assert.Equal((3, 300), (character.lv, character.exp));
    }

    [Fact]
    public void StaminaRegainsWholePeriodsUpToTheCap()
    {
        long now = TimeX.GetUnixTimestamp();
        DataStateCharacter character = new DataStateCharacter() { lv = 1, stv = 10, stt = now - 130 };
        // 130 s holds two 60 s periods, adding 2, and stt moves 120 s forward to now − 10.
        DataManager.UpdateCharacterStamina(character, false);
        Assert.Equal((12, now - 10), (character.stv, character.stt));

        character.stv = 30;
        character.stt = now - 600;
        DataManager.UpdateCharacterStamina(character, false);
        // 600 s would give ten points, but the level-1 cap of 31 stops it.
        Assert.Equal(31, character.stv);

        character.stv = 5;
        // true fills to the cap at once and restarts the timer at the current time.
        DataManager.UpdateCharacterStamina(character, true);
        Assert.Equal(31, character.stv);
        Assert.InRange(character.stt, now, now + 1);

        // Stamina over the cap stays; only the timer restarts.
        character.stv = 40;
        character.stt = now - 600;
        DataManager.UpdateCharacterStamina(character, false);
        Assert.Equal(40, character.stv);
        Assert.InRange(character.stt, now, now + 1);
    }
}
