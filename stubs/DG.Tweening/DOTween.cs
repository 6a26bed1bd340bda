// Stand-in for DOTween (DG.Tweening): a small tween engine stepped each frame by Engine.Tweens.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// This stub has only three of DOTween's eases.
    /// </summary>
    public enum Ease { Linear, OutQuad = 2, InCubic }

    public abstract class Tween
    {
        internal float duration, elapsed;
        internal bool done;
        internal Ease ease = Ease.OutQuad;
        internal abstract void Goto(float time);
        internal abstract bool Dead { get; }
        internal Tween() { DOTween.active.Add(this); }

        internal static float Eval(Ease e, float t)
        {
            switch (e)
            {
                case Ease.OutQuad: return t * (2 - t);
                case Ease.InCubic: return t * t * t;
                default: return t;
            }
        }
    }

    public class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly Func<Action<float>> begin;
        Action<float> apply;

        internal Tweener(UnityEngine.Object target, float d, Func<Action<float>> begin)
        {
            this.target = target; duration = d; this.begin = begin;
        }

        internal override bool Dead { get { return target == null; } }

        internal override void Goto(float time)
        {
            if (apply == null) apply = begin();
            float t = duration > 0 ? Mathf.Clamp01(time / duration) : 1;
            apply(Eval(ease, t));
            done = t >= 1;
        }
    }

    public class Sequence : Tween
    {
        readonly List<Tween> parts = new List<Tween>();

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween t)
        {
            DOTween.active.Remove(t);
            parts.Add(t);
            duration += t.duration;
            return this;
        }

        internal override bool Dead { get { return parts.Exists(p => p.Dead); } }

        internal override void Goto(float time)
        {
            done = time >= duration;
            float at = done ? float.MaxValue : Eval(ease, time / duration) * duration, start = 0;
            foreach (var p in parts)
            {
                if (at < start) break;
                if (!p.done) p.Goto(at - start);
                start += p.duration;
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        static DOTween() { Engine.Tweens += Step; }

        public static Sequence Sequence() { return new Sequence(); }

        static void Step(float dt)
        {
            foreach (var t in active.ToArray())
            {
                if (!t.Dead)
                {
                    t.elapsed += dt;
                    t.Goto(t.elapsed);
                    if (!t.done) continue;
                }
                active.Remove(t);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease e) where T : Tween { t.ease = e; return t; }
        /// <summary>
        /// Does nothing in this stub, because every tween already runs from its constructor and
        /// none can be paused; in DOTween, Play also resumes a paused tween.
        /// </summary>
        public static T Play<T>(this T t) where T : Tween { return t; }
    }

    public static class ShortcutExtensions
    {
        static float L(float a, float b, float k) { return a + (b - a) * k; }

        public static Tweener DOScale(this Transform t, float end, float d)
        {
            return new Tweener(t, d, () =>
            {
                Vector3 s = t.localScale;
                return k => t.localScale = new Vector3(L(s.x, end, k), L(s.y, end, k), L(s.z, end, k));
            });
        }

        public static Tweener DOMove(this Transform t, Vector3 end, float d)
        {
            return new Tweener(t, d, () =>
            {
                Vector3 s = t.position;
                return k => t.position = new Vector3(L(s.x, end.x, k), L(s.y, end.y, k), L(s.z, end.z, k));
            });
        }

        public static Tweener DOLocalMoveY(this Transform t, float end, float d)
        {
            return new Tweener(t, d, () =>
            {
                float s = t.localPosition.y;
                return k => { Vector3 p = t.localPosition; p.y = L(s, end, k); t.localPosition = p; };
            });
        }

        public static Tweener DOPivotY(this RectTransform t, float end, float d)
        {
            return new Tweener(t, d, () =>
            {
                float s = t.pivot.y;
                return k => { Vector2 p = t.pivot; p.y = L(s, end, k); t.pivot = p; };
            });
        }

        public static Tweener DOFade(this Graphic g, float end, float d)
        {
            return new Tweener(g, d, () =>
            {
                float s = g.color.a;
                return k => { Color c = g.color; c.a = L(s, end, k); g.color = c; };
            });
        }
    }
}
