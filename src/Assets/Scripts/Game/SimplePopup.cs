using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game
{
    /// <summary>
    /// A message popup with one button. Its callers subscribe each time they show it, so the
    /// subscribers are dropped when it hides.
    /// </summary>
    public class SimplePopup : MonoBehaviour
    {
        public Button SubmitButton;

        public event Action SubmitListener;

        private void Awake()
        {
            SubmitButton.onClick.AddListener(OnSubmit);
        }

        private void OnDisable()
        {
            SubmitListener = null;
        }

        public void OnSubmit()
        {
            if (SubmitListener != null)
            {
                SubmitListener();
            }
        }
    }
}
