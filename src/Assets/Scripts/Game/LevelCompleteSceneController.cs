using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game
{
    /// <summary>
    /// The level complete screen: the board's picture over a spinning shine, with Next and Share.
    /// Subscribers are dropped when it hides, as GameController subscribes each time it shows it.
    /// </summary>
    public class LevelCompleteSceneController : MonoBehaviour
    {
        public RawImage Picture;
        public Transform Shine;
        public Button NextButton;
        public Button ShareButton;

        private bool _isSpinning;

        public event Action NextListener;
        public event Action ShareListener;

        private void Awake()
        {
            NextButton.onClick.AddListener(OnNext);
            ShareButton.onClick.AddListener(OnShare);
        }

        private void OnDisable()
        {
            _isSpinning = false;
            NextListener = null;
            ShareListener = null;
        }

        private void Update()
        {
            if (_isSpinning)
            {
                // A full turn every four seconds.
                Shine.Rotate(new Vector3(0f, 0f, -90f * Time.deltaTime));
            }
        }

        public void SetTexture(Texture2D texture)
        {
            Picture.texture = texture;
        }

        public void Spin()
        {
            _isSpinning = true;
        }

        public void OnNext()
        {
            if (NextListener != null)
            {
                NextListener();
            }
        }

        public void OnShare()
        {
            if (ShareListener != null)
            {
                ShareListener();
            }
        }
    }
}
