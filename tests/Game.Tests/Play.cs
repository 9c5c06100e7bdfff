using System.IO;
using Assets.Scripts;
using Player;
using UnityEngine;
using Xunit;

// Starts the game through the player's scene builders and gives it typed commands, as a person
// would at the console.
public static class Play
{
    // An empty world, in English whatever the machine's language, with PlayerPrefs in a fresh folder.
    public static void Fresh()
    {
        Host.Reset();
        Application.systemLanguage = SystemLanguage.English;
        Host.DataPath = Directory.CreateTempSubdirectory().FullName;
    }

    // A first run from the splash to home.
    public static UserData Start()
    {
        Fresh();
        Scenes.Register();
        Host.LoadScene("SplashScene");
        Program.RunUntilIdle();
        return Object.FindObjectOfType<UserData>();
    }

    // Past the intro level, straight into main level N (from 0), or Christmas level N.
    public static UserData AtLevel(int level, bool christmas = false)
    {
        var userData = Start();
        userData.IsIntroLevelPassed = 1;
        userData.IsChristmasMap = christmas;
        if (christmas)
        {
            userData.SelectedChristmasLevel = userData.LastChristmasLevel = level;
        }
        else
        {
            userData.SelectedLevel = userData.LastLevel = level;
        }
        Host.LoadScene("GameScene");
        Program.RunUntilIdle();
        return userData;
    }

    // Each command as the console takes it, then frames until the game is idle.
    public static void Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            Assert.Null(Program.Do(command.Split(' ')));
            Program.RunUntilIdle();
        }
    }

    public static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }
}
