using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game
{
    /// <summary>
    /// Offers the remove-ads purchase. Subscribers are dropped when it hides, as GameController
    /// subscribes each time it shows it.
    /// </summary>
    public class RemoveAdsPopupController : MonoBehaviour
    {
        public Button RemoveAdsButton;
        public Button CloseButton;

        public event Action RemoveAdsListener;
        public event Action CloseListener;

        private void Awake()
        {
            RemoveAdsButton.onClick.AddListener(OnRemoveAds);
            CloseButton.onClick.AddListener(OnClose);
        }

        private void OnDisable()
        {
            RemoveAdsListener = null;
            CloseListener = null;
        }

        public void OnRemoveAds()
        {
            if (RemoveAdsListener != null)
            {
                RemoveAdsListener();
            }
        }

        public void OnClose()
        {
            if (CloseListener != null)
            {
                CloseListener();
            }
        }
    }
}
