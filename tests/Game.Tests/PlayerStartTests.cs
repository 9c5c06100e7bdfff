using Assets.Scripts;
using Assets.Scripts.UIControllers;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

// The start: the player's scene builders take a first run from the splash through the intro video
// to home, and the intro level is won by its moves, the swipe arrow showing the turns.
public class PlayerStartTests
{
    [Fact]
    public void FirstRunReachesHomeAndWinsTheIntroLevel()
    {
        var userData = Play.Start();
        Assert.Equal("IntroScene", Host.ActiveScene);

        Play.Do("click PlayButton");
        Assert.Contains("Start:Level0pack0", GameAnalytics.Events);
        // Before each move: the arrow's turn (0 right, 90 up, 180 left, 270 down) at the steps the
        // path turns, no arrow between.
        var moves = new[] { "right", "right", "right", "up", "up", "up", "left", "left", "left", "down" };
        var arrows = new float?[] { 0, null, null, 90, null, null, 180, null, null, 270 };
        for (var step = 0; step < moves.Length; step++)
        {
            var arrow = Play.Find<TutorialController>();
            Assert.Equal(arrows[step], arrow == null ? (float?)null : Mathf.Round(arrow.transform.localEulerAngles.z));
            Play.Do(moves[step]);
        }

        Assert.Equal(1, userData.IsIntroLevelPassed);
        Assert.Equal("MapScene", Host.ActiveScene);
        Assert.Empty(Host.Errors);
    }
}
