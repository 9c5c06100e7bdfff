using System;
using UnityEngine;

/// <summary>
/// Turns the phone's input into game gestures: a touch drag along its longer axis, or an arrow key,
/// is a swipe; the back key (Escape) is the back button.
/// </summary>
public class GesturesController : MonoBehaviour
{
    public delegate void SwipeAction(SwipeDirection direction);

    public delegate void BackButtonAction();

    public static event SwipeAction SwipeListener;
    public static event BackButtonAction BackButtonListener;

    /// <summary>
    /// The shortest drag, in pixels, that counts as a swipe.
    /// </summary>
    private const float MinSwipeLength = 50f;

    private Vector2 _touchStart;

    private void Awake()
    {
        DontDestroyOnLoad(this);
    }

    // Goes only with the whole game; the handlers of the scenes that went with it go too.
    private void OnDestroy()
    {
        SwipeListener = null;
        BackButtonListener = null;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && BackButtonListener != null)
        {
            BackButtonListener();
        }

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            Swipe(SwipeDirection.Left);
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            Swipe(SwipeDirection.Right);
        }
        else if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            Swipe(SwipeDirection.Up);
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            Swipe(SwipeDirection.Down);
        }

        if (Input.touchCount == 0)
        {
            return;
        }

        Touch touch = Input.GetTouch(0);
        if (touch.phase == TouchPhase.Began)
        {
            _touchStart = touch.position;
        }
        else if (touch.phase == TouchPhase.Ended)
        {
            Vector2 drag = touch.position - _touchStart;
            if (drag.magnitude < MinSwipeLength)
            {
                return;
            }

            if (Math.Abs(drag.x) > Math.Abs(drag.y))
            {
                Swipe(drag.x > 0 ? SwipeDirection.Right : SwipeDirection.Left);
            }
            else
            {
                Swipe(drag.y > 0 ? SwipeDirection.Up : SwipeDirection.Down);
            }
        }
    }

    private void Swipe(SwipeDirection direction)
    {
        if (SwipeListener != null)
        {
            SwipeListener(direction);
        }
    }
}
