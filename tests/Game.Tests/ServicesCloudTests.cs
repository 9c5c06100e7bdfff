/*
 * Checks NativesController's cloud-save sync: Google Play saved-game snapshots by default, and
 * iCloud key-value storage when the platform is iPhone. StartNatives seeds UserData's last levels
 * and makes WizzoController and AnalyticsController before NativesController. Init's results are
 * then read after Host.Frame calls. The asserts pin down three rules: merging keeps the higher
 * value of each level field separately, snapshots collapse to a single one, and a save that is a
 * bare level number is still read.
 */
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Data;
using Assets.Scripts.Game.VO;
using Assets.Scripts.Utils;
using Newtonsoft.Json;
using SA.Common.Pattern;
using UnityEngine;
using Xunit;

public class ServicesCloudTests
{
    /// <summary>
    /// Held so the tests can read the merged LastLevel and LastChristmasLevel after Init.
    /// </summary>
    private UserData _userData;

    private NativesController StartNatives(int lastLevel, int lastChristmasLevel)
    {
        _userData = ServicesSetup.Make<UserData>();
        _userData.LastLevel = lastLevel;
        _userData.LastChristmasLevel = lastChristmasLevel;
        ServicesSetup.Make<WizzoController>();
        ServicesSetup.Make<AnalyticsController>();
        return ServicesSetup.Make<NativesController>();
    }

    private static GP_SnapshotMeta[] Snapshots()
    {
        // LoadAvailableSavedGames runs before the list is read, so the result reflects what is
        // stored right now.
        var manager = Singleton<GooglePlaySavedGamesManager>.Instance;
        manager.LoadAvailableSavedGames();
        return manager.AvailableGameSaves.ToArray();
    }

    [Fact]
    public void InitLoadsAchievementsTakesTheHigherSnapshotLevelsAndKeepsOneSnapshot()
    {
        var log = ServicesSetup.Fresh();
        var saves = Singleton<GooglePlaySavedGamesManager>.Instance;
        // "Phone" holds a bare number, 7, and "Tablet" holds the JSON form. Merged with the local
        // 5 and 2, the result is max(5,7,4)=7 and max(2,6)=6.
        saves.CreateNewSnapshot("Phone", "7", null, "7", 0);
        saves.CreateNewSnapshot("Tablet", "{\"LastUnlockedLevel\":4,\"LastUnlockedChristmasLevel\":6}", null, "", 0);
        var natives = StartNatives(5, 2);

        natives.Init();
        // Init's load and save finish over the following frames, so two frames run before anything
        // is checked.
        Host.Frame();
        Host.Frame();

        Assert.Contains("Total Achievements:16", log.ToString());
        Assert.Equal(7, _userData.LastLevel);
        Assert.Equal(6, _userData.LastChristmasLevel);
        // Both source snapshots are replaced by one new snapshot under another title, whose
        // description is the merged JSON.
        var kept = Assert.Single(Snapshots());
        Assert.DoesNotContain(kept.Title, new[] {"Phone", "Tablet"});
        Assert.Equal("{\"LastUnlockedLevel\":7,\"LastUnlockedChristmasLevel\":6}", kept.Description);
    }

    [Fact]
    public void CorruptSnapshotFromAnotherDeviceIsReportedAndTheFirstRunStillReachesHome()
    {
        Play.Fresh();
        // The other device's save is JSON cut off mid-object. Starting from SplashScene must still
        // end in IntroScene, and the only error recorded must be the JsonSerializationException
        // from parsing it.
        Singleton<GooglePlaySavedGamesManager>.Instance.OtherDeviceSave("Tablet", "{\"LastUnlockedLevel\":");
        Player.Scenes.Register();
        Host.LoadScene("SplashScene");
        Player.Program.RunUntilIdle();

        Assert.Equal("IntroScene", Host.ActiveScene);
        Assert.IsType<JsonSerializationException>(Assert.Single(Host.Errors));
    }

    [Fact]
    public void ConflictWithAnotherDevicesSaveMergesTheHigherLevels()
    {
        ServicesSetup.Fresh();
        // The local levels are 12 and 3. After Init exactly one snapshot exists, and its title is
        // reused so the later saves collide with it.
        StartNatives(12, 3).Init();
        Host.Frame();
        var title = Assert.Single(Snapshots()).Title;

        // Another device saves under the same title; this one's next save meets it.
        void SaveMeeting(string otherDevicesSave, GameDataVO save)
        {
            Singleton<GooglePlaySavedGamesManager>.Instance.OtherDeviceSave(title, otherDevicesSave);
            UnityEngine.Object.FindObjectOfType<GooglePlaySaveController>().CreateNewSnapshot(save);
            Host.Frame();
            Host.Frame();
        }

        // Local 12/3 meets remote 9/5. Each field keeps the larger value, giving 12/5, which goes
        // into UserData and into the stored snapshot.
        SaveMeeting("{\"LastUnlockedLevel\":9,\"LastUnlockedChristmasLevel\":5}", new GameDataVO {LastUnlockedLevel = 12, LastUnlockedChristmasLevel = 3});

        Assert.Equal(12, _userData.LastLevel);
        Assert.Equal(5, _userData.LastChristmasLevel);
        Assert.Equal("{\"LastUnlockedLevel\":12,\"LastUnlockedChristmasLevel\":5}", Assert.Single(Snapshots()).Description);

        // An older version's save, a bare level number, is merged the same way.
        SaveMeeting("14", new GameDataVO {LastUnlockedLevel = 12, LastUnlockedChristmasLevel = 5});

        Assert.Equal(14, _userData.LastLevel);
        Assert.Equal(5, _userData.LastChristmasLevel);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ICloudLoadsABareNumberAndMergesExternalChanges()
    {
        ServicesSetup.Fresh();
        // Switching the platform sends NativesController down the iCloud path. The finally block
        // sets Android back so later tests are unaffected.
        Application.platform = RuntimePlatform.IPhonePlayer;
        try
        {
            var cloud = Singleton<iCloudManager>.Instance;
            // The bare "9" is written before Init, and after Init it wins over the local 4.
            cloud.setString("LastUnlockLevel", "9");
            StartNatives(4, 2).Init();
            Host.Frame();
            Assert.Equal(9, _userData.LastLevel);

            // An external change of 3/7 raises only the Christmas level: 9 stays because it is
            // higher than 3.
            cloud.ChangeExternally("LastUnlockLevel", "{\"LastUnlockedLevel\":3,\"LastUnlockedChristmasLevel\":7}");
            Assert.Equal(9, _userData.LastLevel);
            Assert.Equal(7, _userData.LastChristmasLevel);

            iCloudData saved = null;
            // The handler is attached before the request so it catches the answer on the next
            // frame. The stored value is the merged 9/7.
            iCloudManager.OnCloudDataReceivedAction += data => saved = data;
            cloud.requestDataForKey("LastUnlockLevel");
            Host.Frame();
            Assert.Equal("{\"LastUnlockedLevel\":9,\"LastUnlockedChristmasLevel\":7}", saved.stringValue);
        }
        finally
        {
            Application.platform = RuntimePlatform.Android;
        }
    }
}
