using System.IO;
using Assets.Scripts;
using Player;
using UnityEngine;
using Xunit;

// The start: the player's scene builders take a first run from the splash through the intro video
// to home, and the intro level is won by its moves.
public class PlayerStartTests
{
    [Fact]
    public void FirstRunReachesHomeAndWinsTheIntroLevel()
    {
        Host.Reset();
        Host.DataPath = Directory.CreateTempSubdirectory().FullName;
        Scenes.Register();
        Host.LoadScene("SplashScene");
        Program.RunUntilIdle();
        Assert.Equal("IntroScene", Host.ActiveScene);

        foreach (var command in new[] { "click PlayButton", "right", "right", "up", "up", "up", "left", "left", "left", "down" })
        {
            Assert.Null(Program.Do(command.Split(' ')));
            Program.RunUntilIdle();
        }

        Assert.Equal(1, Object.FindObjectOfType<UserData>().IsIntroLevelPassed);
        Assert.Equal("MapScene", Host.ActiveScene);
        Assert.Empty(Host.Errors);
    }
}
