// Stands for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics): nothing is sent; each event is
// logged and kept in Events, in the SDK's event-id form.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static readonly List<string> Events = new List<string>();

        static GameAnalytics()
        {
            Host.ResetHooks += Events.Clear;
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Add(progressionStatus + ":" + progression01);
        }

        public static void NewDesignEvent(string eventName)
        {
            Add(eventName);
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId,
            string cartType, string receipt, string signature)
        {
            Add("business:" + itemType + ":" + itemId + ":" + amount + currency + ":" + cartType);
        }

        private static void Add(string eventId)
        {
            Debug.Log("GameAnalytics event " + eventId);
            Events.Add(eventId);
        }
    }
}
