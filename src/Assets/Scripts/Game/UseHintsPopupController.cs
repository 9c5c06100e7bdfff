using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game
{
    /// <summary>
    /// Offers a hint to a stuck player. Subscribers are dropped when it hides, as GameController
    /// subscribes each time it shows it.
    /// </summary>
    public class UseHintsPopupController : MonoBehaviour
    {
        public Button UseButton;
        public Button CloseButton;

        public event Action UseListener;
        public event Action CloseListener;

        private void Awake()
        {
            UseButton.onClick.AddListener(OnUse);
            CloseButton.onClick.AddListener(OnClose);
        }

        private void OnDisable()
        {
            UseListener = null;
            CloseListener = null;
        }

        public void OnUse()
        {
            if (UseListener != null)
            {
                UseListener();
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
