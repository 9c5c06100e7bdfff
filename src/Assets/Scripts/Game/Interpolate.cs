using System;
using UnityEngine;

namespace Assets.Scripts.Game
{
	/// <summary>
	/// Easing curves: Ease(type) gives f(start, distance, elapsed, duration), the value reached
	/// after elapsed of duration.
	/// </summary>
	public static class Interpolate
	{
		public enum EaseType
		{
			Linear,
			EaseInCirc
		}

		public static Func<float, float, float, float, float> Ease(EaseType type)
		{
			if (type == EaseType.EaseInCirc)
			{
				return (start, distance, elapsed, duration) =>
					-distance * (Mathf.Sqrt(1 - (elapsed / duration) * (elapsed / duration)) - 1) + start;
			}
			return (start, distance, elapsed, duration) => distance * elapsed / duration + start;
		}
	}
}
