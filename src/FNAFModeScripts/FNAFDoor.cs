/*
 * Models a powered door whose parts animate between two marker poses, whose lights show whether it
 * is open or closed, and which counts as a power consumer while closed. Callers use TryCloseDoor
 * and TryOpenDoor, which lead to CloseDoor or OpenDoor. Those set currentState, recolour the
 * lights, play a sound, raise the matching event and restart one AnimatePart coroutine per part.
 * Each frame, Update forces the door open while the power manager reports a power-out or after
 * ForceDoorBroken has been called. TryCloseDoor refuses under those same conditions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FistVR;

namespace FNAFModeScripts
{
    public class FNAFDoor : MonoBehaviour, IFNAFPowerConsumer
    {
        [Header("门音效")]
        public AudioSource audioSource;
        public AudioClip openSound;
        public AudioClip closeSound;

        [Header("引用")]
        public FNAFPowerManager powerManager; // 电力管理器

        /// <summary>
        /// Both events are raised on every CloseDoor or OpenDoor call, even when the state does not
        /// change, because neither method checks the current state first.
        /// </summary>
        public System.Action OnDoorClosedEvent;  // 门关闭事件
        public System.Action OnDoorOpenedEvent;  // 门打开事件

        [System.Serializable]
        public class DoorAnimatedPart
        {
            public Transform target;
            public GameObject startPrefab;
            public GameObject endPrefab;

            [HideInInspector] public Vector3 startPos;
            [HideInInspector] public Vector3 endPos;
            [HideInInspector] public Quaternion startRot;
            [HideInInspector] public Quaternion endRot;
            [HideInInspector] public Vector3 startScale;
            [HideInInspector] public Vector3 endScale;

            /// <summary>
            /// Seconds to wait before this part starts moving; duration is the length of the move
            /// itself.
            /// </summary>
            public float delay = 0f;
            public float duration = 1f;
            /// <summary>
            /// Kept so that a new open or close can stop this part's unfinished move before
            /// starting another.
            /// </summary>
            [HideInInspector] public Coroutine runningCoroutine;
        }

        [Header("动画物体列表")]
        public List<DoorAnimatedPart> doorParts = new List<DoorAnimatedPart>();

        public enum DoorState { Open, Closed }
        [Header("当前门状态（Output）")]
        public DoorState currentState = DoorState.Open;

        [Header("耗电设置")]
        public float powerDrainRate = 1f;

        [Header("门灯光提示")]
        public List<Light> doorLights = new List<Light>();
        public Color lightOpenColor = Color.green;
        public Color lightClosedColor = Color.red;

        /// <summary>
        /// Previous frame's power-out result, compared with the current one to catch the exact
        /// frame power is lost.
        /// </summary>
        private bool lastPowerOut = false;

        // 断电标志
        private bool fakePowerOut = false;

        /// <summary>
        /// Sets the latch for good, since nothing in this class clears fakePowerOut; from then on
        /// Update keeps the door open and TryCloseDoor refuses.
        /// </summary>
        public void ForceDoorBroken()
        {
            fakePowerOut = true; // 标记为虚假断电
            OpenDoor();           // 让门强制打开
        }

        void Start()
        {
            foreach (var part in doorParts)
            {
                // Marker poses are read once here, so moving a marker object after Start has no
                // effect on the animation.
                if (part.target == null || part.startPrefab == null || part.endPrefab == null)
                    continue;

                part.startPos = part.startPrefab.transform.localPosition;
                part.startRot = part.startPrefab.transform.localRotation;
                part.startScale = part.startPrefab.transform.localScale;

                part.endPos = part.endPrefab.transform.localPosition;
                part.endRot = part.endPrefab.transform.localRotation;
                part.endScale = part.endPrefab.transform.localScale;
            }

            UpdateLights();
        }

        void Update()
        {
            bool powerOut = powerManager != null && powerManager.IsPowerOut();

            // ====== 断电时强制打开门 ======
            if (powerOut && !lastPowerOut)
            {
                // The open sound for a power-out is played here, once, on the frame power is lost,
                // because PlaySound inside OpenDoor stays silent while power is out.
                if (currentState == DoorState.Closed)
                {
                    if (audioSource != null && openSound != null) audioSource.PlayOneShot(openSound);
                }
            }

            // Checked every frame, so a CloseDoor called directly during a power-out or after
            // ForceDoorBroken is undone on the next frame.
            if (powerOut || fakePowerOut)
            {
                if (currentState != DoorState.Open)
                    OpenDoor();
            }

            lastPowerOut = powerOut;
        }

        // ============================================================
        // 门控制方法
        // ============================================================

        public void TryCloseDoor()
        {
            if (fakePowerOut) return; // 虚假断电也阻止关门
            if (powerManager != null && powerManager.IsPowerOut()) return;
            CloseDoor();
        }

        public void TryOpenDoor()
        {
            OpenDoor(); // 打开始终允许
        }

        /// <summary>
        /// Runs in full even if the door is already open, replaying the sound, the event and the
        /// part animations.
        /// </summary>
        public void OpenDoor()
        {
            currentState = DoorState.Open;
            UpdateLights();
            PlaySound(openSound);

            // 触发门打开事件
            OnDoorOpenedEvent?.Invoke();

            foreach (var part in doorParts)
            {
                // Stopping the old coroutine first keeps two coroutines from writing the same
                // transform at once.
                if (part.runningCoroutine != null) StopCoroutine(part.runningCoroutine);
                part.runningCoroutine = StartCoroutine(AnimatePart(part, false));
            }
        }

        public void CloseDoor()
        {
            currentState = DoorState.Closed;
            UpdateLights();
            PlaySound(closeSound);

            // 触发门关闭事件
            OnDoorClosedEvent?.Invoke();

            foreach (var part in doorParts)
            {
                if (part.runningCoroutine != null) StopCoroutine(part.runningCoroutine);
                part.runningCoroutine = StartCoroutine(AnimatePart(part, true));
            }
        }

        private IEnumerator AnimatePart(DoorAnimatedPart part, bool closing)
        {
            // The start pose is taken after the delay, so a part left partway by a stopped move is
            // picked up where it stands.
            if (part.delay > 0f)
                yield return new WaitForSeconds(part.delay);

            Vector3 startPos = part.target.localPosition;
            Quaternion startRot = part.target.localRotation;
            Vector3 startScale = part.target.localScale;

            // Closing moves toward the end marker, and opening returns to the start marker.
            Vector3 endPos = closing ? part.endPos : part.startPos;
            Quaternion endRot = closing ? part.endRot : part.startRot;
            Vector3 endScale = closing ? part.endScale : part.startScale;

            float elapsed = 0f;
            while (elapsed < part.duration)
            {
                // With duration 1 and 0.02 s frames this runs about 50 steps; the assignments
                // after the loop then snap the part exactly onto the target.
                float t = elapsed / part.duration;
                part.target.localPosition = Vector3.Lerp(startPos, endPos, t);
                part.target.localRotation = Quaternion.Lerp(startRot, endRot, t);
                part.target.localScale = Vector3.Lerp(startScale, endScale, t);
                elapsed += Time.deltaTime;
                yield return null;
            }

            part.target.localPosition = endPos;
            part.target.localRotation = endRot;
            part.target.localScale = endScale;
        }

        private void UpdateLights()
        {
            foreach (var light in doorLights)
            {
                if (light == null) continue;
                light.color = currentState == DoorState.Closed ? lightClosedColor : lightOpenColor;
            }
        }

        private void PlaySound(AudioClip clip)
        {
            if (powerManager != null && powerManager.IsPowerOut()) return; // 断电无声音
            if (audioSource != null && clip != null) audioSource.PlayOneShot(clip);
        }

        // ============================================================
        // IFNAFPowerConsumer 接口实现
        // ============================================================

        public bool IsConsumingPower()
        {
            // Drain is reported only while closed; during a power-out Update opens the door, so
            // consumption stops then as well.
            return currentState == DoorState.Closed;
        }

        public float GetPowerDrainRate()
        {
            return powerDrainRate; // 每秒耗电量
        }

        /// <summary>
        /// Same test as IsConsumingPower.
        /// </summary>
        public bool IsDoorClosed()
        {
            return currentState == DoorState.Closed;
        }
    }
}
