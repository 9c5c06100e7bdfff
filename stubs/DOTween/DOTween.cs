// Stands for the DOTween tween library (DG.Tweening): its static entry point, its hidden updater and
// its enums, as far as the game calls them.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	/// <summary>
	/// The eases the game names, and OutQuad, the one a tween has when none is set.
	/// </summary>
	public enum Ease
	{
		Linear,
		OutQuad,
		OutCubic,
		OutCirc,
		OutExpo,
		InExpo,
		InBack,
		OutBack
	}

	/// <summary>
	/// Yoyo: every second loop runs back from the end to the start.
	/// </summary>
	public enum LoopType
	{
		Yoyo
	}

	public enum PathType
	{
		Linear
	}

	public enum PathMode
	{
		TopDown2D
	}

	public static class DOTween
	{
		private static readonly List<Tween> _tweens = new List<Tween>();
		private static DOTweenComponent _updater;

		static DOTween()
		{
			Host.ResetHooks += () =>
			{
				_tweens.Clear();
				_updater = null;
			};
		}

		public static Sequence Sequence()
		{
			return new Sequence();
		}

		/// <summary>
		/// Running tweens that will end by themselves; infinitely looping ones are left out, so the
		/// player can tell when the game has stopped moving.
		/// </summary>
		public static int TotalPlayingTweens()
		{
			return _tweens.FindAll(t => t.loops >= 0).Count;
		}

		internal static void Add(Tween tween)
		{
			if (_updater == null)
			{
				var go = new GameObject("[DOTween]");
				_updater = go.AddComponent<DOTweenComponent>();
				Object.DontDestroyOnLoad(go);
			}
			_tweens.Add(tween);
		}

		internal static void Remove(Tween tween)
		{
			tween.ended = true;
			_tweens.Remove(tween);
		}

		internal static void Kill(Object target)
		{
			foreach (Tween tween in _tweens.FindAll(t => (object)t.target == target))
			{
				Remove(tween);
			}
		}

		internal static void Step(float deltaTime)
		{
			foreach (Tween tween in _tweens.ToArray())
			{
				if (tween.ended)
				{
					continue;
				}
				tween.position += deltaTime;
				if (tween.Goto(tween.position))
				{
					Remove(tween);
				}
			}
		}
	}

	/// <summary>
	/// The hidden updater: steps every tween once a frame by the scaled frame time.
	/// </summary>
	public class DOTweenComponent : MonoBehaviour
	{
		private void Update()
		{
			DOTween.Step(Time.deltaTime);
		}
	}
}
