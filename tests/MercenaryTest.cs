/*
 * Checks how DataManager sorts its static unit data into friend, guild, top-player and stranger
 * lists. It also checks how the mercenary and guest lists are drawn from those lists, and how a
 * mercenary's battle stats are derived. Two further tests cover Mercenary.Log and the MathX
 * helpers. Each test assigns the static DataManager fields it needs and then calls the method
 * under test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class MercenaryTest : GameTest
{
    /// <summary>
    /// The characters keep the markID they were built with. The assertions expect
    /// unitInitializeData to report them under the unit's uniqueID.
    /// </summary>
    static DataStateUnit Unit(long id, string name, params DataStateCharacter[] characters)
    {
        return new DataStateUnit() { uniqueID = id, NickName = name, dataCharacters = characters.ToList() };
    }

    /// <summary>
    /// Slot 4 of equipmentSet is what separates avatar characters (unit 3) from non-avatar ones
    /// (unit 2) in the stranger lists.
    /// </summary>
    static DataStateCharacter Avatar()
    {
        DataStateCharacter character = Character(0);
        character.equipmentSet[4] = 1;
        return character;
    }

    static List<DataStateCharacter> Characters(long firstID, int count)
    {
        // Gives count characters with consecutive markIDs from firstID, each with markIndex 0.
        return Enumerable.Range(0, count).Select(i => Character(firstID + i)).ToList();
    }

    [Fact]
    public void UnitsAreSortedIntoFriendGuildTopPlayerAndStrangerLists()
    {
        // unitInitializeData only sorts while this flag is false, which the second call at the end
        // of the test shows.
        DataManager.unitInitialized = false;
        DataManager.dataAccount.dataFriend.Add(new DataStateFriend() { ID = 1 });
        DataManager.dataAccount.dataGuild = new DataStateGuild() { ID = 7, guildLeader = 3 };
        DataManager.dataAccount.dataGuild.guildMember.Add(new DataStateGuild.Member() { ID = 2 });
        DataManager.dataAccount.dataGuild.guildMember.Add(new DataStateGuild.Member() { ID = 3 });
        DataManager.rankSoloData = new DataManager.RankSoloData();
        DataManager.rankSoloData.data.Add(new DataStateRankSolo() { accountID = 4 });
        DataManager.unitData = new List<DataStateUnit>() {
            Unit(1, "Friend", Avatar(), new DataStateCharacter()),
            Unit(2, "Alpha", Character(0)),
            Unit(3, "Zed", Avatar()),
            Unit(4, "Top", Character(0), Avatar()) };
        DataManager.unitInitializeData();

        // Unit 1 holds two characters but yields one friend entry. Friend 1 is in no stranger
        // list, while guild members 2 and 3 and top player 4 are.
        Assert.Equal(new long[] { 1 }, DataManager.unitID_Friend.Select(c => c.markID));
        Assert.Equal(new long[] { 3, 4 }, DataManager.unitID_StrangerAvatar.Select(c => c.markID));
        Assert.Equal(new long[] { 2, 4 }, DataManager.unitID_StrangerNonAvatar.Select(c => c.markID));
        // A top player contributes every character, each with its own markIndex.
        Assert.Equal(new[] { (4L, 0), (4L, 1) }, DataManager.unitID_TopPlayer.Select(c => (c.markID, c.markIndex)));
        // The guild leader, uniqueID 3, comes before the other member.
        Assert.Equal(new[] { "Zed", "Alpha" }, DataManager.unitData_Guild.Select(u => u.NickName));

        // Later units wait until unitInitialized is cleared.
        DataManager.unitData.Add(Unit(5, "Late", Character(0)));
        DataManager.unitInitializeData();
        // Unit 5 is not sorted, because the flag stays set after the first call.
        Assert.Equal(2, DataManager.unitID_StrangerNonAvatar.Count);
    }

    [Fact]
    public void MercenaryStatsUseItsOwnersEquipmentAndItsMercenarySkills()
    {
        // The weapon is found through equipmentSet[0], which holds uid 1100 in the owner's
        // dataItemEquipment. The owner is the unit whose uniqueID matches markID 8. The passive
        // skill's level, 2, comes from dataSkill.
        DataStateCharacter archer = new DataStateCharacter() { classType = DataBaseCharacter.types.Archer, lv = 1, markID = 8, mercSkillActiveSet = 210000, mercSkillPassiveSet = 920000 };
        archer.equipmentSet[0] = 1100;
        archer.dataSkill.Add(new DataStateSkill() { id = 920000, lv = 2 });
        DataStateUnit owner = Unit(8, "Owner", archer);
        owner.dataItemEquipment.Add(new DataStateItemEquipment() { uid = 1100, id = 301000 });
        DataManager.unitData = new List<DataStateUnit>() { owner };
        DataManager.mercenary = archer;
        DataManager.mercenaryBattleParameterInitialize();

        // Attack 110 + weapon 45; critical (10 + 2) +1%; cooldown 8 s times 1.5.
        Assert.True(DataManager.mercenaryEnabled);
        Assert.Equal(155, DataManager.mercenaryBattleParameter.Attack);
        // The rate is compared to three decimal places.
        Assert.Equal(12.12, DataManager.mercenaryBattleParameter.CriticalRate, 3);
        Assert.Equal(210000, DataManager.mercenaryBattleParameter.SkillID);
        Assert.Equal(12f, DataManager.mercenaryBattleParameter.SkillCooldown);

        DataManager.mercenary = null;
        DataManager.mercenaryBattleParameterInitialize();
        Assert.False(DataManager.mercenaryEnabled);
        // Without a mercenary the skill is -1 and the cooldown multiplier is 1.
        Assert.Equal((-1, 1f), (DataManager.mercenaryBattleParameter.SkillID, DataManager.mercenaryBattleParameter.SkillCooldown));
    }

    [Fact]
    public void MercenaryListKeepsQuotasOneCharacterAnAccountAndOneHireADay()
    {
        DateTime now = DateTime.Now;
        // Packs the date as yyyymmdd, for example 20260305, matching the first element of the
        // log's stamp arrays.
        int today = now.Year * 10000 + now.Month * 100 + now.Day;
        DataManager.mercenaryLog = new Mercenary.Log();
        // Account 2 is stamped today and so is left out. Account 3, stamped the day before, stays
        // eligible.
        DataManager.mercenaryLog.setTimeStamp(2, 0, new[] { today, 0, 0, 0 });
        DataManager.mercenaryLog.setTimeStamp(3, 0, new[] { today - 1, 0, 0, 0 });
        // Account 1 appears twice, yet only one of its characters may be chosen.
        DataManager.unitID_Friend = new List<DataStateCharacter>() { Character(1, 0), Character(1, 1), Character(2, 0), Character(3, 0) };
        DataManager.unitID_StrangerAvatar = Characters(10, 8);
        DataManager.unitID_StrangerNonAvatar = Characters(20, 5);
        DataManager.createMercenaryList();
        DataStateCharacter[] list = DataManager.mercenaryList;

        // Friends 1 and 3 (2 was hired today), then (5 - 2) + 3 avatar strangers, then the rest of ten.
        Assert.Equal(10, list.Select(c => c.markID).Distinct().Count());
        Assert.Equal(new long[] { 1, 3 }, list.Where(c => c.markID < 10).Select(c => c.markID).OrderBy(id => id));
        // Eight avatar strangers are offered but only six are taken.
        Assert.Equal(6, list.Count(c => c.markID >= 10 && c.markID < 20));
        // Two non-avatar strangers fill the list up to ten.
        Assert.Equal(2, list.Count(c => c.markID >= 20));
    }

    [Fact]
    public void MercenaryLogKeepsTheLastHireOfEachCharacter()
    {
        Mercenary.Log log = new Mercenary.Log();
        log.setTimeStamp(1, 0, new[] { 20260101, 9, 0, 0 });
        log.setTimeStamp(1, 0, new[] { 20260102, 9, 0, 0 });
        // Only the latest stamp, 20260102, counts, so a check on 20260101 passes even though that
        // day was stamped first.
        Assert.True(log.checkTimeStamp(1, 0, new[] { 20260101, 10, 0, 0 }));
        Assert.False(log.checkTimeStamp(1, 0, new[] { 20260102, 10, 0, 0 }));
        // Stamps are kept per character index, so index 1 of the same account is unaffected.
        Assert.True(log.checkTimeStamp(1, 1, new[] { 20260102, 10, 0, 0 }));
    }

    [Fact]
    public void GuestListHoldsFiveTopPlayersThenTenMixedPaddedWithNull()
    {
        DataManager.unitID_TopPlayer = new List<DataStateCharacter>() { Character(1, 0), Character(1, 1), Character(2, 0) };
        DataManager.unitID_Friend = new List<DataStateCharacter>() { Character(1, 0), Character(3, 0) };
        DataManager.unitID_StrangerAvatar = new List<DataStateCharacter>() { Character(4, 0) };
        DataManager.unitID_StrangerNonAvatar = new List<DataStateCharacter>() { Character(5, 0) };
        DataManager.createGuestList();
        DataStateCharacter[] list = DataManager.guestList;

        Assert.Equal(15, list.Length);
        // The three top-player entries cover two accounts, giving one slot each.
        Assert.Equal(new long[] { 1, 2 }, list.Take(2).Select(c => c.markID).OrderBy(id => id));
        Assert.All(list.Skip(2).Take(3), Assert.Null);
        // Friend 1 is already a top player and is not repeated among the ten.
        Assert.Equal(new long[] { 3, 4, 5 }, list.Skip(5).Where(c => c != null).Select(c => c.markID).OrderBy(id => id));

        // Five friends and five avatar strangers fill the ten.
        DataManager.unitID_TopPlayer = new List<DataStateCharacter>();
        DataManager.unitID_Friend = Characters(10, 6);
        DataManager.unitID_StrangerAvatar = Characters(20, 6);
        DataManager.createGuestList();
        Assert.All(DataManager.guestList.Take(5), Assert.Null);
        Assert.Equal(10, DataManager.guestList.Skip(5).Select(c => c.markID).Distinct().Count());
    }

    [Fact]
    public void ShuffleIsAPermutationAndUniqueIdIsTheSmallestFree()
    {
        // Every index from 0 to n-1 appears exactly once.
        Assert.Equal(Enumerable.Range(0, 10), MathX.ShuffleIndex(10).OrderBy(i => i));
        Assert.Empty(MathX.ShuffleIndex(0));
        // GetUniqueId returns the smallest non-negative value absent from the list: {3, 0, 1}
        // gives 2, and an empty list gives 0.
        Assert.Equal(2, MathX.GetUniqueId(new List<int>() { 3, 0, 1 }));
        Assert.Equal(0, MathX.GetUniqueId(new List<int>()));
    }
}
