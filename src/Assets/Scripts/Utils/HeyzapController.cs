/*
 * Wraps the Heyzap SDK for interstitial and rewarded video ads. Start initializes the SDK with the
 * serialized publisher ID, prefetches both ad types and registers the display listeners. Those
 * listeners pause game audio while an ad plays, count closed interstitials in UserData, and run
 * the reward callback stored by ShowIncentivizedAd when a video completes. Interstitials after a
 * level or a restart are gated by UserData's ads-removed flag and by the selected level; restarts
 * are also gated by an in-memory attempt counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Heyzap;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public class HeyzapController : MonoBehaviour
    {
        [SerializeField] private string _publisherId;
        /// <summary>
        /// Levels up to and including this number never show a level or restart interstitial.
        /// </summary>
        [SerializeField] private int _levelsPlayedBeforeShowAd;
        /// <summary>
        /// A restart interstitial is shown on every this-many-th gated restart; a value of 1 or
        /// less shows one on each restart.
        /// </summary>
        [SerializeField] private int _attemptCountForAd;
        [SerializeField] private int _interstitialAdTimeThreshold;
        
        /// <summary>
        /// Restarts counted toward _attemptCountForAd. It is kept only in memory, so it starts at 0
        /// on each launch.
        /// </summary>
        private int _loseCount;
        /// <summary>
        /// Set by ShowIncentivizedAd and invoked when a video completes, so a completion is
        /// expected to follow a ShowIncentivizedAd call that stored a callback.
        /// </summary>
        private Action _videoCallback;
        private HZBannerShowOptions _showOptions;
        
        private UserData _userData;

        public HeyzapController()
        {
        }

        private void Awake()
        {
            _userData = FindObjectOfType<UserData>();
            DontDestroyOnLoad(this);
        }
        
        public void IncentivizedListener(string state, string tag)
        {
            switch (state)
            {
                // Only a completed video runs the reward; every state, this one included, then
                // goes on to the audio check.
                case "incentivized_result_complete":
                    Debug.Log("VideoState " + state);
                    _videoCallback();
                    break;
            }

            CheckAudio(state);
        }

        private void InterstitialListener(string state, string tag)
        {
            CheckAudio(state);
            switch (state)
            {
                case "hide":
                    // Counts each closed interstitial in UserData; the show and available states
                    // are ignored.
                    _userData.IncrementInterstitialClosed();
                    break;
                case "show":
                    break;
                case "available":
                    break;
            }
        }

        void Start()
        {
            HeyzapAds.Start(_publisherId, HeyzapAds.FLAG_NO_OPTIONS);
            // Fetching right after start lets ads load before the first show request.
            HZIncentivizedAd.Fetch();
            HZInterstitialAd.Fetch();

            HZIncentivizedAd.SetDisplayListener(IncentivizedListener);
            HZInterstitialAd.SetDisplayListener(InterstitialListener);
            
            _showOptions = new HZBannerShowOptions {Position = HZBannerShowOptions.POSITION_BOTTOM};
        }

        public IEnumerator ShowIntroInterstitialAd()
        {
            // Polls every half second, with no time limit, until an interstitial is ready, then
            // shows it and starts fetching the next one; this only works when run as a coroutine.
            while (!HZInterstitialAd.IsAvailable())
            {
                yield return new WaitForSeconds(0.5f);
            }
            HZInterstitialAd.Show();
            HZInterstitialAd.Fetch();
        }

        public void ShowNextLevelInterstitialAd()
        {
            // With _levelsPlayedBeforeShowAd at 3, levels 1 to 3 show nothing, and from level 4 on
            // an interstitial is shown if one is loaded.
            if (_userData.AdsRemoved || _userData.SelectedLevel <= _levelsPlayedBeforeShowAd)
            {
                return;
            }
            else
            {
                ShowInterstitialAd();
            }
        }

        public void ShowRestartLevelInterstitialAd()
        {
            if (_userData.AdsRemoved || _userData.SelectedLevel <= _levelsPlayedBeforeShowAd)
            {
                return;
            }
            else
            {
                // Pre-increment: with _attemptCountForAd at 3, the third gated restart shows an ad
                // and resets the count, so the sixth shows the next one.
                if (++_loseCount >= _attemptCountForAd)
                {
                    _loseCount = 0;
                    ShowInterstitialAd();
                }
            }
        }

        private void ShowInterstitialAd()
        {
            // When nothing is loaded, no ad is shown on this call; the fetch only prepares one for
            // a later call.
            if (!HZInterstitialAd.IsAvailable())
            {
                HZInterstitialAd.Fetch();
                return;
            }
            
            HZInterstitialAd.Show();
        }


        public void ShowBanner()
        {
        }

        public bool ShowIncentivizedAd(Action callback)
        {
            // The callback is stored before the availability check, so it is replaced even when
            // this call returns false.
            _videoCallback = callback;
            HZIncentivizedAd.Fetch();
            if (!HZIncentivizedAd.IsAvailable())
            {
                return false;
            }
            HZIncentivizedAd.Show();
            // The timestamp is recorded only when a video is actually shown.
            _userData.IncentivizedAdShownTimestamp = DateTime.Now;
            return true;
        }
        
        public bool IsIncentivizedAvailable()
        {
            // Availability is logged before the fetch, while the returned value is read after it.
            Debug.Log("IncentivizedIsAvailable " + HZIncentivizedAd.IsAvailable());
            HZIncentivizedAd.Fetch();
            return HZIncentivizedAd.IsAvailable();
        }
        
        public void HideBanner()
        {
        }

        public void ShowMediationTestSuite()
        {
            HeyzapAds.ShowMediationTestSuite();
        }

        // pause game sounds if heyzap plays or pops up ad
        private void CheckAudio(string state)
        {
            // States are matched exactly; any other state leaves the pause flag as it is.
            if (state.Equals("audio_starting"))
            {
                AudioListener.pause = true;
            }
            else if (state.Equals("audio_finished"))
            {
                AudioListener.pause = false;
            }
        }
        
        public void UpdatePlayFabData(Dictionary<string, string> data)
        {
            try{
            }catch(Exception){
            }
        }

    }
}
