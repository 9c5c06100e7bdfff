using System;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game
{
    /// <summary>
    /// Shown when hints run out: a rewarded video for one hint, or a hint pack to buy (pack button
    /// i buys pack i). Opening and closing are reported to analytics. Subscribers are dropped when
    /// it hides, as GameController subscribes each time it shows it.
    /// </summary>
    public class HintPopupController : MonoBehaviour
    {
        public Button CloseButton;
        public Button WatchButton;
        public Button[] PackButtons = new Button[4];

        private HeyzapController _heyzapController;
        private AnalyticsController _analyticsController;
        private StoreController _storeController;

        public event Action CloseListener;
        public event Action WatchListener;

        private void Awake()
        {
            _heyzapController = FindObjectOfType<HeyzapController>();
            _analyticsController = FindObjectOfType<AnalyticsController>();
            _storeController = FindObjectOfType<StoreController>();

            CloseButton.onClick.AddListener(OnClose);
            WatchButton.onClick.AddListener(OnWatch);
            for (var i = 0; i < PackButtons.Length; i++)
            {
                var packId = i;
                PackButtons[i].onClick.AddListener(() => OnPack(packId));
            }
        }

        private void OnEnable()
        {
            // The video is offered only while an ad is ready.
            WatchButton.interactable = _heyzapController.IsIncentivizedAvailable();
            _analyticsController.SendHintOpenedEvent();
        }

        private void OnDisable()
        {
            _analyticsController.SendHintClosedEvent();
            CloseListener = null;
            WatchListener = null;
        }

        public void OnClose()
        {
            if (CloseListener != null)
            {
                CloseListener();
            }
        }

        public void OnWatch()
        {
            if (WatchListener != null)
            {
                WatchListener();
            }
        }

        public void OnPack(int packId)
        {
            _analyticsController.SendHintPackClickedEvent(packId);
            _storeController.BuyHintsProduct(packId);
        }
    }
}
