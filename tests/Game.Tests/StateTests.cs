/*
 * Unit tests for UserData, LevelController, PopupManager and GesturesController, with the
 * constructor running Play.Fresh before every test. Json serialises both sides so that levels
 * compare by content, and File loads the expected level through Resources, the same source the
 * game reads.
 */
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Game.VO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StateTests
{
    public StateTests()
    {
        Play.Fresh();
    }

    private static string Json(object value)
    {
        return JsonConvert.SerializeObject(value);
    }

    private static LevelVO File(string name)
    {
        return JsonConvert.DeserializeObject<LevelVO>(Resources.Load<TextAsset>("Levels/" + name).text);
    }

    [Fact]
    public void UserDataRaisesItsEventsWithTheCounts()
    {
        var userData = ServicesSetup.Make<UserData>();
        var log = new List<string>();
        userData.HintsUpdated += count => log.Add("hints " + count);
        userData.LevelFailedListener += count => log.Add("failed " + count);
        userData.InterstitialClosedListener += count => log.Add("closed " + count);
        userData.PremiumPurchasedListener += () => log.Add("premium");

        // Setting 2 raises "hints 2", and SetBoardHintReceived adds one, raising "hints 3". The
        // failure and interstitial events carry running counts, and the second IsPremium = true
        // raises nothing more.
        userData.HintsAvailable = 2;
        userData.SetBoardHintReceived();
        userData.IncrementLevelFailure();
        userData.IncrementLevelFailure();
        userData.IncrementInterstitialClosed();
        userData.IsPremium = true;
        userData.IsPremium = true;

        Assert.Equal(new[] { "hints 2", "hints 3", "failed 1", "failed 2", "closed 1", "premium" }, log);
    }

    [Fact]
    public void FreePlayersAreBroughtBackToTheFirstPaidLevelOnBothMaps()
    {
        var userData = ServicesSetup.Make<UserData>();
        // Free players are sent back to LAST_FREE+1 on both maps. Once IsDeprecated is set, the
        // selected level stays at LAST_FREE+3.
        userData.SelectedLevel = UserData.LAST_FREE_LEVEL_NUMBER + 3;
        userData.SelectedChristmasLevel = UserData.LAST_FREE_CHRISTMAS_LEVEL_NUMBER + 2;

        userData.DecreaseSelectedLevelForNotPremiumUsers();
        Assert.Equal(UserData.LAST_FREE_LEVEL_NUMBER + 1, userData.SelectedLevel);
        Assert.Equal(UserData.LAST_FREE_CHRISTMAS_LEVEL_NUMBER + 1, userData.SelectedChristmasLevel);

        userData.SelectedLevel = UserData.LAST_FREE_LEVEL_NUMBER + 3;
        userData.IsDeprecated = true;
        userData.DecreaseSelectedLevelForNotPremiumUsers();
        Assert.Equal(UserData.LAST_FREE_LEVEL_NUMBER + 3, userData.SelectedLevel);
    }

    [Fact]
    public void LevelControllerGivesTheIntroThenTheSelectedLevelAfresh()
    {
        var userData = ServicesSetup.Make<UserData>();
        var levels = ServicesSetup.Make<LevelController>();
        // Before the intro is passed, the current level is always the tutorial.
        Assert.Equal(Json(File("tutorial")), Json(levels.GetCurrentLevel()));

        userData.IsIntroLevelPassed = 1;
        userData.SelectedLevel = 3;
        var level = levels.GetCurrentLevel();
        // SelectedLevel 3 loads "level4", so the level index is zero-based while the file names
        // start at 1.
        Assert.Equal(Json(File("level4")), Json(level));
        level.Tiles[0].Type = 99;
        // Changing the returned level does not affect the next call, so every call gives a fresh
        // copy.
        Assert.NotEqual(99, levels.GetCurrentLevel().Tiles[0].Type);
        Assert.Equal(": Teleports", levels.GetLevelTitle());
        Assert.False(levels.IsLastLevel);
        userData.SelectedLevel = levels.TotalLevels - 1;
        // IsLastLevel is true only at TotalLevels-1. On the Christmas map, index 1 loads
        // "christmas-level2" and index 3 is the last level.
        Assert.True(levels.IsLastLevel);
        userData.SelectedLevel = 0;
        Assert.Null(levels.GetLevelTitle());

        userData.IsChristmasMap = true;
        userData.SelectedChristmasLevel = 1;
        Assert.Equal(Json(File("christmas-level2")), Json(levels.GetCurrentLevel()));
        Assert.False(levels.IsLastLevel);
        userData.SelectedChristmasLevel = 3;
        Assert.True(levels.IsLastLevel);
    }

    private static PopupManager MakePopupManager()
    {
        var go = new GameObject("PopupManager");
        go.SetActive(false);
        var manager = go.AddComponent<PopupManager>();
        manager.LoadingScene = new GameObject("Loading");
        manager.LoadingScene.SetActive(false);
        manager.LoadingTitle = ServicesSetup.Make<Text>();
        manager.PremiumPopup = new GameObject("Premium");
        manager.CrossPromoPopup = new GameObject("CrossPromo");
        manager.ChristmasPopup = new GameObject("Christmas");
        manager.BuyPremiumButton = ServicesSetup.Make<Button>();
        manager.ClosePremiumButton = ServicesSetup.Make<Button>();
        manager.CrossPromoButton = ServicesSetup.Make<Button>();
        manager.CloseCrossPromoButton = ServicesSetup.Make<Button>();
        manager.ChristmasPackButton = ServicesSetup.Make<Button>();
        go.SetActive(true);
        return manager;
    }

    [Fact]
    public void PopupManagerStacksPopupsAndShowsTheOverlayAfterItsDelay()
    {
        var manager = MakePopupManager();
        var first = new GameObject("first");
        var second = new GameObject("second");
        manager.ShowPopup(first);
        manager.ShowPopup(second);
        // Popups stack: removing the current one hides "second" and leaves "first" shown.
        // Destroying "first" and running a frame leaves nothing shown.
        manager.RemoveCurrentPopup();
        Assert.False(second.activeSelf);
        Assert.True(first.activeSelf);
        Assert.True(manager.IsPopupShown());
        UnityEngine.Object.Destroy(first);
        Host.Frame();
        Assert.False(manager.IsPopupShown());

        // The overlay waits for its 1 second delay: it is still hidden after 0.5 seconds and shown
        // after 1.1, with the given title.
        manager.ShowLoadingScene("Level 2", 1f);
        Host.Run(0.5f);
        Assert.False(manager.LoadingScene.activeSelf);
        Host.Run(0.6f);
        Assert.True(manager.LoadingScene.activeSelf);
        Assert.Equal("Level 2", manager.LoadingTitle.text);

        manager.StopLoadingScene();
        // Stopping right after showing cancels the pending overlay, so it is still hidden after a
        // full second.
        manager.ShowLoadingScene(string.Empty, 0.5f);
        manager.StopLoadingScene();
        Host.Run(1f);
        Assert.False(manager.LoadingScene.activeSelf);
    }

    [Fact]
    public void GesturesTurnDragsArrowsAndTheBackKeyIntoEvents()
    {
        ServicesSetup.Make<GesturesController>();
        var log = new List<string>();
        GesturesController.SwipeListener += direction => log.Add(direction.ToString());
        GesturesController.BackButtonListener += () => log.Add("back");

        Host.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(100, 100) });
        Host.Frame();
        // The drag moves by (40,-300). The vertical part dominates, so it reads as Down.
        Host.SetTouches(new Touch { phase = TouchPhase.Ended, position = new Vector2(140, -200) });
        Host.Frame();
        Host.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(100, 100) });
        Host.Frame();
        // A drag of (10,10) raises no event, so very short drags are ignored.
        Host.SetTouches(new Touch { phase = TouchPhase.Ended, position = new Vector2(110, 110) });
        Host.Frame();
        Host.PressKey(KeyCode.LeftArrow);
        Host.Frame();
        // Escape raises the back event, and the extra frame gives it time to be reported.
        Host.PressKey(KeyCode.Escape);
        Host.Frame();
        Host.Frame();

        Assert.Equal(new[] { "Down", "Left", "back" }, log);
    }
}
