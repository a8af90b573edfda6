using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;

public class DataManager : MonoBehaviour
{

    /// <summary>
    /// Assigned in Awake; if more than one DataManager wakes, the last one to run Awake is the one
    /// stored here.
    /// </summary>
    public static DataManager main;
    /// <summary>
    /// Shared account record read by nearly every method below; recAccountData, LoadGuestData and
    /// CreateGuestData replace the whole object, so a reference kept elsewhere to the old record
    /// keeps pointing at the old data.
    /// </summary>
    public static DataStateAccount dataAccount = new DataStateAccount();
    /// <summary>
    /// Private and only ever set to true, so item preloading runs at most once per run of the app,
    /// even if dataAccount is later replaced.
    /// </summary>
    static bool dataAccountPreloadItemDataBase_Initialized = false;
    /// <summary>
    /// Seconds between stamina requests; the 60 here holds only until Awake overwrites it from the
    /// character config.
    /// </summary>
    static float staminaUpdateInterval = 60;
    /// <summary>
    /// Time.time of the last stamina request; starting at 0 means the first request goes out once
    /// play time passes the interval.
    /// </summary>
    static float staminaUpdateLastTime = 0;

    /// <summary>
    /// Derives the request interval from the stamina regeneration period plus one second, so a
    /// staminaRegen of 300 yields a request every 301 seconds of play time.
    /// </summary>
    void Awake()
    {
        main = this;
        staminaUpdateInterval = ConfigCharacter.GetData().staminaRegen + 1f;
    }

    void Update()
    {
        // Runs every frame; dataAccountUpdateStaminaThread does its own throttling, so this call
        // is cheap when nothing is due.
        dataAccountUpdateStaminaThread();
    }

    /// <summary>
    /// Replaces the whole account with a new object parsed by JsonUtility; fields absent from the
    /// JSON keep the defaults DataStateAccount's initializers give them rather than the values the
    /// old record held.
    /// </summary>
    public static void recAccountData(string accountData)
    {
        dataAccount = JsonUtility.FromJson<DataStateAccount>(accountData);
    }

    /// <summary>
    /// Calls DataBase.AccessData for each equipment and usable item id the account holds and
    /// discards the results, so the calls are made only for their effect inside DataBase.
    /// </summary>
    public static void dataAccountPreloadItemDataBase()
    {
        if (!dataAccountPreloadItemDataBase_Initialized)
        {
            for (int i = 0; i < dataAccount.dataItemEquipment.Count; i++)
            {
                DataBase.AccessData<DataBaseItemEquipment>(dataAccount.dataItemEquipment[i].id);
            }
            for (int i = 0; i < dataAccount.dataItemUsable.Count; i++)
            {
                DataBase.AccessData<DataBaseItemUsable>(dataAccount.dataItemUsable[i].id);
            }
            // Set only after both loops finish, so an exception thrown inside AccessData leaves
            // the flag false and a later call starts the walk again from the first item.
            dataAccountPreloadItemDataBase_Initialized = true;
        }
    }

    /// <summary>
    /// Sends a stamina request for the playing slot only while the lobby UI exists and only once
    /// per interval; the two zero arguments are passed unchanged to NetworkManager.
    /// </summary>
    void dataAccountUpdateStaminaThread()
    {
        if (UILobby.main != null && Time.time - staminaUpdateLastTime > staminaUpdateInterval)
        {
            NetworkManager.main.reqUpdateStamina(dataAccount.chaPlayingSlot, 0, 0);
            // The time is stamped after sending, so time spent outside the lobby does not queue
            // requests; on returning to the lobby one request fires at once if the interval has
            // passed.
            staminaUpdateLastTime = Time.time;
        }
    }

    #region characterControl
    /// <summary>
    /// Per-battle stats of the player's character; characterBattleParameterInitialize builds a
    /// fresh instance for each battle, and the HP properties push their text to UIPlay when the
    /// play UI exists.
    /// </summary>
    public class CharacterBattleParameter
    {
        /// <summary>
        /// Backing fields for HPMax and HP; assign through the properties so the on-screen HP label
        /// stays in step.
        /// </summary>
        private int HPMax_;
        private int HP_;
        /// <summary>
        /// Stored as a fraction: characterBattleParameterInitialize multiplies the base percentage
        /// by 0.01, so 5 becomes 0.05.
        /// </summary>
        public float HPRegenerationRate;
        public int Attack;
        public int Defence;
        public float CriticalRate;
        public int FinalDamage;
        public float IgnoreDefencePercentage;

        /// <summary>
        /// Two active-skill slots, index 0 and 1; -1 marks an empty slot, matching the "&gt; -1"
        /// checks in characterBattleParameterInitialize.
        /// </summary>
        public int[] SkillID = new int[] { -1, -1 };
        /// <summary>
        /// Parallel to SkillID: index 0 and 1 hold each slot's cooldown length, and a slot left
        /// empty keeps a cooldown of 0.
        /// </summary>
        public float[] SkillCooldown = new float[] { 0, 0 };
        public float[] SkillCooldownEnd = new float[] { 0, 0 };

        /// <summary>
        /// -1 means no usable item is equipped; ItemStock is then set to 0 and the item icon is
        /// hidden.
        /// </summary>
        public int ItemID = -1;
        public float ItemCooldown;
        public float ItemCooldownEnd;
        public int ItemStock;
        public int ItemUsage;

        /// <summary>
        /// hitCount is the input to updateHitCountLevel, which writes hitCountLevel from it.
        /// </summary>
        public int hitCount;
        public float hitLastTime;
        public hitCountLevels hitCountLevel;

        /// <summary>
        /// damageChargePerStack_ is the raw per-stack value; reading damageChargePerStack applies
        /// damageChargePerStackBoost on top of it.
        /// </summary>
        public int damageChargeStack;
        public float damageChargePerStackBoost = 1;
        public int damageChargePerStack_;

        /// <summary>
        /// Gauge capacity in bars; overdriveGaugeConsume treats a gauge at or above this as full.
        /// </summary>
        public int overdriveGaugeMax = 3;
        public bool overdriveApplyXceed;
        public int overdriveGauge;
        /// <summary>
        /// Points for a whole gauge; one bar is worth overdrivePointMax / overdriveGaugeMax,
        /// floored, so 1000 / 3 gives 333 points per bar.
        /// </summary>
        public int overdrivePointMax = 1000;
        public int overdrivePointCurrent;
        /// <summary>
        /// Raw points per hit; the public overdrivePointGainPerHit property returns it scaled by
        /// overdrivePointGainBoost.
        /// </summary>
        int overdrivePointGainPerHit_ = 10;
        public float overdrivePointGainBoost = 1;
        /// <summary>
        /// Set from the hit tier by updateOverdrivePointGainMultiplier; this class stores it but
        /// does not apply it to any value itself.
        /// </summary>
        public float overdrivePointGainMultiplier = 1;

        /// <summary>
        /// Hit-count tiers in ascending order; updateHitCountLevel chooses one from hitCount and
        /// updateOverdrivePointGainMultiplier maps each one to a gain multiplier.
        /// </summary>
        public enum hitCountLevels
        {
            Normal,
            Nice,
            Great,
            Excellent,
            Awesome,
            Amazing,
            Exceed,
            BlastBreaker
        }

        /// <summary>
        /// The setter redraws the label from the current HP_, so when both values change HPMax has
        /// to be set first; the chained "HP = HPMax = x" form used below does that, since chained
        /// assignment stores the rightmost target first.
        /// </summary>
        public int HPMax
        {
            get { return HPMax_; }
            set
            {
                HPMax_ = value;
                if (UIPlay.main != null)
                {
                    UIPlay.main.infoHP_Txt.text = HP_ + "/" + HPMax_;
                }
            }
        }

        public int HP
        {
            get { return HP_; }
            set
            {
                // Shakes the HP display only when HP falls and the play UI exists; healing or
                // setting the same value does not shake, and repeated hits push the end time
                // another 0.24 seconds ahead.
                if (value < HP_ && UIPlay.main != null)
                {
                    UIPlay.main.infoHPShakeEndTime = Time.time + 0.24f;
                }
                HP_ = value;
                if (UIPlay.main != null)
                {
                    UIPlay.main.infoHP_Txt.text = HP_ + "/" + HPMax_;
                }
            }
        }

        /// <summary>
        /// Maps hitCount to a tier with lower bounds: 0-1 Normal, 2-5 Nice, 6-8 Great, 9-14
        /// Excellent, 15-19 Awesome, 20-29 Amazing, 30-39 Exceed, 40 and above BlastBreaker; 12
        /// hits gives Excellent, and a negative count falls into Normal.
        /// </summary>
        public void updateHitCountLevel()
        {
            if (hitCount < 2)
            {
                hitCountLevel = hitCountLevels.Normal;
            }
            else if (hitCount < 6)
            {
                hitCountLevel = hitCountLevels.Nice;
            }
            else if (hitCount < 9)
            {
                hitCountLevel = hitCountLevels.Great;
            }
            else if (hitCount < 15)
            {
                hitCountLevel = hitCountLevels.Excellent;
            }
            else if (hitCount < 20)
            {
                hitCountLevel = hitCountLevels.Awesome;
            }
            else if (hitCount < 30)
            {
                hitCountLevel = hitCountLevels.Amazing;
            }
            else if (hitCount < 40)
            {
                hitCountLevel = hitCountLevels.Exceed;
            }
            else
            {
                hitCountLevel = hitCountLevels.BlastBreaker;
            }
        }

        /// <summary>
        /// Scales the raw value by the booster and rounds to an int: a raw value of 15 with a boost
        /// of 1.25 gives 18.75, returned as 19.
        /// </summary>
        public int damageChargePerStack
        {
            get
            {
                return Mathf.RoundToInt(damageChargePerStack_ * damageChargePerStackBoost);
            }
            set
            {
                damageChargePerStack_ = value;
            }
        }
        /// <summary>
        /// Clears the stack count only; the per-stack value and its booster scaling are kept for
        /// the next charge.
        /// </summary>
        public void damageChargeStackClear()
        {
            damageChargeStack = 0;
        }


        /// <summary>
        /// Returns raw points scaled by overdrivePointGainBoost and rounded: 10 with a boost of 1.5
        /// gives 15; overdrivePointGainMultiplier is not part of this value.
        /// </summary>
        public int overdrivePointGainPerHit
        {
            get
            {
                return Mathf.RoundToInt(overdrivePointGainPerHit_ * overdrivePointGainBoost);
            }
            set
            {
                overdrivePointGainPerHit_ = value;
            }
        }
        /// <summary>
        /// Gives 1 + 0.2 times the tier's position in the enum, from 1.0 for Normal up to 2.4 for
        /// BlastBreaker, so Amazing, fifth after Normal, gives 2.0; call updateHitCountLevel first,
        /// since this reads the stored tier.
        /// </summary>
        public void updateOverdrivePointGainMultiplier()
        {
            if (hitCountLevel == hitCountLevels.Normal)
            {
                overdrivePointGainMultiplier = 1;
            }
            else if (hitCountLevel == hitCountLevels.Nice)
            {
                overdrivePointGainMultiplier = 1.2f;
            }
            else if (hitCountLevel == hitCountLevels.Great)
            {
                overdrivePointGainMultiplier = 1.4f;
            }
            else if (hitCountLevel == hitCountLevels.Excellent)
            {
                overdrivePointGainMultiplier = 1.6f;
            }
            else if (hitCountLevel == hitCountLevels.Awesome)
            {
                overdrivePointGainMultiplier = 1.8f;
            }
            else if (hitCountLevel == hitCountLevels.Amazing)
            {
                overdrivePointGainMultiplier = 2;
            }
            else if (hitCountLevel == hitCountLevels.Exceed)
            {
                overdrivePointGainMultiplier = 2.2f;
            }
            else
            {
                overdrivePointGainMultiplier = 2.4f;
            }
        }
        /// <summary>
        /// Does nothing on an empty gauge. A full gauge is emptied completely with
        /// overdriveApplyXceed set; otherwise one bar is taken: with max 3, points max 1000, gauge
        /// 2 and 700 points, the result is gauge 1 and 700 - 333 = 367 points.
        /// </summary>
        public void overdriveGaugeConsume()
        {
            if (overdriveGauge > 0)
            {
                // Using ">=" also treats a gauge that went past its maximum as full.
                if (overdriveGauge >= overdriveGaugeMax)
                {
                    overdriveGauge = 0;
                    overdrivePointCurrent = 0;
                    overdriveApplyXceed = true;
                }
                else
                {
                    overdriveGauge -= 1;
                    overdrivePointCurrent -= Mathf.FloorToInt((float)overdrivePointMax / overdriveGaugeMax);
                    // Points are floored at zero, so a bar taken while holding fewer points than a
                    // bar is worth leaves 0 rather than a negative total.
                    if (overdrivePointCurrent < 0)
                    {
                        overdrivePointCurrent = 0;
                    }
                    overdriveApplyXceed = false;
                }
            }
        }

        /// <summary>
        /// Seconds added to the base time stock by BattleProgress.resetTimeForNextGroup;
        /// characterBattleParameterInitialize sets 10 or 20 when the character has a boost.
        /// </summary>
        public float boosterExtraTime;
        /// <summary>
        /// Set to 1 by characterBattleParameterInitialize when a boost is active and left at 0
        /// otherwise.
        /// </summary>
        public int continueCredit;

