// Stand-in for DOTween (DG.Tweening), the tween library: Tween with what the game's
// DOTweenCYInstruction reads, and the shortcuts the game calls. Tweens run linearly over the player
// loop's scaled time and end exactly on their target; a finished tween is killed (no longer active).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public class Tween
    {
        static readonly List<Tween> running = new List<Tween>();

        static Tween()
        {
            Engine.TweenStep += dt =>
            {
                foreach (Tween t in running.ToArray()) t.Step(dt);
            };
        }

        readonly UnityEngine.Object target;
        readonly float duration;
        readonly Action<float> apply;
        bool complete;

        internal Tween(UnityEngine.Object target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
            running.Add(this);
        }

        public bool active { get; private set; } = true;
        public bool playedOnce { get; private set; }
        /// <summary>Elapsed time within the current loop.</summary>
        public float position { get; private set; }
        public bool IsComplete() => complete;
        public int CompletedLoops() => complete ? 1 : 0;

        public void Kill()
        {
            active = false;
            running.Remove(this);
        }

        internal static void Kill(UnityEngine.Object target)
        {
            foreach (Tween t in running.FindAll(t => t.target == target)) t.Kill();
        }

        void Step(float deltaTime)
        {
            if (target == null) { Kill(); return; }
            playedOnce = true;
            position = Math.Min(duration, position + deltaTime);
            bool end = position >= duration;
            apply(end ? 1f : position / duration);
            if (!end) return;
            complete = true;
            Kill();
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// The start value is read at this call, while DOTween reads it when the tween first
        /// updates, so any move made in between plays out differently.
        /// </summary>
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.position;
            return new Tween(target, duration, t => target.position = Vector3.Lerp(from, endValue, t));
        }

        public static Tween DOMoveY(this Transform target, float endValue, float duration)
        {
            Vector3 from = target.position;
            return new Tween(target, duration, t => target.position = new Vector3(from.x, from.y + (endValue - from.y) * t, from.z));
        }

        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            Vector3 from = target.localPosition;
            return new Tween(target, duration, t => target.localPosition = new Vector3(from.x, from.y + (endValue - from.y) * t, from.z));
        }

        public static void DOKill(this Transform target) => Tween.Kill(target);

        /// <summary>
        /// The mode is ignored and the Euler angles are blended directly, so 350 to 10 turns back
        /// through 340 degrees, while DOTween's Fast mode takes the 20-degree shortest way.
        /// </summary>
        public static Tween DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = target.eulerAngles;
            return new Tween(target, duration, t => target.eulerAngles = Vector3.Lerp(from, endValue, t));
        }

        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 from = target.localScale;
            return new Tween(target, duration, t => target.localScale = Vector3.Lerp(from, Vector3.one * endValue, t));
        }

        public static Tween DOFade(this Graphic target, float endValue, float duration)
        {
            Color from = target.color;
            return new Tween(target, duration, t => target.color = new Color(from.r, from.g, from.b, from.a + (endValue - from.a) * t));
        }
    }
}
