/*
 * Swings each configured target's local Euler angle between a start angle and an end angle over a
 * set duration. Every entry keeps its own timer, direction and pause state. Start looks up a night
 * clock once, and Update then advances every entry each frame, holding any entry that waits for
 * the clock until the clock reports running. When a sweep finishes, a looping entry reverses
 * direction, after an optional pause, and every other entry stops for good.
 */
using UnityEngine;

namespace FNAFModeScripts
{
    public class RotateByTime : MonoBehaviour
    {
        [Header("旋转目标列表（可添加多个 Prefab）")]
        public RotateTarget[] rotateTargets;

        private FNAFNightClock clock;

        void Start()
        {
            // The clock is searched for only once, here, so if none exists at start, entries that
            // wait for it never move.
            clock = FindObjectOfType<FNAFNightClock>();
        }

        void Update()
        {
            foreach (var target in rotateTargets)
            {
                if (target.target == null || target.stopped)
                    continue;

                if (target.waitForNightClock && (clock == null || !clock.IsRunning()))
                    continue;

                // While an entry is pausing, only its pause timer runs. Once the timer reaches
                // pauseDuration, the direction flips and the sweep restarts from zero.
                if (target.isPausing)
                {
                    target.pauseTimer += Time.deltaTime;
                    if (target.pauseTimer >= target.pauseDuration)
                    {
                        target.isPausing = false;
                        target.pauseTimer = 0f;
                        target.forward = !target.forward;
                        target.timer = 0f;
                    }
                    continue;
                }

                target.timer += Time.deltaTime;
                // Progress is clamped, so overshoot in the last frame lands exactly on the end
                // angle. For example, a timer of 1.5 over a duration of 2 gives t = 0.75.
                float t = Mathf.Clamp01(target.timer / target.durationSeconds);

                // Backward sweeps use 1 - t. With start 0, end 90 and t = 0.25, the angle is 67.5
                // instead of 22.5.
                float angle = Mathf.Lerp(target.startAngle, target.endAngle, target.forward ? t : (1f - t));

                Vector3 euler = target.target.transform.localEulerAngles;
                if (target.rotateX) euler.x = angle;
                if (target.rotateY) euler.y = angle;
                if (target.rotateZ) euler.z = angle;

                target.target.transform.localEulerAngles = euler;

                if (target.timer >= target.durationSeconds)
                {
                    if (target.isLoop)
                    {
                        if (target.pauseDuration > 0f)
                        {
                            target.isPausing = true;
                            target.pauseTimer = 0f;
                        }
                        else
                        {
                            target.forward = !target.forward;
                            target.timer = 0f;
                        }
                    }
                    else if (target.oneWay)
                    {
                        // 一次性旋转并停止
                        target.stopped = true;
                    }
                    else
                    {
                        target.stopped = true;
                    }
                }
            }
        }
    }
}