        /// <summary>
        /// Booster item ids in the order they were applied; applyBooster keeps the entries unique.
        /// </summary>
        public List<int> boosterList = new List<int>();
        /// <summary>
        /// Adds only ids not already present, so duplicates inside newBooster or already in the
        /// list are skipped, then recomputes stats; the recompute also refills HP to the new
        /// maximum.
        /// </summary>
        public void applyBooster(int[] newBooster)
        {
            for (int i = 0; i < newBooster.Length; i++)
            {
                if (!boosterList.Contains(newBooster[i]))
                {
                    boosterList.Add(newBooster[i]);
                }
            }
            updateBattleStatusFromBooster();
        }
        /// <summary>
        /// Linear search of boosterList; the list is short, holding one entry per distinct booster
        /// applied.
        /// </summary>
        public bool ChkBooster(int boosterId)
        {
            return boosterList.Contains(boosterId);
        }
        /// <summary>
        /// Recomputes stats for the current character with the whole booster list. HP and HPMax are
        /// written to this object, while Attack, Defence and CriticalRate go to the static
        /// DataManager.characterBattleParameter; both are the same object when this runs on that
        /// instance.
        /// </summary>
        public void updateBattleStatusFromBooster()
        {
            DataStateCharacter characterData = DataManager.dataAccount.getCurrentCharacter();
            DataBaseCharacter characterBase = DataBase.AccessData<DataBaseCharacter>((int)characterData.classType);
            // equipmentSet holds six uids that are resolved against the account's equipment, so
            // the array needs at least six entries.
            DataStateItemEquipment[] equipmentList = new DataStateItemEquipment[] {
                    DataManager.dataAccount.getItemEquipment(characterData.equipmentSet[0]),
                    DataManager.dataAccount.getItemEquipment(characterData.equipmentSet[1]),
                    DataManager.dataAccount.getItemEquipment(characterData.equipmentSet[2]),
                    DataManager.dataAccount.getItemEquipment(characterData.equipmentSet[3]),
                    DataManager.dataAccount.getItemEquipment(characterData.equipmentSet[4]),
                    DataManager.dataAccount.getItemEquipment(characterData.equipmentSet[5]) };
            // Setting HP from the same result refills HP to the recomputed maximum, so a
            // mid-battle booster also restores full health.
            HP = HPMax = ProcessManager.characterGetParameter_HPMax(true, characterBase, characterData, equipmentList, boosterList.ToArray());

            DataManager.characterBattleParameter.Attack = ProcessManager.characterGetParameter_Attack(true, characterBase, characterData, equipmentList, boosterList.ToArray());
            DataManager.characterBattleParameter.Defence = ProcessManager.characterGetParameter_Defend(true, characterBase, characterData, equipmentList, boosterList.ToArray());
            DataManager.characterBattleParameter.CriticalRate = ProcessManager.characterGetParameter_CriticalRate(true, characterBase, characterData, equipmentList, boosterList.ToArray());

            // Both boosts start at 1 and each Percentage effect adds value / 100: boosters with 20
            // and 30 percent give 1.5. Effects of other kinds or value types are ignored here, and
            // ids missing from DataBase are skipped.
            float overdrivePointBoost = 1;
            float damageBoost = 1;
            for (int i = 0; i < boosterList.Count; i++)
            {
                DataBaseItemUsable temp = DataBase.AccessData<DataBaseItemUsable>(boosterList[i]);
                if (temp != null)
                {
                    for (int k = 0; k < temp.effects.Count; k++)
                    {
                        if (temp.effects[k].boosterDefine == DataBaseItemUsable.Effect.Boosts.OverdriveGauge)
                        {
                            if (temp.effects[k].valueDefine == DataBaseItemUsable.Effect.Values.Percentage)
                            {
                                overdrivePointBoost += temp.effects[k].value * 0.01f;
                            }
                        }
                        if (temp.effects[k].boosterDefine == DataBaseItemUsable.Effect.Boosts.ChargeDamage)
                        {
                            if (temp.effects[k].valueDefine == DataBaseItemUsable.Effect.Values.Percentage)
                            {
                                damageBoost += temp.effects[k].value * 0.01f;
                            }
                        }
                    }
                }
            }
            // The boosts are applied later by the damageChargePerStack and
            // overdrivePointGainPerHit getters; raw values stay untouched, so recomputing never
            // compounds an earlier boost.
            damageChargePerStackBoost = damageBoost;
            overdrivePointGainBoost = overdrivePointBoost;
        }
    }
    /// <summary>
    /// Replaced wholesale by characterBattleParameterInitialize at the start of each battle, so a
    /// reference taken before that points at the previous battle's values.
    /// </summary>
    public static CharacterBattleParameter characterBattleParameter = new CharacterBattleParameter();

    /// <summary>
    /// Builds the player's battle stats from scratch for the current character. With boostState 1,
    /// a boostIndex below 2 gives booster 1 and 10 extra seconds, anything higher gives booster 2
    /// and 20 seconds; both grant one continue credit and reset the group time stock.
    /// </summary>
    public static void characterBattleParameterInitialize()
    {
        DataStateCharacter characterData = dataAccount.getCurrentCharacter();
        DataBaseCharacter characterBase = DataBase.AccessData<DataBaseCharacter>((int)characterData.classType);
        DataStateItemEquipment[] equipmentList = new DataStateItemEquipment[] {
                dataAccount.getItemEquipment(characterData.equipmentSet[0]),
                dataAccount.getItemEquipment(characterData.equipmentSet[1]),
                dataAccount.getItemEquipment(characterData.equipmentSet[2]),
                dataAccount.getItemEquipment(characterData.equipmentSet[3]),
                dataAccount.getItemEquipment(characterData.equipmentSet[4]),
                dataAccount.getItemEquipment(characterData.equipmentSet[5]) };
        // The fresh instance is created before the boost block, so boosterList starts empty and
        // resetTimeForNextGroup reads the extra time just assigned.
        characterBattleParameter = new CharacterBattleParameter();
        if (characterData.boostState == 1)
        {
            if (characterData.boostIndex < 2)
            {
                characterBattleParameter.boosterExtraTime = 10;
                characterBattleParameter.boosterList.Add(1);
            }
            else
            {
                characterBattleParameter.boosterExtraTime = 20;
                characterBattleParameter.boosterList.Add(2);
            }
            characterBattleParameter.continueCredit = 1;
            // Reads boosterExtraTime set above, making the stock 60 + 10 = 70 or 60 + 20 = 80
            // seconds; this method does not cap the value at timeStockCap.
            battleProgress.resetTimeForNextGroup();
        }
        // Computed after the booster is added, so HP and the stats below already include the
        // boost.
        characterBattleParameter.HP = characterBattleParameter.HPMax = ProcessManager.characterGetParameter_HPMax(true, characterBase, characterData, equipmentList, characterBattleParameter.boosterList.ToArray());
        characterBattleParameter.HPRegenerationRate = characterBase.statusBaseHPRegeneration * 0.01f;
        characterBattleParameter.Attack = ProcessManager.characterGetParameter_Attack(true, characterBase, characterData, equipmentList, characterBattleParameter.boosterList.ToArray());
        characterBattleParameter.Defence = ProcessManager.characterGetParameter_Defend(true, characterBase, characterData, equipmentList, characterBattleParameter.boosterList.ToArray());
        characterBattleParameter.CriticalRate = ProcessManager.characterGetParameter_CriticalRate(true, characterBase, characterData, equipmentList, characterBattleParameter.boosterList.ToArray());
        characterBattleParameter.FinalDamage = ProcessManager.characterGetParameter_AdditionalDamage(true, characterData);
        characterBattleParameter.IgnoreDefencePercentage = ProcessManager.characterGetParameter_IgnoreDefencePercentage(true, characterData);
        // Cooldown is looked up only for filled slots; an empty slot keeps SkillID -1 and a
        // cooldown of 0.
        for (int i = 0; i < 2; i++)
        {
            characterBattleParameter.SkillID[i] = characterData.skillActiveSet[i];
            if (characterBattleParameter.SkillID[i] > -1)
            {
                characterBattleParameter.SkillCooldown[i] = ProcessManager.characterGetParameter_Cooldown(true, DataBase.AccessData<DataBaseSkill>(characterBattleParameter.SkillID[i]), characterData);
            }
        }
        characterBattleParameter.ItemID = characterData.itemSet;
        if (characterBattleParameter.ItemID > -1)
        {
            // The item id has to resolve in DataBase, since the cooldown is read from the returned
            // entry directly.
            characterBattleParameter.ItemCooldown = DataBase.AccessData<DataBaseItemUsable>(characterBattleParameter.ItemID).cooldown;
            // Stock comes from the account's current quantity of that item, not from any
            // per-battle allowance.
            characterBattleParameter.ItemStock = dataAccount.GetItemUsable_Quantity(characterBattleParameter.ItemID);
        }
        else
        {
            // No equipped item means zero stock, which keeps item-use checks elsewhere from seeing
            // a leftover count.
            characterBattleParameter.ItemStock = 0;
        }
        // Updates icons only when the play UI exists; the skill ids are reassigned with the same
        // values before each icon is chosen.
        if (UIPlay.main != null)
        {
            for (int i = 0; i < 2; i++)
            {
                characterBattleParameter.SkillID[i] = characterData.skillActiveSet[i];
                if (characterBattleParameter.SkillID[i] > -1)
                {
                    // The icon index is the skill id divided by 10000 with integer division, so
                    // skill 120305 uses icon 12.
                    UIPlay.main.skillIcon[i].sprite = ClientManager.getSkillIcon(characterBattleParameter.SkillID[i] / 10000);
                    UIPlay.main.skillIcon[i].gameObject.SetActive(true);
                }
                else
                {
                    UIPlay.main.skillIcon[i].gameObject.SetActive(false);
                }
            }
            if (characterBattleParameter.ItemID > -1)
            {
                UIPlay.main.itemIcon.sprite = ClientManager.getItemIcon(characterBattleParameter.ItemID);
                UIPlay.main.itemIcon.gameObject.SetActive(true);
                // itemQuantityUpdate is called in both branches so the quantity label reflects the
                // new stock or the empty slot.
                UIPlay.main.itemQuantityUpdate();
            }
            else
            {
                UIPlay.main.itemIcon.gameObject.SetActive(false);
                UIPlay.main.itemQuantityUpdate();
            }
            UIPlay.main.boosterInfoUpdate();
        }
    }
    #endregion

    #region mercenaryControl
    /// <summary>
    /// Candidate pools filled by unitInitializeData; they hold the same character objects as
    /// unitData, and a top player's character appears both here and in one of the other three
    /// pools.
    /// </summary>
    public static List<DataStateCharacter> unitID_TopPlayer = new List<DataStateCharacter>();
    public static List<DataStateCharacter> unitID_Friend = new List<DataStateCharacter>();
    public static List<DataStateCharacter> unitID_StrangerAvatar = new List<DataStateCharacter>();
    public static List<DataStateCharacter> unitID_StrangerNonAvatar = new List<DataStateCharacter>();

    /// <summary>
    /// unitData holds other players' accounts; unitData_Friend and unitData_Guild are subsets of it
    /// rebuilt by unitInitializeData.
    /// </summary>
    public static List<DataStateUnit> unitData = new List<DataStateUnit>();
    public static List<DataStateUnit> unitData_Friend = new List<DataStateUnit>();
    public static List<DataStateUnit> unitData_Guild = new List<DataStateUnit>();
    public static bool unitDataSent = false;
    /// <summary>
    /// Blocks unitInitializeData after its first run; set it back to false to make the next call
    /// rebuild the pools.
    /// </summary>
    public static bool unitInitialized = false;

    /// <summary>
    /// Written by mercenaryBattleParameterInitialize: true when a mercenary is chosen, false when
    /// mercenary is null.
    /// </summary>
    public static bool mercenaryEnabled = true;
    /// <summary>
    /// Smaller stat set than the player's, with no HP or defence; SkillCooldown starts at 1 and
    /// SkillID at -1 until mercenaryBattleParameterInitialize fills them.
    /// </summary>
    public class MercenaryBattleParameter
    {
        public int Attack;
        public float CriticalRate;
        public int FinalDamage;
        public float IgnoreDefencePercentage;
        public int SkillID = -1;
        public float SkillCooldown = 1;
        public float SkillCooldownEnd;
    }
    public static MercenaryBattleParameter mercenaryBattleParameter = new MercenaryBattleParameter();

    /// <summary>
    /// The hired character for the next battle; null makes mercenaryBattleParameterInitialize turn
    /// the mercenary off.
    /// </summary>
    public static DataStateCharacter mercenary;

    /// <summary>
    /// Output of createMercenaryList, replaced each time that method runs.
    /// </summary>
    public static DataStateCharacter[] mercenaryList = new DataStateCharacter[] { };

    /// <summary>
    /// Per-account, per-slot timestamps that checkMercenaryState consults to decide whether a
    /// character may be offered.
    /// </summary>
    public static Mercenary.Log mercenaryLog = new Mercenary.Log();

