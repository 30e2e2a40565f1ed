// Stand-in for DOTween (asset-store tweening, namespace DG.Tweening): a tween moves its value to
// the end value over its duration on the frame loop. Called members only.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, OutSine }

    public class Tween
    {
        internal Func<float, bool> step;
        internal float duration, elapsed;
        internal Ease ease;
        internal bool killed;
        public void Kill() => killed = true;
    }

    public sealed class Tweener : Tween { }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween { tween.ease = ease; return tween; }
    }

    /// <summary>Runs the tweens each frame.</summary>
    public sealed class DOTweenRunner : MonoBehaviour
    {
        static DOTweenRunner runner;
        readonly List<Tween> tweens = new List<Tween>();

        internal static Tweener Start(float duration, Action<float> apply)
        {
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenRunner>();
            }
            var tween = new Tweener { duration = duration };
            tween.step = t =>
            {
                float k = tween.ease == Ease.OutSine ? (float)Math.Sin(t * Math.PI / 2) : t;
                apply(k);
                return t >= 1f;
            };
            runner.tweens.Add(tween);
            return tween;
        }

        void Update()
        {
            foreach (var tween in tweens.ToArray())
            {
                tween.elapsed += Time.deltaTime;
                float t = tween.duration <= 0 ? 1f : Mathf.Clamp01(tween.elapsed / tween.duration);
                if (tween.killed || tween.step(t)) tweens.Remove(tween);
            }
        }
    }
}
