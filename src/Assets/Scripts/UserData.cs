/*
 * Wraps PlayerPrefs keys in properties so progress, counters and settings persist across sessions,
 * with no cached copy: each get reads PlayerPrefs and each set writes it. The setters of
 * HintsAvailable and IsPremium, and the two Increment methods, also raise events so listeners
 * learn of changes as they happen. Flags go through GetFlag and SetFlag as 0 or 1.
 * ShowNewMechanics1, ShowNewMechanics2 and DecreaseSelectedLevelForNotPremiumUsers derive their
 * results from the stored levels and the premium state.
 */
using System;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// The player's progress and settings, kept in PlayerPrefs. Levels are 0-based; flags are
    /// stored as 0 or 1.
    /// </summary>
    public class UserData : MonoBehaviour
    {
        public const int CHRISTMAS_POPUP_LEVEL = 8;
        /// <summary>
        /// With 0-based levels, 19 is the twentieth main level, so the clamp below caps the main
        /// map at 20. The Christmas map's cap is 2.
        /// </summary>
        public const int LAST_FREE_LEVEL_NUMBER = 19;
        public const int LAST_FREE_CHRISTMAS_LEVEL_NUMBER = 1;

        // The first main levels with colour balls and with bridges (invisible tiles).
        private const int NEW_MECHANICS1_LEVEL = 6;
        private const int NEW_MECHANICS2_LEVEL = 7;

        public delegate void HintsUpdatedAction(int hintsAvailable);

        public delegate void CountAction(int count);

        public delegate void PremiumPurchasedAction();

        public event HintsUpdatedAction HintsUpdated;
        public event CountAction LevelFailedListener;
        public event CountAction InterstitialClosedListener;
        public event PremiumPurchasedAction PremiumPurchasedListener;

        public int InitialHintsCount = 3;
        public bool IsDemo;

        private void Awake()
        {
            // Passing the component keeps its whole GameObject, so the UserData made in the splash
            // survives later scene loads.
            DontDestroyOnLoad(this);
        }

        public int SelectedLevel
        {
            // GetInt gives 0 for a missing key, so a fresh install starts with level 0 selected.
            // The other int properties here also start at 0, including HintsAvailable.
            get { return PlayerPrefs.GetInt("SelectedLevel"); }
            set { PlayerPrefs.SetInt("SelectedLevel", value); }
        }

        public int SelectedChristmasLevel
        {
            get { return PlayerPrefs.GetInt("SelectedChristmasLevel"); }
            set { PlayerPrefs.SetInt("SelectedChristmasLevel", value); }
        }

        public int LastLevel
        {
            get { return PlayerPrefs.GetInt("LastLevel"); }
            set { PlayerPrefs.SetInt("LastLevel", value); }
        }

        public int LastChristmasLevel
        {
            get { return PlayerPrefs.GetInt("LastChristmasLevel"); }
            set { PlayerPrefs.SetInt("LastChristmasLevel", value); }
        }

        public int HintsAvailable
        {
            get { return PlayerPrefs.GetInt("HintsAvailable"); }
            set
            {
                // The value is saved first and HintsUpdated fires on every set, even when the
                // value is unchanged.
                PlayerPrefs.SetInt("HintsAvailable", value);
                if (HintsUpdated != null)
                {
                    HintsUpdated(value);
                }
            }
        }

        public int IsIntroLevelPassed
        {
            get { return PlayerPrefs.GetInt("IsIntroLevelPassed"); }
            set { PlayerPrefs.SetInt("IsIntroLevelPassed", value); }
        }

        public bool IsPremium
        {
            get { return GetFlag("IsPremium", false); }
            set
            {
                // The stored flag is read before the write, so the event fires only on a change
                // from false to true. Setting true twice fires it once, and setting false never
                // fires it.
                bool wasPremium = IsPremium;
                SetFlag("IsPremium", value);
                if (value && !wasPremium && PremiumPurchasedListener != null)
                {
                    PremiumPurchasedListener();
                }
            }
        }

        public bool AdsRemoved { get { return GetFlag("AdsRemoved", false); } set { SetFlag("AdsRemoved", value); } }
        public bool IsDeprecated { get { return GetFlag("IsDeprecated", false); } set { SetFlag("IsDeprecated", value); } }
        public bool GotBonusHint { get { return GetFlag("GotBonusHint", false); } set { SetFlag("GotBonusHint", value); } }
        public bool IsIntroVideoWatched { get { return GetFlag("IsIntroVideoWatched", false); } set { SetFlag("IsIntroVideoWatched", value); } }
        public bool IsGamePassed { get { return GetFlag("IsGamePassed", false); } set { SetFlag("IsGamePassed", value); } }
        public bool IsChristmasMap { get { return GetFlag("IsChristmasMap", false); } set { SetFlag("IsChristmasMap", value); } }
        public bool IsChristmasPackPassed { get { return GetFlag("IsChristmasPackPassed", false); } set { SetFlag("IsChristmasPackPassed", value); } }
        public bool IsPromoClicked { get { return GetFlag("IsPromoClicked", false); } set { SetFlag("IsPromoClicked", value); } }
        public bool IsPickUpPopupShown { get { return GetFlag("IsPickUpPopupShown", false); } set { SetFlag("IsPickUpPopupShown", value); } }
        public bool IsUndoIndroduce { get { return GetFlag("IsUndoIndroduce", false); } set { SetFlag("IsUndoIndroduce", value); } }
        public bool IsChristmasPopupShown { get { return GetFlag("IsChristmasPopupShown", false); } set { SetFlag("IsChristmasPopupShown", value); } }
        public bool IsNotifyPopupShown { get { return GetFlag("IsNotifyPopupShown", false); } set { SetFlag("IsNotifyPopupShown", value); } }
        public bool IsNotifyEnabled { get { return GetFlag("IsNotifyEnabled", false); } set { SetFlag("IsNotifyEnabled", value); } }
        public bool IsRated { get { return GetFlag("IsRated", false); } set { SetFlag("IsRated", value); } }
        public bool IsRateShown10 { get { return GetFlag("IsRateShown10", false); } set { SetFlag("IsRateShown10", value); } }
        public bool IsRateShown20 { get { return GetFlag("IsRateShown20", false); } set { SetFlag("IsRateShown20", value); } }
        public bool IsRateShown100 { get { return GetFlag("IsRateShown100", false); } set { SetFlag("IsRateShown100", value); } }
        public bool IsSoundEnabled { get { return GetFlag("IsSoundEnabled", true); } set { SetFlag("IsSoundEnabled", value); } }
        public bool IsMusicEnabled { get { return GetFlag("IsMusicEnabled", true); } set { SetFlag("IsMusicEnabled", value); } }

        /// <summary>
        /// True on the main level that first brings a newer tile kind, so its popup explains it.
        /// </summary>
        public bool ShowNewMechanics1
        {
            // The Christmas map never counts, and only SelectedLevel is compared, never
            // SelectedChristmasLevel.
            get { return !IsChristmasMap && SelectedLevel == NEW_MECHANICS1_LEVEL; }
        }

        public bool ShowNewMechanics2
        {
            get { return !IsChristmasMap && SelectedLevel == NEW_MECHANICS2_LEVEL; }
        }

        public DateTime IncentivizedAdShownTimestamp
        {
            // Stored as a tick count in a string. A missing key parses "0" into the zero-tick
            // DateTime, and a stored non-numeric string makes long.Parse throw.
            get { return new DateTime(long.Parse(PlayerPrefs.GetString("IncentivizedAdShownTimestamp", "0"))); }
            set { PlayerPrefs.SetString("IncentivizedAdShownTimestamp", value.Ticks.ToString()); }
        }

        public void IncrementLevelFailure()
        {
            // The count is read, incremented and stored, then sent to listeners. For example, a
            // stored 4 becomes 5 in both PlayerPrefs and the LevelFailedListener call.
            int count = PlayerPrefs.GetInt("LevelFailures") + 1;
            PlayerPrefs.SetInt("LevelFailures", count);
            if (LevelFailedListener != null)
            {
                LevelFailedListener(count);
            }
        }

        public void IncrementInterstitialClosed()
        {
            int count = PlayerPrefs.GetInt("InterstitialsClosed") + 1;
            PlayerPrefs.SetInt("InterstitialsClosed", count);
            if (InterstitialClosedListener != null)
            {
                InterstitialClosedListener(count);
            }
        }

        /// <summary>
        /// Credits the hint picked up on the board.
        /// </summary>
        public void SetBoardHintReceived()
        {
            // The ++ goes through the property's getter and setter, so the new count is saved and
            // HintsUpdated fires.
            HintsAvailable++;
        }

        /// <summary>
        /// A free player who is not deprecated plays at most up to the first paid level of each map.
        /// </summary>
        public void DecreaseSelectedLevelForNotPremiumUsers()
        {
            if (IsPremium || IsDeprecated)
            {
                return;
            }

            // For example, a free player at SelectedLevel 25 drops to 20, while one at 12 stays at
            // 12. SelectedChristmasLevel 5 becomes 2.
            SelectedLevel = Math.Min(SelectedLevel, LAST_FREE_LEVEL_NUMBER + 1);
            SelectedChristmasLevel = Math.Min(SelectedChristmasLevel, LAST_FREE_CHRISTMAS_LEVEL_NUMBER + 1);
        }

        private bool GetFlag(string key, bool defaultValue)
        {
            // A missing key yields the default as 1 or 0. Any stored value other than 1, such as
            // 2, reads as false.
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
        }

        private void SetFlag(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }
    }
}
