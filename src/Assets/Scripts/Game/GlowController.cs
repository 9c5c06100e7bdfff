using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game
{
    /// <summary>
    /// A glow over a button that pulses until stopped, to draw the player to it.
    /// </summary>
    public class GlowController : MonoBehaviour
    {
        public Image Glow;

        public void StartAnimation()
        {
            Glow.DOKill();
            Glow.gameObject.SetActive(true);
            var color = Glow.color;
            color.a = 0f;
            Glow.color = color;
            Glow.DOFade(1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
        }

        public void StopAnimation()
        {
            Glow.DOKill();
            Glow.gameObject.SetActive(false);
        }
    }
}
