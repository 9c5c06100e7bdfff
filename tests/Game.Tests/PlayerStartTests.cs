using Assets.Scripts;
using UnityEngine;
using Xunit;

// The start: the player's scene builders take a first run from the splash through the intro video
// to home, and the intro level is won by its moves.
public class PlayerStartTests
{
    [Fact]
    public void FirstRunReachesHomeAndWinsTheIntroLevel()
    {
        var userData = Play.Start();
        Assert.Equal("IntroScene", Host.ActiveScene);

        Play.Do("click PlayButton", "right", "right", "up", "up", "up", "left", "left", "left", "down");

        Assert.Equal(1, userData.IsIntroLevelPassed);
        Assert.Equal("MapScene", Host.ActiveScene);
        Assert.Empty(Host.Errors);
    }
}
