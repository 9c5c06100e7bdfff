// Stands for the iOS native plugin's Game Center manager (GameCenterManager): a submission is
// logged, as nothing reaches a server.
using UnityEngine;

public static class GameCenterManager
{
    public static void SubmitAchievement(float percent, string achievementId, bool isCompleteNotification)
    {
        Debug.Log("GameCenter achievement " + achievementId + " " + percent + "%");
    }
}
