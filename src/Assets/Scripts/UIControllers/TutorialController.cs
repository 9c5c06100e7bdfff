using UnityEngine;

namespace Assets.Scripts.UIControllers
{
    /// <summary>
    /// The swipe hint of the intro level: an arrow, pointing right when unrotated, shown turned
    /// towards the swipe asked for.
    /// </summary>
    public class TutorialController : MonoBehaviour, ITutorial
    {
        public void Activate(SwipeDirection direction)
        {
            var angle = 0f;
            switch (direction)
            {
                case SwipeDirection.Up:
                    angle = 90f;
                    break;
                case SwipeDirection.Left:
                    angle = 180f;
                    break;
                case SwipeDirection.Down:
                    angle = 270f;
                    break;
            }

            transform.localRotation = Quaternion.Euler(0f, 0f, angle);
            gameObject.SetActive(true);
        }

        public void Stop()
        {
            gameObject.SetActive(false);
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }
    }
}
