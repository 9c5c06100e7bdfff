/*
 * Plays whole journeys through the game's scenes with scripted steps. Play.Start or Play.AtLevel
 * sets up a player and its UserData, and Play.Do feeds clicks, taps, moves and waits. Each test
 * then checks the active scene, the popups shown, UserData flags, scheduled notifications or
 * analytics events.
 */
using Assets.Scripts;
using Assets.Scripts.Game.Map;
using GameAnalyticsSDK;
using Notifications;
using Player;
using UnityEngine;
using Xunit;

// The Christmas pack (its tile, its popup, its map and the way back), the end of the game, the
// cross-promotion sticker on home and the video notification.
public class SeasonEndTests
{
    private static bool Shown(string popup)
    {
        // p != null uses UnityEngine.Object's ==, so a popup that is destroyed but still listed
        // counts as not shown, and so does an inactive one.
        return Scenes.Popups.Exists(p => p != null && p.name == popup && p.activeInHierarchy);
    }

    // Frames, one at a time, until the scene is loaded and started.
    private static void FramesUntil(string scene)
    {
        // The cap of 1200 frames turns a scene that never loads into a failed assert rather than
        // an endless loop.
        for (var i = 0; i < 1200 && Host.ActiveScene != scene; i++) Host.Frame();
        Assert.Equal(scene, Host.ActiveScene);
        Host.Frame();
    }

