/*
 * Turns a player-moved flipper into an on/off switch for the camera system, with an animated
 * handle and sounds. Update compares the flipper's m_isLargeAperture with switchDown. When they
 * differ and no handle animation is running, ToggleSwitch flips switchDown, starts the handle
 * coroutine, plays sounds, calls TurnOffCamera or TurnOnCamera on the manager, and writes
 * switchDown back to the flipper so the two agree again. isAnimating is set by PlaySwitchAnimation
 * and cleared only by the coroutine, and it blocks any further toggle until the handle has
 * arrived.
 */
using System.Collections;
using UnityEngine;
using FistVR;

namespace FNAFModeScripts
{
    public class FNAFCameraOffSwitch : MonoBehaviour
    {
        [Header("监控管理器")]
        public FNAFCameraManager cameraManager;

        [Header("开关动画")]
        public Transform switchHandle;
        public GameObject handleStartPrefab;
        public GameObject handleEndPrefab;
        /// <summary>
        /// Local poses copied from the two marker prefabs in Start; the handle moves between these
        /// and never reads the prefabs again.
        /// </summary>
        private Vector3 startPos;
        private Vector3 endPos;
        private Quaternion startRot;
        private Quaternion endRot;
        public float animDuration = 0.2f;
        private Coroutine animCoroutine;
        private AR15HandleSightFlipper flipper;

        [Header("音效")]
        public AudioSource audioSource;
        public AudioClip toggleSound;
        public AudioClip turnOffSound;
        public AudioClip turnOnSound;

        /// <summary>
        /// Starts true; when it becomes true the handle animates toward the end pose and
        /// TurnOffCamera is called, and when false it animates back to the start pose and
        /// TurnOnCamera is called.
        /// </summary>
        private bool switchDown = true;
        private bool isAnimating = false;

        [Header("Debug 控制")]
        public bool debugToggle = false;  // Inspector 勾选后执行 Toggle

        void Start()
        {
            // Read from this same GameObject; with no flipper present, only the debug toggle can
            // flip the switch.
            flipper = GetComponent<AR15HandleSightFlipper>();

            // 保存动画 Prefab 的 transform
            if (switchHandle != null && handleStartPrefab != null && handleEndPrefab != null)
            {
                startPos = handleStartPrefab.transform.localPosition;
                startRot = handleStartPrefab.transform.localRotation;
                endPos = handleEndPrefab.transform.localPosition;
                endRot = handleEndPrefab.transform.localRotation;

                // 初始位置
                switchHandle.localPosition = startPos;
                switchHandle.localRotation = startRot;
            }

            // 初始化 flipper
            if (flipper != null) flipper.m_isLargeAperture = switchDown;
        }

        void Update()
        {
            if (debugToggle)
            {
                debugToggle = false;
                ToggleSwitch();
            }

            // 监控已关闭且开关状态一致时不处理
            if (cameraManager != null && cameraManager.cameraOff && flipper != null && flipper.m_isLargeAperture == switchDown)
                return;

            // A flip made during an animation is not lost: the flipper still differs from
            // switchDown once isAnimating clears, so it is handled on a later frame.
            if (!isAnimating && flipper != null && flipper.m_isLargeAperture != switchDown)
            {
                ToggleSwitch();
            }
        }

        void ToggleSwitch()
        {
            // A debug toggle arriving mid-animation is dropped here, because Update has already
            // cleared debugToggle before calling.
            if (isAnimating) return;

            // Flipping first and writing the result back to the flipper at the end keeps the two
            // equal; without that write-back a debug toggle would leave them different and Update
            // would toggle straight back on the next frame.
            switchDown = !switchDown;

            // 播放动画
            PlaySwitchAnimation(switchDown);

            if (audioSource != null && toggleSound != null) audioSource.PlayOneShot(toggleSound);

            if (switchDown)
            {
                // 关掉相机
                if (audioSource != null && turnOffSound != null) audioSource.PlayOneShot(turnOffSound);
                if (cameraManager != null) cameraManager.TurnOffCamera();
            }
            else
            {
                // 打开相机
                if (audioSource != null && turnOnSound != null) audioSource.PlayOneShot(turnOnSound);
                if (cameraManager != null) cameraManager.TurnOnCamera();
            }

            // 同步 flipper 物理状态
            if (flipper != null) flipper.m_isLargeAperture = switchDown;
        }

        private void PlaySwitchAnimation(bool down)
        {
            // Stopping the running coroutine lets the new move begin from wherever the handle is
            // now.
            if (animCoroutine != null) StopCoroutine(animCoroutine);

            isAnimating = true;
            animCoroutine = StartCoroutine(AnimateSwitch(down));
        }

        private IEnumerator AnimateSwitch(bool down)
        {
            if (switchHandle == null)
            {
                isAnimating = false;
                yield break;
            }

            // Interpolation starts from the current pose rather than the stored one, so an
            // interrupted move continues without a jump.
            Vector3 startP = switchHandle.localPosition;
            Quaternion startR = switchHandle.localRotation;
            Vector3 targetP = down ? endPos : startPos;
            Quaternion targetR = down ? endRot : startRot;

            float t = 0f;
            while (t < animDuration)
            {
                // With animDuration 0.2 and 0.05 s frames, lerp steps through 0, 0.25, 0.5 and
                // 0.75, then the pose is snapped onto the target below; an animDuration of 0 skips
                // the loop entirely.
                float lerp = t / animDuration;
                switchHandle.localPosition = Vector3.Lerp(startP, targetP, lerp);
                switchHandle.localRotation = Quaternion.Lerp(startR, targetR, lerp);
                t += Time.deltaTime;
                yield return null;
            }

            switchHandle.localPosition = targetP;
            switchHandle.localRotation = targetR;
            isAnimating = false;
        }
    }
}
