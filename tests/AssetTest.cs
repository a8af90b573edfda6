using System.Collections;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using Xunit;

public class AssetTest : GameTest
{
    string mirror;

    public AssetTest()
    {
        mirror = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "mirror")).FullName;
        // Bundles loaded by an earlier fact would otherwise satisfy assetLoad without any preload.
        DataManager.assetBundleLoaded.Clear();
        DataManager.assetResourceType = DataManager.AssetResourceTypes.OnlineBundle;
        DataManager.assetBundleLoad_MirrorIndex = 1;
        Application.platform = RuntimePlatform.Android;
        Config.systemConfig.bundleAndroid = new[] { "unused", "file://" + mirror + "/" };
    }

    void RunFrames()
    {
        // Ten frames of 0.1 s give the coroutine time for its yields; the stub loads at once, so
        // each yield waits only a frame.
        for (int i = 0; i < 10; i++)
        {
            PlayerLoop.RunFrame(0.1f);
        }
    }

    [Fact]
    public void OnlinePathIsThePlatformsMirror()
    {
        Config.systemConfig.bundleiOS = new[] { "a", "ios" };
        // Each platform uses entry 1 of its own mirror list; a platform with no list, such as
        // Linux, gets the empty string.
        Assert.Equal("file://" + mirror + "/", dataManager.getAssetBundleLoad_OnlinePath());
        Application.platform = RuntimePlatform.IPhonePlayer;
        Assert.Equal("ios", dataManager.getAssetBundleLoad_OnlinePath());
        Application.platform = RuntimePlatform.LinuxPlayer;
        Assert.Equal(string.Empty, dataManager.getAssetBundleLoad_OnlinePath());
    }

    [Fact]
    public void BundleIsDownloadedCachedAndReusedFromTheCopy()
    {
        // A bundle is a zip here; its first entry, main.txt, is what a null asset name loads.
        using (ZipArchive zip = ZipFile.Open(Path.Combine(mirror, "asb_test.unity3d"), ZipArchiveMode.Create))
        {
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry("main.txt").Open()))
            {
                writer.Write("first");
            }
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry("skill.json").Open()))
            {
                writer.Write("{\"cooldown\": 3}");
            }
        }
        dataManager.StartCoroutine(dataManager.assetBundlePreloading(new[] { "asb_test.unity3d" }));
        RunFrames();
        // The preload empties the streaming list and keeps a copy of the downloaded bundle in the
        // save folder.
        Assert.Empty(DataManager.assetBundleStreamingList);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "asb_test.unity3d")));
        Assert.Equal("first", DataManager.assetLoad<string>("asb_test.unity3d", null, null));
        // A named asset is matched by file name without extension and, for a type other than
        // string or object, parsed from JSON, so skill gives cooldown 3.
        Assert.Equal(3f, DataManager.assetLoad<DataBaseSkill>("asb_test.unity3d", "skill", null).cooldown);

        // With the mirror gone the copy in the save folder still loads.
        Directory.Delete(mirror, true);
        DataManager.assetBundleLoaded.Clear();
        dataManager.StartCoroutine(dataManager.assetBundlePreloading(new[] { "asb_test.unity3d" }));
        RunFrames();
        // This time the preload uses the saved copy; an empty name, like null, gives the main
        // asset.
        Assert.Equal("first", DataManager.assetLoad<object>("asb_test.unity3d", string.Empty, null));

        DataManager.assetResourceType = DataManager.AssetResourceTypes.Assets;
        // In Assets mode bundles are not consulted, so even the loaded bundle yields null.
        Assert.Null(DataManager.assetLoad<string>("asb_test.unity3d", null, null));
    }

    [Fact]
    public void FailedBundleIsLoggedEndsThePreloadAndIsTriedAgain()
    {
        string[] names = new[] { "asb_missing.unity3d" };
        IEnumerator preload = dataManager.assetBundlePreloading(names);
        dataManager.StartCoroutine(preload);
        RunFrames();
        // A failed download leaves exactly one log, prefixed with the bundle name, and still
        // empties the streaming list.
        Assert.StartsWith("Error Download Asset Bundle (asb_missing.unity3d): ", Assert.Single(ClientManager.main.logs));
        Assert.Empty(DataManager.assetBundleStreamingList);
        Assert.False(preload.MoveNext());
        Assert.Null(DataManager.assetLoad<string>("asb_missing.unity3d", null, null));

        // A broken copy in the save folder fails the same way.
        string copy = Path.Combine(Application.persistentDataPath, "asb_missing.unity3d");
        // A save-folder copy that is not a zip is read instead of a download and fails with its
        // own prefix, as the second log entry.
        File.WriteAllText(copy, "not a bundle");
        preload = dataManager.assetBundlePreloading(names);
        dataManager.StartCoroutine(preload);
        RunFrames();
        Assert.StartsWith("Error Download Asset Bundle from Local Storage (asb_missing.unity3d): ", ClientManager.main.logs[1]);
        Assert.False(preload.MoveNext());

        File.Delete(copy);
        // A valid zip with one empty entry replaces the broken copy; the next preload loads it, so
        // the earlier failure is not remembered, and the main asset is the empty string.
        using (ZipArchive zip = ZipFile.Open(copy, ZipArchiveMode.Create))
        {
            zip.CreateEntry("main.txt");
        }
        dataManager.StartCoroutine(dataManager.assetBundlePreloading(names));
        RunFrames();
        Assert.Equal(string.Empty, DataManager.assetLoad<string>("asb_missing.unity3d", null, null));
    }

    [Fact]
    public void BundleNameListsNameEachAsset()
    {
        string[] defaults = DataManager.assetGetStreamingBundleList_DefaultObject();
        Assert.Equal(19, defaults.Length);
        Assert.Equal(new[] { "asb_wpn300000.unity3d", "asb_eqm382001.unity3d" }, new[] { defaults[6], defaults[17] });

        DataStateCharacter character = new DataStateCharacter() { classType = DataBaseCharacter.types.Archer, equipmentSetBase = new[] { 5, -1, 351000, -1, -1, -1 } };
        // An Archer gives the asb_chaelo body and hair bundles; slot 0 id 5 becomes asb_wpn000005,
        // padded to six digits, slot 2 id 351000 becomes asb_eqm351000, and -1 slots add nothing.
        Assert.Equal(new[] { "asb_chaelo.unity3d", "asb_chaelo_hair.unity3d", "asb_wpn000005.unity3d", "asb_eqm351000.unity3d" }, DataManager.assetGetStreamingBundleList_Character(character));

        // Repeats are kept: asb_mon001002 appears twice for battle 101.
        Assert.Equal(new[] { "asb_mon001001.unity3d", "asb_mon001002.unity3d", "asb_mon001002.unity3d", "asb_mon001003.unity3d", "asb_mon002001.unity3d" }, DataManager.assetGetStreamingBundleList_Monster(DataBase.AccessData<DataBaseBattle>(101)));
        Assert.Equal(new[] { "asb_bgm03.unity3d" }, DataManager.assetGetStreamingBundleList_BGM(BGMControl.Tracks.Boss));
    }
}
