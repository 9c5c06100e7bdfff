/*
 * Slides a UI element along one local axis on start with an overshooting DOTween ease, and can
 * slide it back. Axis must be "x" or "y"; any other value creates no tween. Distance, duration and
 * delay are inspector fields. ReverseTween negates Distance and moves from the current position
 * over a fixed half second, so calling it twice flips the direction back.
 */
using DG.Tweening;
using UnityEngine;

public class TweenController : MonoBehaviour
{
	public float Distance;
	public float Duration;
	public float Delay;
	public string Axis;

	private Tweener _tweener;

	private void Start()
	{
		var rectTransform = GetComponent<RectTransform>();
		switch (Axis)
		{
			case "x":
				_tweener = rectTransform.DOLocalMoveX(rectTransform.localPosition.x + Distance, Duration).SetEase(Ease.OutBack).SetDelay(Delay);
				break;
			case "y":
				_tweener = rectTransform.DOLocalMoveY(rectTransform.localPosition.y + Distance, Duration).SetEase(Ease.OutBack).SetDelay(Delay);
				break;
		}
	}

	public void ReverseTween()
	{
		Distance *= -1;
		var duration = 0.5f;
		var rectTransform = GetComponent<RectTransform>();
		switch (Axis)
		{
			case "x":
				_tweener = rectTransform.DOLocalMoveX(rectTransform.localPosition.x + Distance, duration).SetEase(Ease.InBack).SetDelay(Delay);
				break;
			case "y":
				_tweener = rectTransform.DOLocalMoveY(rectTransform.localPosition.y + Distance, duration).SetEase(Ease.InBack).SetDelay(Delay);
				break;
		}
	}
}
