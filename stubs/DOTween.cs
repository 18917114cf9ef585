// Stand-in for DOTween (DG.Tweening, the tweening library): the shortcut tweens the scripts use on
// Transform and SpriteRenderer, with loops. Tweens advance linearly each frame by Time.deltaTime,
// driven from a hidden GameObject made on first use; a tween whose target is destroyed is dropped.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public class Tweener
    {
        private readonly Component target;
        private readonly float duration;
        // Takes the position along the tween: 0 is the start, 1 the end.
        private readonly Action<float> apply;
        private float elapsed;
        private int loops = 1;
        private int completedLoops;
        private LoopType loopType;

        internal Tweener(Component target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
            TweenRunner.Add(this);
        }

        // loops -1 repeats for ever.
        public Tweener SetLoops(int loops, LoopType loopType)
        {
            this.loops = loops == -1 || loops > 0 ? loops : 1;
            this.loopType = loopType;
            return this;
        }

        private float Position(float t, int loop)
        {
            return loopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - t : t;
        }

        // False once the tween has finished or its target is gone.
        internal bool Advance(float deltaTime)
        {
            if (target == null)
            {
                return false;
            }
            elapsed += deltaTime;
            while (duration <= 0f || elapsed >= duration)
            {
                completedLoops++;
                if (loops != -1 && completedLoops >= loops)
                {
                    apply(Position(1f, completedLoops - 1));
                    return false;
                }
                if (duration <= 0f)
                {
                    continue;
                }
                elapsed -= duration;
            }
            // Progress is applied straight, with no easing. DOTween by default eases with OutQuad,
            // so values partway through a tween differ from the library's.
            apply(Position(elapsed / duration, completedLoops));
            return true;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            // The start value is read when the tween is created, whereas DOTween reads it when the
            // tween first starts playing, on its first update.
            Vector3 start = target.localPosition;
            return new Tweener(target, duration, p =>
            {
                Vector3 v = start + (endValue - start) * p;
                target.localPosition = snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;
            });
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            Color s = target.color;
            return new Tweener(target, duration, p => target.color = new Color(s.r + (endValue.r - s.r) * p,
                s.g + (endValue.g - s.g) * p, s.b + (endValue.b - s.b) * p, s.a + (endValue.a - s.a) * p));
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            float start = target.color.a;
            return new Tweener(target, duration, p =>
            {
                Color c = target.color;
                c.a = start + (endValue - start) * p;
                target.color = c;
            });
        }
    }

    // The hidden driver: its Update advances every live tween.
    internal sealed class TweenRunner : MonoBehaviour
    {
        private static readonly List<Tweener> tweens = new List<Tweener>();
        private static TweenRunner driver;

        internal static void Add(Tweener tween)
        {
            if (driver == null)
            {
                driver = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            }
            tweens.Add(tween);
        }

        internal static void KillAll() => tweens.Clear();

        private void Update()
        {
            foreach (Tweener tween in tweens.ToArray())
            {
                if (!tween.Advance(Time.deltaTime))
                {
                    tweens.Remove(tween);
                }
            }
        }
    }
}