    [Fact]
    public void ChristmasTileWarnsBelowItsLevelThenSwitchesMapsBothWays()
    {
        var userData = Play.Start();
        userData.IsIntroLevelPassed = 1;
        Play.Do("click PlayButton", "tap christmas");
        Assert.True(Shown("ChristmasWarnPopup"));
        // Submitting the warning only closes it and leaves the player on MapScene.
        Play.Do("click SubmitButton");
        Assert.False(Shown("ChristmasWarnPopup"));
        Assert.Equal("MapScene", Host.ActiveScene);

        // A free player past the last free Christmas level: back over the premium popup only closes it.
        userData.LastLevel = 8;
        userData.LastChristmasLevel = UserData.LAST_FREE_CHRISTMAS_LEVEL_NUMBER + 1;
        Play.Do("tap christmas");
        // The tap still opens the Christmas map and sets IsChristmasMap, but the premium popup
        // shows on arrival.
        Assert.Equal("ChristmasMapScene", Host.ActiveScene);
        Assert.True(userData.IsChristmasMap);
        Assert.True(Shown("PremiumPopup"));
        Play.Do("back");
        Assert.False(Shown("PremiumPopup"));
        Assert.Equal("ChristmasMapScene", Host.ActiveScene);

        // Tapping the Christmas tile again from the Christmas map leads back to MapScene and
        // clears IsChristmasMap.
        Play.Do("tap christmas");
        Assert.Equal("MapScene", Host.ActiveScene);
        Assert.False(userData.IsChristmasMap);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ChristmasPopupAtItsLevelOpensTheChristmasMap()
    {
        var userData = Play.AtLevel(7);
        Play.Do("click SubmitButton", "up", "up", "right", "right", "right", "click NextButton");
        Assert.Equal(8, userData.SelectedLevel);
        Assert.True(Shown("ChristmasPopup"));
        Assert.True(userData.IsChristmasPopupShown);

        Play.Do("click ChristmasPackButton");
        Assert.Equal("ChristmasMapScene", Host.ActiveScene);
        Assert.True(userData.IsChristmasMap);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ChristmasLevelsUnlockInTurnAndThePassedPackLeadsBackOnce()
    {
        var userData = Play.Start();
        userData.IsIntroLevelPassed = 1;
        userData.IsPremium = true;
        userData.LastLevel = 8;
        userData.IsChristmasMap = true;
        userData.SelectedChristmasLevel = userData.LastChristmasLevel = 2;
        Play.Do("click PlayButton", "tap 4");
        Assert.Equal("ChristmasMapScene", Host.ActiveScene);
        var map = Play.Find<ChristmasMapController>();
        // Tapping 4 leaves the scene unchanged: tile index 3 is inactive, and the player still
        // stands on tile index 2.
        Assert.False(map._tiles[3].Obj.GetComponent<MapTileController>().IsActive());
        Assert.Equal(map._tiles[2].Obj.transform.position, map.Player.transform.position);

        Play.Do("tap 3", "right", "up", "right", "right", "click NextButton");
        Assert.Equal("GameScene", Host.ActiveScene);
        // Finishing level 3 and pressing Next raises both LastChristmasLevel and
        // SelectedChristmasLevel to 3.
        Assert.Equal(3, userData.LastChristmasLevel);
        Assert.Equal(3, userData.SelectedChristmasLevel);

        Play.Do("right", "right");
        Assert.True(userData.IsChristmasPackPassed);
        Play.Do("click NextButton", "wait 10");
        // Next and ten seconds of waiting lead back to MapScene once. Both IsChristmasMap and
        // IsChristmasPackPassed are cleared.
        Assert.Equal("MapScene", Host.ActiveScene);
        Assert.False(userData.IsChristmasMap);
        Assert.False(userData.IsChristmasPackPassed);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LastLevelWalksOntoTheLiftingExitThenPlaysTheOutroAndGoesHome()
    {
        var userData = Play.AtLevel(UserData.LAST_FREE_LEVEL_NUMBER + 1);
        userData.IsPremium = true;
        Play.Do("right", "right", "click LaterButton");
        Assert.True(userData.IsGamePassed);

        // The click goes straight to Program.Do, which must return null, so the frames after it
        // can be stepped one at a time.
        Assert.Null(Program.Do(new[] { "click", "NextButton" }));
        FramesUntil("MapScene");
        var exit = Play.Find<MapExitTileController>();
        var player = Play.Find<MapController>().Player;
        // Allows up to 600 frames for the player to walk onto the exit, seen when the player
        // becomes the exit's child.
        for (var i = 0; i < 600 && player.transform.parent != exit.transform; i++) Host.Frame();
        Assert.Equal(exit.transform, player.transform.parent);
        Host.Run(2.4f);
        Assert.True(exit.transform.localPosition.y > 0);

        FramesUntil("IntroMovieScene");
        Assert.Equal("outroVideo.mp4", Play.Find<MediaPlayerCtrl>().m_strFileName);
        Assert.False(userData.IsGamePassed);
        Program.RunUntilIdle();
        Assert.Equal("IntroScene", Host.ActiveScene);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void CrossPromoStickerSlidesInOpensThePromoAndStaysGoneOnceClicked()
    {
        var userData = Play.Start();
        var sticker = Play.Find<CrossPromoController>();
        Assert.Equal(0, sticker.buttonTransform.anchoredPosition.y);

        Play.Do("click CrossPromoSticker");
        Assert.True(Shown("CrossPromoPopup"));
        Play.Do("click CloseCrossPromoButton", "click CrossPromoSticker", "click CrossPromoButton");
        Assert.False(Shown("CrossPromoPopup"));
        Assert.True(userData.IsPromoClicked);
        Assert.False(sticker.gameObject.activeSelf);

        Play.Do("click PlayButton", "click HomeButton");
        Assert.Equal("IntroScene", Host.ActiveScene);
        // Once clicked, the sticker stays away: back on home, no CrossPromoController is found.
        Assert.Null(Play.Find<CrossPromoController>());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WatchedVideoSchedulesTheNotificationOnlyOnceNotifyIsOn()
    {
        var userData = Play.AtLevel(4);
        Play.Do("click HintButton", "click WatchButton");
        Assert.True(Shown("NotifyPopup"));
        // While notify is still off, a watched video offers the popup but schedules nothing.
        Assert.Empty(LocalNotifications.Scheduled);
        Play.Do("click NotifyButton");
        Assert.True(userData.IsNotifyEnabled);

        // Cleared so that the next asserts count only what the second video schedules.
        LocalNotifications.Scheduled.Clear();
        userData.HintsAvailable = 0;
        Play.Do("click HintButton", "click WatchButton");
        Assert.False(Shown("NotifyPopup"));
        Assert.Equal(1, userData.HintsAvailable);
        var notification = Assert.Single(LocalNotifications.Scheduled);
        // The notification fires one hour after the recorded ad time, and the hint count has gone
        // from 0 to 1.
        Assert.Equal(userData.IncentivizedAdShownTimestamp.AddHours(1), notification.FireTime);
        Assert.Empty(Host.Errors);

        // Tapped, it opens the game again, which reports it.
        var dataPath = Host.DataPath;
        Host.Quit();
        Host.Reset();
        // DataPath is carried over the reset, and Application.persistentDataPath reads
        // Host.DataPath, so the relaunch reads the same place.
        Host.DataPath = dataPath;
        LocalNotifications.LaunchedBy = notification;
        Host.LoadScene("SplashScene");
        Program.RunUntilIdle();
        // The relaunch reports the same name SendLocalNotificationIdLoadedEvent produced in
        // AnalyticsTests.
        Assert.Contains("notification:local:videoAvailable", GameAnalytics.Events);
    }
}
