// A small working replacement for the PrimeTween tween library, not the library: only the members that
// Coin calls. Each tween is advanced by Time.deltaTime in the frame loop through one hidden behaviour.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PrimeTween
{
    public enum Ease
    {
        Linear,
        InOutSine
    }

    public enum CycleMode
    {
        Restart,
        Yoyo
    }

    public static class Tween
    {
        private static readonly List<Running> Tweens = new();
        private static Runner _runner;

        /// <summary>
        /// Both methods return nothing in this stub, unlike PrimeTween, whose methods return a
        /// Tween handle that can be stopped or awaited; Ease also has only two of PrimeTween's
        /// curves.
        /// </summary>
        public static void LocalEulerAngles(Transform target, Vector3 startValue, Vector3 endValue, float duration, Ease ease, int cycles) =>
            Start(new Running(target, duration, ease, cycles, CycleMode.Restart,
                t => target.localEulerAngles = startValue + (endValue - startValue) * t));

        public static void LocalPositionY(Transform target, float endValue, float duration, Ease ease, int cycles, CycleMode cycleMode)
        {
            float startValue = target.localPosition.y;
            Start(new Running(target, duration, ease, cycles, cycleMode,
                t => target.localPosition.y = startValue + (endValue - startValue) * t));
        }

        private static void Start(Running tween)
        {
            if (!_runner)
                _runner = new GameObject("PrimeTween").AddComponent<Runner>();
            Tweens.Add(tween);
        }

        private record Running(Transform Target, float Duration, Ease Ease, int Cycles, CycleMode CycleMode, Action<float> Apply)
        {
            public float Elapsed;
        }

        private class Runner : MonoBehaviour
        {
            private void Update()
            {
                foreach (var tween in Tweens.ToList())
                {
                    if (!tween.Target)
                    {
                        Tweens.Remove(tween);
                        continue;
                    }
                    tween.Elapsed += Time.deltaTime;
                    // Cycles of -1 never end; a finished tween rests at the end of its last cycle.
                    bool done = tween.Cycles >= 0 && tween.Elapsed >= tween.Duration * tween.Cycles;
                    int cycle = done ? tween.Cycles - 1 : (int)(tween.Elapsed / tween.Duration);
                    float t = done ? 1f : tween.Elapsed / tween.Duration - cycle;
                    if (tween.CycleMode == CycleMode.Yoyo && cycle % 2 == 1)
                        t = 1f - t;
                    tween.Apply(tween.Ease == Ease.InOutSine ? (1f - MathF.Cos(MathF.PI * t)) / 2f : t);
                    if (done)
                        Tweens.Remove(tween);
                }
            }
        }
    }
}
