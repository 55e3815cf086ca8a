/*
 * Custom yield instructions that let a Unity coroutine wait on a DOTween tween. Each class keeps
 * the tween from its constructor. Unity polls keepWaiting each frame and resumes the coroutine
 * when it turns false. Every condition also ends the wait once the tween is no longer active.
 */
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenCYInstruction
    {
        public class WaitForCompletion : CustomYieldInstruction
        {
            readonly Tween t;

            public WaitForCompletion(Tween tween)
            {
                t = tween;
            }

            public override bool keepWaiting => t.active && !t.IsComplete();
        }

        public class WaitForRewind : CustomYieldInstruction
        {
            readonly Tween t;

            public WaitForRewind(Tween tween)
            {
                t = tween;
            }

            /// <summary>
            /// Rewind counts as reached once the tween has played and position times completed
            /// loops plus one is zero or less. For example, position 0 after 2 loops gives 0 * 3 =
            /// 0.
            /// </summary>
            public override bool keepWaiting => t.active && !(t.playedOnce && t.position * (t.CompletedLoops() + 1) <= 0);
        }

        public class WaitForKill : CustomYieldInstruction
        {
            readonly Tween t;

            public WaitForKill(Tween tween)
            {
                t = tween;
            }

            public override bool keepWaiting => t.active;
        }

        public class WaitForElapsedLoops : CustomYieldInstruction
        {
            readonly Tween t;
            readonly int elapsedLoops;

            public WaitForElapsedLoops(Tween tween, int elapsedLoops)
            {
                t = tween;
                this.elapsedLoops = elapsedLoops;
            }

            public override bool keepWaiting => t.active && t.CompletedLoops() < elapsedLoops;
        }

        public class WaitForPosition : CustomYieldInstruction
        {
            readonly Tween t;
            readonly float position;

            public WaitForPosition(Tween tween, float position)
            {
                t = tween;
                this.position = position;
            }

            /// <summary>
            /// Position is scaled by completed loops plus one, so 0.5 after 1 loop gives 0.5 * 2 =
            /// 1.0, which ends a wait for 0.8.
            /// </summary>
            public override bool keepWaiting => t.active && t.position * (t.CompletedLoops() + 1) < position;
        }

        public class WaitForStart : CustomYieldInstruction
        {
            readonly Tween t;

            public WaitForStart(Tween tween)
            {
                t = tween;
            }

            public override bool keepWaiting => t.active && !t.playedOnce;
        }
    }
}
