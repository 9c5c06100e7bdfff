// Stands for the DOTween tween library (DG.Tweening): its tween, tweener and sequence types.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	public abstract class Tween
	{
		internal UnityEngine.Object target;
		internal float delay;
		internal float duration;
		internal int loops = 1;
		internal Ease ease = Ease.OutQuad;
		internal TweenCallback onComplete;
		/// <summary>Time since the tween was placed, its delay included.</summary>
		internal float position;
		internal bool started;
		internal bool ended;

		internal float End
		{
			get { return delay + duration * loops; }
		}

		internal virtual bool TargetDestroyed
		{
			get { return (object)target != null && target == null; }
		}

		/// <summary>
		/// Moves the tween to the given time after it was placed; true once it is over, completed
		/// (OnComplete has run) or dropped because its target was destroyed.
		/// </summary>
		internal bool Goto(float time)
		{
			if (TargetDestroyed)
			{
				return true;
			}
			if (time < delay)
			{
				return false;
			}
			if (!started)
			{
				started = true;
				Begin();
			}
			bool done = loops >= 0 && time >= End;
			Apply(done ? duration * loops : time - delay);
			if (done && onComplete != null)
			{
				onComplete();
			}
			return done;
		}

		internal abstract void Begin();

		internal abstract void Apply(float time);
	}

	/// <summary>
	/// Moves one value: begin reads the start value when the delay is over and gives the setter of
	/// the eased progress (0 at the start, 1 at the end).
	/// </summary>
	public class Tweener : Tween
	{
		private readonly Func<Action<float>> _begin;
		private Action<float> _set;

		internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin)
		{
			this.target = target;
			this.duration = duration;
			_begin = begin;
			DOTween.Add(this);
		}

		internal override void Begin()
		{
			_set = _begin();
		}

		internal override void Apply(float time)
		{
			float x = duration > 0 ? time / duration : 1;
			int loop = (int)x;
			if (loops >= 0 && loop >= loops)
			{
				loop = loops - 1;
			}
			float fraction = x - loop;
			_set(Evaluate(ease, loop % 2 == 1 ? 1 - fraction : fraction));
		}

		private static float Evaluate(Ease ease, float x)
		{
			const float s = 1.70158f;
			switch (ease)
			{
				case Ease.Linear:
					return x;
				case Ease.OutCubic:
					return 1 - (1 - x) * (1 - x) * (1 - x);
				case Ease.OutCirc:
					return (float)Math.Sqrt(1 - (x - 1) * (x - 1));
				case Ease.OutExpo:
					return x >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * x);
				case Ease.InExpo:
					return x <= 0 ? 0 : (float)Math.Pow(2, 10 * (x - 1));
				case Ease.InBack:
					return x * x * ((s + 1) * x - s);
				case Ease.OutBack:
					return (x - 1) * (x - 1) * ((s + 1) * (x - 1) + s) + 1;
				default:
					return x * (2 - x);
			}
		}
	}

	/// <summary>
	/// Runs its tweens on one timeline: each starts at its place (Append: after the last one ends,
	/// Insert: at a given time); the sequence completes when the last one has ended.
	/// </summary>
	public class Sequence : Tween
	{
		private readonly List<KeyValuePair<float, Tween>> _items = new List<KeyValuePair<float, Tween>>();

		internal Sequence()
		{
			DOTween.Add(this);
		}

		internal override bool TargetDestroyed
		{
			get { return _items.Exists(i => i.Value.TargetDestroyed); }
		}

		internal void Place(float at, Tween tween)
		{
			DOTween.Remove(tween);
			tween.ended = false;
			_items.Add(new KeyValuePair<float, Tween>(at, tween));
			duration = Math.Max(duration, at + tween.End);
		}

		internal override void Begin()
		{
		}

		internal override void Apply(float time)
		{
			foreach (var item in _items)
			{
				if (!item.Value.ended && item.Value.Goto(time - item.Key))
				{
					item.Value.ended = true;
				}
			}
		}
	}
}
