/*
 * Runs a night clock that, once started, moves forward one hour every realSecondsPerHour seconds
 * of game time, wrapping from 12 to 1, and raises OnHourChanged on each step. When the hour equals
 * endHour, it raises OnNightCompleted, stops itself, deactivates every FNAFAnimatronicAI found in
 * the scene, and swaps the two end-of-night object lists. Start only resets the state, so the
 * clock stays idle until StartClock is called. PauseClock and ResetClock both stop the clock, and
 * other components check IsRunning to gate their own work.
 */
using System;
using UnityEngine;

namespace FNAFModeScripts
{
    public class FNAFNightClock : MonoBehaviour
    {
        [Header("事件")]
        public Action<int> OnHourChanged;
        public Action OnNightCompleted;

        [Header("6AM 时要开启的隐藏 Prefabs")]
        public GameObject[] prefabsToEnableAtEnd;

        [Header("6AM 时要关闭的 Prefabs")]
        public GameObject[] prefabsToDisableAtEnd;

        [Header("夜班时间设置")]
        public int startHour = 12;
        public int endHour = 6;
        public float realSecondsPerHour = 60f;

        [Header("当前游戏时间（只读）")]
        public int currentHour = 12;
        /// <summary>
        /// Seconds gathered toward the next hour.
        /// </summary>
        public float hourTimer = 0f;

        private bool clockRunning = false;

        public bool IsRunning() => clockRunning;

        void Start()
        {
            currentHour = startHour;
            hourTimer = 0f;
            clockRunning = false;
        }

        void Update()
        {
            if (!clockRunning) return;

            hourTimer += Time.deltaTime;
            if (hourTimer >= realSecondsPerHour)
            {
                // Zeroing the timer rather than subtracting drops any overshoot, so one long frame
                // advances at most one hour.
                hourTimer = 0f;
                AdvanceHour();
            }
        }

        void AdvanceHour()
        {
            currentHour++;
            // Wraps to a 12-hour face: from the default 12 the next value is 13, which becomes 1.
            // Hours 1 through 11 pass through unchanged.
            if (currentHour > 12 && currentHour < 100)
                currentHour -= 12;

            OnHourChanged?.Invoke(currentHour);

            // This is an equality test, so with the defaults the night ends on the sixth step (12,
            // 1, 2, … 6), after the hour event for 6 has already fired.
            if (currentHour == endHour)
            {
                OnNightCompleted?.Invoke();
                clockRunning = false;
                StopAllAI();

                // 开启新 Prefabs
                foreach (var o in prefabsToEnableAtEnd)
                    if (o != null) o.SetActive(true);

                // 关闭指定 Prefabs
                foreach (var o in prefabsToDisableAtEnd)
                    if (o != null) o.SetActive(false);

                Debug.Log("[FNAFNightClock] 6AM 到达，开启隐藏 Prefabs 并关闭指定 Prefabs！");
            }
        }

        public void StartClock() => clockRunning = true;

        public void PauseClock()
        {
            clockRunning = false;
            // Deactivates the AI the same way as StopAllAI. Unlike ResetClock, it keeps
            // currentHour and hourTimer, so StartClock resumes partway through the hour.
            foreach (var ai in FindObjectsOfType<FNAFAnimatronicAI>())
                ai.DeactivateAI();
        }

        public void ResetClock()
        {
            currentHour = startHour;
            hourTimer = 0f;
            clockRunning = false;
            StopAllAI();
        }

        private void StopAllAI()
        {
            foreach (var ai in FindObjectsOfType<FNAFAnimatronicAI>())
                ai.DeactivateAI();
        }
    }
}
