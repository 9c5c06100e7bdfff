using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Game.Map;
using Assets.Scripts.Utils;
using I2.Loc;
using UnityEngine;
using Xunit;

// The start, the home screen, the level map and its paywall, played through the player's commands.
public class HomeMapTests
{
    private readonly List<string> _scenes = new List<string>();
    private bool _adShown;

    // Starts the game on the progress kept in that folder, in that system language, for 12 s of
    // game time: the scenes shown on the way and whether an ad paused the game's audio.
    private void Launch(string dataPath, SystemLanguage language)
    {
        Host.Reset();
        Host.DataPath = dataPath;
        Application.systemLanguage = language;
        Player.Scenes.Register();
        Host.LoadScene("SplashScene");
        _scenes.Clear();
        _adShown = false;
        for (int frame = 0; frame < 12 * 60; frame++)
        {
            Host.Frame();
            _adShown |= AudioListener.pause;
            if (_scenes.LastOrDefault() != Host.ActiveScene) _scenes.Add(Host.ActiveScene);
        }
    }

    [Fact]
    public void IntroVideoOnlyOnTheFirstRunAndTheSplashTakesTheSystemLanguage()
    {
        var dataPath = Directory.CreateTempSubdirectory().FullName;
        Launch(dataPath, SystemLanguage.French);
        Assert.Equal(new[] {"SplashScene", "IntroMovieScene", "IntroScene"}, _scenes);
        Assert.Equal("Niveau", LocalizationManager.GetTermTranslation("level"));
        Assert.True(_adShown);

        // Later runs go straight home; with ads removed, no intro ad; play opens the map.
        var userData = Play.Find<UserData>();
        userData.IsIntroLevelPassed = 1;
        userData.AdsRemoved = true;
        Host.Quit();
        Launch(dataPath, SystemLanguage.Spanish);
        Assert.Equal(new[] {"SplashScene", "IntroScene"}, _scenes);
        Assert.Equal("Nivel", LocalizationManager.GetTermTranslation("level"));
        Assert.False(_adShown);
        Play.Do("click PlayButton");
        Assert.Equal("MapScene", Host.ActiveScene);

        // A language the terms file lacks falls back to English.
        Host.Quit();
        Launch(dataPath, SystemLanguage.German);
        Assert.Equal("English", LocalizationManager.CurrentLanguage);
        Assert.Empty(Host.Errors);
    }

    // Past the intro level, with that last level won and selected, from home to the map.
    private static MapController OpenMap(int lastLevel, int selectedLevel)
    {
        var userData = Play.Start();
        userData.IsIntroLevelPassed = 1;
        userData.LastLevel = lastLevel;
        userData.SelectedLevel = selectedLevel;
        Play.Do("click PlayButton");
        return Play.Find<MapController>();
    }

    private static MapTileController Tile(MapController map, int level)
    {
        return map._tiles[level].Obj.GetComponent<MapTileController>();
    }

