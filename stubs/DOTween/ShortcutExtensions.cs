// Stands for the DOTween tween library (DG.Tweening): the shortcut tweens on Unity components and
// DOKill. Each reads its start value when its delay is over.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return To(target, duration, () => target.position, endValue, v => target.position = v);
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration)
		{
			return DOAxis(target, duration, false, 0, endValue);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration)
		{
			return DOAxis(target, duration, false, 1, endValue);
		}

		public static Tweener DOMoveZ(this Transform target, float endValue, float duration)
		{
			return DOAxis(target, duration, false, 2, endValue);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			return To(target, duration, () => target.localPosition, endValue, v => target.localPosition = v);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
		{
			return DOAxis(target, duration, true, 0, endValue);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			return DOAxis(target, duration, true, 1, endValue);
		}

		/// <summary>
		/// Turns each Euler angle the short way round to the end angles.
		/// </summary>
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
		{
			return new Tweener(target, duration, () =>
			{
				Vector3 start = target.eulerAngles;
				Vector3 turn = new Vector3(Mathf.DeltaAngle(start.x, endValue.x), Mathf.DeltaAngle(start.y, endValue.y),
					Mathf.DeltaAngle(start.z, endValue.z));
				return p => target.eulerAngles = start + turn * p;
			});
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return To(target, duration, () => target.localScale, new Vector3(endValue, endValue, endValue), v => target.localScale = v);
		}

		/// <summary>
		/// Moves in local space from where the target is through the waypoints in straight lines,
		/// at an even speed along the whole path.
		/// </summary>
		public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType,
			PathMode pathMode, int resolution)
		{
			return new Tweener(target, duration, () =>
			{
				var points = new List<Vector3> { target.localPosition };
				points.AddRange(path);
				float length = 0;
				for (int i = 1; i < points.Count; i++)
				{
					length += Vector3.Distance(points[i - 1], points[i]);
				}
				return p =>
				{
					float left = length * p;
					int i = 1;
					float segment = Vector3.Distance(points[0], points[1]);
					while (left > segment && i < points.Count - 1)
					{
						left -= segment;
						i++;
						segment = Vector3.Distance(points[i - 1], points[i]);
					}
					target.localPosition = segment > 0
						? points[i - 1] + (points[i] - points[i - 1]) * (left / segment)
						: points[i];
				};
			});
		}

		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
		{
			return To(target, duration, () => target.anchoredPosition, endValue, v => target.anchoredPosition = v);
		}

		// The game never asks for snapping.
		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping)
		{
			return To(target, duration, () => target.anchoredPosition.y, endValue, y =>
			{
				Vector2 v = target.anchoredPosition;
				v.y = y;
				target.anchoredPosition = v;
			});
		}

		public static Tweener DOFade(this Image target, float endValue, float duration)
		{
			return To(target, duration, () => target.color.a, endValue, a =>
			{
				Color c = target.color;
				c.a = a;
				target.color = c;
			});
		}

		/// <summary>
		/// Kills the target's tweens where they are, without completing them.
		/// </summary>
		public static void DOKill(this Component target)
		{
			DOTween.Kill(target);
		}

		/// <summary>
		/// Moves one axis (0 x, 1 y, 2 z) of the world or local position, leaving the others to
		/// other tweens.
		/// </summary>
		private static Tweener DOAxis(Transform target, float duration, bool local, int axis, float endValue)
		{
			return To(target, duration, () => (local ? target.localPosition : target.position)[axis], endValue, x =>
			{
				Vector3 v = local ? target.localPosition : target.position;
				v[axis] = x;
				if (local)
				{
					target.localPosition = v;
				}
				else
				{
					target.position = v;
				}
			});
		}

		// Sets the value between the start (read when the delay is over) and the end by the eased progress.
		private static Tweener To(Component target, float duration, Func<Vector3> get, Vector3 endValue, Action<Vector3> set)
		{
			return new Tweener(target, duration, () =>
			{
				Vector3 start = get();
				return p => set(start + (endValue - start) * p);
			});
		}

		private static Tweener To(Component target, float duration, Func<float> get, float endValue, Action<float> set)
		{
			return new Tweener(target, duration, () =>
			{
				float start = get();
				return p => set(start + (endValue - start) * p);
			});
		}
	}
}
