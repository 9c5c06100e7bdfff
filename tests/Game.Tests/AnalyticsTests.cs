/*
 * Checks the exact event strings AnalyticsController hands to GameAnalytics, in the order they are
 * sent. Each test starts a fresh play, adds the controller to a new GameObject, calls its Send
 * methods and compares GameAnalytics.Events with the expected list.
 */
using Assets.Scripts.Utils;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

// The event names AnalyticsController builds, as GameAnalytics receives them (a progression
// event's status first).
public class AnalyticsTests
{
    private static AnalyticsController StartAnalytics()
    {
        Play.Fresh();
        return new GameObject("AnalyticsController").AddComponent<AnalyticsController>();
    }

    [Fact]
    public void ProgressionEventsNameTheLevelAndPack()
    {
        var analytics = StartAnalytics();
        analytics.SendLevelStartEvent(12, true);
        analytics.SendLevelWinEvent(3, false);
        analytics.SendLevelLoseEvent(4, false);

        // The bool argument picks the pack: SendLevelStartEvent(12, true) gives Level12pack1,
        // while false gives pack0 for both the win and the loss.
        Assert.Equal(new[] {"Start:Level12pack1", "Complete:Level3pack0", "Fail:Level4pack0"}, GameAnalytics.Events);
    }

    [Fact]
    public void DesignEventsNameTheirHierarchy()
    {
        var analytics = StartAnalytics();
        analytics.SendShareEvent(12, false);
        analytics.SendRateEvent(10, false);
        analytics.SendRateEvent(20, true);
        analytics.SendHintNormalUsedEvent(5, true);
        analytics.SendHintVideoUsedEvent(6, false);
        analytics.SendHintPackClickedEvent(3);
        analytics.SendHintOpenedEvent();
        analytics.SendHintClosedEvent();
        analytics.SendCrossPromoClickedEvent();
        analytics.SendNotifyEvent(true);
        analytics.SendNotifyEvent(false);
        analytics.SendLocalNotificationIdLoadedEvent("videoAvailable");

        // One bool also picks the ending. For rate, false gives submit and true gives cancel. For
        // notify, true gives notify and false gives closed. For used hints, true gives pack1.
        Assert.Equal(new[]
        {
            "share:12pack0", "rate:level10:submit", "rate:level20:cancel", "hintUsed:normal:level5pack1",
            "hintUsed:video:level6pack0", "hintPopup:pack3", "hintPopup:opened", "hintPopup:closed",
            "crossPromo:clicked", "hintVideoNotify:notify", "hintVideoNotify:closed",
            "notification:local:videoAvailable"
        }, GameAnalytics.Events);
    }
}
