/*
 * Drives an AchievementController through its listener methods and reads the results back from the
 * GooglePlayManager singleton's achievement states and from PlayerPrefs. Start resets the services
 * and builds UserData with a chosen level, then WizzoController, then NativesController, and takes
 * the controller that NativesController holds. Several tests also call a second `new
 * AchievementController()` to show that counters live in PlayerPrefs and not in controller fields.
 */
using Assets.Scripts;
using Assets.Scripts.Utils;
using SA.Common.Pattern;
using UnityEngine;
using Xunit;

public class ServicesAchievementTests
{
    /// <summary>
    /// Kept so a test can change SelectedLevel after Start; the tutorial test moves from level 1 to
    /// level 2 this way.
    /// </summary>
    private UserData _userData;

    // The controller as GameController finds it, on a level past the tutorial unless told otherwise.
    private AchievementController Start(int level = 5)
    {
        // Fresh runs before anything is made, so every test starts from the reset state it sets
        // up.
        ServicesSetup.Fresh();
        _userData = ServicesSetup.Make<UserData>();
        _userData.SelectedLevel = level;
        ServicesSetup.Make<WizzoController>();
        return ServicesSetup.Make<NativesController>().AchievementController;
    }

    private static GPAchievement Get(string name)
    {
        // The achievement id is built by wrapping the short name, so Get("TRAVELER") and
        // Get("NOMAD") read two different entries.
        return Singleton<GooglePlayManager>.Instance.GetAchievement("<GPGS_ACHIEVEMENT_" + name + "_ID>");
    }

    private static bool Unlocked(string name)
    {
        return Get(name).State == GPAchievementState.STATE_UNLOCKED;
    }

    private static void Win(AchievementController achievements, int times, bool isOriginalPath = true, int colorNum = 0)
    {
        for (int i = 0; i < times; i++)
        {
            // Every call reports one pass with the given path flag and colour count, and the
            // second argument is always false.
            achievements.LevelPassedListener(isOriginalPath, false, colorNum);
        }
    }

    [Fact]
    public void WinStreakCountsFromTheLastFailureAndIsKeptInPlayerPrefs()
    {
        var achievements = Start();
        // Four wins, a failure, then four more wins leave the streak at 4, which is not yet enough
        // for ROOF_CHAMPION.
        Win(achievements, 4);
        achievements.LevelFailedListener();
        Win(achievements, 4);
        Assert.False(Unlocked("ROOF_CHAMPION"));

        // A controller made later (the next session) goes on from the saved streak.
        Win(new AchievementController(), 1);
        // The fifth win comes through a new controller and still makes the streak 5, as the stored
        // "currentWinSessoin" value confirms, and that unlocks the achievement.
        Assert.True(Unlocked("ROOF_CHAMPION"));
        Assert.Equal(5, PlayerPrefs.GetInt("currentWinSessoin"));
    }

    [Fact]
    public void FirstTryAndNeverBackDownReadTheFailuresBeforeTheWin()
    {
        var achievements = Start();
        achievements.LevelFailedListener();
        // A win right after one failure does not unlock VENI_VIDI_VICI on that call.
        Win(achievements, 1);
        Assert.False(Unlocked("VENI_VIDI_VICI"));
        // The next session's controller reads the count the win reset.
        Win(new AchievementController(), 1);
        Assert.True(Unlocked("VENI_VIDI_VICI"));

        // Nine failures and then a win stay short of NEVER_BACK_DOWN, while ten failures and then
        // a win unlock it.
        for (int i = 0; i < 9; i++) achievements.LevelFailedListener();
        Win(achievements, 1);
        Assert.False(Unlocked("NEVER_BACK_DOWN"));
        for (int i = 0; i < 10; i++) achievements.LevelFailedListener();
        Win(achievements, 1);
        Assert.True(Unlocked("NEVER_BACK_DOWN"));
    }

    [Fact]
    public void PairsUnlockByTheExactColourCountAndAlternatePathsRevealThenUnlock()
    {
        var achievements = Start();
        // Wins with exactly 3 and then 6 colours unlock WISE_GUY, and none of the other
        // colour-count achievements is touched.
        Win(achievements, 1, true, 3);
        Win(achievements, 1, true, 6);
        Assert.True(Unlocked("WISE_GUY"));
        Assert.False(Unlocked("BRAINY") || Unlocked("SMART") || Unlocked("ENLIGHTENED"));

        // Three wins off the original path move ILL_DO_IT_MY_WAY from hidden, to revealed after
        // the second, to unlocked after the third.
        Win(achievements, 1, false);
        Assert.Equal(GPAchievementState.STATE_HIDDEN, Get("ILL_DO_IT_MY_WAY").State);
        Win(achievements, 1, false);
        Assert.Equal(GPAchievementState.STATE_REVEALED, Get("ILL_DO_IT_MY_WAY").State);
        Win(achievements, 1, false);
        Assert.True(Unlocked("ILL_DO_IT_MY_WAY"));
    }

    [Fact]
    public void StepsCountEveryMoveAndHintAndShareUnlock()
    {
        var achievements = Start();
        for (int i = 0; i < 3; i++) achievements.PlayerMovedListener();
        // Three moves on one controller and one on another add up to 4 in PlayerPrefs, and both
        // step achievements show 4.
        new AchievementController().PlayerMovedListener();
        achievements.HintUsedListener();
        achievements.ShareListener();

        Assert.Equal(4, PlayerPrefs.GetInt("playerMovesNumber"));
        Assert.Equal(4, Get("TRAVELER").CurrentSteps);
        Assert.Equal(4, Get("NOMAD").CurrentSteps);
        Assert.True(Unlocked("HAND_IN_NEED"));
        Assert.True(Unlocked("SOCIAL_BOT"));
    }

    [Fact]
    public void TutorialLevelsCountNothingButFirstStepsOnTheLastOneAndSharing()
    {
        // Level 1 counts as tutorial here. A failure, a move, a hint and a win leave no trace on
        // it, and the win does not unlock FIRST_STEPS, yet sharing still unlocks SOCIAL_BOT.
        var achievements = Start(1);
        achievements.LevelFailedListener();
        achievements.PlayerMovedListener();
        achievements.HintUsedListener();
        Win(achievements, 1);
        Assert.False(Unlocked("FIRST_STEPS"));
        achievements.ShareListener();
        Assert.True(Unlocked("SOCIAL_BOT"));

        _userData.SelectedLevel = 2;
        Win(achievements, 1);
        Assert.True(Unlocked("FIRST_STEPS"));
        Assert.False(Unlocked("HAND_IN_NEED") || Unlocked("VENI_VIDI_VICI"));
        Assert.Equal(0, Get("TRAVELER").CurrentSteps);
        Assert.Equal(0, PlayerPrefs.GetInt("currentLoseSessoin") + PlayerPrefs.GetInt("currentWinSessoin"));
    }
}
