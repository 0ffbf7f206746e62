/*
 * Plain serializable settings for one rotating object: which axes turn, the start and end angles,
 * seconds per sweep, and the loop, one-way, pause and wait-for-clock options. The class has no
 * behaviour of its own.
 */
using UnityEngine;

namespace FNAFModeScripts
{
    [System.Serializable]
    public class RotateTarget
    {
        [Header("要旋转的对象")]
        public GameObject target;

        [Header("旋转轴选择")]
        public bool rotateX = false;
        public bool rotateY = true;
        public bool rotateZ = false;

        [Header("起始角度")]
        public float startAngle = 0f;

        [Header("结束角度")]
        public float endAngle = 90f;

        [Header("一次从起始到结束所需秒数")]
        public float durationSeconds = 2f;

        [Header("循环模式")]
        public bool isLoop = true;

        public bool oneWay = false;

        [Header("循环停留时间 (秒)")]
        public float pauseDuration = 0f;

        [Header("是否等待 NightClock 激活后再开始运作")]
        public bool waitForNightClock = false;

        /// <summary>
        /// Hidden progress fields kept with the settings, so each entry carries its own timers,
        /// direction and stop state.
        /// </summary>
        [HideInInspector] public float timer = 0f;
        [HideInInspector] public bool forward = true;
        [HideInInspector] public bool stopped = false;
        [HideInInspector] public float pauseTimer = 0f;
        [HideInInspector] public bool isPausing = false;
    }
}
