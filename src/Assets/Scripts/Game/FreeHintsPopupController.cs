using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game
{
    /// <summary>
    /// The bonus hints gift: shows the amount; on Use the bulb leaves the popup and flies to the
    /// hint button. Subscribers are dropped when it hides, as GameController subscribes each time
    /// it shows it.
    /// </summary>
    public class FreeHintsPopupController : MonoBehaviour
    {
        public Button UseButton;
        public Text HintsAmountText;
        public Image BulbImage;

        public event Action UseListener;

        private void Awake()
        {
            UseButton.onClick.AddListener(OnUse);
        }

        private void OnDisable()
        {
            UseListener = null;
        }

        public void SetHintsAmount(int amount)
        {
            HintsAmountText.text = amount.ToString();
        }

        /// <summary>
        /// Moves the bulb under the hint button's parent, so it stays shown once the popup hides,
        /// and flies it to the button's anchored position.
        /// </summary>
        public void TweenBulb(Action onComplete, Vector2 anchoredPosition, Transform parent)
        {
            BulbImage.transform.SetParent(parent);
            BulbImage.GetComponent<RectTransform>().DOAnchorPos(anchoredPosition, 0.8f).SetEase(Ease.OutCubic)
                .OnComplete(() => onComplete());
        }

        public void OnUse()
        {
            if (UseListener != null)
            {
                UseListener();
            }
        }
    }
}
