/*
 * Serializable account and character state: a unit carries a player's characters and equipment, an
 * account adds currencies, inventory, mail, friends and guild, and each character carries its
 * level, equipment and skill slots. Slot arrays use -1 for empty. The lookups here return null,
 * zero or false when nothing matches, except getCurrentCharacter, which indexes the list directly.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Another player's public data, as the server sends it.
/// </summary>
[Serializable]
public class DataStateUnit
{
    public long uniqueID;
    public string NickName;
    public List<DataStateCharacter> dataCharacters = new List<DataStateCharacter>();
    public List<DataStateItemEquipment> dataItemEquipment = new List<DataStateItemEquipment>();

    /// <summary>
    /// Returns the first item with this uid, or null when none matches.
    /// </summary>
    public DataStateItemEquipment getItemEquipment(int uid)
    {
        return dataItemEquipment.Find(item => item.uid == uid);
    }
}

[Serializable]
public class DataStateAccount : DataStateUnit
{
    public enum AccountTypes
    {
        Guest,
        Verified
    }
    public enum VerifiedTypes
    {
        None,
        Facebook
    }
    public AccountTypes accountType;
    public VerifiedTypes verifiedType;
    public int chaSlotTotal;
    public int chaPlayingSlot;
    public int beru;
    public int token;
    public int inventorySlot;
    public List<DataStateItemUsable> dataItemUsable = new List<DataStateItemUsable>();
    public List<DataStateMail> dataMails = new List<DataStateMail>();
    public List<DataStateFriend> dataFriend = new List<DataStateFriend>();
    public DataStateGuild dataGuild = new DataStateGuild();

    /// <summary>
    /// chaPlayingSlot must index an existing entry of dataCharacters, or the list throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public DataStateCharacter getCurrentCharacter()
    {
        return dataCharacters[chaPlayingSlot];
    }

    public int GetItemUsable_Quantity(int id)
    {
        // An item may be split over several stacks.
        int quantity = 0;
        for (int i = 0; i < dataItemUsable.Count; i++)
        {
            if (dataItemUsable[i].id == id)
            {
                // Stacks of 5 and 3 of the same id give 8; an id that is not held gives 0.
                quantity += dataItemUsable[i].quan;
            }
        }
        return quantity;
    }
}

[Serializable]
public class DataStateCharacter
{
    public enum States
    {
        Empty,
        Active
    }
    /// <summary>
    /// States.Empty is the default, so a new character is Empty until it is set Active.
    /// </summary>
    public States State;
    public long markID;
    public int markIndex;
    public string Name;
    public DataBaseCharacter.types classType;
    public int lv;
    public int exp;
    public int hairColor;
    public int stv;
    public long stt;
    public int storyProgress;
    // Item uids per slot: 0-2 weapon and equipment, 3-5 avatar; -1 is an empty slot.
    public int[] equipmentSet = new int[] { -1, -1, -1, -1, -1, -1 };
    public int[] equipmentSetBase = new int[] { -1, -1, -1, -1, -1, -1 };
    public List<DataStateSkill> dataSkill = new List<DataStateSkill>();
    public int[] skillActiveSet = new int[] { -1, -1 };
    public int[] skillPassiveSet = new int[] { -1, -1, -1 };
    /// <summary>
    /// A mercenary uses these single slots instead of the arrays; at -1, ProcessManager skips the
    /// passive.
    /// </summary>
    public int mercSkillActiveSet = -1;
    public int mercSkillPassiveSet = -1;
    public int itemSet = -1;
    public DataStateBattle dataBattle;
    public int boostState;
    public int boostIndex;
    public DataManager.BattleSave saveBattle;

    public bool equipmentAvatarAvailable()
    {
        // Only the avatar slots 3 to 5 are checked; any uid of 0 or more counts as equipped.
        for (int i = 3; i < 6; i++)
        {
            if (equipmentSet[i] > -1)
            {
                return true;
            }
        }
        return false;
    }
}

[Serializable]
public class DataStateItemEquipment
{
    public int uid;
    public int id;
}

[Serializable]
public class DataStateItemUsable
{
    public int id;
    public int quan;
}

[Serializable]
public class DataStateSkill
{
    public int id;
    public int lv;
}

[Serializable]
public class DataStateFriend
{
    public long ID;
}

[Serializable]
public class DataStateGuild
{
    // -1 is no guild.
    public long ID = -1;
    public long guildLeader;
    public List<Member> guildMember = new List<Member>();

    [Serializable]
    public class Member
    {
        public long ID;
    }
}

[Serializable]
public class DataStateRankSolo
{
    public long accountID;

    public long getAccountID()
    {
        return accountID;
    }
}

[Serializable]
public class DataStateBattle
{
}

[Serializable]
public class DataStateMail
{
}

[Serializable]
public class DataStateRankGuild
{
}

[Serializable]
public class DataStateMonster
{
}
