/*
 * Exercises the account side of DataManager with xUnit facts on the shared GameTest fixture:
 * account JSON from the server, the one-time preload of owned item data, the recent-login and
 * config saves, guest saves with encryption and stamina regain on load, the editor's stocked
 * account, and bulk generation of numbered accounts. Most facts call DataManager's static methods,
 * then inspect DataManager.dataAccount, the save files under Application.persistentDataPath or
 * JSON read back from them. Some facts first set static switches, such as a private preload flag,
 * ClientManager.main or Application.isEditor, because the code under test reads them.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class AccountTest : GameTest
{
    [Fact]
    public void AccountDataFromTheServerReplacesTheAccount()
    {
        // Duplicate usable entries add up: id 6 appears with quan 3 and 4, so its quantity reads
        // back as 7. chaPlayingSlot 1 picks the second character, whose classType 200 is the
        // Archer.
        DataManager.recAccountData("{\"uniqueID\": 42, \"chaPlayingSlot\": 1, \"dataCharacters\": [{\"lv\": 3}, {\"State\": 1, \"classType\": 200, \"lv\": 7}], \"dataItemUsable\": [{\"id\": 6, \"quan\": 3}, {\"id\": 8, \"quan\": 1}, {\"id\": 6, \"quan\": 4}]}");

        Assert.Equal(42, DataManager.dataAccount.uniqueID);
        Assert.Equal(DataBaseCharacter.types.Archer, DataManager.dataAccount.getCurrentCharacter().classType);
        Assert.Equal(7, DataManager.dataAccount.GetItemUsable_Quantity(6));
    }

    [Fact]
    public void OwnedItemsAreReadOnceAndMissesAreKept()
    {
        // The fact shows that a second preload does nothing, so the private static flag is cleared
        // through reflection to let this fact's first call run even after another fact has
        // preloaded.
        typeof(DataManager).GetField("dataAccountPreloadItemDataBase_Initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        string equipment = WriteData("DataBaseItemEquipment/777001", "{\"statusHP\": 5}");
        string usable = WriteData("DataBaseItemUsable/777002", "{\"stack\": 3}");
        DataManager.dataAccount.dataItemEquipment.Add(new DataStateItemEquipment() { uid = 900, id = 777001 });
        DataManager.dataAccount.dataItemUsable.Add(new DataStateItemUsable() { id = 777002, quan = 1 });
        DataManager.dataAccountPreloadItemDataBase();
        // The files are deleted before the lookups, so the asserted values can only come from what
        // the preload already cached.
        File.Delete(equipment);
        File.Delete(usable);
        Assert.Equal(5, DataBase.AccessData<DataBaseItemEquipment>(777001).statusHP);
        Assert.Equal(3, DataBase.AccessData<DataBaseItemUsable>(777002).stack);

        // Items gained later are not looked up by a second preload.
        string gained = WriteData("DataBaseItemEquipment/777003", "{}");
        DataManager.dataAccount.dataItemEquipment.Add(new DataStateItemEquipment() { uid = 901, id = 777003 });
        DataManager.dataAccountPreloadItemDataBase();
        File.Delete(gained);
        Assert.Null(DataBase.AccessData<DataBaseItemEquipment>(777003));

        // A miss stays a miss once the file appears.
        string late = WriteData("DataBaseItemEquipment/777003", "{}");
        Assert.Null(DataBase.AccessData<DataBaseItemEquipment>(777003));
        File.Delete(late);
    }

    /// <summary>
    /// Writes one JSON record under Resources/DataBase beside the test binaries, where the data
    /// lookups find it, and returns the path so the caller can delete it.
    /// </summary>
    static string WriteData(string path, string json)
    {
        string file = Path.Combine(AppContext.BaseDirectory, "Resources", "DataBase", path + ".json");
        File.WriteAllText(file, json);
        return file;
    }

    [Fact]
    public void RecentLoginDefaultsToOneAndKeepsTheLastType()
    {
        // With no RecentLogin save the type defaults to 1; each set overwrites the save, which
        // decrypts to a JSON object holding only loginType.
        Assert.Equal(1, dataManager.recentLogin());
        dataManager.setRecentLogin(3);
        Assert.Equal(3, dataManager.recentLogin());
        dataManager.setRecentLogin(2);
        Assert.Equal(2, dataManager.recentLogin());
        Assert.Equal("{\"loginType\":2}", Decrypt(SaveFile("RecentLogin")));
    }

    [Fact]
    public void NewGuestIsCreatedThenLoadedWithStaminaRegained()
    {
        // With no guest save, loading creates one: the new account is named Guest, is written
        // encrypted, and CheckGuestDataAvailable turns true.
        DataManager.LoadGuestData();
        Assert.True(DataManager.CheckGuestDataAvailable());
        Assert.Equal("Guest", JsonUtility.FromJson<DataStateAccount>(Decrypt(SaveFile("GuestSave"))).NickName);

        // 130 s after the last save: two whole regen periods, the 10 s left over carry on.
        DataManager.dataAccount = NewAccount();
        long lastSave = TimeX.GetUnixTimestamp() - 130;
        Character().stv = 10;
        Character().stt = lastSave;
        // This second character has the same old timestamp, yet after loading it keeps stv 10;
        // only the character from Character() regains.
        DataManager.dataAccount.dataCharacters.Add(new DataStateCharacter() { stv = 10, stt = lastSave });
        DataManager.SaveGuestData();
        DataManager.LoadGuestData();

        // 130 s holds two 60 s periods: stv goes from 10 to 12 and stt moves forward by 120 s, not
        // to the current time.
        Assert.Equal(12, Character().stv);
        Assert.Equal(lastSave + 120, Character().stt);
        Assert.Equal(10, DataManager.dataAccount.dataCharacters[1].stv);
        // The guest JSON read back after the load already holds the regained 12.
        Assert.Equal(12, JsonUtility.FromJson<DataStateAccount>(DataManager.GetGuestDataJSON()).dataCharacters[0].stv);
    }

    [Fact]
    public void GuestSaveIsEncryptedWithTheDeviceKeyAndPlainWithoutAClientManager()
    {
        DataManager.dataAccount.NickName = "Saved";
        DataManager.SaveGuestData();
        // With a ClientManager the file is ciphertext, so the nickname does not appear in it,
        // while GetGuestDataJSON returns the decrypted JSON.
        Assert.DoesNotContain("Saved", File.ReadAllText(SaveFile("GuestSave")));
        Assert.Equal("Saved", JsonUtility.FromJson<DataStateAccount>(DataManager.GetGuestDataJSON()).NickName);

        // Without a ClientManager the save is plain JSON, and loading reads such a plain file
        // back.
        ClientManager.main = null;
        DataManager.SaveGuestData();
        Assert.Contains("\"Saved\"", File.ReadAllText(SaveFile("GuestSave")));
        DataManager.dataAccount = new DataStateAccount();
        DataManager.LoadGuestData();
        Assert.Equal("Saved", DataManager.dataAccount.NickName);

        // After deletion the guest JSON is the empty string rather than null.
        DataManager.DeleteGuestData();
        Assert.False(DataManager.CheckGuestDataAvailable());
        Assert.Equal(string.Empty, DataManager.GetGuestDataJSON());
    }

    [Fact]
    public void EditorGuestIsAStockedTestAccountAndPlayersGetTheDefault()
    {
        Application.isEditor = true;
        // In the editor an empty path writes no save, so no guest data is found afterwards; the
        // account is stocked with three classes and two empty slots.
        DataStateAccount editor = DataManager.CreateGuestData(string.Empty);
        Assert.False(DataManager.CheckGuestDataAvailable());
        Assert.Equal(new[] { DataBaseCharacter.types.Swordsman, DataBaseCharacter.types.Archer, DataBaseCharacter.types.Magician, DataBaseCharacter.types.Empty, DataBaseCharacter.types.Empty }, editor.dataCharacters.Select(c => c.classType));
        DataStateCharacter archer = editor.dataCharacters[1];
        // Each of the archer's first three equipment slots holds a uid whose owned item has the id
        // of the matching base entry.
        Assert.Equal(archer.equipmentSetBase.Take(3), archer.equipmentSet.Take(3).Select(uid => editor.getItemEquipment(uid).id));
        Assert.Equal(31, archer.stv);
        Assert.Equal(new[] { 210000, 220000 }, archer.skillActiveSet);
        Assert.Equal(10, editor.GetItemUsable_Quantity(6));
        Assert.Equal(99, editor.GetItemUsable_Quantity(33));

        Application.isEditor = false;
        string path = Path.Combine(Application.persistentDataPath, "guest");
        // Outside the editor the default account is named Guest and is written encrypted to the
        // given path.
        Assert.Equal("Guest", DataManager.CreateGuestData(path).NickName);
        Assert.Equal("Guest", JsonUtility.FromJson<DataStateAccount>(Decrypt(path)).NickName);
    }

    [Fact]
    public void ConfigIsCreatedOnFirstLoadThenReadAndSavedEncrypted()
    {
        // The first load finds no Config save and writes an encrypted empty JSON object.
        DataManager.configLoad();
        string file = SaveFile("Config");
        Assert.Equal("{}", Decrypt(file));
        // With userConfig cleared, the second load builds it from the existing file; the file is
        // then deleted so that only the save can write it again.
        Config.userConfig = null;
        DataManager.configLoad();
        Assert.NotNull(Config.userConfig);
        File.Delete(file);
        DataManager.configSave();
        Assert.Equal("{}", Decrypt(file));
    }

    [Fact]
    public void EncryptionRoundTripsWithARandomIVAndFailsWithAnotherKey()
    {
        string cipher = Encryption.Encrypt("{\"beru\":5}", "device");
        // Two encryptions of the same text with the same key differ, yet each decrypts back to the
        // text.
        Assert.NotEqual(cipher, Encryption.Encrypt("{\"beru\":5}", "device"));
        Assert.Equal("{\"beru\":5}", Encryption.Decrypt(cipher, "device"));
        string wrong;
        // A wrong key may either throw CryptographicException or yield other text; both count as
        // failure, the throw being mapped to null.
        try
        {
            wrong = Encryption.Decrypt(cipher, "other");
        }
        catch (System.Security.Cryptography.CryptographicException)
        {
            wrong = null;
        }
        Assert.NotEqual("{\"beru\":5}", wrong);
    }

    [Fact]
    public void BatchAccountsAreWrittenTenAFile()
    {
        // 25 accounts at ten a file give 10, 10 and 5 in files 000, 001 and 002, and nothing else
        // is written to the folder.
        DataManager.accBatchSaveData(Application.persistentDataPath, 25);
        int[] counts = new[] { "000", "001", "002" }.Select(name => JsonUtility.FromJson<DataManager.DataSet<DataStateAccount>>(File.ReadAllText(SaveFile(name))).data.Count).ToArray();
        Assert.Equal(new[] { 10, 10, 5 }, counts);
        Assert.Equal(3, Directory.GetFiles(Application.persistentDataPath).Length);
    }

    [Fact]
    public void BatchAccountHasOneCharacterOfEachClassInItsLevelBand()
    {
        // Index 23 is the 24th account: its uniqueID is 10000 + 23, and its nickname numbers it
        // from 1, padded to three digits.
        DataStateAccount account = DataManager.AccBatchCreateData(24)[23];
        Assert.Equal(10023, account.uniqueID);
        Assert.Equal("Player024", account.NickName);
        // One character per class, in any order, with classTypes 100, 200 and 300.
        Assert.Equal(new[] { 100, 200, 300 }, account.dataCharacters.Select(c => (int)c.classType).OrderBy(c => c));
        foreach (DataStateCharacter character in account.dataCharacters)
        {
            Assert.Equal(character.classType + "024", character.Name);
            // Levels are checked only to lie in 21–30, so any level in that band passes.
            Assert.InRange(character.lv, 21, 30);
            Assert.Equal(character.equipmentSetBase.Take(3), character.equipmentSet.Take(3).Select(uid => account.getItemEquipment(uid).id));
            // The third passive must be one listed for the character's class.
            Assert.Contains(character.skillPassiveSet[2], DataBaseCharacter.getSkillPassiveList(character.classType));
        }
    }
}
