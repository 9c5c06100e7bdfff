// Stands for the Heyzap ads SDK's entry point (Heyzap.HeyzapAds): starting it and the mediation test
// suite are only logged; no network.
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        public static void Start(string publisherId, int options)
        {
            Debug.Log("HeyzapAds started " + publisherId);
        }

        public static void ShowMediationTestSuite()
        {
            Debug.Log("HeyzapAds mediation test suite");
        }
    }
}
