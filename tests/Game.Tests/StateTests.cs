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

    private static T Make<T>() where T : Component
    {
        return new GameObject(typeof(T).Name).AddComponent<T>();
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
        var userData = Make<UserData>();
        var log = new List<string>();
        userData.HintsUpdated += count => log.Add("hints " + count);
        userData.LevelFailedListener += count => log.Add("failed " + count);
        userData.InterstitialClosedListener += count => log.Add("closed " + count);
        userData.PremiumPurchasedListener += () => log.Add("premium");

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
        var userData = Make<UserData>();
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
        var userData = Make<UserData>();
        var levels = Make<LevelController>();
        Assert.Equal(Json(File("tutorial")), Json(levels.GetCurrentLevel()));

        userData.IsIntroLevelPassed = 1;
        userData.SelectedLevel = 3;
        var level = levels.GetCurrentLevel();
        Assert.Equal(Json(File("level4")), Json(level));
        level.Tiles[0].Type = 99;
        Assert.NotEqual(99, levels.GetCurrentLevel().Tiles[0].Type);
        Assert.Equal(": Teleports", levels.GetLevelTitle());
        Assert.False(levels.IsLastLevel);
        userData.SelectedLevel = levels.TotalLevels - 1;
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
        manager.LoadingTitle = Make<Text>();
        manager.PremiumPopup = new GameObject("Premium");
        manager.CrossPromoPopup = new GameObject("CrossPromo");
        manager.ChristmasPopup = new GameObject("Christmas");
        manager.BuyPremiumButton = Make<Button>();
        manager.ClosePremiumButton = Make<Button>();
        manager.CrossPromoButton = Make<Button>();
        manager.CloseCrossPromoButton = Make<Button>();
        manager.ChristmasPackButton = Make<Button>();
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
        manager.RemoveCurrentPopup();
        Assert.False(second.activeSelf);
        Assert.True(first.activeSelf);
        Assert.True(manager.IsPopupShown());
        UnityEngine.Object.Destroy(first);
        Host.Frame();
        Assert.False(manager.IsPopupShown());

        manager.ShowLoadingScene("Level 2", 1f);
        Host.Run(0.5f);
        Assert.False(manager.LoadingScene.activeSelf);
        Host.Run(0.6f);
        Assert.True(manager.LoadingScene.activeSelf);
        Assert.Equal("Level 2", manager.LoadingTitle.text);

        manager.StopLoadingScene();
        manager.ShowLoadingScene(string.Empty, 0.5f);
        manager.StopLoadingScene();
        Host.Run(1f);
        Assert.False(manager.LoadingScene.activeSelf);
    }

    [Fact]
    public void PopupManagerButtonsRaiseTheirEvents()
    {
        var userData = Make<UserData>();
        var manager = MakePopupManager();
        var log = new List<string>();
        manager.CrossPromoListener += () => log.Add("promo");

        manager.ShowPremiumPopup();
        manager.BuyPremiumListener += () => log.Add("buy");
        manager.BuyPremiumButton.onClick.Invoke();
        manager.ClosePremiumButton.onClick.Invoke();
        Assert.False(manager.PremiumPopup.activeSelf);

        manager.ShowCrossPromo();
        manager.CrossPromoButton.onClick.Invoke();
        Assert.True(userData.IsPromoClicked);
        Assert.False(manager.CrossPromoPopup.activeSelf);

        manager.ShowChristmasPopup();
        manager.ChristmasPackListener += () => log.Add("christmas");
        manager.ChristmasPackButton.onClick.Invoke();
        Assert.False(manager.IsPopupShown());

        Assert.Equal(new[] { "buy", "promo", "christmas" }, log);
    }

    [Fact]
    public void GesturesTurnDragsArrowsAndTheBackKeyIntoEvents()
    {
        Make<GesturesController>();
        var log = new List<string>();
        GesturesController.SwipeListener += direction => log.Add(direction.ToString());
        GesturesController.BackButtonListener += () => log.Add("back");

        Host.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(100, 100) });
        Host.Frame();
        Host.SetTouches(new Touch { phase = TouchPhase.Ended, position = new Vector2(140, -200) });
        Host.Frame();
        Host.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(100, 100) });
        Host.Frame();
        Host.SetTouches(new Touch { phase = TouchPhase.Ended, position = new Vector2(110, 110) });
        Host.Frame();
        Host.PressKey(KeyCode.LeftArrow);
        Host.Frame();
        Host.PressKey(KeyCode.Escape);
        Host.Frame();
        Host.Frame();

        Assert.Equal(new[] { "Down", "Left", "back" }, log);
    }
}