    //==============================================================
    //              Initialize Unit Data
    //==============================================================
    public static void unitInitializeData() {
        // Runs once per reset of unitInitialized. For each unit it decides friend status from
        // dataAccount.dataFriend, guild membership from dataGuild and top-player status from
        // rankSoloData, so those must be loaded before the first call.
        if(unitInitialized == false) {
            unitID_TopPlayer = new List<DataStateCharacter>();
            unitID_Friend = new List<DataStateCharacter>();
            unitID_StrangerAvatar = new List<DataStateCharacter>();
            unitID_StrangerNonAvatar = new List<DataStateCharacter>();

            unitData_Friend = new List<DataStateUnit>();
            unitData_Guild = new List<DataStateUnit>();
            // Each unit is classified independently; a unit can be friend, guild member and top
            // player at once.
            for(int i = 0; i < unitData.Count; i++) {
                bool isFriend = false;
                for(int j = 0; j < dataAccount.dataFriend.Count; j++) {
                    // Friends are matched by comparing the friend ID with the unit's uniqueID, and
                    // the loop stops at the first match.
                    if(dataAccount.dataFriend[j].ID == unitData[i].uniqueID) {
                        isFriend = true;
                        unitData_Friend.Add(unitData[i]);
                        break;
                    }
                }
                // A guild ID of -1 means the account has no guild, so the member scan is skipped.
                if(dataAccount.dataGuild.ID != -1) { // Check guild members
                    for(int j = 0; j < dataAccount.dataGuild.guildMember.Count; j++) {
                        if(dataAccount.dataGuild.guildMember[j].ID == unitData[i].uniqueID) {
                            unitData_Guild.Add(unitData[i]);
                            break;
                        }
                    }
                }

                bool topPlayer = false;
                for(int j = 0; j < rankSoloData.data.Count; j++) {
                    if(rankSoloData.data[j].getAccountID() == unitData[i].uniqueID) {
                        topPlayer = true;
                        break;
                    }
                }

                // Characters not in the Active state are left out of every pool.
                for(int j = 0; j < unitData[i].dataCharacters.Count; j++) {
                    if(unitData[i].dataCharacters[j].State == DataStateCharacter.States.Active) {
                        DataStateCharacter cha;
                        // Friend status wins: a friend's character goes to the friend pool even
                        // when it has an avatar; other characters split by
                        // equipmentAvatarAvailable.
                        if(isFriend == true) {
                            cha = unitData[i].dataCharacters[j];
                            // markID and markIndex record the owning unit and slot;
                            // mercenaryBattleParameterInitialize finds the unit by markID and the
                            // mercenary log is keyed by both values.
                            cha.markID = unitData[i].uniqueID;
                            cha.markIndex = j;
                            unitID_Friend.Add(cha);
                        }
                        else if(unitData[i].dataCharacters[j].equipmentAvatarAvailable() == true) {
                            cha = unitData[i].dataCharacters[j];
                            cha.markID = unitData[i].uniqueID;
                            cha.markIndex = j;
                            unitID_StrangerAvatar.Add(cha);
                        }
                        else {
                            cha = unitData[i].dataCharacters[j];
                            cha.markID = unitData[i].uniqueID;
                            cha.markIndex = j;
                            unitID_StrangerNonAvatar.Add(cha);
                        }

                        // Checked separately rather than as another else branch, so a top player's
                        // character is also placed in the top-player pool.
                        if(topPlayer == true) {
                            cha = unitData[i].dataCharacters[j];
                            cha.markID = unitData[i].uniqueID;
                            cha.markIndex = j;
                            unitID_TopPlayer.Add(cha);
                        }
                    }
                }
            }
            // Friends are ordered by NickName so the friend list shows in a fixed alphabetical
            // order.
            var orderQueryFriend = from element in unitData_Friend orderby element.NickName select element;
            unitData_Friend = orderQueryFriend.ToList();

            if(dataAccount.dataGuild.ID != -1) {
                var orderQueryGuild = from element in unitData_Guild orderby element.NickName select element;
                unitData_Guild = orderQueryGuild.ToList();
                // After sorting, the guild leader is moved to the front; FindIndex gives -1 when
                // the leader is absent, and an index of 0 needs no move.
                int leaderIndex = unitData_Guild.FindIndex(u => u.uniqueID == dataAccount.dataGuild.guildLeader);
                if(leaderIndex >= 0 && leaderIndex != 0) {
                    DataStateUnit leader = unitData_Guild[leaderIndex];
                    unitData_Guild.RemoveAt(leaderIndex);
                    unitData_Guild.Insert(0, leader);
                }
            }
            Debug.Log("Initialize Unit Data Size " + unitData.Count);
            // Set last, so an exception during classification leaves the flag false and the next
            // call starts over.
            unitInitialized = true;
        }
    }
    //==============================================================
    //              Mercenary System
    //==============================================================
    public static void mercenaryBattleParameterInitialize()
    {
        // A fresh parameter object per call, so values from a previous mercenary never carry over.
        mercenaryBattleParameter = new MercenaryBattleParameter();
        if (mercenary != null)
        {
            mercenaryEnabled = true;
            DataBaseCharacter characterBase = DataBase.AccessData<DataBaseCharacter>((int)mercenary.classType);
            DataStateUnit unit;
            // Entries stay null if no unit in unitData has the mercenary's markID, and the nulls
            // are what ProcessManager then receives.
            DataStateItemEquipment[] equipmentList = new DataStateItemEquipment[6];
            for (int i = 0; i < unitData.Count; i++)
            {
                // Equipment uids are resolved against the owning unit rather than the player's
                // account, since the helper's items belong to that unit.
                if (mercenary.markID == unitData[i].uniqueID)
                {
                    unit = DataManager.unitData[i];
                    equipmentList[0] = unit.getItemEquipment(mercenary.equipmentSet[0]);
                    equipmentList[1] = unit.getItemEquipment(mercenary.equipmentSet[1]);
                    equipmentList[2] = unit.getItemEquipment(mercenary.equipmentSet[2]);
                    equipmentList[3] = unit.getItemEquipment(mercenary.equipmentSet[3]);
                    equipmentList[4] = unit.getItemEquipment(mercenary.equipmentSet[4]);
                    equipmentList[5] = unit.getItemEquipment(mercenary.equipmentSet[5]);
                    break;
                }
            }
            // The false flag and the absent booster array separate helper calculations from the
            // player's, whose calls pass true and the booster list.
            DataManager.mercenaryBattleParameter.Attack = ProcessManager.characterGetParameter_Attack(false, characterBase, mercenary, equipmentList);
            DataManager.mercenaryBattleParameter.CriticalRate = ProcessManager.characterGetParameter_CriticalRate(false, characterBase, mercenary, equipmentList);
            DataManager.mercenaryBattleParameter.FinalDamage = ProcessManager.characterGetParameter_AdditionalDamage(false, mercenary);
            DataManager.mercenaryBattleParameter.IgnoreDefencePercentage = ProcessManager.characterGetParameter_IgnoreDefencePercentage(false, mercenary);
            DataManager.mercenaryBattleParameter.SkillID = mercenary.mercSkillActiveSet;
            if (DataManager.mercenaryBattleParameter.SkillID > -1)
            {
                // A helper's skill cooldown is 1.5 times the computed value: 10 seconds becomes
                // 15.
                DataManager.mercenaryBattleParameter.SkillCooldown = ProcessManager.characterGetParameter_Cooldown(false, DataBase.AccessData<DataBaseSkill>(DataManager.mercenaryBattleParameter.SkillID), mercenary) * 1.5f;
            }
        }
        else
        {
            // With no mercenary the parameters keep their defaults and only the flag marks the
            // helper as off.
            mercenaryEnabled = false;
        }
    }
    /// <summary>
    /// Draws up to ten helpers from three shuffled pools: friends up to 5, avatar strangers up to 3
    /// plus the unused friend slots, and non-avatar strangers for what is left of ten. With 2
    /// friends, 6 avatar strangers and 2 non-avatar strangers fill the list; small pools give fewer
    /// than ten.
    /// </summary>
    public static void createMercenaryList()
    {
        List<DataStateCharacter> mercenaryList = new List<DataStateCharacter>();

        // The date is packed into one int as Year*10000 + Month*100 + Day, followed by hour,
        // minute and second of the local clock.
        DateTime timeNow = DateTime.Now;
        int[] timeStamp = new int[] {
            timeNow.Year*10000 + timeNow.Month*100 + timeNow.Day ,
            timeNow.Hour,
            timeNow.Minute,
            timeNow.Second
        };
        // Account ids already taken, so at most one character per account enters the list across
        // all three pools.
        List<long> repeatDetect = new List<long>();
        int totalSlot = 10;

        // The loop uses shuffledList[i] as an index into the pool, so the shuffle must give one
        // valid index below the pool size for each position.
        int[] shuffledList = MathX.ShuffleIndex(unitID_Friend.Count);
        int searchIndex;
        int maxSlot = 5;
        int registeredSlot = 0;
        for (int i = 0; i < unitID_Friend.Count; i++)
        {
            searchIndex = shuffledList[i];
            // A candidate must come from a new account and pass checkMercenaryState, which rejects
            // Empty characters and applies the log's timestamp check.
            if (!repeatDetect.Contains(unitID_Friend[searchIndex].markID) && checkMercenaryState(unitID_Friend[searchIndex].markID, unitID_Friend[searchIndex].markIndex, unitID_Friend[searchIndex], timeStamp))
            {
                repeatDetect.Add(unitID_Friend[searchIndex].markID);
                mercenaryList.Add(unitID_Friend[searchIndex]);
                registeredSlot++;
            }
            // Checked after each candidate, whether accepted or not, so the loop stops as soon as
            // the quota is met.
            if (registeredSlot >= maxSlot)
            {
                break;
            }
        }
        totalSlot -= registeredSlot;

        shuffledList = MathX.ShuffleIndex(unitID_StrangerAvatar.Count);
        // Unused friend slots move to the avatar pool: 5 - registeredSlot + 3, so 0 friends allow
        // 8 avatar strangers and 5 friends allow 3.
        maxSlot = ((5 - registeredSlot) + 3);
        registeredSlot = 0;
        for (int i = 0; i < unitID_StrangerAvatar.Count; i++)
        {
            searchIndex = shuffledList[i];
            if (!repeatDetect.Contains(unitID_StrangerAvatar[searchIndex].markID) && checkMercenaryState(unitID_StrangerAvatar[searchIndex].markID, unitID_StrangerAvatar[searchIndex].markIndex, unitID_StrangerAvatar[searchIndex], timeStamp))
            {
                repeatDetect.Add(unitID_StrangerAvatar[searchIndex].markID);
                mercenaryList.Add(unitID_StrangerAvatar[searchIndex]);
                registeredSlot++;
            }
            if (registeredSlot >= maxSlot)
            {
                break;
            }
        }
        totalSlot -= registeredSlot;

        shuffledList = MathX.ShuffleIndex(unitID_StrangerNonAvatar.Count);
        // Friends and avatar strangers together take at most 8 slots, so at least 2 of the ten
        // remain for this pool.
        maxSlot = totalSlot;
        registeredSlot = 0;
        for (int i = 0; i < unitID_StrangerNonAvatar.Count; i++)
        {
            searchIndex = shuffledList[i];
            if (!repeatDetect.Contains(unitID_StrangerNonAvatar[searchIndex].markID) && checkMercenaryState(unitID_StrangerNonAvatar[searchIndex].markID, unitID_StrangerNonAvatar[searchIndex].markIndex, unitID_StrangerNonAvatar[searchIndex], timeStamp))
            {
                repeatDetect.Add(unitID_StrangerNonAvatar[searchIndex].markID);
                mercenaryList.Add(unitID_StrangerNonAvatar[searchIndex]);
                registeredSlot++;
            }
            if (registeredSlot >= maxSlot)
            {
                break;
            }
        }
        // The local list shadows the static field of the same name, so the DataManager prefix is
        // needed to publish the result.
        DataManager.mercenaryList = mercenaryList.ToArray();
    }
    /// <summary>
    /// Empty characters are rejected outright; other characters are passed to the log's timestamp
    /// check with the caller's time stamp.
    /// </summary>
    static bool checkMercenaryState(long accountID, int chaSlotIndex, DataStateCharacter cha, int[] timeNow)
    {
        if (cha.State == DataStateCharacter.States.Empty)
        {
            return false;
        }
        else
        {
            return mercenaryLog.checkTimeStamp(accountID, chaSlotIndex, timeNow);
        }
    }
    static void setMercenaryState(long accountID, int chaSlotIndex, int[] timeStamp)
    {
        mercenaryLog.setTimeStamp(accountID, chaSlotIndex, timeStamp);
    }

    //==============================================================
    //              Guest System
    //==============================================================
    public static DataStateCharacter[] guestList = new DataStateCharacter[] { };
    /// <summary>
    /// Builds 15 entries: positions 0-4 hold up to five top players padded with null, and positions
    /// 5-14 hold a shuffled mix of friends, avatar strangers and non-avatar strangers padded with
    /// null. Unlike the mercenary list, no timestamp check is applied.
    /// </summary>
    public static void createGuestList()
    {
        List<DataStateCharacter> guestList = new List<DataStateCharacter>();

        List<long> repeatDetect = new List<long>();

        int[] shuffledList = MathX.ShuffleIndex(unitID_TopPlayer.Count);
        int searchIndex;
        int maxSlot = 5;
        int registeredSlot = 0;
        for (int i = 0; i < unitID_TopPlayer.Count; i++)
        {
            searchIndex = shuffledList[i];
            // Only account uniqueness is checked; the top-player ids go into repeatDetect, so the
            // same accounts are skipped in the pools below.
            if (!repeatDetect.Contains(unitID_TopPlayer[searchIndex].markID))
            {
                repeatDetect.Add(unitID_TopPlayer[searchIndex].markID);
                guestList.Add(unitID_TopPlayer[searchIndex]);
                registeredSlot++;
            }
            if (registeredSlot >= maxSlot)
            {
                break;
            }
        }
        // Padding keeps the top-player block exactly five long; null entries mark empty seats.
        if (registeredSlot < 5)
        {
            for (int i = 0; i < 5-registeredSlot; i++)
            {
                guestList.Add(null);
            }
        }

        // A separate list lets the later shuffle mix friends and strangers while the top-player
        // block stays first.
        List<DataStateCharacter> guestListRandomSet = new List<DataStateCharacter>();
        int totalSlot = 10;

        shuffledList = MathX.ShuffleIndex(unitID_Friend.Count);
        // Friends and avatar strangers each get up to 5 here, unlike the mercenary list where
        // unused friend slots pass to the avatar pool.
        maxSlot = 5;
        registeredSlot = 0;
        for (int i = 0; i < unitID_Friend.Count; i++)
        {
            searchIndex = shuffledList[i];
            if (!repeatDetect.Contains(unitID_Friend[searchIndex].markID))
            {
                repeatDetect.Add(unitID_Friend[searchIndex].markID);
                guestListRandomSet.Add(unitID_Friend[searchIndex]);
                registeredSlot++;
            }
            if (registeredSlot >= maxSlot)
            {
                break;
            }
        }
        totalSlot -= registeredSlot;

        shuffledList = MathX.ShuffleIndex(unitID_StrangerAvatar.Count);
        maxSlot = 5;
        registeredSlot = 0;
        for (int i = 0; i < unitID_StrangerAvatar.Count; i++)
        {
            searchIndex = shuffledList[i];
            if (!repeatDetect.Contains(unitID_StrangerAvatar[searchIndex].markID))
            {
                repeatDetect.Add(unitID_StrangerAvatar[searchIndex].markID);
                guestListRandomSet.Add(unitID_StrangerAvatar[searchIndex]);
                registeredSlot++;
            }
            if (registeredSlot >= maxSlot)
            {
                break;
            }
        }
        totalSlot -= registeredSlot;

        // totalSlot is 0 only when friends and avatar strangers already filled all ten, in which
        // case the list holds exactly ten entries.
        if (totalSlot > 0)
        {
            shuffledList = MathX.ShuffleIndex(unitID_StrangerNonAvatar.Count);
            maxSlot = totalSlot;
            registeredSlot = 0;
            for (int i = 0; i < unitID_StrangerNonAvatar.Count; i++)
            {
                searchIndex = shuffledList[i];
                if (!repeatDetect.Contains(unitID_StrangerNonAvatar[searchIndex].markID))
                {
                    repeatDetect.Add(unitID_StrangerNonAvatar[searchIndex].markID);
                    guestListRandomSet.Add(unitID_StrangerNonAvatar[searchIndex]);
                    registeredSlot++;
                }
                if (registeredSlot >= maxSlot)
                {
                    break;
                }
            }
            // Pads to ten so the shuffle below, which reads ten positions, has an entry for each
            // of them.
            if (guestListRandomSet.Count < 10)
            {
                int listCompleteQuota = 10 - guestListRandomSet.Count;
                for (int i = 0; i < listCompleteQuota; i++)
                {
                    guestListRandomSet.Add(null);
                }
            }
        }

        List<DataStateCharacter> finalRandomSet = new List<DataStateCharacter>();
        // Shuffles the ten positions so nulls and pool order are spread randomly; 5 friends and 5
        // avatar strangers come out interleaved.
        shuffledList = MathX.ShuffleIndex(10);
        for (int i = 0; i < 10; i++)
        {
            searchIndex = shuffledList[i];
            finalRandomSet.Add(guestListRandomSet[searchIndex]);
        }
        guestList.AddRange(finalRandomSet);

        DataManager.guestList = guestList.ToArray();
    }
    #endregion

