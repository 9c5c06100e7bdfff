// Stands for the Heyzap ads SDK's interstitial and rewarded video ads (Heyzap.HZInterstitialAd,
// Heyzap.HZIncentivizedAd) and banner options (Heyzap.HZBannerShowOptions). Fetch loads an ad at once;
// Show uses it up, prints one line with its kind and plays it for a placeholder length of game time,
// telling the display listener "show" and "audio_starting", then "audio_finished"
// ("incentivized_result_complete" for a rewarded ad) and "hide".
using System;
using System.Collections;
using UnityEngine;

namespace Heyzap
{
    public static class HZInterstitialAd
    {
        private static readonly HZAd Ad = new HZAd(false);

        public static void Fetch() { Ad.Available = true; }
        public static bool IsAvailable() { return Ad.Available; }
        public static void Show() { Ad.Show(); }
        public static void SetDisplayListener(Action<string, string> listener) { Ad.Listener = listener; }
    }

    public static class HZIncentivizedAd
    {
        private static readonly HZAd Ad = new HZAd(true);

        public static void Fetch() { Ad.Available = true; }
        public static bool IsAvailable() { return Ad.Available; }
        public static void Show() { Ad.Show(); }
        public static void SetDisplayListener(Action<string, string> listener) { Ad.Listener = listener; }
    }

    public class HZBannerShowOptions
    {
        public const string POSITION_BOTTOM = "bottom";
        public string Position;
    }

    internal class HZAd
    {
        public const float PlaceholderLength = 2f;
        private const string Tag = "default";

        public bool Available;
        public Action<string, string> Listener;
        private readonly bool _incentivized;

        public HZAd(bool incentivized)
        {
            _incentivized = incentivized;
            Host.ResetHooks += () =>
            {
                Available = false;
                Listener = null;
            };
        }

        public void Show()
        {
            if (!Available)
            {
                return;
            }
            Available = false;
            Debug.Log("Heyzap shows " + (_incentivized ? "a rewarded video ad" : "an interstitial ad"));
            var player = new GameObject("HeyzapAd").AddComponent<HZAdPlayer>();
            UnityEngine.Object.DontDestroyOnLoad(player.gameObject);
            player.StartCoroutine(Play(player.gameObject));
        }

        private IEnumerator Play(GameObject player)
        {
            Tell("show");
            Tell("audio_starting");
            yield return new WaitForSeconds(PlaceholderLength);
            Tell("audio_finished");
            if (_incentivized)
            {
                Tell("incentivized_result_complete");
            }
            Tell("hide");
            UnityEngine.Object.Destroy(player);
        }

        private void Tell(string state)
        {
            if (Listener != null)
            {
                Listener(state, Tag);
            }
        }
    }

    internal class HZAdPlayer : MonoBehaviour
    {
    }
}
