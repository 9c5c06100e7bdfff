using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.Utils;
using UnityEngine;
using Xunit;

// Ads through HeyzapController, which finds UserData as the game does; the set level and the
// restart count are 3, as the splash scene sets them. An ad plays for 2 s of game time.
public class AdsTests
{
    private UserData _userData;
    private HeyzapController _ads;
    private int _closed;

    private void StartAds(int selectedLevel)
    {
        Play.Fresh();
        _userData = new GameObject("UserData").AddComponent<UserData>();
        _userData.SelectedLevel = selectedLevel;
        _userData.InterstitialClosedListener += count => _closed = count;
        _ads = new GameObject("HeyzapController").AddComponent<HeyzapController>();
        foreach (var field in new[] {"_levelsPlayedBeforeShowAd", "_attemptCountForAd"})
        {
            // The fields are private, so they are set by reflection; a renamed field makes
            // GetField return null and this line throw.
            typeof(HeyzapController).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_ads, 3);
        }
        Host.Frame();
    }

    [Fact]
    public void NextLevelInterstitialOnlyAfterTheSetLevelAndWithAdsKept()
    {
        StartAds(3);
        _ads.ShowNextLevelInterstitialAd();
        _userData.SelectedLevel = 4;
        _userData.AdsRemoved = true;
        _ads.ShowNextLevelInterstitialAd();
        // Three seconds outlast an ad, so a count still at 0 shows neither request played one:
        // level 3 is not past the set level, and level 4 has ads removed.
        Host.Run(3);
        Assert.Equal(0, _closed);

        _userData.AdsRemoved = false;
        _ads.ShowNextLevelInterstitialAd();
        Assert.True(AudioListener.pause);
        Host.Run(3);
        Assert.False(AudioListener.pause);
        Assert.Equal(1, _closed);
    }

    [Fact]
    public void RestartInterstitialOnEveryThirdRestartAfterTheSetLevel()
    {
        StartAds(3);
        for (int restart = 1; restart <= 3; restart++)
        {
            _ads.ShowRestartLevelInterstitialAd();
            Host.Run(3);
        }
        Assert.Equal(0, _closed);

        // The sixth restart finds no ad loaded (the third used it up): that request only fetches.
        _userData.SelectedLevel = 4;
        var closed = new[] {0, 0, 1, 1, 1, 1, 1, 1, 2};
        for (int restart = 1; restart <= 9; restart++)
        {
            _ads.ShowRestartLevelInterstitialAd();
            Host.Run(3);
            // Each entry is the count after that restart: restart 3 reads closed[2], which is 1,
            // the first ad.
            Assert.Equal(closed[restart - 1], _closed);
        }
    }

    [Fact]
    public void RewardComesWhenTheVideoCompletes()
    {
        StartAds(4);
        int rewards = 0;

        Assert.True(_ads.ShowIncentivizedAd(() => rewards++));
        Assert.True(AudioListener.pause);
        Assert.Equal(0, rewards);

        Host.Run(3);
        Assert.Equal(1, rewards);
        Assert.False(AudioListener.pause);
        // A rewarded video never raises the interstitial-closed count.
        Assert.Equal(0, _closed);
    }
}
