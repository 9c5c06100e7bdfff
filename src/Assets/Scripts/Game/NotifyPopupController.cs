using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game
{
    /// <summary>
    /// Offers a notification when the next rewarded video is due. Subscribers are dropped when it
    /// hides, as GameController subscribes each time it shows it.
    /// </summary>
    public class NotifyPopupController : MonoBehaviour
    {
        public Button CloseButton;
        public Button NotifyButton;

        public event Action CloseListener;
        public event Action NotifyListener;

        private void Awake()
        {
            CloseButton.onClick.AddListener(OnClose);
            NotifyButton.onClick.AddListener(OnNotify);
        }

        private void OnDisable()
        {
            CloseListener = null;
            NotifyListener = null;
        }

        public void OnClose()
        {
            if (CloseListener != null)
            {
                CloseListener();
            }
        }

        public void OnNotify()
        {
            if (NotifyListener != null)
            {
                NotifyListener();
            }
        }
    }
}
