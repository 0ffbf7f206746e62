/*
 * Watches the aperture flag of a sight flipper on the same object. On every change in either
 * direction, it spawns an optional prefab and animates a list of transforms between poses copied
 * from start and end reference objects. Start captures those poses once and records the flag's
 * current value, so no event fires on the first frame. Each target follows its own mode: one-way
 * moves to the end only on the first trigger, lever alternates between end and start, and button
 * goes to the end and then back. Coroutines interpolate local position, Euler angles and scale.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using FistVR;

namespace quataVex
{
    public class AR15FlipSightUniversalTrigger : MonoBehaviour
    {
        public enum AnimationType { OneWay, Lever, Button }

        [Header("触发事件：生成 Prefab")]
        public GameObject prefabToSpawn;
        public Transform spawnPoint;

        private AR15HandleSightFlipper flipper;
        private bool lastState;

        [Header("动画目标列表")]
        public List<AnimatedTarget> animatedTargets = new List<AnimatedTarget>();

        /// <summary>
        /// The hidden pose fields are overwritten in Start from startPrefab and endPrefab, but only
        /// when the target and both reference objects are set.
        /// </summary>
        [Serializable]
        public class AnimatedTarget
        {
            [Header("目标设置")]           
            public Transform target;
            public GameObject startPrefab;
            public GameObject endPrefab;

            [HideInInspector] public Vector3 startPos;
            [HideInInspector] public Vector3 endPos;
            [HideInInspector] public Vector3 startRot;
            [HideInInspector] public Vector3 endRot;
            [HideInInspector] public Vector3 startScale;
            [HideInInspector] public Vector3 endScale;

            [Header("动画类型")]
            public AnimationType animationType = AnimationType.OneWay;

            [Header("动画参数")]
            public float delayBeforeStart = 0f;  // 动画开始前等待时间
            public float durationToEnd = 1f;     // 动画往end的时间
            public float delayBeforeReturn = 0f; // 动画往start之前等待时间
            public float durationToStart = 1f;   // 动画往start的时间

            /// <summary>
            /// hasPlayed gates OneWay targets, and isAtEnd records where a Lever target was last
            /// sent.
            /// </summary>
            [HideInInspector] public bool hasPlayed = false;
            [HideInInspector] public bool isAtEnd = false;
        }

        private void Start()
        {
            flipper = GetComponent<AR15HandleSightFlipper>();
            if (flipper == null)
            {
                Debug.LogError("[UniversalTrigger] 找不到 AR15HandleSightFlipper！");
                // Disabling the component also stops Update, which reads the flipper every frame.
                enabled = false;
                return;
            }

            // Falls back to this object's transform, so TriggerEvent can always read a spawn
            // position.
            if (spawnPoint == null) spawnPoint = transform;

            // 初始化动画目标
            foreach (var animTarget in animatedTargets)
            {
                if (animTarget.target == null || animTarget.startPrefab == null || animTarget.endPrefab == null)
                {
                    Debug.LogWarning("[UniversalTrigger] 有动画目标未设置完整！");
                    continue;
                }

                // Poses are read as local values and later applied as local values to the target,
                // so they match only relative to the target's own parent.
                animTarget.startPos = animTarget.startPrefab.transform.localPosition;
                animTarget.startRot = animTarget.startPrefab.transform.localEulerAngles;
                animTarget.startScale = animTarget.startPrefab.transform.localScale;

                animTarget.endPos = animTarget.endPrefab.transform.localPosition;
                animTarget.endRot = animTarget.endPrefab.transform.localEulerAngles;
                animTarget.endScale = animTarget.endPrefab.transform.localScale;
            }

            // Seeding lastState with the current flag means Update reacts only to later changes.
            lastState = flipper.m_isLargeAperture;
        }

        private void Update()
        {
            // A change in either direction runs the same event.
            if (flipper.m_isLargeAperture != lastState)
            {
                TriggerEvent();
                lastState = flipper.m_isLargeAperture;
            }
        }

        public void TriggerEvent()
        {
            // 生成 Prefab
            if (prefabToSpawn != null)
                Instantiate(prefabToSpawn, spawnPoint.position, spawnPoint.rotation);

            // 播放动画
            foreach (var animTarget in animatedTargets)
            {
                if (animTarget.target == null) continue;

                switch (animTarget.animationType)
                {
                    case AnimationType.OneWay:
                        if (!animTarget.hasPlayed)
                        {
                            StartCoroutine(Animate(animTarget, true));
                            animTarget.hasPlayed = true;
                        }
                        break;

                    case AnimationType.Lever:
                        // The direction is taken from isAtEnd before it flips, so the first
                        // trigger goes to the end and the next one comes back.
                        StartCoroutine(Animate(animTarget, !animTarget.isAtEnd));
                        animTarget.isAtEnd = !animTarget.isAtEnd;
                        break;

                    case AnimationType.Button:
                        StartCoroutine(Animate(animTarget, true));
                        // 返回动画延迟应考虑 delay 与 duration
                        StartCoroutine(Animate(animTarget, false,
                            extraDelay: animTarget.delayBeforeStart + animTarget.durationToEnd));
                        break;
                }
            }
        }

        private IEnumerator Animate(AnimatedTarget target, bool toEnd, float extraDelay = 0f)
        {
            // 根据动画方向选择 delayBeforeStart 或 delayBeforeReturn
            float delayBefore = toEnd ? target.delayBeforeStart : target.delayBeforeReturn;
            float duration = toEnd ? target.durationToEnd : target.durationToStart;

            // extraDelay is waited first, then the direction's own delay.
            if (extraDelay > 0f) yield return new WaitForSeconds(extraDelay);
            if (delayBefore > 0f) yield return new WaitForSeconds(delayBefore);

            float t = 0f;
            // If duration is zero or negative, the loop is skipped and the target snaps straight
            // to the final pose.
            while (t < duration)
            {
                // lerp stays below 1 inside the loop, so the exact final pose is written after it.
                float lerp = t / duration;

                Vector3 startPos = toEnd ? target.startPos : target.endPos;
                Vector3 endPos = toEnd ? target.endPos : target.startPos;

                Vector3 startRot = toEnd ? target.startRot : target.endRot;
                Vector3 endRot = toEnd ? target.endRot : target.startRot;

                Vector3 startScale = toEnd ? target.startScale : target.endScale;
                Vector3 endScale = toEnd ? target.endScale : target.startScale;

                target.target.localPosition = Vector3.Lerp(startPos, endPos, lerp);
                // Euler angles are lerped component by component, so going from 350 to 10 degrees
                // turns the long way through 180 rather than 20 degrees.
                target.target.localEulerAngles = Vector3.Lerp(startRot, endRot, lerp);
                target.target.localScale = Vector3.Lerp(startScale, endScale, lerp);

                t += Time.deltaTime;
                yield return null;
            }

            // 确保精确结束
            target.target.localPosition = toEnd ? target.endPos : target.startPos;
            target.target.localEulerAngles = toEnd ? target.endRot : target.startRot;
            target.target.localScale = toEnd ? target.endScale : target.startScale;
        }
    }
}