    #region monsterControl
    /// <summary>
    /// Live monster state keyed by the ids handed out by monsterGenerateID.
    /// </summary>
    public static Dictionary<int, DataStateMonster> monsterState = new Dictionary<int, DataStateMonster>();
    public static Dictionary<int, int> monsterDamageScore = new Dictionary<int, int>();
    /// <summary>
    /// Starts at 100 and is incremented before use, so the first id handed out is 101.
    /// </summary>
    static int monsterUniqueIDGenerator = 100;
    public static int monsterGenerateID()
    {
        monsterUniqueIDGenerator++;
        return monsterUniqueIDGenerator;
    }
    /// <summary>
    /// Called from battleParameterInitialize, so ids restart at 101 in each battle.
    /// </summary>
    public static void monsterGenerateIDReset()
    {
        monsterUniqueIDGenerator = 100;
    }
    #endregion

    #region BattleControl
    /// <summary>
    /// Battle definition read by battleParameterInitialize, assetGetStreamingBundleList_Monster and
    /// setNextGroup; it must hold the battle's groups before battleParameterInitialize runs.
    /// </summary>
    public static DataBaseBattle battleData = ScriptableObject.CreateInstance<DataBaseBattle>();

    /// <summary>
    /// Progress of one battle: phase, time stock, per-group results and spawn settings. Per-group
    /// arrays are indexed by groupDataCurrentIndex, which setNextGroup advances and clamps.
    /// </summary>
    public class BattleProgress
    {
        public enum Phases
        {
            None = -1,
            Initialize = 0,
            Begin = 1,
            Play = 2,
            End = 3,
            PostProcess = 4
        }
        public Phases phase;
        public bool battleEnd;
        public bool timeCountdownEnabled = true;
        /// <summary>
        /// One entry per cleared group, appended by setNextGroup or restored from a save; times are
        /// whole milliseconds, floored from seconds times 1000.
        /// </summary>
        public List<int> timeUsagePerGroup = new List<int>();
        public List<int> timeRemainingPerGroup = new List<int>();
        public List<int> scorePerGroup = new List<int>();
        public List<int> rewardPerGroup = new List<int>();

        /// <summary>
        /// timeUsage counts up and timeStock counts down; DeleteTimeStock moves time from one to
        /// the other.
        /// </summary>
        public float timeUsage;
        public float timeStock;
        public static readonly float timeStockBase = 60;
        public static readonly float timeStockCap = 120f;
        /// <summary>
        /// Adds time but caps the stock at 120 seconds: 110 plus 20 gives 120.
        /// </summary>
        public void AddTimeStock(float addTime)
        {
            timeStock += addTime;
            if (timeStock > timeStockCap)
            {
                timeStock = timeStockCap;
            }
        }
        /// <summary>
        /// Usage grows by the full amount even when the stock bottoms out: with 0.5 seconds left,
        /// deleting 1 leaves 0 in stock and adds 1 to usage.
        /// </summary>
        public void DeleteTimeStock(float deleteTime)
        {
            timeStock -= deleteTime;
            timeUsage += deleteTime;
            if (timeStock < 0)
            {
                timeStock = 0;
            }
        }


        /// <summary>
        /// Total milliseconds used over cleared groups; 0 before any group is cleared.
        /// </summary>
        public int getTotalUsageTime()
        {
            int value = 0;
            for (int i = 0; i < timeUsagePerGroup.Count; i++)
            {
                value += timeUsagePerGroup[i];
            }
            return value;
        }
        public int getTotalRemainingTime()
        {
            int value = 0;
            for (int i = 0; i < timeRemainingPerGroup.Count; i++)
            {
                value += timeRemainingPerGroup[i];
            }
            return value;
        }
        /// <summary>
        /// getTotalScore and getTotalReward sum values computed once per group by ProcessManager;
        /// they are not recomputed here.
        /// </summary>
        public int getTotalScore()
        {
            int value = 0;
            for (int i = 0; i < scorePerGroup.Count; i++)
            {
                value += scorePerGroup[i];
            }
            return value;
        }
        public int getTotalReward()
        {
            int value = 0;
            for (int i = 0; i < rewardPerGroup.Count; i++)
            {
                value += rewardPerGroup[i];
            }
            return value;
        }

        /// <summary>
        /// clearGroupTotal counts every group cleared and keeps rising past groupLimit, while
        /// groupDataCurrentIndex is clamped to the last group.
        /// </summary>
        public int clearWaveTotal;
        public int clearGroupTotal;
        public int groupDataCurrentIndex;
        public int groupLimit;
        /// <summary>
        /// Resets the countdown to 60 seconds plus the player's booster extra time; it reads the
        /// static characterBattleParameter, so that must be set up first.
        /// </summary>
        public void resetTimeForNextGroup()
        {
            timeStock = timeStockBase + DataManager.characterBattleParameter.boosterExtraTime;
            timeUsage = 0;
        }

        /// <summary>
        /// Usage counters for skills, overdrive, Xceed and boosters, all starting at 0 with each
        /// new BattleProgress.
        /// </summary>
        public int useSkill;
        public int useOverdrive;
        public int useXceed;
        public int useBooster;

        public int spawnMonsterTotal;
        public float spawnMonsterLastTime;
        public bool spawnMonsterEnabled = true;
        /// <summary>
        /// Starts 30 seconds before time zero; startBattlePhase moves it to 60 seconds before the
        /// current time.
        /// </summary>
        public float waveClearAtTime = -30f;
        /// <summary>
        /// Per-group data copied from battleData by battleParameterInitialize;
        /// spawnMonsterRandomLevel holds a [min, max] pair per group.
        /// </summary>
        public DataBaseBattle.SpawnData[][] spawnMonsterData;
        public int[][] spawnMonsterRandomLevel;
        /// <summary>
        /// Int Random.Range excludes its upper bound, hence the + 1: a pair of [3, 5] gives 3, 4 or
        /// 5.
        /// </summary>
        public int getMonsterRandomLevel()
        {
            return UnityEngine.Random.Range(spawnMonsterRandomLevel[groupDataCurrentIndex][0], spawnMonsterRandomLevel[groupDataCurrentIndex][1] + 1);
        }

        /// <summary>
        /// Per group, a cycle of spawn amounts; spawnPatternCurrentIndex walks through it and
        /// moveNextPattern wraps it.
        /// </summary>
        public int[][] spawnPattern;
        public int spawnPatternCurrentIndex;
        public int spawnMonsterTotalInCurrentPattern;
        /// <summary>
        /// A zero or negative amount in the data is raised to 1.
        /// </summary>
        public int getSpawnPatternAmount()
        {
            int amount = spawnPattern[groupDataCurrentIndex][spawnPatternCurrentIndex];
            if (amount <= 0)
            {
                amount = 1;
            }
            return amount;
        }
        /// <summary>
        /// Wraps around: with a pattern of length 3 the index goes 0, 1, 2, 0.
        /// </summary>
        public void moveNextPattern()
        {
            spawnPatternCurrentIndex++;
            if (spawnPatternCurrentIndex >= spawnPattern[groupDataCurrentIndex].Length)
            {
                spawnPatternCurrentIndex = 0;
            }
        }

        /// <summary>
        /// Per-group intervals sized by battleParameterInitialize; the empty defaults stand until
        /// then.
        /// </summary>
        public float[] spawnUnitInterval = new float[] { };
        public float[] spawnWaveInterval = new float[] { };
        public int spawnTotalWaveInGroup;

        public readonly float spawnGroupInterval = 3f;
        public bool[] bossAlreadySpawn = new bool[] { };
        public int[][] spawnBossRandomLevel = new int[][] { };
        /// <summary>
        /// Returns level 1 while the array is still the empty default; after initialization the
        /// pair is inclusive like monster levels.
        /// </summary>
        public int getBossRandomLevel()
        {
            if (spawnBossRandomLevel.Length > 0)
            {
                return UnityEngine.Random.Range(spawnBossRandomLevel[groupDataCurrentIndex][0], spawnBossRandomLevel[groupDataCurrentIndex][1] + 1);
            }
            else
            {
                return 1;
            }
        }
        /// <summary>
        /// Stops the countdown and further spawning, and sets the pattern counter equal to the
        /// current pattern's amount.
        /// </summary>
        public void bossDefeated()
        {
            timeCountdownEnabled = false;
            spawnMonsterEnabled = false;
            spawnMonsterTotalInCurrentPattern = getSpawnPatternAmount();
        }

        /// <summary>
        /// Records the finished group in milliseconds before advancing: 42.3456 seconds used is
        /// stored as 42345, and 17.5 seconds left as 17500. The score uses the 1-based group number
        /// and the remaining milliseconds.
        /// </summary>
        public void setNextGroup()
        {
            spawnPatternCurrentIndex = 0;
            spawnTotalWaveInGroup = 0;

            timeUsagePerGroup.Add(Mathf.FloorToInt(timeUsage*1000));
            int tempTimeRemain = Mathf.FloorToInt(timeStock * 1000);
            timeRemainingPerGroup.Add(tempTimeRemain);
            int tempScore = ProcessManager.getWaveScore(clearGroupTotal + 1, tempTimeRemain);
            scorePerGroup.Add(tempScore);
            int tempReward = ProcessManager.getWaveReward(tempScore);
            rewardPerGroup.Add(tempReward);

            clearGroupTotal += 1;
            groupDataCurrentIndex += 1;
            // Past the last group the index stays on it and its boss flag is cleared, so with 4
            // groups the index goes from 3 to 4, is clamped back to 3, and the boss there can
            // spawn again.
            if (groupDataCurrentIndex >= groupLimit)
            {
                groupDataCurrentIndex = groupLimit - 1;
                if (battleData.groups[groupDataCurrentIndex].spawnBossEnabled)
                {
                    bossAlreadySpawn[groupDataCurrentIndex] = false;
                }
            }
        }

        /// <summary>
        /// Turns countdown and spawning back on after bossDefeated switched them off, and sets
        /// waveClearAtTime on the static battleProgress.
        /// </summary>
        public void startBattlePhase()
        {
            timeCountdownEnabled = true;
            spawnMonsterEnabled = true;
            DataManager.battleProgress.waveClearAtTime = Time.time - 60f;
        }
    }
    /// <summary>
    /// Replaced by battleParameterInitialize; code holding the previous instance does not see the
    /// new battle.
    /// </summary>
    public static BattleProgress battleProgress = new BattleProgress();

    /// <summary>
    /// Builds a new BattleProgress from battleData: per-group arrays are sized by the group count
    /// and filled from each group. When battleLoadSaveFlag is set, cleared groups are restored from
    /// the current character's save and score and reward are recomputed from the saved remaining
    /// times.
    /// </summary>
    public static void battleParameterInitialize()
    {
        battleProgress = new BattleProgress();
        battleProgress.phase = BattleProgress.Phases.Initialize;
        battleProgress.groupLimit = battleData.groups.Count;
        battleProgress.spawnMonsterData = new DataBaseBattle.SpawnData[battleData.groups.Count][];
        battleProgress.spawnMonsterRandomLevel = new int[battleData.groups.Count][];
        battleProgress.spawnPattern = new int[battleData.groups.Count][];
        battleProgress.spawnUnitInterval = new float[battleData.groups.Count];
        battleProgress.spawnWaveInterval = new float[battleData.groups.Count];
        battleProgress.bossAlreadySpawn = new bool[battleData.groups.Count];
        battleProgress.spawnBossRandomLevel = new int[battleData.groups.Count][];
        for (int i = 0; i < battleData.groups.Count; i++)
        {
            battleProgress.spawnMonsterData[i] = battleData.groups[i].GetSpawnMonsterData();
            battleProgress.spawnMonsterRandomLevel[i] = battleData.groups[i].spawnMonsterRandomLevel;
            battleProgress.spawnPattern[i] = battleData.groups[i].spawnPattern;
            battleProgress.spawnUnitInterval[i] = battleData.groups[i].spawnUnitInterval;
            // Adds the camera move time to the data's wave interval: 5 seconds with a 0.5-second
            // blend and a 1-second delay gives 5 + 1 + 1 = 7.
            battleProgress.spawnWaveInterval[i] = battleData.groups[i].spawnWaveInterval + CameraControl.stageDisplayModeMove_BlendTime * 2 + CameraControl.stageDisplayModeMove_Delay;
            battleProgress.bossAlreadySpawn[i] = false;
            battleProgress.spawnBossRandomLevel[i] = battleData.groups[i].spawnBossRandomLevel;
        }
        // The stock starts at the 60-second base without booster time;
        // characterBattleParameterInitialize adds that later through resetTimeForNextGroup.
        battleProgress.timeStock = BattleProgress.timeStockBase;
        if (battleLoadSaveFlag)
        {
            // The save's timeUse and timeRemain need at least save.wave entries, since the loop
            // reads that many from each.
            BattleSave save = dataAccount.getCurrentCharacter().saveBattle;
            battleProgress.clearGroupTotal = save.wave;
            Debug.LogError("save " + save.wave + " " + save.timeRemain.Count + " " + save.timeUse.Count);
            for (int i = 0; i < battleProgress.clearGroupTotal; i++)
            {
                battleProgress.timeUsagePerGroup.Add(save.timeUse[i]);
                battleProgress.timeRemainingPerGroup.Add(save.timeRemain[i]);
                // Score is computed again from saved remaining time rather than stored, so a
                // change to getWaveScore also changes restored scores.
                int tempScore = ProcessManager.getWaveScore(i + 1, save.timeRemain[i]);
                battleProgress.scorePerGroup.Add(tempScore);
                int tempReward = ProcessManager.getWaveReward(tempScore);
                battleProgress.rewardPerGroup.Add(tempReward);
            }
            int wave = save.wave;
            // A save past the last group resumes on the last one: wave 5 with 4 groups gives index
            // 3.
            battleProgress.groupDataCurrentIndex = wave >= battleProgress.groupLimit ? battleProgress.groupLimit - 1 : wave;
            Debug.LogError(battleProgress.groupDataCurrentIndex + " " + wave + " " + battleProgress.groupLimit);
            // Cleared after one use, so the next battle starts fresh unless the flag is set again.
            battleLoadSaveFlag = false;
        }
        monsterGenerateIDReset();
    }

    /// <summary>
    /// Rolls once in [0, 1] and picks the first entry, in list order, whose spawnRate is at least
    /// the roll, so the rates act as rising thresholds: with rates 0.5 and 1.0, a roll of 0.7 picks
    /// the second.
    /// </summary>
    public static int battleSpawnMonsterID()
    {
        float rolling = UnityEngine.Random.value;
        for (int i = 0; i < battleProgress.spawnMonsterData[battleProgress.groupDataCurrentIndex].Length; i++)
        {
            if (rolling <= battleProgress.spawnMonsterData[battleProgress.groupDataCurrentIndex][i].spawnRate)
            {
                return battleProgress.spawnMonsterData[battleProgress.groupDataCurrentIndex][i].monsterID;
            }
        }
        Debug.LogError("Can't Get Monster Spawn ID");
        // Reached when the roll exceeds every entry's spawnRate, for example when the last rate is
        // below 1.
        return -1;
    }
    #endregion

