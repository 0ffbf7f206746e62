/*
 * Slides targetObject, or this object when none is set, straight from pos1 to pos2 over
 * moveDuration seconds, with audioAtStart at the start and audioAtEnd on arrival. Start runs the
 * move once, or with EveryActiveMove, OnEnable reruns it on each enable.
 */
using System.Collections;
using UnityEngine;

namespace quataVex
{
    public class OneWayMover : MonoBehaviour
    {
        [Header("移动点")]
        public Transform pos1;
        public Transform pos2;
        public Transform targetObject;

        [Header("移动设置")]
        public float moveDuration = 2.0f; // 移动总时长（秒），可在 Inspector 里随便调

        [Header("音效设置")]
        public AudioSource audioAtStart; // 到达 pos1 时播放的音效
        public AudioSource audioAtEnd;   // 到达 pos2 时播放的音效

        [Header("新功能")]
        public bool EveryActiveMove = false;

        private Coroutine moveRoutine;

        void Start()
        {
            if (targetObject == null) targetObject = transform;

            if (!EveryActiveMove)
            {
                moveRoutine = StartCoroutine(MoveRoutine());
            }
        }

        void OnEnable()
        {
            if (EveryActiveMove)
            {
                // Unity calls OnEnable before Start, so the default target must be set here for
                // the first run.
                if (targetObject == null) targetObject = transform;
                moveRoutine = StartCoroutine(MoveRoutine());
            }
        }

        IEnumerator MoveRoutine()
        {
            // 播放起点音效
            if (audioAtStart != null)
            {
                audioAtStart.gameObject.SetActive(true);
                audioAtStart.Play();
            }

            yield return MoveBetween(pos1.position, pos2.position, moveDuration);

            // 终点音效
            if (audioAtEnd != null)
            {
                audioAtEnd.gameObject.SetActive(true);
                audioAtEnd.Play();
            }

            moveRoutine = null;
        }


        /// <summary>
        /// t builds from frame times and is clamped, so the overshooting frame lands exactly on
        /// end; with duration 2, t = 1 puts the object at the midpoint, and a duration of zero or
        /// less skips the loop and jumps to end.
        /// </summary>
        IEnumerator MoveBetween(Vector3 start, Vector3 end, float duration)
        {
            float t = 0;
            while (t < duration)
            {
                t += Time.deltaTime;
                float lerp = Mathf.Clamp01(t / duration);
                targetObject.position = Vector3.Lerp(start, end, lerp);
                yield return null;
            }

            // 保证精确到达终点
            targetObject.position = end;
        }
    }
}
