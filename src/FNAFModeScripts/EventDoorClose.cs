/*
 * Runs a one-off scripted scare. On start it rolls whether the whole event exists at all, and if
 * it does, it caches the door's open and closed local poses from two reference objects. When the
 * player's head enters, the opening trigger starts OpenDoor, which plays a sound and moves the
 * door toward the open pose. The scare trigger starts ScareAndClose, which shows the ghost face
 * with a sound, waits, hides it, then moves the door shut. The opened and scared flags let each
 * trigger fire once, while the debug booleans in Update start the same coroutines without checking
 * those flags.
 */
using UnityEngine;
using System.Collections;
using FistVR;

namespace FNAFModeScripts
{
    public class EventDoorClose : MonoBehaviour
    {
        [Header("门动画（Start / End Prefab）")]
        public Transform door;
        /// <summary>
        /// Only this object's transform is read, in Start, as the open target pose; it is a
        /// reference, not the thing that moves.
        /// </summary>
        public GameObject doorOpenPrefab;
        public GameObject doorClosedPrefab;
        /// <summary>
        /// If the matching reference object is unassigned, the cached pose keeps its default values
        /// and the door animates toward those.
        /// </summary>
        private Vector3 openPos;
        private Quaternion openRot;
        private Vector3 closedPos;
        private Quaternion closedRot;
        private Coroutine animCoroutine;

        [Header("鬼脸（场景中隐藏物体）")]
        public GameObject ghostFaceObject;

        [Header("音效")]
        public AudioSource audioSource;
        public AudioClip doorOpenSound;
        public AudioClip ghostSound;
        public AudioClip doorCloseSound;

        [Header("Trigger 引用")]
        public Collider openTrigger;
        public Collider scareTrigger;

        [Header("随机事件控制")]
        [Range(0f, 1f)]
        public float eventChance = 0.5f; 
        /// <summary>
        /// All three are in seconds and feed AnimateDoor and the pause between showing and hiding
        /// the ghost.
        /// </summary>
        public float openAnimDuration = 0.6f;
        public float closeAnimDuration = 0.15f;
        public float ghostDuration = 0.4f;

        [Header("事件控制")]
        public bool oneTime = true;

        /// <summary>
        /// These let each trigger start its coroutine only once; nothing in this class resets them.
        /// </summary>
        private bool opened = false;
        private bool scared = false;

        [Header("Debug 控制")]
        public bool debugOpen = false;
        public bool debugScare = false;

        void Start()
        {
            // 随机是否生成
            if (Random.value > eventChance)
            {
                // Once inactive, the object gets no Update or trigger calls, and pose caching and
                // hiding the ghost face are skipped.
                gameObject.SetActive(false); // 直接禁用整个事件
                return;
            }

            // 初始化 Prefab 位置
            if (doorOpenPrefab != null)
            {
                openPos = doorOpenPrefab.transform.localPosition;
                openRot = doorOpenPrefab.transform.localRotation;
            }
            if (doorClosedPrefab != null)
            {
                closedPos = doorClosedPrefab.transform.localPosition;
                closedRot = doorClosedPrefab.transform.localRotation;
            }

            // Hidden at start so the face is seen only during ScareAndClose.
            if (ghostFaceObject != null)
                ghostFaceObject.SetActive(false); // 鬼脸初始隐藏
        }

        void Update()
        {
            if (debugOpen)
            {
                debugOpen = false;
                StartCoroutine(OpenDoor());
            }
            if (debugScare)
            {
                debugScare = false;
                StartCoroutine(ScareAndClose());
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // Only a collider whose transform is GM.CurrentPlayerBody.Head gets past this; every
            // other entering collider is ignored.
            if (other.transform != GM.CurrentPlayerBody.Head) return;


            // 玩家首次进入开门触发器
            if (other.bounds.Intersects(openTrigger.bounds) && !opened)
            {
                // The entering collider's world bounds are tested against each trigger's bounds,
                // so one entry can start both coroutines if they overlap; setting the flag first
                // blocks later entries.
                opened = true;
                StartCoroutine(OpenDoor());
            }

            // 玩家首次进入鬼脸触发器
            if (other.bounds.Intersects(scareTrigger.bounds) && !scared)
            {
                scared = true;
                StartCoroutine(ScareAndClose());
            }
        }

        IEnumerator OpenDoor()
        {
            // 开门音效
            if (audioSource != null && doorOpenSound != null)
            {
                audioSource.PlayOneShot(doorOpenSound);
            }
            // Waiting on the nested coroutine makes OpenDoor finish only when the door reaches the
            // open pose.
            yield return StartCoroutine(AnimateDoor(openPos, openRot, openAnimDuration));
        }

        IEnumerator ScareAndClose()
        {
            // 显示鬼脸
            if (ghostFaceObject != null)
                ghostFaceObject.SetActive(true);
            // 鬼脸出现时播放音效
            if (audioSource != null && ghostSound != null)
            {
                audioSource.PlayOneShot(ghostSound);
            }

            // The face stays up for ghostDuration seconds; the close sound and the close animation
            // follow, in that order.
            yield return new WaitForSeconds(ghostDuration);

            // 隐藏鬼脸
            if (ghostFaceObject != null)
                ghostFaceObject.SetActive(false);

            // 关门音效
            if (audioSource != null && doorCloseSound != null)
            {
                audioSource.PlayOneShot(doorCloseSound);
            }

            // 关门
            yield return StartCoroutine(AnimateDoor(closedPos, closedRot, closeAnimDuration));
        }

        /// <summary>
        /// Starts from the door's current pose rather than a cached one, so a close begun mid-open
        /// continues from where the door is, then snaps exactly onto the target.
        /// </summary>
        IEnumerator AnimateDoor(Vector3 targetPos, Quaternion targetRot, float duration)
        {
            if (door == null) yield break;

            Vector3 startPos = door.localPosition;
            Quaternion startRot = door.localRotation;

            float t = 0f;
            while (t < duration)
            {
                // Example: duration 0.6 at t 0.3 gives lerp 0.5, the midpoint; the last lerp stays
                // below 1, so the snap after the loop finishes the move, and a duration of 0 skips
                // straight to it.
                float lerp = t / duration;
                door.localPosition = Vector3.Lerp(startPos, targetPos, lerp);
                door.localRotation = Quaternion.Lerp(startRot, targetRot, lerp);
                t += Time.deltaTime;
                yield return null;
            }
            door.localPosition = targetPos;
            door.localRotation = targetRot;
        }
    }
}