    #region SaveControl
    /// <summary>
    /// When set, the next battleParameterInitialize restores progress from the current character's
    /// saveBattle and then clears the flag.
    /// </summary>
    public static bool battleLoadSaveFlag = false;
    /// <summary>
    /// Marked Serializable so JsonUtility includes it; wave is the cleared group count and the
    /// lists hold per-group milliseconds.
    /// </summary>
    [Serializable]
    public class BattleSave
    {
        public int wave;
        public List<int> timeUse = new List<int>();
        public List<int> timeRemain = new List<int>();
    }
    /// <summary>
    /// Copies the lists, so groups cleared after this call do not change a save already taken;
    /// battleParameterInitialize reads the same three fields back.
    /// </summary>
    public static BattleSave battleGetSaveData()
    {
        return new BattleSave()
        {
            wave = battleProgress.clearGroupTotal,
            timeUse = new List<int>(battleProgress.timeUsagePerGroup),
            timeRemain = new List<int>(battleProgress.timeRemainingPerGroup)
        };
    }
    #endregion

    #region battleResult
    /// <summary>
    /// Serializable result data; quest holds the notices for quests completed in the battle.
    /// </summary>
    [Serializable]
    public class BattleResult
    {
        public int score;
        public int time;
        public int wave;
        public int exp;
        public int beru;
        public List<QuestCompleteNotice> quest = new List<QuestCompleteNotice>();
        public bool levelUp;
    }

    public static BattleResult battleResultData = new BattleResult();
    #endregion

    #region Quest
    public static int questUnlockCost = 1;
    #region questCompleteNotice
    [Serializable]
    public class QuestCompleteNotice
    {
        public int id;
    }
    public static List<QuestCompleteNotice> questCompleteNotices = new List<QuestCompleteNotice>();
    #endregion
    #endregion

    #region RankSolo
    /// <summary>
    /// rankSoloData.data is read by unitInitializeData, which marks a unit as a top player when
    /// getAccountID matches its uniqueID.
    /// </summary>
    [Serializable]
    public class RankSoloData
    {
        public int state;
        public long timeStart;
        public long timeEnd;
        public string dayStart = string.Empty;
        public string dayEnd = string.Empty;
        public List<DataStateRankSolo> data = new List<DataStateRankSolo>();
    }
    public static RankSoloData rankSoloData = new RankSoloData();
    #endregion

    #region RankGuild
    [Serializable]
    public class RankGuildData
    {
        public int state;
        public long timeStart;
        public long timeEnd;
        public string dayStart = string.Empty;
        public string dayEnd = string.Empty;
        public List<DataStateRankGuild> data = new List<DataStateRankGuild>();
    }
    public static RankGuildData rankGuildData = new RankGuildData();
    #endregion

    #region daily selection
    /// <summary>
    /// The default loginType of 1 matches what recentLogin returns when no file exists.
    /// </summary>
    public class RecentLoginData
    {
        public int loginType = 1;
    }
    #endregion

    /// <summary>
    /// Serializable wrapper that gives JsonUtility an object holding a list, since JsonUtility does
    /// not serialize a bare list at the top level.
    /// </summary>
    [Serializable]
    public class DataSet<T>
    {
        public List<T> data = new List<T>();
    }

    #region Encryption
    /// <summary>
    /// Chooses between encrypted and plain JSON in every file method below; some of them also skip
    /// encryption when ClientManager.main is null, so a file must be read the same way it was
    /// written.
    /// </summary>
    private static readonly bool localDataEncryption = true;
    #endregion

    /// <summary>
    /// Returns the stored login type, or 1 when the file does not exist; unlike the guest methods
    /// it uses ClientManager.main without a null check.
    /// </summary>
    public int recentLogin()
    {
        string savePath = Application.persistentDataPath + "/RecentLogin.bbm";
        if (File.Exists(savePath))
        {
            StreamReader streamReader = new StreamReader(savePath, System.Text.Encoding.UTF8);
            string saveData = streamReader.ReadToEnd();
            streamReader.Close();
            if (localDataEncryption)
            {
                saveData = Encryption.Decrypt(saveData, ClientManager.main.localkey);
            }
            RecentLoginData recent = JsonUtility.FromJson<RecentLoginData>(saveData);
            return recent.loginType;
        }
        else
        {
            return 1;
        }
    }
    /// <summary>
    /// Read-modify-write: an existing file is decrypted, parsed, given the new type and rewritten
    /// in full; a missing file is created from a new RecentLoginData.
    /// </summary>
    public void setRecentLogin(int type)
    {
        string savePath = Application.persistentDataPath + "/RecentLogin.bbm";
        if (File.Exists(savePath))
        {
            StreamReader streamReader = new StreamReader(savePath, System.Text.Encoding.UTF8);
            string saveData = streamReader.ReadToEnd();
            streamReader.Close();
            if (localDataEncryption)
            {
                saveData = Encryption.Decrypt(saveData, ClientManager.main.localkey);
            }
            RecentLoginData recent = JsonUtility.FromJson<RecentLoginData>(saveData);
            recent.loginType = type;
            // The false argument overwrites the file instead of appending, so the file holds
            // exactly one record.
            StreamWriter streamWriter = new StreamWriter(savePath, false, System.Text.Encoding.UTF8);
            if (localDataEncryption)
            {
                streamWriter.Write(Encryption.Encrypt(JsonUtility.ToJson(recent), ClientManager.main.localkey));
            }
            else
            {
                streamWriter.Write(JsonUtility.ToJson(recent));
            }
            streamWriter.Close();
        }
        else
        {
            RecentLoginData recent = new RecentLoginData();
            recent.loginType = type;
            StreamWriter streamWriter = new StreamWriter(savePath, false, System.Text.Encoding.UTF8);
            if (localDataEncryption)
            {
                streamWriter.Write(Encryption.Encrypt(JsonUtility.ToJson(recent), ClientManager.main.localkey));
            }
            else
            {
                streamWriter.Write(JsonUtility.ToJson(recent));
            }
            streamWriter.Close();
        }
    }

    /// <summary>
    /// Returns Unity's SystemInfo.deviceUniqueIdentifier for this device.
    /// </summary>
    public string getDeviceID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    #region GuestPlayDataControl
    /// <summary>
    /// Loads the guest account, adds stamina regenerated while the app was closed to each active
    /// character, and saves it back; with no file a new account is created and written.
    /// UIInitialize is notified in either case.
    /// </summary>
    public static void LoadGuestData()
    {
        string savePath = Application.persistentDataPath + "/GuestSave.bbm";

        if (File.Exists(savePath))
        {
            StreamReader streamReader = new StreamReader(savePath, System.Text.Encoding.UTF8);
            string saveData = streamReader.ReadToEnd();
            streamReader.Close();
            // Decryption is skipped when ClientManager.main is null, and the text is then parsed
            // as plain JSON.
            if (localDataEncryption && ClientManager.main != null)
            {
                saveData = Encryption.Decrypt(saveData, ClientManager.main.localkey);
            }
            dataAccount = JsonUtility.FromJson<DataStateAccount>(saveData);

            for (int i = 0; i < dataAccount.dataCharacters.Count; i++)
            {
                DataStateCharacter characterCurrent = dataAccount.dataCharacters[i];
                if (characterCurrent.State == DataStateCharacter.States.Active)
                {
                    // levelUp is false, so only time-based regeneration applies, not a refill.
                    UpdateCharacterStamina(characterCurrent, false);
                }
            }
            // Writes back at once so the updated stamina timestamps are kept even if the app
            // closes before any other save.
            SaveGuestData();
        }
        else
        {
            dataAccount = CreateGuestData(savePath);
        }

        if (UIInitialize.main != null)
        {
            UIInitialize.main.loginAuthenticationComplete();
        }
    }
    /// <summary>
    /// Overwrites the whole guest file from the current dataAccount.
    /// </summary>
    public static void SaveGuestData()
    {
        string savePath = Application.persistentDataPath + "/GuestSave.bbm";
        StreamWriter streamWriter = new StreamWriter(savePath, false, System.Text.Encoding.UTF8);
        string saveData = JsonUtility.ToJson(dataAccount);
        if (localDataEncryption && ClientManager.main != null)
        {
            saveData = Encryption.Encrypt(saveData, ClientManager.main.localkey);
        }
        streamWriter.Write(saveData);
        streamWriter.Close();
    }
    /// <summary>
    /// Returns the decrypted JSON text without touching dataAccount, or an empty string when no
    /// guest file exists.
    /// </summary>
    public static string GetGuestDataJSON()
    {
        string savePath = Application.persistentDataPath + "/GuestSave.bbm";

        if (File.Exists(savePath))
        {
            StreamReader streamReader = new StreamReader(savePath, System.Text.Encoding.UTF8);
            string saveData = streamReader.ReadToEnd();
            streamReader.Close();
            if (localDataEncryption && ClientManager.main != null)
            {
                saveData = Encryption.Decrypt(saveData, ClientManager.main.localkey);
            }
            return saveData;
        }
        return string.Empty;
    }
    /// <summary>
    /// In the editor, builds a test account with three active characters, two empty slots, items
    /// and equipment; elsewhere it takes ConfigAccount's default data. The account is written to
    /// savePath unless the path is empty, and with encryption on that write needs
    /// ClientManager.main.
    /// </summary>
    public static DataStateAccount CreateGuestData(string savePath)
    {
        DataStateAccount temp = new DataStateAccount();

        if (Application.isEditor)
        {
            temp.uniqueID = 100;
            temp.dataCharacters = new List<DataStateCharacter>();
            temp.beru = 10000000;
            temp.token = 100000;
            temp.inventorySlot = 200;
            temp.chaSlotTotal = 5;
            int[] randHairStyle = new int[] { 3, 17, 11, 0, 0 };
            for (int i = 0; i < 5; i++)
            {
                DataStateCharacter character = new DataStateCharacter();
                // Slots 0-2 are active and slots 3-4 empty.
                character.State = i > 2 ? DataStateCharacter.States.Empty : DataStateCharacter.States.Active;
                character.markID = temp.uniqueID;
                character.markIndex = i;
                character.Name = "BBM Tester" + (i + 1);
                // Active slots get class values 100, 200 and 300; empty slots get the Empty class
                // and skip the setup block below.
                character.classType = i > 2 ? DataBaseCharacter.types.Empty : (DataBaseCharacter.types)((i + 1) * 100);
                character.lv = 1;
                character.hairColor = randHairStyle[i];
                // Stamina starts at the level-1 cap, with the timestamp set to now so no
                // regeneration is counted yet.
                character.stv = DataBase.AccessData<DataBasePlayer>(0).GetStaminaMax(character.lv);
                character.stt = TimeX.GetUnixTimestamp();
                character.storyProgress = 101;
                if (character.classType != DataBaseCharacter.types.Empty)
                {
                    int itemEquipBase = (i + 1) * 100;
                    // Slot uids are (i + 1) * 100 plus 0-2, so slot 1 uses 200, 201 and 202,
                    // matching the equipment entries added further down.
                    character.equipmentSet = new int[] { itemEquipBase, itemEquipBase + 1, itemEquipBase + 2, -1, -1, -1 };
                    switch (character.classType)
                    {
                        case DataBaseCharacter.types.Swordsman:
                            // equipmentSetBase holds item ids, whereas equipmentSet holds uids;
                            // the first id here equals the id given to uid 100 below.
                            character.equipmentSetBase = new int[] { 300000, 350000, 420500, -1, -1, -1 };
                            break;
                        case DataBaseCharacter.types.Archer:
                            character.equipmentSetBase = new int[] { 301000, 351000, 420500, -1, -1, -1 };
                            break;
                        case DataBaseCharacter.types.Magician:
                            character.equipmentSetBase = new int[] { 302000, 352000, 420500, -1, -1, -1 };
                            break;
                    }
                    // All Skill
                    int[] tempActive = DataBaseCharacter.getSkillActiveList(character.classType);
                    int[] tempPassive = DataBaseCharacter.getSkillPassiveList(character.classType);
                    int[] tempPassiveMerc = DataBaseCharacter.getMercenarySkillPassiveList();
                    List<int> tempMergeList = new List<int>();
                    tempMergeList.AddRange(tempActive);
                    tempMergeList.AddRange(tempPassive);
                    tempMergeList.AddRange(tempPassiveMerc);
                    // Every skill of the class and every mercenary passive gets a random level
                    // from 1 to 10, since the int Random.Range upper bound of 11 is excluded.
                    for (int j = 0; j < tempMergeList.Count; j++)
                    {
                        DataStateSkill skill = new DataStateSkill();
                        skill.id = tempMergeList[j];
                        skill.lv = UnityEngine.Random.Range(1, 11);
                        character.dataSkill.Add(skill);
                    }
                    // All Skill =========
                    character.skillActiveSet[0] = tempActive[0];
                    character.skillActiveSet[1] = tempActive[1];
                    character.skillPassiveSet[0] = tempPassive[0];
                    character.skillPassiveSet[1] = tempPassive[1];
                    character.skillPassiveSet[2] = tempPassive[2];
                    character.mercSkillActiveSet = tempActive[0];
                    character.mercSkillPassiveSet = tempPassiveMerc[0];
                    // Item 6 is the first id in the item list below, so the equipped item is one
                    // the account holds.
                    character.itemSet = 6;
                    character.dataBattle = new DataStateBattle();
                }
                temp.dataCharacters.Add(character);
            }

            temp.dataItemUsable = new List<DataStateItemUsable>();
            DataStateItemUsable tempItem;
            // Each listed item is given a full stack, its stack size from DataBase.
            int[] idList = new int[] { 6, 8, 14, 16, 18, 20, 30, 31, 32, 33 };
            for (int i = 0; i < idList.Length; i++)
            {
                tempItem = new DataStateItemUsable();
                tempItem.id = idList[i];
                tempItem.quan = DataBase.AccessData<DataBaseItemUsable>(tempItem.id).stack;
                temp.dataItemUsable.Add(tempItem);
            }

            temp.dataItemEquipment = new List<DataStateItemEquipment>();
            // Nine entries with uids 100-102, 200-202 and 300-302, matching the three characters'
            // equipmentSet values.
            DataStateItemEquipment tempEquip = new DataStateItemEquipment();
            tempEquip.uid = 100;
            tempEquip.id = 300000;
            temp.dataItemEquipment.Add(tempEquip);
            tempEquip = new DataStateItemEquipment();
            tempEquip.uid = 101;
            tempEquip.id = 350000;
            temp.dataItemEquipment.Add(tempEquip);
            tempEquip = new DataStateItemEquipment();
            tempEquip.uid = 102;
            tempEquip.id = 420500;
            temp.dataItemEquipment.Add(tempEquip);
            tempEquip = new DataStateItemEquipment();
            tempEquip.uid = 200;
            tempEquip.id = 301000;
            temp.dataItemEquipment.Add(tempEquip);
            tempEquip = new DataStateItemEquipment();
            tempEquip.uid = 201;
            tempEquip.id = 351000;
            temp.dataItemEquipment.Add(tempEquip);
            tempEquip = new DataStateItemEquipment();
            tempEquip.uid = 202;
            tempEquip.id = 420500;
            temp.dataItemEquipment.Add(tempEquip);
            tempEquip = new DataStateItemEquipment();
            tempEquip.uid = 300;
            tempEquip.id = 302000;
            temp.dataItemEquipment.Add(tempEquip);
            tempEquip = new DataStateItemEquipment();
            tempEquip.uid = 301;
            tempEquip.id = 352000;
            temp.dataItemEquipment.Add(tempEquip);
            tempEquip = new DataStateItemEquipment();
            tempEquip.uid = 302;
            tempEquip.id = 420500;
            temp.dataItemEquipment.Add(tempEquip);

            for (int i = 0; i < 3; i++)
            {  // Wpn Hilt 16
                // For i = 2 and j = 5 this gives uid 1205 and item id 302005; the uid ranges of
                // these loops do not overlap each other or the entries above.
                for (int j = 0; j < 16; j++)
                {
                    tempEquip = new DataStateItemEquipment();
                    tempEquip.uid = 1000 + i * 100 + j;
                    tempEquip.id = 000000 + 300000 + i * 1000 + j;
                    temp.dataItemEquipment.Add(tempEquip);
                }
            }
            for (int i = 0; i < 3; i++)
            {  // Wpn Blade 14
                for (int j = 0; j < 14; j++)
                {
                    tempEquip = new DataStateItemEquipment();
                    tempEquip.uid = 2000 + i * 100 + j;
                    tempEquip.id = 000000 + 350000 + i * 1000 + j;
                    temp.dataItemEquipment.Add(tempEquip);
                }
            }
            for (int i = 0; i < 3; i++)
            {  // Wpn Blade 2
                // The extra 100 in the id separates these from the loop above: i = 1, j = 1 gives
                // uid 2601 and id 351101.
                for (int j = 0; j < 2; j++)
                {
                    tempEquip = new DataStateItemEquipment();
                    tempEquip.uid = 2500 + i * 100 + j;
                    tempEquip.id = 000000 + 350000 + i * 1000 + 100 + j;
                    temp.dataItemEquipment.Add(tempEquip);
                }
            }
            // Adds uids 3000-3026 with ids 420500-420526.
            for (int i = 0; i < 27; i++)
            {  // Mag Gem 27
                tempEquip = new DataStateItemEquipment();
                tempEquip.uid = 3000 + i;
                tempEquip.id = 000000 + 420500 + i;
                temp.dataItemEquipment.Add(tempEquip);
            }
            // This and the next two loops add five entries each, with uids in the 4000, 5000 and
            // 6000 ranges.
            for (int i = 0; i < 5; i++)
            {
                tempEquip = new DataStateItemEquipment();
                tempEquip.uid = 4000 + i;
                tempEquip.id = 000000 + 380000 + i;
                temp.dataItemEquipment.Add(tempEquip);
            }
            for (int i = 0; i < 5; i++)
            {
                tempEquip = new DataStateItemEquipment();
                tempEquip.uid = 5000 + i;
                tempEquip.id = 000000 + 381000 + i;
                temp.dataItemEquipment.Add(tempEquip);
            }
            for (int i = 0; i < 5; i++)
            {
                tempEquip = new DataStateItemEquipment();
                tempEquip.uid = 6000 + i;
                tempEquip.id = 000000 + 382000 + i;
                temp.dataItemEquipment.Add(tempEquip);
            }

            // Empty lists rather than null so the account serializes and loads with these
            // collections present.
            temp.dataMails = new List<DataStateMail>();

            temp.dataFriend = new List<DataStateFriend>();
            temp.dataGuild = new DataStateGuild();
        }
        else
        {
            temp = ConfigAccount.GetData().defaultData;
        }

        // An empty path skips writing, giving an account that exists only in memory.
        if (savePath != string.Empty)
        {
            StreamWriter streamWriter = new StreamWriter(savePath, false, System.Text.Encoding.UTF8);
            if (localDataEncryption)
            {
                streamWriter.Write(Encryption.Encrypt(JsonUtility.ToJson(temp), ClientManager.main.localkey));
            }
            else
            {
                streamWriter.Write(JsonUtility.ToJson(temp));
            }
            streamWriter.Close();
        }
        return temp;
    }
    /// <summary>
    /// Checks only that the file exists, not that it decrypts or parses.
    /// </summary>
    public static bool CheckGuestDataAvailable()
    {
        string savePath = Application.persistentDataPath + "/GuestSave.bbm";
        return File.Exists(savePath);
    }
    /// <summary>
    /// Does nothing when no guest file exists.
    /// </summary>
    public static void DeleteGuestData()
    {
        string savePath = Application.persistentDataPath + "/GuestSave.bbm";
        if (File.Exists(savePath))
        {
            File.Delete(savePath);
            Debug.Log("Delete Guest Data!");
        }
    }
    #endregion

