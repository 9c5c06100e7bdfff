using System;
using Assets.Scripts.Data;
using Assets.Scripts.Game.VO;
using Notifications;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    /// <summary>
    /// The phone's services: achievements, the progress saved in the cloud (Google Play snapshots, or
    /// iCloud on iOS) and local notifications. It persists across scenes.
    /// </summary>
    public class NativesController : MonoBehaviour
    {
        private const string VideoNotificationId = "videoAvailable";

        /// <summary>
        /// A rewarded video is due again this long after the last one was shown.
        /// </summary>
        private static readonly TimeSpan VideoInterval = TimeSpan.FromHours(1);

        private AchievementController _achievementController;
        private Action _loadProgress;
        private Action<GameDataVO> _saveProgress;
        private UserData _userData;
        private AnalyticsController _analyticsController;

        /// <summary>
        /// Made on first use, once the managers it finds exist.
        /// </summary>
        public AchievementController AchievementController
        {
            get
            {
                if (_achievementController == null)
                {
                    _achievementController = new AchievementController();
                }
                return _achievementController;
            }
        }

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            _userData = FindObjectOfType<UserData>();
            _analyticsController = FindObjectOfType<AnalyticsController>();

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                var iCloudSaveController = gameObject.AddComponent<ICloudSaveController>();
                iCloudSaveController.GameSaveLoadedAction += TakeCloudProgress;
                iCloudSaveController.GameSaveConflictLoadedAction += TakeCloudProgress;
                _loadProgress = iCloudSaveController.Load;
                _saveProgress = iCloudSaveController.Save;
            }
            else
            {
                var googlePlaySaveController = gameObject.AddComponent<GooglePlaySaveController>();
                googlePlaySaveController.GameSaveLoadedAction += TakeCloudProgress;
                googlePlaySaveController.GameSaveConflictLoadedAction += TakeCloudProgress;
                _loadProgress = googlePlaySaveController.Load;
                _saveProgress = googlePlaySaveController.CreateNewSnapshot;
            }
        }

        /// <summary>
        /// Runs on reaching home: loads achievements and the cloud progress, and reports the local
        /// notification that opened the game.
        /// </summary>
        public void Init()
        {
            AchievementController.LoadAchievements();
            _loadProgress();

            if (LocalNotifications.LaunchedBy != null)
            {
                _analyticsController.SendLocalNotificationIdLoadedEvent(LocalNotifications.LaunchedBy.Id);
            }
        }

        /// <summary>
        /// Takes the higher level of each map into UserData, then saves the merged progress back.
        /// </summary>
        private void TakeCloudProgress(GameDataVO cloudData)
        {
            _userData.LastLevel = Math.Max(_userData.LastLevel, cloudData.LastUnlockedLevel);
            _userData.LastChristmasLevel = Math.Max(_userData.LastChristmasLevel, cloudData.LastUnlockedChristmasLevel);
            _saveProgress(new GameDataVO
            {
                LastUnlockedLevel = _userData.LastLevel,
                LastUnlockedChristmasLevel = _userData.LastChristmasLevel
            });
        }

        public void SetupVideoAvailableNotification()
        {
            LocalNotifications.Schedule(VideoNotificationId, "Free hint", "A new hint video is ready for you!",
                _userData.IncentivizedAdShownTimestamp + VideoInterval);
        }
    }
}
