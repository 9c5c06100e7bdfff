/*
 * Sends gameplay and monetization events to GameAnalytics on behalf of other components. Level
 * start, win and lose are sent as progression events, each named by joining the level ID with a
 * pack flag. Shares, ratings, hint use, hint popups, cross-promotion clicks and notifications are
 * sent as colon-separated design events. Awake keeps the object alive across scene loads and looks
 * up the StoreController.
 */
using GameAnalyticsSDK;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public class AnalyticsController : MonoBehaviour
    {
        private const string PackName = "Pack";
        private const string Level = "Level";
        private StoreController _storeController;
        
        public AnalyticsController()
        {
        }

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            _storeController = FindObjectOfType<StoreController>();
        }
        
        void Start() {
        }

        // submitting to Analytics
        public void SendLevelStartEvent(int levelId, bool isChristmas)
        {
            // Level 12 in the Christmas pack gives the progression name Level12pack1; outside that
            // pack it is Level12pack0. The win and lose events build the same name.
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, Level + levelId + "pack" + (isChristmas?1:0));
        }

        public void SendLevelWinEvent(int levelId, bool isChristmas)
        {
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, Level + levelId + "pack" + (isChristmas?1:0));
        }

        public void SendLevelLoseEvent(int levelId, bool isChristmas)
        {
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, Level + levelId + "pack" + (isChristmas?1:0));
        }

        public void SendShareEvent(int levelId, bool isChristmas)
        {
            // Colons split a design event into hierarchy levels; level 12 outside the Christmas
            // pack gives share:12pack0.
            GameAnalytics.NewDesignEvent("share:" + levelId + "pack" + (isChristmas?1:0));
        }

        public void SendRateEvent(int levelId, bool skipped)
        {
            // skipped picks the last segment: level 5 gives rate:level5:submit when a rating was
            // given and rate:level5:cancel when it was skipped.
            if (!skipped)
            {
                GameAnalytics.NewDesignEvent("rate:level" + levelId + ":submit");
            }
            else
            {
                GameAnalytics.NewDesignEvent("rate:level" + levelId + ":cancel");
            }
        }
        
        public void SendHintNormalUsedEvent(int levelId, bool isChristmas) {
            GameAnalytics.NewDesignEvent("hintUsed:normal:level" + levelId + "pack" + (isChristmas?1:0));
        }
        
        public void SendHintVideoUsedEvent(int levelId, bool isChristmas) {
            GameAnalytics.NewDesignEvent("hintUsed:video:level" + levelId + "pack" + (isChristmas?1:0));
        }

        public void SendHintPackClickedEvent(int packId)
        {
            GameAnalytics.NewDesignEvent("hintPopup:pack" + packId);
        }

        public void SendHintClosedEvent()
        {
            GameAnalytics.NewDesignEvent("hintPopup:closed");
        }
        
        public void SendCrossPromoClickedEvent()
        {
            GameAnalytics.NewDesignEvent("crossPromo:clicked");
        }

        public void SendHintOpenedEvent()
        {
            GameAnalytics.NewDesignEvent("hintPopup:opened");
        }

        public void SendNotifyEvent(bool notify) {
            // true becomes hintVideoNotify:notify and false becomes hintVideoNotify:closed.
            var value = notify ? "notify" : "closed";
            GameAnalytics.NewDesignEvent("hintVideoNotify:" + value);
        }
        
        public void PurchaseSuccessEvent(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            // Passes the purchase details, including the Google Play receipt and signature,
            // through unchanged as a business event.
            GameAnalytics.NewBusinessEventGooglePlay(currency, 
                amount, itemType, itemId, cartType, receipt, signature);
        }
        
        private void PurchaseDeferredEvent(string item)
        {
        }
        
        private void PurchaseCanceledEvent(string item)
        {
        }

        public void SendLocalNotificationIdLoadedEvent(string notification)
        {
            GameAnalytics.NewDesignEvent("notification:local:" + notification);
        }
    }
    

}
