/*
 * Serializable data holders for PlayStream player details: ad attribution, push registration,
 * linked accounts, statistics and event trigger history.
 */
using System;

namespace PlayFab.PlayStreamModels
{
    [Serializable]
    public class AdCampaignAttribution
    {
        public string Platform { get; set; }
        public string CampaignId { get; set; }
        public DateTime AttributedAt { get; set; }
    }

    [Serializable]
    public class PushNotificationRegistration
    {
        /// <summary>
        /// Nullable, so a missing platform stays null instead of taking the enum's zero value.
        /// </summary>
        public PushNotificationPlatform? Platform { get; set; }
        public string NotificationEndpointARN { get; set; }
    }

    [Serializable]
    public class PlayerLinkedAccount
    {
        /// <summary>
        /// Nullable for the same reason: an unknown provider stays null.
        /// </summary>
        public LoginIdentityProvider? Platform { get; set; }
        public string PlatformUserId { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
    }

    [Serializable]
    public class PlayerStatistic
    {
        public string Id { get; set; }
        public int StatisticVersion { get; set; }
        public int StatisticValue { get; set; }
        public string Name { get; set; }
    }

    [Serializable]
    public class PlayStreamEventHistory
    {
        public string ParentTriggerId { get; set; }
        public string ParentEventId { get; set; }
        /// <summary>
        /// A flag only; it does not hold the triggered events themselves.
        /// </summary>
        public bool TriggeredEvents { get; set; }
    }

}
