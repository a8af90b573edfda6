/*
 * Sets up each test with an empty temporary save folder, one GameObject carrying ClientManager and
 * DataManager, and fresh static DataManager state built from the configured default account.
 * Dispose deactivates the managers, clears the static UI `main` references and deletes the folder.
 * The helpers build accounts and characters and find and decrypt save files.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// DataManager's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a save folder of its own, a scene with ClientManager and DataManager, and the
/// shipped new account.
/// </summary>
public class GameTest : IDisposable
{
    protected GameObject managers = new GameObject("Managers");
    protected DataManager dataManager;

    public GameTest()
    {
        // A new temporary directory per test instance means each test starts with no save files on
        // disk.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Application.isEditor = false;
        managers.AddComponent<ClientManager>();
        dataManager = managers.AddComponent<DataManager>();
        DataManager.dataAccount = NewAccount();
        DataManager.characterBattleParameter = new DataManager.CharacterBattleParameter();
        DataManager.battleProgress = new DataManager.BattleProgress();
    }

    public void Dispose()
    {
        managers.SetActive(false);
        UILobby.main = null;
        UIPlay.main = null;
        UIInitialize.main = null;
        Directory.Delete(Application.persistentDataPath, true);
    }

    protected static DataStateAccount NewAccount()
    {
        // Serializing the default data and parsing it back gives the test its own account object,
        // so changes made by a test do not reach ConfigAccount's defaultData.
        return JsonUtility.FromJson<DataStateAccount>(JsonUtility.ToJson(ConfigAccount.GetData().defaultData));
    }

    protected static DataStateCharacter Character()
    {
        return DataManager.dataAccount.getCurrentCharacter();
    }

    protected static DataStateCharacter Character(long markID, int markIndex = 0)
    {
        // markID and markIndex give the owning account and the character's place in it, as the
        // tests' expected lists show.
        return new DataStateCharacter() { State = DataStateCharacter.States.Active, markID = markID, markIndex = markIndex };
    }

    protected static string SaveFile(string name)
    {
        // Single throws unless exactly one file named `name` with any extension exists, so a
        // missing or duplicated save fails the test.
        return Directory.GetFiles(Application.persistentDataPath, name + ".*").Single();
    }

    protected static string Decrypt(string file)
    {
        return Encryption.Decrypt(File.ReadAllText(file), ClientManager.main.localkey);
    }
}
