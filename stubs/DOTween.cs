// Stand-in for DOTween (DG.Tweening): a small linear tweener and sequences, run on the stand-in frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal TweenCallback onPlay, onComplete;
        internal float duration, position;
        internal bool paused, owned, started, completed;

        internal Tween(float duration)
        {
            this.duration = duration;
            Engine.OnFrame(() =>
            {
                if (!paused && !owned) Goto(position + Time.deltaTime);
                return !completed && !owned;
            });
        }

        /// <summary>Moves the tween to time t: OnPlay when it starts, OnComplete when it reaches its end.</summary>
        internal void Goto(float t)
        {
            if (!started)
            {
                started = true;
                Begin();
                // In this stub OnPlay fires only once, on the first start. DOTween also fires it
                // each time the tween resumes from pause.
                onPlay?.Invoke();
            }
            position = Math.Min(t, duration);
            Step();
            if (position >= duration && !completed)
            {
                completed = true;
                onComplete?.Invoke();
            }
        }

        internal virtual void Begin() { }
        internal virtual void Step() { }
    }

    public class Tweener : Tween
    {
        readonly Func<float> get;
        readonly Action<float> set;
        readonly float end;
        float from;

        internal Tweener(Func<float> get, Action<float> set, float end, float duration) : base(duration)
        {
            this.get = get;
            this.set = set;
            this.end = end;
        }

        internal override void Begin() => from = get();
        /// <summary>
        /// Interpolates linearly in this stub, whereas DOTween eases with its default Ease.OutQuad.
        /// </summary>
        internal override void Step() => set(from + (end - from) * (duration > 0 ? position / duration : 1));
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        float lastStart;

        internal Sequence() : base(0) { }

        public Sequence Append(Tween tween) => Insert(duration, tween);
        public Sequence Join(Tween tween) => Insert(lastStart, tween);

        Sequence Insert(float at, Tween tween)
        {
            tween.owned = true;
            items.Add((at, tween));
            lastStart = at;
            duration = Math.Max(duration, at + tween.duration);
            return this;
        }

        internal override void Step()
        {
            foreach (var (at, tween) in items)
                if (position >= at) tween.Goto(position - at);
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();
    }

    public static class TweenExtensions
    {
        public static T OnPlay<T>(this T tween, TweenCallback action) where T : Tween { tween.onPlay = action; return tween; }
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween { tween.onComplete = action; return tween; }
        public static T Pause<T>(this T tween) where T : Tween { tween.paused = true; return tween; }
        public static T Play<T>(this T tween) where T : Tween { tween.paused = false; return tween; }

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            new Tweener(() => target.color.a, a => target.color = target.color with { a = a }, endValue, duration);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
            new Tweener(() => target.anchoredPosition.x, x => target.anchoredPosition = target.anchoredPosition with { x = x }, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            new Tweener(() => target.localPosition.x, x => target.localPosition = target.localPosition with { x = x }, endValue, duration);
    }
}
