// Stands for the iOS native plugin's Game Center manager (GameCenterManager): achievement submissions
// are recorded, latest percentage per achievement id. Nothing reaches a server.
using System.Collections.Generic;
using UnityEngine;

public static class GameCenterManager
{
    public static readonly Dictionary<string, float> SubmittedAchievements = new Dictionary<string, float>();

    static GameCenterManager()
    {
        Host.ResetHooks += SubmittedAchievements.Clear;
    }

    public static void SubmitAchievement(float percent, string achievementId, bool isCompleteNotification)
    {
        SubmittedAchievements[achievementId] = percent;
    }
}
