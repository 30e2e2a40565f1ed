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

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            float start = target.localPosition.x;
            return DOTweenRunner.Start(duration, k =>
            {
                var p = target.localPosition;
                target.localPosition = new Vector3(start + (endValue - start) * k, p.y, p.z);
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var start = target.localScale;
            return DOTweenRunner.Start(duration, k => target.localScale = start + new Vector3((endValue.x - start.x) * k, (endValue.y - start.y) * k, (endValue.z - start.z) * k));
        }
    }

    public static class DOTweenModuleUI
    {
        /// <summary>
        /// Unlike DOTween, where DOFade is an extension method on CanvasGroup, this stub takes the
        /// group as a plain argument, so callers write DOTweenModuleUI.DOFade(group, ...).
        /// </summary>
        public static Tweener DOFade(CanvasGroup target, float endValue, float duration)
        {
            float start = target.alpha;
            return DOTweenRunner.Start(duration, k => target.alpha = start + (endValue - start) * k);
        }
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
                // Without SetEase a tween runs linearly here, since ease starts as Linear, unlike
                // DOTween, whose default ease is OutQuad.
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
