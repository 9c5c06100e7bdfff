using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game
{
    /// <summary>
    /// Asks for a store rating. Subscribers are dropped when it hides, as GameController subscribes
    /// each time it shows it.
    /// </summary>
    public class RatePopupController : MonoBehaviour
    {
        public Button RateButton;
        public Button LaterButton;

        public event Action RateListener;
        public event Action LaterListener;

        private void Awake()
        {
            RateButton.onClick.AddListener(OnRate);
            LaterButton.onClick.AddListener(OnLater);
        }

        private void OnDisable()
        {
            RateListener = null;
            LaterListener = null;
        }

        public void OnRate()
        {
            if (RateListener != null)
            {
                RateListener();
            }
        }

        public void OnLater()
        {
            if (LaterListener != null)
            {
                LaterListener();
            }
        }
    }
}
