/*
 * Turns game events into achievement calls and keeps the progress counters those achievements
 * depend on. SetGameController subscribes the listener methods to the game controller's events.
 * Each listener updates counters saved in PlayerPrefs, then calls named methods on a resolver. The
 * resolver maps each achievement to a platform ID and to an unlock, reveal or increment call. The
 * resolver's ID fields are static, so all resolver instances share them and the resolver
 * constructor that ran last decides their values. LoadAchievements hooks the Google Play callbacks
 * and asks the service to load the achievement list.
 */
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public class AchievementController
    {
        /// <summary>
        /// Maps each achievement to a named method so the listeners never handle IDs; subclasses
        /// supply the platform IDs in their constructors and implement the three platform
        /// operations. Most methods unlock, RevealIllDoItMyWay reveals, and the three step
        /// achievements increment by one step unless a subclass overrides them.
        /// </summary>
        private abstract class AchievmentResolver
        {
            /// <summary>
            /// Static and protected: a subclass constructor fills them, every resolver instance
            /// reads the same values, and they stay null until some resolver constructor has run.
            /// </summary>
            protected static string AchievementFirstSteps;
            protected static string AchievementVeniVidiVici;
            protected static string AchievementWise;
            protected static string AchievementBrainy;
            protected static string AchievementSmart;
            protected static string AchievementEnlightened;
            protected static string AchievementNeverBackDown;
            protected static string AchievementRoofChampion;
            protected static string AchievementRoofHero;
            protected static string AchievementRoofLegend;
            protected static string AchievementPerfectionist;
            protected static string AchievementHandInNeed;
            protected static string AchievementIllDoItMyWay;
            protected static string AchievementTraveler;
            protected static string AchievementAdventurer;
            protected static string AchievementNomad;
            protected static string AchievementSocialBot;

            /// <summary>
            /// Unlock, Reveal and Increment are the only points that reach a platform service;
            /// every public method below funnels into one of them.
            /// </summary>
            protected abstract void Unlock(string id);
            protected abstract void Reveal(string id);
            protected abstract void Increment(string id, float numsteps);
            
            public void FirstSteps() {
                Unlock(AchievementFirstSteps);
            }

            public void VeniVidiVici() {
                Unlock(AchievementVeniVidiVici);
            }

            public void Wise() {
                Unlock(AchievementWise);
            }

            public void Brainy() {
                Unlock(AchievementBrainy);
            }

            public void Smart() {
                Unlock(AchievementSmart);
            }

            public void Enlightened() {
                Unlock(AchievementEnlightened);
            }

            public void NeverBackDown() {
                Unlock(AchievementNeverBackDown);
            }

            public void RoofChampion() {
                Unlock(AchievementRoofChampion);
            }

            public void RoofHero() {
                Unlock(AchievementRoofHero);
            }

            public void RoofLegend() {
                Unlock(AchievementRoofLegend);
            }

            public void HandInNeed() {
                Unlock(AchievementHandInNeed);
            }

            public void RevealIllDoItMyWay() {
                Reveal(AchievementIllDoItMyWay);
            }

            public void IllDoItMyWay() {
                Unlock(AchievementIllDoItMyWay);
            }

            /// <summary>
            /// Virtual because step achievements differ by platform: the default adds one step per
            /// player move, while the iOS resolver reports a percentage of the saved total instead.
            /// </summary>
            public virtual void Traveler() {
                Increment(AchievementTraveler, 1);
            }

            public virtual void Adventurer() {
                Increment(AchievementAdventurer, 1);
            }

            public virtual void Nomad() {
                Increment(AchievementNomad, 1);
            }
            
            public void SocialBot() {
                Unlock(AchievementSocialBot);
            }
        }

        /// <summary>
        /// Google Play resolver; besides unlocking, it reports each first-time unlock to the
        /// WizzoController.
        /// </summary>
        private class AndroidAchievmentResolver : AchievmentResolver
        {
            private WizzoController _wizzoController;
            /// <summary>
            /// The WizzoController is looked up once here, so one is expected to exist in the scene
            /// when this resolver is built; Unlock calls it without a null check.
            /// </summary>
            public AndroidAchievmentResolver() {
                _wizzoController = Object.FindObjectOfType<WizzoController>();
                AchievementFirstSteps = "<GPGS_ACHIEVEMENT_FIRST_STEPS_ID>";
                AchievementVeniVidiVici = "<GPGS_ACHIEVEMENT_VENI_VIDI_VICI_ID>";
                AchievementWise = "<GPGS_ACHIEVEMENT_WISE_GUY_ID>";
                AchievementBrainy = "<GPGS_ACHIEVEMENT_BRAINY_ID>";
                AchievementSmart = "<GPGS_ACHIEVEMENT_SMART_ID>";
                AchievementEnlightened = "<GPGS_ACHIEVEMENT_ENLIGHTENED_ID>";
                AchievementNeverBackDown = "<GPGS_ACHIEVEMENT_NEVER_BACK_DOWN_ID>";
                AchievementRoofChampion = "<GPGS_ACHIEVEMENT_ROOF_CHAMPION_ID>";
                AchievementRoofHero = "<GPGS_ACHIEVEMENT_ROOF_HERO_ID>";
                AchievementRoofLegend = "<GPGS_ACHIEVEMENT_ROOF_LEGEND_ID>";
                AchievementHandInNeed = "<GPGS_ACHIEVEMENT_HAND_IN_NEED_ID>";
                AchievementIllDoItMyWay = "<GPGS_ACHIEVEMENT_ILL_DO_IT_MY_WAY_ID>";
                AchievementTraveler = "<GPGS_ACHIEVEMENT_TRAVELER_ID>";
                AchievementAdventurer = "<GPGS_ACHIEVEMENT_ADVENTURER_ID>";
                AchievementNomad = "<GPGS_ACHIEVEMENT_NOMAD_ID>";
                AchievementSocialBot = "<GPGS_ACHIEVEMENT_SOCIAL_BOT_ID>";
            }

            protected override void Unlock(string id) {
                var achievement = SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.GetAchievement(id);
                // Only an achievement the manager returns and that is not yet unlocked gets
                // tracked and unlocked, so a repeat call, such as RoofChampion whenever a streak
                // reaches 5 again, sends nothing once the achievement shows as unlocked.
                if (achievement != null && achievement.State != GPAchievementState.STATE_UNLOCKED) {
                    Debug.Log("Unlock Achievement Wizzo: " + id);
                    _wizzoController.TrackAction(Wizzo.ACTION.ACHIEVEMENT);
                    SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById(id);
                }
            }

            protected override void Reveal(string id) {
                SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.RevealAchievementById(id);
            }

            protected override void Increment(string id, float numsteps) {
                // The cast truncates toward zero, and the base step methods pass 1. This path does
                // not track unlocks; OnAchivmentsUpdated tracks an unlock when the update result
                // reports one.
                SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.IncrementAchievementById(id, (int) numsteps);
            }
        }

        /// <summary>
        /// Game Center resolver; it holds the owning controller so its step overrides can read the
        /// controller's private step total, which a nested class is allowed to access.
        /// </summary>
        private class IosAchievmentResolver : AchievmentResolver
        {
            private readonly AchievementController _achievementController;
            public IosAchievmentResolver(AchievementController achievementController) {
                _achievementController = achievementController;
                AchievementFirstSteps = "com.miridex.roofbot.tutorial";
                AchievementVeniVidiVici = "com.miridex.roofbot.firsttry";
                AchievementBrainy = "com.miridex.roofbot.2pair";
                AchievementSmart = "com.miridex.roofbot.4pair";
                AchievementWise = "com.miridex.roofbot.6pair";
                AchievementEnlightened = "com.miridex.roofbot.8pair";
                AchievementNeverBackDown = "com.miridex.roofbot.10failed";
                AchievementRoofChampion = "com.miridex.roofbot.5in1";
                AchievementRoofHero = "com.miridex.roofbot.10in1";
                AchievementRoofLegend = "com.miridex.roofbot.15in1";
                AchievementHandInNeed = "com.miridex.roofbot.hint";
                AchievementIllDoItMyWay = "com.miridex.roofbot.alternate";

                AchievementTraveler = "com.miridex.roofbot.1000steps";
                AchievementAdventurer = "com.miridex.roofbot.2500steps";
                AchievementNomad = "com.miridex.roofbot.4000steps";
                AchievementSocialBot = "com.miridex.roofbot.share";
            }

            public override void Traveler() {
                // Game Center takes a completion percentage rather than a step delta. With 250
                // saved steps this gives 100 * 250 / 1000 = 25 percent, Adventurer gives 10 and
                // Nomad 6.25.
                Increment(AchievementTraveler, 100 * _achievementController._totalStepsNumber / 1000f);
            }

            public override void Adventurer() {
                Increment(AchievementAdventurer, 100 * _achievementController._totalStepsNumber / 2500f);
            }

            public override void Nomad() {
                Increment(AchievementNomad, 100 * _achievementController._totalStepsNumber / 4000f);
            }
            
            protected override void Unlock(string id) {
                // An unlock is sent as a submission at 100 percent.
                GameCenterManager.SubmitAchievement(100f, id, true);
            }

            /// <summary>
            /// Empty, so RevealIllDoItMyWay does nothing on iOS.
            /// </summary>
            protected override void Reveal(string id) {
            }

            protected override void Increment(string id, float numsteps) {
                GameCenterManager.SubmitAchievement(numsteps, id, true);
            }
        }
        
        /// <summary>
        /// PlayerPrefs keys for the saved counters. Changing a key string makes the next launch
        /// read 0 for that counter, because GetInt returns 0 for a missing key.
        /// </summary>
        private const string CurrentWinSession = "currentWinSessoin";
        private const string CurrentLoseSession = "currentLoseSessoin";
        private const string PlayerMovesNumber = "playerMovesNumber";
        private const string CleanBoardsNumber = "cleanBoardsNumber";
        private const string AlternatePath = "alternatePath";

        /// <summary>
        /// Levels 1 and 2 are the tutorial: IsTutorialMode is true for any SelectedLevel up to this
        /// value.
        /// </summary>
        private const int TutorialLastLevel = 2;

        /// <summary>
        /// Consecutive non-tutorial wins since the last failure; LevelFailedListener resets it to
        /// 0.
        /// </summary>
        private int _currentWinSession;
        /// <summary>
        /// Failures since the last non-tutorial win; it is reset to 0 after each such win.
        /// </summary>
        private int _currentLoseSession;
        /// <summary>
        /// Total non-tutorial player moves; the iOS resolver also reads this field directly.
        /// </summary>
        private int _totalStepsNumber;
        private int _cleanBoardsNumber;
        /// <summary>
        /// Number of non-tutorial wins reached by a path other than the original one.
        /// </summary>
        private int _alternatePath;

        private Game.GameController _gameController;
        private readonly LevelController _levelController;
        private UserData _userData;

        private AchievmentResolver _achievmentResolver;
        /// <summary>
        /// Used by OnAchivmentsUpdated to track unlocks of incremental achievements.
        /// </summary>
        public WizzoController _wizzoController;

        public AchievementController()
        {
            _levelController = Object.FindObjectOfType<LevelController>();
            _userData = Object.FindObjectOfType<UserData>();
            _wizzoController = Object.FindObjectOfType<WizzoController>();

            // Counters resume from their saved values; on a first launch each one reads 0.
            _currentWinSession = PlayerPrefs.GetInt(CurrentWinSession);
            _cleanBoardsNumber = PlayerPrefs.GetInt(CleanBoardsNumber);
            _currentLoseSession = PlayerPrefs.GetInt(CurrentLoseSession);
            _totalStepsNumber = PlayerPrefs.GetInt(PlayerMovesNumber);
            _alternatePath = PlayerPrefs.GetInt(AlternatePath);
            
            // Building this resolver sets the shared static achievement IDs to the Google Play
            // ones.
            _achievmentResolver = new AndroidAchievmentResolver();
        }

        public void LoadAchievements()
        {
            // The loaded handler removes itself after its first call, but the update handler stays
            // subscribed, so each call of LoadAchievements adds one more copy of it.
            GooglePlayManager.ActionAchievementsLoaded += OnAchivmentsLoaded;
            GooglePlayManager.ActionAchievementUpdated += OnAchivmentsUpdated;
            
            SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.LoadAchievements();
        }

        private void OnAchivmentsUpdated(GP_AchievementResult result)
        {
            // The Google Play resolver's Increment does not track unlocks, so an update result
            // that reports an unlock is tracked here instead.
            if (result.Response == GP_GamesStatusCodes.STATUS_ACHIEVEMENT_UNLOCKED)
            {
                Debug.Log("Unlocked Incremental Achievement Wizzo - " + result.achievementId + " " + result.Response);
                _wizzoController.TrackAction(Wizzo.ACTION.ACHIEVEMENT);
            }
        }


        private void OnAchivmentsLoaded(GooglePlayResult result)
        {
            Debug.Log("Achievements Loaded Custom");
            // The handler unsubscribes before the success check, so a failed load also ends its
            // subscription.
            GooglePlayManager.ActionAchievementsLoaded -= OnAchivmentsLoaded;

            if (!result.IsSucceeded) return;
            // On success this only logs each achievement's fields and the total count; no state
            // changes.
            foreach (GPAchievement ach in SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.Achievements)
            {
                Debug.Log(ach.Id);
                Debug.Log(ach.Name);
                Debug.Log(ach.Description);
                Debug.Log(ach.Type);
                Debug.Log(ach.State);
                Debug.Log(ach.CurrentSteps);
                Debug.Log(ach.TotalSteps);
            }
            Debug.Log("Total Achievements:" + SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.Achievements.Count);
        }

        private bool IsTutorialMode()
        {
            // SelectedLevel 2 is tutorial and 3 is not.
            return _userData.SelectedLevel <= TutorialLastLevel;
        }

        /// <summary>
        /// Must be called for achievements to be counted at all. The listeners are added and never
        /// removed, so a second call with the same controller runs every listener twice per event.
        /// </summary>
        public void SetGameController(Game.GameController gameController) {
            _gameController = gameController;
            _gameController.LevelPassedListener += LevelPassedListener;
            _gameController.LevelFailedListener += LevelFailedListener;
            _gameController.PlayerMoveListener += PlayerMovedListener;
            _gameController.HintUsedListener += HintUsedListener;
            _gameController.NativeShareListener += ShareListener;
        }

        /// <summary>
        /// Outside the tutorial this counts the win, checks each achievement condition against the
        /// counters, then resets and saves the streak values. Inside the tutorial only the last
        /// tutorial level counts: passing level 1 does nothing, and passing level 2 unlocks
        /// FirstSteps.
        /// </summary>
        public void LevelPassedListener(bool isOriginalPath, bool isBoardClean, int colorNum)
        {
            if (!IsTutorialMode()) {
                // The win streak is raised here but saved only at the end, after the streak checks
                // below have used it.
                _currentWinSession++;
                if (isBoardClean) {
                    _cleanBoardsNumber++;
                    PlayerPrefs.SetInt(CleanBoardsNumber, _cleanBoardsNumber);
                }
                
                if (!isOriginalPath) {
                    _alternatePath++;
                    PlayerPrefs.SetInt(AlternatePath, _alternatePath);
                }
                
                // handle pairs
                if (colorNum == 2) {
                    _achievmentResolver.Brainy();
                }
                if (colorNum == 4) {
                    _achievmentResolver.Smart();
                }
                if (colorNum == 6) {
                    _achievmentResolver.Wise();
                }
                if (colorNum == 8) {
                    _achievmentResolver.Enlightened();
                }
                
                // handle different paths
                if (_alternatePath >= 2) {
                    if (_alternatePath >= 3) {
                        _achievmentResolver.IllDoItMyWay();
                    }
                    _achievmentResolver.RevealIllDoItMyWay();
                }
                // No failures since the last win. This includes the very first non-tutorial win
                // when nothing has failed yet.
                if (_currentLoseSession == 0) {
                    _achievmentResolver.VeniVidiVici();
                }
                // A win after at least 10 failures in a row, counted since the previous win.
                if (_currentLoseSession >= 10) {
                    _achievmentResolver.NeverBackDown();
                }
                // handle level changes
                if (_currentWinSession == 5)
                {
                    _achievmentResolver.RoofChampion();
                }
                if (_currentWinSession == 10) {
                    _achievmentResolver.RoofHero();
                }
                if (_currentWinSession == 15) {
                    _achievmentResolver.RoofLegend();
                }
                
                // The reset comes after the checks above, which need the pre-win failure count,
                // and before the save, so the next session starts from zero too.
                _currentLoseSession = 0;
                PlayerPrefs.SetInt(CurrentLoseSession, _currentLoseSession);
                PlayerPrefs.SetInt(CurrentWinSession, _currentWinSession);
            } else if (_userData.SelectedLevel == TutorialLastLevel) {
                _achievmentResolver.FirstSteps();
            }
        }

        public void LevelFailedListener()
        {
            // Tutorial failures change nothing. Otherwise the streak breaks and the failure count
            // grows, and both are saved at once.
            if (IsTutorialMode()) return;
            _currentWinSession = 0;
            _currentLoseSession++;
            PlayerPrefs.SetInt(CurrentLoseSession, _currentLoseSession);
            PlayerPrefs.SetInt(CurrentWinSession, _currentWinSession);
        }

        public void PlayerMovedListener()
        {
            if (IsTutorialMode()) return;
            // The counter is raised before reporting, so the iOS percentages include this move;
            // all three step achievements are reported on every move.
            _totalStepsNumber++;
            PlayerPrefs.SetInt(PlayerMovesNumber, _totalStepsNumber);
            _achievmentResolver.Traveler();
            _achievmentResolver.Adventurer();
            _achievmentResolver.Nomad();
        }

        public void HintUsedListener()
        {
            // Hints used during the tutorial don't count toward HandInNeed.
            if (IsTutorialMode()) return;
            _achievmentResolver.HandInNeed();
        }
        
        public void ShareListener()
        {
            // Unlike the other listeners, this one has no tutorial check, so sharing counts on any
            // level.
            _achievmentResolver.SocialBot();
        }
    }
}
