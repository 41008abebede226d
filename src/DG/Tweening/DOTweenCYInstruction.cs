/*
 * Wraps a DOTween tween in Unity's CustomYieldInstruction subclasses so a coroutine can `yield
 * return` one and pause until the tween reaches a given state. Unity polls `keepWaiting` once per
 * frame and resumes the coroutine when it returns false. Each class holds only the tween reference
 * (plus a target value for two of them) and never changes the tween. Every condition also checks
 * `t.active`, so killing the tween always ends the wait.
 */
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Class used to convert TweenInstructions into YieldInstructions, so you can yield for them inside coroutines.
    /// NOTE: Don't use the SetLoops method with Infinite loops with Coroutines.
    /// </summary>
    public static class DOTweenCYInstruction
    {
        /// <summary>Waits until the tween has completed or has been killed</summary>
        public class WaitForCompletion : CustomYieldInstruction
        {
            private readonly Tween t;
            /// <summary>
            /// Only stores the tween; the tween keeps its own play state.
            /// </summary>
            public WaitForCompletion(Tween tween) { t = tween; }
            public override bool keepWaiting
            {
                get { return t.active && !t.IsComplete(); }
            }
        }
        /// <summary>Waits until the tween has rewinded or has been killed</summary>
        public class WaitForRewind : CustomYieldInstruction
        {
            private readonly Tween t;
            public WaitForRewind(Tween tween) { t = tween; }
            public override bool keepWaiting
            {
                // Waits while the tween has not yet played once, and afterwards while position
                // times (completed loops + 1) is above zero. A rewind brings position back to 0,
                // the product becomes 0 and the wait ends.
                get { return t.active && (!t.playedOnce || t.position * (t.CompletedLoops() + 1) > 0); }
            }
        }
        /// <summary>Waits until the tween has been killed</summary>
        public class WaitForKill : CustomYieldInstruction
        {
            private readonly Tween t;
            public WaitForKill(Tween tween) { t = tween; }
            public override bool keepWaiting
            {
                get { return t.active; }
            }
        }
        /// <summary>Waits until the tween has gone through the given times (loops) or has been killed. Doesn't work with infinite loops</summary>
        public class WaitForElapsedLoops : CustomYieldInstruction
        {
            private readonly Tween t;
            private readonly int elapsedLoops;
            public WaitForElapsedLoops(Tween tween, int elapsedLoops)
            {
                t = tween; this.elapsedLoops = elapsedLoops;
            }
            public override bool keepWaiting
            {
                // An `elapsedLoops` of zero or less ends the wait on the first poll.
                get { return t.active && t.CompletedLoops() < elapsedLoops; }
            }
        }
        /// <summary>Waits until the tween reaches a position (loops included) or has been killed</summary>
        public class WaitForPosition : CustomYieldInstruction
        {
            private readonly Tween t;
            private readonly float position;
            public WaitForPosition(Tween tween, float position)
            {
                t = tween; this.position = position;
            }
            public override bool keepWaiting
            {
                // Position is scaled by (completed loops + 1): at position 0.5 with one loop
                // completed the value is 0.5 × 2 = 1.0, so a target of 1.2 keeps waiting and a
                // target of 0.8 does not.
                get { return t.active && t.position * (t.CompletedLoops() + 1) < position; }
            }
        }
        /// <summary>Waits until the tween has started (meaning the tween has played once) or has been killed</summary>
        public class WaitForStart : CustomYieldInstruction
        {
            private readonly Tween t;
            public WaitForStart(Tween tween) {
                t = tween;
            }
            public override bool keepWaiting
            {
                get { return t.active && !t.playedOnce; }
            }
        }
    }
}
