// Stand-in for the DOTween library: linear moves of a transform in scaled frame time, killed, paused
// and played by target, ticked by a behaviour of its own that survives scene loads.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease
	{
		Linear
	}

	public delegate void TweenCallback();

	public class Tweener
	{
		internal Transform Target;

		internal bool AlongX;

		internal float From;

		internal float To;

		internal float Duration;

		internal float Elapsed;

		internal bool Paused;

		internal TweenCallback Done;

		public Tweener SetEase(Ease ease)
		{
			// The ease is ignored and every move is linear, unlike DOTween, whose default ease is
			// OutQuad.
			return this;
		}

		public Tweener OnComplete(TweenCallback action)
		{
			Done = action;
			return this;
		}
	}

	public class DOTweenComponent : MonoBehaviour
	{
		internal static List<Tweener> Tweens = new List<Tweener>();

		private static DOTweenComponent _instance;

		internal static Tweener Add(Tweener tween)
		{
			if (_instance == null)
			{
				var obj = new GameObject("[DOTween]");
				DontDestroyOnLoad(obj);
				_instance = obj.AddComponent<DOTweenComponent>();
			}
			Tweens.Add(tween);
			return tween;
		}

		private void Update()
		{
			foreach (Tweener tween in Tweens.ToArray())
			{
				if (tween.Target.gameObject.Dead)
				{
					Tweens.Remove(tween);
				}
				else if (!tween.Paused && Tweens.Contains(tween))
				{
					tween.Elapsed += Time.deltaTime;
					bool done = tween.Elapsed > tween.Duration - 1e-4f;
					float value = done ? tween.To : tween.From + (tween.To - tween.From) * tween.Elapsed / tween.Duration;
					Vector3 position = tween.Target.position;
					if (tween.AlongX)
					{
						position.x = value;
					}
					else
					{
						position.y = value;
					}
					tween.Target.position = position;
					if (done)
					{
						Tweens.Remove(tween);
						tween.Done?.Invoke();
					}
				}
			}
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return DOTweenComponent.Add(new Tweener { Target = target, AlongX = true, From = target.position.x, To = endValue, Duration = duration });
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return DOTweenComponent.Add(new Tweener { Target = target, From = target.position.y, To = endValue, Duration = duration });
		}

		public static void DOKill(this Transform target, bool complete = false)
		{
			// The complete argument is ignored: tweens stop where they are and OnComplete never
			// runs, while DOTween with complete true first jumps them to their end.
			DOTweenComponent.Tweens.RemoveAll(t => t.Target == target);
		}

		public static void DOPause(this Transform target)
		{
			DOTweenComponent.Tweens.FindAll(t => t.Target == target).ForEach(t => t.Paused = true);
		}

		public static void DOPlay(this Transform target)
		{
			DOTweenComponent.Tweens.FindAll(t => t.Target == target).ForEach(t => t.Paused = false);
		}
	}
}
