// Stands for the DOTween tween library (DG.Tweening): the chained settings of a tween and the
// building of sequences.
namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		/// <summary>
		/// loops -1 repeats for ever; Yoyo, the only loop type, runs every second loop backwards.
		/// </summary>
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loops = loops;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t)
		{
			s.Place(s.duration, t);
			return s;
		}

		public static Sequence Insert(this Sequence s, float atPosition, Tween t)
		{
			s.Place(atPosition, t);
			return s;
		}
	}
}
