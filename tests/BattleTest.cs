/*
 * Checks DataManager's battle state: monster id numbering, how battleParameterInitialize fills the
 * static BattleProgress from battle 101's data or from a saved battle, and the BattleProgress
 * rules for the time stock, spawn patterns, group clears with their scores and rewards, and the
 * weighted monster roll. Some facts load battle 101, initialize, then read
 * DataManager.battleProgress; others build a BattleProgress directly and call its methods in
 * sequence, since each call changes the state the next one sees.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTest : GameTest
{
    [Fact]
    public void MonsterIdsStartAt101AfterEachReset()
    {
        DataManager.monsterGenerateIDReset();
        // Each call hands out the next id; a reset starts again at 101.
        Assert.Equal(new[] { 101, 102 }, new[] { DataManager.monsterGenerateID(), DataManager.monsterGenerateID() });
        DataManager.monsterGenerateIDReset();
        Assert.Equal(101, DataManager.monsterGenerateID());
    }

    [Fact]
    public void FreshBattleTakesItsGroupsFromTheData()
    {
        DataManager.battleData = DataBase.AccessData<DataBaseBattle>(101);
        // An id is taken before initializing to show that initialization resets the counter, so
        // the next id is 101 again.
        DataManager.monsterGenerateID();
        DataManager.battleParameterInitialize();
        DataManager.BattleProgress progress = DataManager.battleProgress;

        Assert.Equal(DataManager.BattleProgress.Phases.Initialize, progress.phase);
        Assert.Equal(2, progress.groupLimit);
        Assert.Equal(60f, progress.timeStock);
        Assert.Equal(new[] { 3, 2, 4 }, progress.spawnPattern[0]);
        Assert.Equal(new[] { 0.5f, 0.4f }, progress.spawnUnitInterval);
        // The wave interval adds the camera's blend in and out and its delay.
        Assert.Equal(new[] { 3.5f, 3.5f }, progress.spawnWaveInterval);
        // Weights 3 and 1 become the thresholds 0.75 and 1; the data keeps its weights.
        Assert.Equal(new[] { (1001, 0.75f), (1002, 1f) }, progress.spawnMonsterData[0].Select(s => (s.monsterID, s.spawnRate)));
        Assert.Equal(3f, DataManager.battleData.groups[0].spawnMonsters[0].spawnRate);
        Assert.Equal(101, DataManager.monsterGenerateID());
    }

    [Fact]
    public void SavedBattleResumesWithScoresRecomputedFromItsTimes()
    {
        DataManager.battleData = DataBase.AccessData<DataBaseBattle>(101);
        // Times are in milliseconds: three cleared waves with their used and remaining times.
        Character().saveBattle = new DataManager.BattleSave() { wave = 3, timeUse = new List<int>() { 1000, 2000, 3000 }, timeRemain = new List<int>() { 10000, 20000, 5000 } };
        DataManager.battleLoadSaveFlag = true;
        // The flag makes initialization resume from the save, and it is cleared once used.
        DataManager.battleParameterInitialize();
        DataManager.BattleProgress progress = DataManager.battleProgress;

        Assert.False(DataManager.battleLoadSaveFlag);
        Assert.Equal(3, progress.clearGroupTotal);
        // The scores fit 1000 times the wave number plus a hundredth of the remaining
        // milliseconds: 3000 + 5000 / 100 = 3050.
        Assert.Equal(new List<int>() { 1100, 2200, 3050 }, progress.scorePerGroup);
        // Totals sum the lists (1000 + 2000 + 3000 = 6000, 1100 + 2200 + 3050 = 6350), and the
        // reward is a tenth of the score.
        Assert.Equal(new[] { 6000, 35000, 6350, 635 }, new[] { progress.getTotalUsageTime(), progress.getTotalRemainingTime(), progress.getTotalScore(), progress.getTotalReward() });
        // Three cleared waves of a two-group battle stay on the last group.
        Assert.Equal(1, progress.groupDataCurrentIndex);
    }

    [Fact]
    public void TimeStockIsCappedAndClampedWhileUsageCountsInFull()
    {
        DataManager.BattleProgress progress = new DataManager.BattleProgress() { timeStock = 100 };
        // 100 + 30 is capped at 120.
        progress.AddTimeStock(30);
        Assert.Equal(120f, progress.timeStock);
        // Removing 130 from 120 clamps the stock at 0, while usage records all 130.
        progress.DeleteTimeStock(130);
        Assert.Equal((0f, 130f), (progress.timeStock, progress.timeUsage));

        DataManager.characterBattleParameter.boosterExtraTime = 20;
        // The next group starts from 80, which fits a 60 s base plus the 20 s booster time, and
        // usage returns to 0.
        progress.resetTimeForNextGroup();
        Assert.Equal((80f, 0f), (progress.timeStock, progress.timeUsage));
    }

    [Fact]
    public void SpawnPatternWrapsAndSpawnsAtLeastOneUntilTheBossFalls()
    {
        DataManager.BattleProgress progress = new DataManager.BattleProgress() { spawnPattern = new[] { new[] { 0, 2 } } };
        // A pattern amount of 0 still spawns 1.
        Assert.Equal(1, progress.getSpawnPatternAmount());
        progress.moveNextPattern();
        Assert.Equal(2, progress.getSpawnPatternAmount());
        // Moving past the last amount wraps to index 0.
        progress.moveNextPattern();
        Assert.Equal(0, progress.spawnPatternCurrentIndex);
        Assert.Equal(1, progress.getBossRandomLevel());

        // Defeating the boss stops both the countdown and spawning and sets the pattern total to
        // 1; starting the battle phase turns both back on.
        progress.bossDefeated();
        Assert.False(progress.timeCountdownEnabled || progress.spawnMonsterEnabled);
        Assert.Equal(1, progress.spawnMonsterTotalInCurrentPattern);
        progress.startBattlePhase();
        Assert.True(progress.timeCountdownEnabled && progress.spawnMonsterEnabled);
        // waveClearAtTime is read from DataManager.battleProgress and lies 60 s before the current
        // time.
        Assert.Equal(Time.time - 60f, DataManager.battleProgress.waveClearAtTime);
    }

    [Fact]
    public void ClearedGroupRecordsScoreAndRewardAndTheLastGroupRearmsItsBoss()
    {
        DataManager.battleData = DataBase.AccessData<DataBaseBattle>(101);
        DataManager.battleParameterInitialize();
        DataManager.BattleProgress progress = DataManager.battleProgress;
        // 12.3456 s is stored as 12345 ms, cut off rather than rounded, and 30.5 s as 30500.
        progress.timeUsage = 12.3456f;
        progress.timeStock = 30.5f;
        progress.setNextGroup();

        Assert.Equal(new List<int>() { 12345 }, progress.timeUsagePerGroup);
        Assert.Equal(new List<int>() { 30500 }, progress.timeRemainingPerGroup);
        // Score is 1000 + 30500 / 100 = 1305; reward is 1305 / 10 = 130, with the fraction
        // dropped.
        Assert.Equal(new List<int>() { 1305 }, progress.scorePerGroup);
        Assert.Equal(new List<int>() { 130 }, progress.rewardPerGroup);
        Assert.Equal(1, progress.groupDataCurrentIndex);

        // On the last group the index stays at 1 while the clear count rises, and that group's
        // boss flag is cleared so the boss can spawn again.
        progress.bossAlreadySpawn[1] = true;
        progress.setNextGroup();
        Assert.Equal((2, 1), (progress.clearGroupTotal, progress.groupDataCurrentIndex));
        // The second clear scores 1000 more than the first, 2305.
        Assert.Equal(2305, progress.scorePerGroup[1]);
        Assert.False(progress.bossAlreadySpawn[1]);

        // The save is a copy that later groups leave alone.
        DataManager.BattleSave save = DataManager.battleGetSaveData();
        progress.setNextGroup();
        // Two clears were saved; the third setNextGroup leaves the copy's wave and list lengths at
        // 2.
        Assert.Equal((2, 2, 2), (save.wave, save.timeUse.Count, save.timeRemain.Count));
    }

    [Fact]
    public void SpawnRollPicksTheFirstThresholdAtOrAboveIt()
    {
        // Rates here are already cumulative thresholds. The fact expects 2 from thresholds 0 and
        // 1, so the roll lies above 0 and at most 1.
        DataManager.battleProgress.spawnMonsterData = new[] { new[] { new DataBaseBattle.SpawnData() { monsterID = 1, spawnRate = 0 }, new DataBaseBattle.SpawnData() { monsterID = 2, spawnRate = 1 } } };
        Assert.Equal(2, DataManager.battleSpawnMonsterID());
        DataManager.battleProgress.spawnMonsterData[0] = new[] { new DataBaseBattle.SpawnData() { monsterID = 3, spawnRate = -1 } };
        // With the only threshold below any roll nothing matches, and -1 comes back.
        Assert.Equal(-1, DataManager.battleSpawnMonsterID());
    }
}