    #region Config
    /// <summary>
    /// Loads the user config or, when the file is absent, creates and writes a default one.
    /// </summary>
    public static void configLoad()
    {
        string savePath = Application.persistentDataPath + "/Config.bbm";
        if (File.Exists(savePath))
        {
            StreamReader streamReader = new StreamReader(savePath, System.Text.Encoding.UTF8);
            string saveData = streamReader.ReadToEnd();
            streamReader.Close();
            if (localDataEncryption && ClientManager.main != null)
            {
                saveData = Encryption.Decrypt(saveData, ClientManager.main.localkey);
            }
            Config.userConfig = JsonUtility.FromJson<Config.UserConfig>(saveData);
        }
        else
        {
            Config.userConfig = configCreate(savePath);
        }
    }
    /// <summary>
    /// Writes a default UserConfig and returns it; with encryption on this uses ClientManager.main
    /// without a null check.
    /// </summary>
    public static Config.UserConfig configCreate(string savePath)
    {
        Config.UserConfig temp = new Config.UserConfig();

        StreamWriter streamWriter = new StreamWriter(savePath, false, System.Text.Encoding.UTF8);
        if (localDataEncryption)
        {
            streamWriter.Write(Encryption.Encrypt(JsonUtility.ToJson(temp), ClientManager.main.localkey));
        }
        else
        {
            streamWriter.Write(JsonUtility.ToJson(temp));
        }
        streamWriter.Close();
        return temp;
    }
    /// <summary>
    /// Overwrites the config file with the current Config.userConfig.
    /// </summary>
    public static void configSave()
    {
        string savePath = Application.persistentDataPath + "/Config.bbm";
        StreamWriter streamWriter = new StreamWriter(savePath, false, System.Text.Encoding.UTF8);
        string saveData = JsonUtility.ToJson(Config.userConfig);
        if (localDataEncryption && ClientManager.main != null)
        {
            saveData = Encryption.Encrypt(saveData, ClientManager.main.localkey);
        }
        streamWriter.Write(saveData);
        streamWriter.Close();
    }
    #endregion

    #region AssetManagement
    /// <summary>
    /// Assets mode turns off bundle preloading and makes assetLoad return an empty result; the two
    /// bundle modes differ only in the base URL used for downloads.
    /// </summary>
    public enum AssetResourceTypes
    {
        OfflineBundle,
        OnlineBundle,
        Assets
    }
    public static AssetResourceTypes assetResourceType = AssetResourceTypes.Assets;
    /// <summary>
    /// Fixed base URL used for downloads in OfflineBundle mode.
    /// </summary>
    readonly static string assetBundleLoad_OfflinePath = @"file:///D:/BlastBreakerMobile_Bundles/";
    /// <summary>
    /// Index into the platform's mirror list in the system config; it must be below that list's
    /// length.
    /// </summary>
    public static int assetBundleLoad_MirrorIndex = 0;