    [Fact]
    public void MapShowsTheProgressAndScrollsWithinItsBounds()
    {
        var map = OpenMap(5, 2);

        for (int level = 0; level <= UserData.LAST_FREE_LEVEL_NUMBER + 1; level++)
        {
            var tile = Tile(map, level);
            var label = tile.GetComponentInChildren<TextMesh>();
            Assert.Equal(level, tile.LevelNumber);
            Assert.Equal((level + 1).ToString(), label.text);
            Assert.Equal(level <= 5, tile.IsActive());
            Assert.Equal(tile.Colors[level <= 5 ? level / 20 : 5], label.color);
        }
        Assert.Equal(Tile(map, 2).transform.position, map.Player.transform.position);
        // One poster per 20 levels: the first lit, the rest greyed out.
        Assert.Equal(1f, map.Posters[0].GetComponent<SpriteRenderer>().color.a);
        Assert.All(map.Posters.Skip(1), p => Assert.Equal(0x58 / 255f, p.GetComponent<SpriteRenderer>().color.a, 4));

        var start = map.LevelContainer.transform.position.x;
        Play.Do("left");
        Assert.InRange(map.LevelContainer.transform.position.x, -70f, -5f);
        // A drag moves the map as far back as forth; an up or down one doesn't move it sideways.
        Play.Do("right", "up", "down");
        Assert.Equal(start, map.LevelContainer.transform.position.x, 3);
        Play.Do(Enumerable.Repeat("left", 10).ToArray());
        Assert.Equal(-70f, map.LevelContainer.transform.position.x);
        Play.Do(Enumerable.Repeat("right", 10).ToArray());
        Assert.Equal(0f, map.LevelContainer.transform.position.x);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TappingALevelTeleportsThereAndLoadsItLockedOnesDoNothingBackGoesHome()
    {
        var map = OpenMap(5, 2);
        var userData = Play.Find<UserData>();
        var popups = Play.Find<PopupManager>();

        Play.Do("tap 7");
        Assert.Equal("MapScene", Host.ActiveScene);
        Assert.Equal(2, userData.SelectedLevel);
        Assert.Equal(Tile(map, 2).transform.position, map.Player.transform.position);

        Assert.Null(Player.Program.Do(new[] {"tap", "5"}));
        Host.Run(1);
        Assert.Equal(Tile(map, 4).transform.position, map.Player.transform.position);
        Assert.False(popups.LoadingScene.activeSelf);
        Player.Program.RunUntilIdle();
        Assert.Equal("GameScene", Host.ActiveScene);
        Assert.Equal(4, userData.SelectedLevel);

        // The selected level loads at once, its number and title on the loading screen.
        Host.LoadScene("MapScene");
        Player.Program.RunUntilIdle();
        Assert.Null(Player.Program.Do(new[] {"tap", "5"}));
        Host.Frame();
        Assert.True(popups.LoadingScene.activeSelf);
        Assert.StartsWith("Level 5", popups.LoadingTitle.text);
        Host.Run(1.1f);
        Assert.Equal("GameScene", Host.ActiveScene);

        Host.LoadScene("MapScene");
        Player.Program.RunUntilIdle();
        Play.Do("back");
        Assert.Equal("IntroScene", Host.ActiveScene);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void FreePlayerWinningTheLastFreeLevelGetsThePremiumPopupOnTheMapAndBuyingUnlocksNothing()
    {
        const int firstPaid = UserData.LAST_FREE_LEVEL_NUMBER + 1;
        var userData = Play.AtLevel(firstPaid - 1);
        var popups = Play.Find<PopupManager>();
        string asked = null;
        AndroidInAppPurchaseManager.ActionProductPurchased += result => asked = result.Purchase.SKU;

        // The 20th level won: the rate prompt, the level-complete screen, then Next leads to the map.
        Play.Do("right", "right", "right", "right", "click LaterButton", "click NextButton");
        Assert.Equal("MapScene", Host.ActiveScene);
        var map = Play.Find<MapController>();
        Assert.True(popups.PremiumPopup.activeSelf);
        Assert.Equal(firstPaid, userData.SelectedLevel);
        Assert.False(Tile(map, firstPaid).IsActive());

        Play.Do("click BuyPremiumButton");
        Assert.Equal(StoreController.PremiumId, asked);
        Assert.False(userData.IsPremium);
        Assert.True(popups.PremiumPopup.activeSelf);
        Assert.False(Tile(map, firstPaid).IsActive());

        // Closed, it comes back on a tap on the paid level, which doesn't open.
        Play.Do("click ClosePremiumButton");
        Assert.False(popups.PremiumPopup.activeSelf);
        Play.Do("tap " + (firstPaid + 1));
        Assert.True(popups.PremiumPopup.activeSelf);
        Assert.Equal("MapScene", Host.ActiveScene);
        Assert.Empty(Host.Errors);
    }
}
