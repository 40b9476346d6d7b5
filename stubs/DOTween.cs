// Stand-in for DOTween (DG.Tweening): the scale and rotation tweens that src/ calls, moved each
// frame by Player.cs over their duration with their ease.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, InQuad, OutQuad }

    public enum RotateMode { Fast }

    public class Tweener
    {
        internal Transform target;
        internal Action<Vector3> apply;
        internal Vector3 from, to;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal Action onComplete;

        public Tweener SetEase(Ease value) { ease = value; return this; }

        public Tweener OnComplete(Action action) { onComplete = action; return this; }

        /// <summary>Moves on by deltaTime; true once finished.</summary>
        internal bool Step(float deltaTime)
        {
            elapsed += deltaTime;
            float t = Math.Min(1, duration <= 0 ? 1 : elapsed / duration);
            float e = ease == Ease.InQuad ? t * t : ease == Ease.OutQuad ? t * (2 - t) : t;
            apply(Vector3.LerpUnclamped(from, to, e));
            if (t < 1) return false;
            onComplete?.Invoke();
            return true;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Player.AddTween(new Tweener { target = target, from = target.localScale, to = endValue, duration = duration, apply = v => target.localScale = v });

        /// <summary>
        /// DOTween's RotateMode.Fast turns the shortest way, but this stub ignores the mode and
        /// lerps each Euler angle, so going from 350 to 10 degrees sweeps back through 180.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Player.AddTween(new Tweener { target = target, from = target.localEulerAngles, to = endValue, duration = duration, apply = v => target.localEulerAngles = v });
    }
}