    /// <summary>
    /// Platforms other than Android and iOS get an empty string, so a download URL is then the bare
    /// bundle name.
    /// </summary>
    public string getAssetBundleLoad_OnlinePath()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return Config.systemConfig.bundleAndroid[assetBundleLoad_MirrorIndex];
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return Config.systemConfig.bundleiOS[assetBundleLoad_MirrorIndex];
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Bundle name to loaded bundle; a null value marks a failed load. A key present at all means
    /// the attempt has finished, which is what assetBundlePreloading waits for.
    /// </summary>
    public static Dictionary<string, AssetBundle> assetBundleLoaded = new Dictionary<string, AssetBundle>();
    /// <summary>
    /// Downloads in flight by name; used to avoid starting a second download of the same bundle.
    /// </summary>
    public static Dictionary<string, WWW> assetBundleStreamingList = new Dictionary<string, WWW>();
    /// <summary>
    /// Starts loading each requested bundle that is missing or recorded as failed and not already
    /// downloading, then polls every 0.2 seconds until each name has an entry in assetBundleLoaded.
    /// A failure also ends the wait, so callers should check for null bundles.
    /// </summary>
    public IEnumerator assetBundlePreloading(string[] assetBundleList)
    {
        if (assetResourceType != AssetResourceTypes.Assets)
        {
            bool available = true;
            for (int i = 0; i < assetBundleList.Length; i++)
            {
                // Reset for each name so one missing bundle does not mark the ones after it as
                // missing.
                available = true;
                if (!assetBundleLoaded.ContainsKey(assetBundleList[i]))
                {
                    available = false;
                }
                else if (assetBundleLoaded[assetBundleList[i]] == null)
                {
                    available = false;
                }
                if (!available)
                {
                    if (!assetBundleStreamingList.ContainsKey(assetBundleList[i]))
                    {
                        // A bundle that failed before is tried again in place of its null entry.
                        assetBundleLoaded.Remove(assetBundleList[i]);
                        if (assetResourceType == AssetResourceTypes.OnlineBundle)
                        {
                            StartCoroutine(assetBundleStreamingAndCache(getAssetBundleLoad_OnlinePath(), assetBundleList[i]));
                        }
                        else
                        {
                            StartCoroutine(assetBundleStreamingAndCache(assetBundleLoad_OfflinePath, assetBundleList[i]));
                        }
                    }
                }
            }
            // Flags remember names already found, so each later poll checks only the bundles still
            // pending.
            bool[] bundleFlags = new bool[assetBundleList.Length];
            for (int i = 0; i < bundleFlags.Length; i++)
            {
                bundleFlags[i] = false;
            }
            while (true)
            {
                // The wait comes before the first check, so the coroutine takes at least 0.2
                // seconds even when everything is already loaded.
                yield return new WaitForSeconds(0.2f);
                bool complete = true;
                for (int i = 0; i < assetBundleList.Length; i++)
                {
                    if (!bundleFlags[i])
                    {
                        if (assetBundleLoaded.ContainsKey(assetBundleList[i]))
                        {
                            bundleFlags[i] = true;
                        }
                        else
                        {
                            complete = false;
                        }
                    }
                }
                if (complete)
                {
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Waits for Unity's cache, then loads the bundle from a copy in persistentDataPath if there is
    /// one, or else downloads url + bundleName and writes the bytes to that path. While loading,
    /// the name sits in assetBundleStreamingList, removed 0.25 seconds after the result is
    /// recorded.
    /// </summary>
    public IEnumerator assetBundleStreamingAndCache(string url, string bundleName)
    {
        while (!Caching.ready)
        {
            yield return null;
        }
        string localStoragePath = Application.persistentDataPath + "/" + bundleName;
        if (File.Exists(localStoragePath))
        {
            WWW www = WWW.LoadFromCacheOrDownload("file:///" + localStoragePath, 0);
            // Registered before yielding, so a preload starting during the download sees it as in
            // flight and does not start another.
            assetBundleStreamingList.Add(bundleName, www);
            yield return www;
            if (www.error != null)
            {
                ClientManager.main.logs.Add("Error Download Asset Bundle from Local Storage (" + bundleName + "): " + www.error);
                // A failed bundle is recorded as null, so the preload waiting for it ends.
                assetBundleLoaded.Add(bundleName, null);
                yield return new WaitForSeconds(0.25f);
                assetBundleStreamingList.Remove(bundleName);
            }
            else
            {
                // Dictionary.Add throws on an existing key; assetBundlePreloading removes a failed
                // entry before starting a retry, so the add succeeds.
                assetBundleLoaded.Add(bundleName, www.assetBundle);
                yield return new WaitForSeconds(0.25f);
                assetBundleStreamingList.Remove(bundleName);
            }
        }
        else
        {
            WWW www = WWW.LoadFromCacheOrDownload(url + bundleName, 0);
            assetBundleStreamingList.Add(bundleName, www);
            yield return www;
            if (www.error != null)
            {
                ClientManager.main.logs.Add("Error Download Asset Bundle (" + bundleName + "): " + www.error);
                // A failed bundle is recorded as null, so the preload waiting for it ends.
                assetBundleLoaded.Add(bundleName, null);
                yield return new WaitForSeconds(0.25f);
                assetBundleStreamingList.Remove(bundleName);
            }
            else
            {
                assetBundleLoaded.Add(bundleName, www.assetBundle);
                // FileMode.Create overwrites an existing file; the next load for this name then
                // takes the local-file branch.
                FileStream file = new FileStream(localStoragePath, FileMode.Create);
                file.Write(www.bytes, 0, www.bytes.Length);
                file.Close();
                yield return new WaitForSeconds(0.25f);
                assetBundleStreamingList.Remove(bundleName);
            }
        }
    }
    /// <summary>
    /// Returns the bundle's main asset when no asset name is given, or the named asset of type T;
    /// in Assets mode or when the bundle is missing or failed, the result is a null cast to T.
    /// </summary>
    public static T assetLoad<T>(string bundleName, string bundleAssetName, string assetPath)
    {
        object result = null;
        if (assetResourceType != AssetResourceTypes.Assets)
        {
            if (assetBundleLoaded.ContainsKey(bundleName) && assetBundleLoaded[bundleName] != null)
            {
                if (string.IsNullOrEmpty(bundleAssetName))
                {
                    result = assetBundleLoaded[bundleName].mainAsset;
                }
                else
                {
                    result = assetBundleLoaded[bundleName].LoadAsset(bundleAssetName, typeof(T));
                }
            }
        }
        return (T)result;
    }
    /// <summary>
    /// Fixed bundle names plus names built from the first three entries of each default weapon and
    /// equipment array in DataBaseCharacter.
    /// </summary>
    public static string[] assetGetStreamingBundleList_DefaultObject()
    {
        return new string[] { "asb_chaala.unity3d",
            "asb_chaelo.unity3d",
            "asb_chaste.unity3d",
            "asb_chaala_hair.unity3d",
            "asb_chaelo_hair.unity3d",
            "asb_chaste_hair.unity3d",
            "asb_wpn" + DataBaseCharacter.defaultWeapon[0] + ".unity3d",
            "asb_wpn" + DataBaseCharacter.defaultWeapon[1] + ".unity3d",
            "asb_wpn" + DataBaseCharacter.defaultWeapon[2] + ".unity3d",
            "asb_eqm" + DataBaseCharacter.defaultEquipment[0] + ".unity3d",
            "asb_eqm" + DataBaseCharacter.defaultEquipment[1] + ".unity3d",
            "asb_eqm" + DataBaseCharacter.defaultEquipment[2] + ".unity3d",
            "asb_wpn" + DataBaseCharacter.defaultWeaponAvatar[0] + ".unity3d",
            "asb_wpn" + DataBaseCharacter.defaultWeaponAvatar[1] + ".unity3d",
            "asb_wpn" + DataBaseCharacter.defaultWeaponAvatar[2] + ".unity3d",
            "asb_eqm" + DataBaseCharacter.defaultEquipmentAvatar[0] + ".unity3d",
            "asb_eqm" + DataBaseCharacter.defaultEquipmentAvatar[1] + ".unity3d",
            "asb_eqm" + DataBaseCharacter.defaultEquipmentAvatar[2] + ".unity3d",
            "asb_icon.unity3d"
        };
    }
    /// <summary>
    /// Lists the class model and hair bundles, then the first three base equipment slots: slot 0
    /// gives an "asb_wpn" name and slots 1-2 "asb_eqm" names, zero-padded to six digits, so 5000
    /// gives asb_eqm005000.unity3d. Slots holding -1 and class types other than the three add
    /// nothing.
    /// </summary>
    public static string[] assetGetStreamingBundleList_Character(DataStateCharacter characterState)
    {
        List<string> returnList = new List<string>();
        if (characterState.classType == DataBaseCharacter.types.Swordsman)
        {
            returnList.Add("asb_chaala.unity3d");
            returnList.Add("asb_chaala_hair.unity3d");
        }
        else if (characterState.classType == DataBaseCharacter.types.Archer)
        {
            returnList.Add("asb_chaelo.unity3d");
            returnList.Add("asb_chaelo_hair.unity3d");
        }
        else if (characterState.classType == DataBaseCharacter.types.Magician)
        {
            returnList.Add("asb_chaste.unity3d");
            returnList.Add("asb_chaste_hair.unity3d");
        }
        for (int i = 0; i < 3; i++)
        {
            if (characterState.equipmentSetBase[i] > -1)
            {
                if (i == 0)
                {  // Hilt
                    returnList.Add(string.Format("asb_wpn{0:000000}.unity3d", characterState.equipmentSetBase[i]));
                }
                else
                {
                    returnList.Add(string.Format("asb_eqm{0:000000}.unity3d", characterState.equipmentSetBase[i]));
                }
            }
        }
        return returnList.ToArray();
    }
    /// <summary>
    /// One name per spawn entry in each group plus the group's boss when enabled; a monster used in
    /// several groups appears several times.
    /// </summary>
    public static string[] assetGetStreamingBundleList_Monster(DataBaseBattle battle)
    {
        List<string> returnList = new List<string>();
        for (int i = 0; i < battle.groups.Count; i++)
        {
            for (int j = 0; j < battle.groups[i].spawnMonsters.Count; j++)
            {
                returnList.Add(string.Format("asb_mon{0:000000}.unity3d", battle.groups[i].spawnMonsters[j].monsterID));
            }
            if (battle.groups[i].spawnBossEnabled)
            {
                returnList.Add(string.Format("asb_mon{0:000000}.unity3d", battle.groups[i].spawnBoss.monsterID));
            }
        }
        return returnList.ToArray();
    }
    /// <summary>
    /// The track's int value is padded to two digits, so track 3 gives asb_bgm03.unity3d.
    /// </summary>
    public static string[] assetGetStreamingBundleList_BGM(BGMControl.Tracks track)
    {
        return new string[] { string.Format("asb_bgm{0:00}.unity3d", (int)track) };
    }
    #endregion

    #region SpecialControl

    #region accounting

    /// <summary>
    /// Wrapper so JsonUtility can write a list of accounts as one object.
    /// </summary>
    private class accBatch
    {
        public List<DataStateAccount> data = new List<DataStateAccount>();
    }

    /// <summary>
    /// Writes generated accounts in files of ten named by a three-digit counter: 25 accounts give
    /// 000.txt and 001.txt with ten each and 002.txt with five. amount can be at most 100, the
    /// length of the name tables.
    /// </summary>
    public static void accBatchSaveData(string path, int amount)
    {
        DataStateAccount[] temp = AccBatchCreateData(amount);
        int count = 0;
        int fileCount = 0;
        while (count < temp.Length)
        {
            accBatch folio = new accBatch();
            // The inner loop takes up to ten accounts, stopping early on the last, partly filled
            // file.
            for (int i = 0; i < 10; i++)
            {
                if (count < temp.Length)
                {
                    folio.data.Add(temp[count]);
                }
                else
                {
                    break;
                }
                count++;
            }
            StreamWriter streamWriter = new StreamWriter(path + "/" + string.Format("{0:000}", fileCount) + ".txt", false, System.Text.Encoding.UTF8);
            streamWriter.Write(JsonUtility.ToJson(folio));
            streamWriter.Close();
            fileCount++;
        }
    }
    /// <summary>
    /// Account names indexed by account position in AccBatchCreateData.
    /// </summary>
    private static string[] accBatchName = new string[]{
"Player001",
"Player002",
"Player003",
"Player004",
"Player005",
"Player006",
"Player007",
"Player008",
"Player009",
"Player010",
"Player011",
"Player012",
"Player013",
"Player014",
"Player015",
"Player016",
"Player017",
"Player018",
"Player019",
"Player020",
"Player021",
"Player022",
"Player023",
"Player024",
"Player025",
"Player026",
"Player027",
"Player028",
"Player029",
"Player030",
"Player031",
"Player032",
"Player033",
"Player034",
"Player035",
"Player036",
"Player037",
"Player038",
"Player039",
"Player040",
"Player041",
"Player042",
"Player043",
"Player044",
"Player045",
"Player046",
"Player047",
"Player048",
"Player049",
"Player050",
"Player051",
"Player052",
"Player053",
"Player054",
"Player055",
"Player056",
"Player057",
"Player058",
"Player059",
"Player060",
"Player061",
"Player062",
"Player063",
"Player064",
"Player065",
"Player066",
"Player067",
"Player068",
"Player069",
"Player070",
"Player071",
"Player072",
"Player073",
"Player074",
"Player075",
"Player076",
"Player077",
"Player078",
"Player079",
"Player080",
"Player081",
"Player082",
"Player083",
"Player084",
"Player085",
"Player086",
"Player087",
"Player088",
"Player089",
"Player090",
"Player091",
"Player092",
"Player093",
"Player094",
"Player095",
"Player096",
"Player097",
"Player098",
"Player099",
"Player100"
};
    /// <summary>
    /// Character names per class, also indexed by account position, so account i's characters take
    /// entry i from each class table.
    /// </summary>
    private static string[] accBatchCha0 = new string[]{
"Swordsman001",
"Swordsman002",
"Swordsman003",
"Swordsman004",
"Swordsman005",
"Swordsman006",
"Swordsman007",
"Swordsman008",
"Swordsman009",
"Swordsman010",
"Swordsman011",
"Swordsman012",
"Swordsman013",
"Swordsman014",
"Swordsman015",
"Swordsman016",
"Swordsman017",
"Swordsman018",
"Swordsman019",
"Swordsman020",
"Swordsman021",
"Swordsman022",
"Swordsman023",
"Swordsman024",
"Swordsman025",
"Swordsman026",
"Swordsman027",
"Swordsman028",
"Swordsman029",
"Swordsman030",
"Swordsman031",
"Swordsman032",
"Swordsman033",
"Swordsman034",
"Swordsman035",
"Swordsman036",
"Swordsman037",
"Swordsman038",
"Swordsman039",
"Swordsman040",
"Swordsman041",
"Swordsman042",
"Swordsman043",
"Swordsman044",
"Swordsman045",
"Swordsman046",
"Swordsman047",
"Swordsman048",
"Swordsman049",
"Swordsman050",
"Swordsman051",
"Swordsman052",
"Swordsman053",
"Swordsman054",
"Swordsman055",
"Swordsman056",
"Swordsman057",
"Swordsman058",
"Swordsman059",
"Swordsman060",
"Swordsman061",
"Swordsman062",
"Swordsman063",
"Swordsman064",
"Swordsman065",
"Swordsman066",
"Swordsman067",
"Swordsman068",
"Swordsman069",
"Swordsman070",
"Swordsman071",
"Swordsman072",
"Swordsman073",
"Swordsman074",
"Swordsman075",
"Swordsman076",
"Swordsman077",
"Swordsman078",
"Swordsman079",
"Swordsman080",
"Swordsman081",
"Swordsman082",
"Swordsman083",
"Swordsman084",
"Swordsman085",
"Swordsman086",
"Swordsman087",
"Swordsman088",
"Swordsman089",
"Swordsman090",
"Swordsman091",
"Swordsman092",
"Swordsman093",
"Swordsman094",
"Swordsman095",
"Swordsman096",
"Swordsman097",
"Swordsman098",
"Swordsman099",
"Swordsman100"
};
    private static string[] accBatchCha1 = new string[]{
"Archer001",
"Archer002",
"Archer003",
"Archer004",
"Archer005",
"Archer006",
"Archer007",
"Archer008",
"Archer009",
"Archer010",
"Archer011",
"Archer012",
"Archer013",
"Archer014",
"Archer015",
"Archer016",
"Archer017",
"Archer018",
"Archer019",
"Archer020",
"Archer021",
"Archer022",
"Archer023",
"Archer024",
"Archer025",
"Archer026",
"Archer027",
"Archer028",
"Archer029",
"Archer030",
"Archer031",
"Archer032",
"Archer033",
"Archer034",
"Archer035",
"Archer036",
"Archer037",
"Archer038",
"Archer039",
"Archer040",
"Archer041",
"Archer042",
"Archer043",
"Archer044",
"Archer045",
"Archer046",
"Archer047",
"Archer048",
"Archer049",
"Archer050",
"Archer051",
"Archer052",
"Archer053",
"Archer054",
"Archer055",
"Archer056",
"Archer057",
"Archer058",
"Archer059",
"Archer060",
"Archer061",
"Archer062",
"Archer063",
"Archer064",
"Archer065",
"Archer066",
"Archer067",
"Archer068",
"Archer069",
"Archer070",
"Archer071",
"Archer072",
"Archer073",
"Archer074",
"Archer075",
"Archer076",
"Archer077",
"Archer078",
"Archer079",
"Archer080",
"Archer081",
"Archer082",
"Archer083",
"Archer084",
"Archer085",
"Archer086",
"Archer087",
"Archer088",
"Archer089",
"Archer090",
"Archer091",
"Archer092",
"Archer093",
"Archer094",
"Archer095",
"Archer096",
"Archer097",
"Archer098",
"Archer099",
"Archer100"
};
    private static string[] accBatchCha2 = new string[]{
"Magician001",
"Magician002",
"Magician003",
"Magician004",
"Magician005",
"Magician006",
"Magician007",
"Magician008",
"Magician009",
"Magician010",
"Magician011",
"Magician012",
"Magician013",
"Magician014",
"Magician015",
"Magician016",
"Magician017",
"Magician018",
"Magician019",
"Magician020",
"Magician021",
"Magician022",
"Magician023",
"Magician024",
"Magician025",
"Magician026",
"Magician027",
"Magician028",
"Magician029",
"Magician030",
"Magician031",
"Magician032",
"Magician033",
"Magician034",
"Magician035",
"Magician036",
"Magician037",
"Magician038",
"Magician039",
"Magician040",
"Magician041",
"Magician042",
"Magician043",
"Magician044",
"Magician045",
"Magician046",
"Magician047",
"Magician048",
"Magician049",
"Magician050",
"Magician051",
"Magician052",
"Magician053",
"Magician054",
"Magician055",
"Magician056",
"Magician057",
"Magician058",
"Magician059",
"Magician060",
"Magician061",
"Magician062",
"Magician063",
"Magician064",
"Magician065",
"Magician066",
"Magician067",
"Magician068",
"Magician069",
"Magician070",
"Magician071",
"Magician072",
"Magician073",
"Magician074",
"Magician075",
"Magician076",
"Magician077",
"Magician078",
"Magician079",
"Magician080",
"Magician081",
"Magician082",
"Magician083",
"Magician084",
"Magician085",
"Magician086",
"Magician087",
"Magician088",
"Magician089",
"Magician090",
"Magician091",
"Magician092",
"Magician093",
"Magician094",
"Magician095",
"Magician096",
"Magician097",
"Magician098",
"Magician099",
"Magician100"
};
    /// <summary>
    /// Generates accounts with uniqueID 10000 + i, three active characters in a randomly chosen
    /// class order, random equipment and skills, and a level band set by the account's position in
    /// tens.
    /// </summary>
    public static DataStateAccount[] AccBatchCreateData(int amount)
    {
        List<DataStateAccount> temp = new List<DataStateAccount>();
        for (int i = 0; i < amount; i++)
        {
            DataStateAccount account = new DataStateAccount();
            account.uniqueID = i + 10000;
            account.NickName = accBatchName[i];
            account.accountType = DataStateAccount.AccountTypes.Verified;
            account.verifiedType = DataStateAccount.VerifiedTypes.Facebook;
            account.chaSlotTotal = 3;
            account.chaPlayingSlot = 0;
            account.beru = UnityEngine.Random.Range(5000, 50000);
            account.token = UnityEngine.Random.Range(10, 50);
            account.dataCharacters = new List<DataStateCharacter>();

            // Three rotations of the class values, so every account gets one character of each
            // class, in one of three slot orders.
            int[][] charSortPos = new int[][] {
                new int[]{ 100, 200, 300 },
                new int[]{ 200, 300, 100 },
                new int[]{ 300, 100, 200 }
            };
            int[] classSet = charSortPos[UnityEngine.Random.Range(0, 3)];

            // Accounts 0-9 get band start 1, and account 37 gets FloorToInt(3.7) * 10 + 1 = 31.
            int lvBandStart = Mathf.FloorToInt(i * 0.1f) * 10 + 1;
            for (int j = 0; j < 3; j++)
            {
                DataStateCharacter character = new DataStateCharacter();
                character.State = DataStateCharacter.States.Active;
                character.markID = account.uniqueID;
                character.markIndex = j;
                character.classType = (DataBaseCharacter.types)classSet[j];
                if (character.classType == DataBaseCharacter.types.Swordsman)
                {
                    character.Name = accBatchCha0[i];
                }
                else if (character.classType == DataBaseCharacter.types.Archer)
                {
                    character.Name = accBatchCha1[i];
                }
                else
                {
                    character.Name = accBatchCha2[i];
                }
                // The int range excludes the upper bound, so band start 31 yields levels 31 to 40.
                character.lv = UnityEngine.Random.Range(lvBandStart, lvBandStart + 10);
                character.storyProgress = UnityEngine.Random.Range(101, 141);

                DataStateItemEquipment tempEquip;
                int[] tempWpn = new int[] { -1, -1, -1 };
                // Third slot id from 420500 to 420524, since the upper bound is excluded.
                tempWpn[2] = UnityEngine.Random.Range(420500, 000000 + 420525);
                switch (character.classType)
                {
                    case DataBaseCharacter.types.Swordsman:
                        tempWpn[0] = UnityEngine.Random.Range(300005, 000000 + 300010);
                        // A coin flip between two id ranges: 350005-350008 or 350100-350101.
                        tempWpn[1] = (UnityEngine.Random.Range(0, 2) == 0) ? UnityEngine.Random.Range(350005, 000000 + 350009) : UnityEngine.Random.Range(350100, 000000 + 350102);
                        // Each class uses its own uid block (100s, 1100s, 2100s), so the three
                        // characters' equipment uids in one account do not collide.
                        character.equipmentSet = new int[] { 100, 200, 300, -1, -1, -1 };
                        tempEquip = new DataStateItemEquipment();
                        tempEquip.uid = 100;
                        tempEquip.id = tempWpn[0];
                        account.dataItemEquipment.Add(tempEquip);
                        tempEquip = new DataStateItemEquipment();
                        tempEquip.uid = 200;
                        tempEquip.id = tempWpn[1];
                        account.dataItemEquipment.Add(tempEquip);
                        tempEquip = new DataStateItemEquipment();
                        tempEquip.uid = 300;
                        tempEquip.id = tempWpn[2];
                        account.dataItemEquipment.Add(tempEquip);
                        break;
                    case DataBaseCharacter.types.Archer:
                        tempWpn[0] = UnityEngine.Random.Range(301005, 000000 + 301010);
                        tempWpn[1] = (UnityEngine.Random.Range(0, 2) == 0) ? UnityEngine.Random.Range(351005, 000000 + 351009) : UnityEngine.Random.Range(351100, 000000 + 351102);
                        character.equipmentSet = new int[] { 1100, 1200, 1300, -1, -1, -1 };
                        tempEquip = new DataStateItemEquipment();
                        tempEquip.uid = 1100;
                        tempEquip.id = tempWpn[0];
                        account.dataItemEquipment.Add(tempEquip);
                        tempEquip = new DataStateItemEquipment();
                        tempEquip.uid = 1200;
                        tempEquip.id = tempWpn[1];
                        account.dataItemEquipment.Add(tempEquip);
                        tempEquip = new DataStateItemEquipment();
                        tempEquip.uid = 1300;
                        tempEquip.id = tempWpn[2];
                        account.dataItemEquipment.Add(tempEquip);
                        break;
                    case DataBaseCharacter.types.Magician:
                        tempWpn[0] = UnityEngine.Random.Range(302005, 000000 + 302010);
                        tempWpn[1] = (UnityEngine.Random.Range(0, 2) == 0) ? UnityEngine.Random.Range(352005, 000000 + 352009) : UnityEngine.Random.Range(352100, 000000 + 352102);
                        character.equipmentSet = new int[] { 2100, 2200, 2300, -1, -1, -1 };
                        tempEquip = new DataStateItemEquipment();
                        tempEquip.uid = 2100;
                        tempEquip.id = tempWpn[0];
                        account.dataItemEquipment.Add(tempEquip);
                        tempEquip = new DataStateItemEquipment();
                        tempEquip.uid = 2200;
                        tempEquip.id = tempWpn[1];
                        account.dataItemEquipment.Add(tempEquip);
                        tempEquip = new DataStateItemEquipment();
                        tempEquip.uid = 2300;
                        tempEquip.id = tempWpn[2];
                        account.dataItemEquipment.Add(tempEquip);
                        break;
                }
                // Base slots take the rolled item ids, while equipmentSet holds the uids given to
                // the matching equipment entries.
                character.equipmentSetBase = new int[] { tempWpn[0], tempWpn[1], tempWpn[2], -1, -1, -1 };
                // All Skill
                int[] tempActive = DataBaseCharacter.getSkillActiveList(character.classType);
                int[] tempPassive = DataBaseCharacter.getSkillPassiveList(character.classType);
                int[] tempPassiveMerc = DataBaseCharacter.getMercenarySkillPassiveList();
                List<int> tempMergeList = new List<int>();
                tempMergeList.AddRange(tempActive);
                tempMergeList.AddRange(tempPassive);
                tempMergeList.AddRange(tempPassiveMerc);
                for (int k = 0; k < tempMergeList.Count; k++)
                {
                    DataStateSkill skill = new DataStateSkill();
                    skill.id = tempMergeList[k];
                    skill.lv = UnityEngine.Random.Range(1, 11);
                    character.dataSkill.Add(skill);
                }
                // All Skill =========
                character.skillActiveSet[0] = tempActive[UnityEngine.Random.Range(0, 2)];
                character.skillActiveSet[1] = tempActive[UnityEngine.Random.Range(2, tempActive.Length)];
                character.skillPassiveSet[0] = tempPassive[0];
                character.skillPassiveSet[1] = tempPassive[1];
                character.skillPassiveSet[2] = tempPassive[UnityEngine.Random.Range(2, tempPassive.Length)];
                character.mercSkillActiveSet = tempActive[UnityEngine.Random.Range(0, tempActive.Length)];
                character.mercSkillPassiveSet = tempPassiveMerc[UnityEngine.Random.Range(0, tempPassiveMerc.Length)];
                character.itemSet = 1;
                character.dataBattle = new DataStateBattle();
                account.dataCharacters.Add(character);
            }

            account.dataItemUsable = new List<DataStateItemUsable>();
            // Gives each account one default usable item and one default mail.
            for (int j = 0; j < 1; j++)
            {
                account.dataItemUsable.Add(new DataStateItemUsable());
            }

            account.dataMails = new List<DataStateMail>();
            for (int j = 0; j < 1; j++)
            {
                account.dataMails.Add(new DataStateMail());
            }

            temp.Add(account);
        }
        return temp.ToArray();
    }

    #endregion

    #region standardUpdateParameter
    /// <summary>
    /// Treats expTable[lv] as the experience needed to leave level lv and spends exp level by
    /// level; lv 3 with 250 exp, table[3] = 100 and table[4] = 200 ends at lv 4 with 150 exp.
    /// Returns true when at least one level was gained, and the table needs entries up to the level
    /// reached.
    /// </summary>
    public static bool UpdateCharacterLevel(DataStateCharacter character, int maxLevel)
    {
        int[] expTable = DataBase.AccessData<DataBasePlayer>(0).exp;
        int levelUp = 0;
        if (character.lv < maxLevel)
        {
            // Runs without looking at maxLevel, so it can pass the cap; the branches below then
            // pull the level back.
            while (character.exp >= expTable[character.lv])
            {
                character.exp = character.exp - expTable[character.lv];
                character.lv += 1;
                levelUp += 1;
            }
        }
        // At the cap, exp is limited to the table value there, so extra experience stops adding
        // up.
        if (character.lv == maxLevel)
        {
            character.lv = maxLevel;
            if (character.exp > expTable[character.lv])
            {
                character.exp = expTable[character.lv];
            }
        }
        else if (character.lv > maxLevel)
        {
            character.lv = maxLevel;
            character.exp = expTable[character.lv];
        }
        return (levelUp > 0);
    }
    /// <summary>
    /// Handles three cases: stv above the cap keeps its value and only resets stt to now; a
    /// level-up refills to the cap; otherwise whole regeneration periods since stt are added.
    /// </summary>
    public static void UpdateCharacterStamina(DataStateCharacter character, bool levelUp)
    {
        long currentTime = TimeX.GetUnixTimestamp();
        int staminaMax = DataBase.AccessData<DataBasePlayer>(0).GetStaminaMax(character.lv);
        if (character.stv > staminaMax)
        {
            character.stt = currentTime;
        }
        else if (levelUp)
        {
            character.stv = staminaMax;
            character.stt = currentTime;
        }
        else
        {
            int staminaAdd = 0;
            long extra = 0;
            // A stt equal to or later than the current time adds nothing.
            if (character.stt < currentTime)
            {
                long passedTime = currentTime - character.stt;
                int regenRate = ConfigCharacter.GetData().staminaRegen;
                // Keeps the partial period: with a 300-second period and 1000 seconds passed,
                // extra is 100, three points are added and stt becomes now - 100, so the 100
                // seconds still count toward the next point.
                extra = passedTime % regenRate;
                staminaAdd = Mathf.FloorToInt((passedTime - extra) / regenRate);
            }
            if (staminaAdd > 0)
            {
                character.stv += staminaAdd;
                character.stt = currentTime - extra;
            }
            // Clamps after regeneration; stt has already moved on, so points beyond the cap are
            // dropped.
            if (character.stv > staminaMax)
            {
                character.stv = staminaMax;
            }
        }
    }
    #endregion
    #region mergInventory
    /// <summary>
    /// Simulates StartMergInventory without changing any list: quantities are summed per id,
    /// existing partial stacks are topped up first, leftover units need one new slot per full or
    /// partial stack, and each equipment item needs one slot. With a stack size of 10, an existing
    /// stack of 7 and 15 added, 3 fill the stack and 12 need 2 slots.
    /// </summary>
    public static bool CheckMergInventory(List<DataStateItemUsable> srcUse, List<DataStateItemEquipment> srcEquip, List<DataStateItemUsable> addUse, List<DataStateItemEquipment> addEquip, int emptySlot)
    {
        int requiredSlot = 0;
        #region Use
        if (addUse != null && addUse.Count > 0)
        {
            // Duplicate ids in addUse are merged first, so two entries of 5 and 8 for one id count
            // as 13.
            Dictionary<int, int> addQuantity = new Dictionary<int, int>();
            for (int i = 0; i < addUse.Count; i++)
            {
                if (!addQuantity.ContainsKey(addUse[i].id))
                {
                    addQuantity.Add(addUse[i].id, addUse[i].quan);
                }
                else
                {
                    addQuantity[addUse[i].id] += addUse[i].quan;
                }
            }
            foreach (KeyValuePair<int, int> kvp in addQuantity)
            {
                int available = kvp.Value;
                int maxStack = DataBase.AccessData<DataBaseItemUsable>(kvp.Key).stack;
                // Walks every stack of that id in srcUse in list order and stops once nothing is
                // left to place.
                for (int i = 0; i < srcUse.Count; i++)
                {
                    if (srcUse[i].id == kvp.Key && srcUse[i].quan < maxStack)
                    {
                        int outStanding = maxStack - srcUse[i].quan;
                        if (outStanding >= available)
                        {
                            available = 0;
                        }
                        else
                        {
                            available -= outStanding;
                        }
                    }
                    if (available == 0)
                    {
                        break;
                    }
                }
                // Counts new stacks rounding up: 12 units with a stack size of 10 need 2 slots.
                while (available > 0)
                {
                    if (maxStack >= available)
                    {
                        available = 0;
                        requiredSlot++;
                    }
                    else
                    {
                        available -= maxStack;
                        requiredSlot++;
                    }
                }
            }
        }
        #endregion
        #region Equip
        if (addEquip != null && addEquip.Count > 0)
        {
            requiredSlot += addEquip.Count;
        }
        #endregion
        // Fits exactly when the needed slots equal the free slots.
        return (requiredSlot <= emptySlot);
    }
    /// <summary>
    /// Applies the merge that CheckMergInventory simulates, without checking free space itself, so
    /// it should run after a passing check. Partial stacks in srcUse are topped up in list order,
    /// new stacks are appended, and each added equipment item gets a new uid before being appended.
    /// </summary>
    public static void StartMergInventory(List<DataStateItemUsable> srcUse, List<DataStateItemEquipment> srcEquip, List<DataStateItemUsable> addUse, List<DataStateItemEquipment> addEquip)
    {
        #region Use
        if (addUse != null && addUse.Count > 0)
        {
            Dictionary<int, int> addQuantity = new Dictionary<int, int>();
            for (int i = 0; i < addUse.Count; i++)
            {
                if (!addQuantity.ContainsKey(addUse[i].id))
                {
                    addQuantity.Add(addUse[i].id, addUse[i].quan);
                }
                else
                {
                    addQuantity[addUse[i].id] += addUse[i].quan;
                }
            }
            foreach (KeyValuePair<int, int> kvp in addQuantity)
            {
                int available = kvp.Value;
                int maxStack = DataBase.AccessData<DataBaseItemUsable>(kvp.Key).stack;
                for (int i = 0; i < srcUse.Count; i++)
                {
                    if (srcUse[i].id == kvp.Key && srcUse[i].quan < maxStack)
                    {
                        int outStanding = maxStack - srcUse[i].quan;
                        if (outStanding >= available)
                        {
                            srcUse[i].quan += available;
                            available = 0;
                        }
                        else
                        {
                            srcUse[i].quan += outStanding;
                            available -= outStanding;
                        }
                    }
                    if (available == 0)
                    {
                        break;
                    }
                }
                // Appends full stacks first, then one partial: 23 units with a stack size of 10
                // add stacks of 10, 10 and 3.
                while (available > 0)
                {
                    if (maxStack >= available)
                    {
                        DataStateItemUsable newItem = new DataStateItemUsable();
                        newItem.id = kvp.Key;
                        newItem.quan = available;
                        srcUse.Add(newItem);
                        available = 0;
                    }
                    else
                    {
                        DataStateItemUsable newItem = new DataStateItemUsable();
                        newItem.id = kvp.Key;
                        newItem.quan = maxStack;
                        srcUse.Add(newItem);
                        available -= maxStack;
                    }
                }
            }
        }
        #endregion
        #region Equip
        if (addEquip != null && addEquip.Count > 0)
        {
            for (int i = 0; i < addEquip.Count; i++)
            {
                // The uid list is rebuilt for each item, so an item appended earlier in this call
                // is counted and two new items do not get the same uid.
                List<int> currentUID = new List<int>();
                for (int j = 0; j < srcEquip.Count; j++)
                {
                    currentUID.Add(srcEquip[j].uid);
                }
                // Changes the uid on the object passed in addEquip, so the caller's list sees the
                // new uid as well.
                addEquip[i].uid = MathX.GetUniqueId(currentUID);
                srcEquip.Add(addEquip[i]);
            }
        }
        #endregion
    }
    #endregion
    #endregion
}
