/*
 * Runs a physical switch that selects one monitor camera. Its state changes along two paths.
 * TriggerAction flips it directly, while Update watches the m_isLargeAperture flag of an
 * AR15HandleSightFlipper on the same object and treats each change as a press. Either path moves
 * the handle between two reference poses, plays a click, and asks the camera manager to show this
 * button's cameraIndex.
 */
using UnityEngine;
using System.Collections;
using FistVR;

namespace FNAFModeScripts
{
    public class FNAFCameraButton : MonoBehaviour
    {
        [Header("摄像头管理器引用")]
        public FNAFCameraManager cameraManager;

        [Header("开关动画")]
        public Transform switchHandle;
        /// <summary>
        /// These objects only supply local poses read in Start; the moving part is switchHandle,
        /// and all three must be assigned for the poses to be cached and the handle placed.
        /// </summary>
        public GameObject handleStartPrefab;
        public GameObject handleEndPrefab;
        
        [Header("开关音效")]
        public AudioSource audioSource;
        public AudioClip toggleSound;

        private Vector3 startPos;
        private Vector3 endPos;
        private Quaternion startRot;
        private Quaternion endRot;
        private Coroutine animCoroutine;
        private AR15HandleSightFlipper flipper;
        /// <summary>
        /// Holds the flipper value seen last; Update fires only when the flag differs from it, not
        /// while it is held.
        /// </summary>
        private bool lastFlipState;

        [Header("对应摄像头索引（从 0 开始）")]
        public int cameraIndex = 0;
        public float animDuration = 0.15f;

        private bool switchDown = false; // 当前状态：false = 未按，true = 已按下
        [Header("初始状态")]
        public CameraSwitchInitialState initialState = CameraSwitchInitialState.Off;
        [Header("Debug 控制")]
        public bool debugTrigger = false;

        void Start()
        {
            flipper = GetComponent<AR15HandleSightFlipper>();
            // The initial state is also written to the flipper so the first Update sees no change
            // and fires no press.
            switchDown = (initialState == CameraSwitchInitialState.On); 
            lastFlipState = switchDown; // 同步 flipper 状态
            if (switchHandle != null && handleStartPrefab != null && handleEndPrefab != null)
            {
                startPos = handleStartPrefab.transform.localPosition;
                startRot = handleStartPrefab.transform.localRotation;
                endPos = handleEndPrefab.transform.localPosition;
                endRot = handleEndPrefab.transform.localRotation;
                // The handle is snapped, not animated, to the pose that matches the initial state.
                switchHandle.localPosition = !switchDown ? startPos : endPos;
                switchHandle.localRotation = !switchDown ? startRot : endRot;
            }
            if (flipper != null)
                flipper.m_isLargeAperture = switchDown;
        }
        
        void Update()
        {
            if (debugTrigger)
            {
                debugTrigger = false;
                TriggerAction();
            }
            if (flipper != null && flipper.m_isLargeAperture != lastFlipState)
            {
                lastFlipState = flipper.m_isLargeAperture;
                // Copies the flipper's value instead of toggling, so the switch follows whatever
                // the flipper reports.
                switchDown = lastFlipState;

                // 播放动画
                PlaySwitchAnimation(switchDown);
                PlayToggleSound();
                // 触发摄像头
                ActivateCamera();
            }
        }

        public void TriggerAction()
        {
            // This path writes neither the flipper nor lastFlipState.
            switchDown = !switchDown;
            PlaySwitchAnimation(switchDown);
            PlayToggleSound();
            // **无论是否再次按下都切换相机**
            ActivateCamera();
            Debug.Log("[FNAFCameraButton] Button Triggered");
        }
        private void ActivateCamera()
        {
            // Both the up and down states request the same index; the manager ignores a request
            // for the camera already on screen.
            if (cameraManager != null)
                cameraManager.SwitchToCamera(cameraIndex);
        }
        
        private void PlayToggleSound()
        {
            if (audioSource != null && toggleSound != null)
                audioSource.PlayOneShot(toggleSound);
        }

        private void PlaySwitchAnimation(bool down)
        {
            // Stopping the running animation first makes a quick re-press reverse from the
            // handle's current pose instead of leaving two coroutines writing it.
            if (animCoroutine != null)
                StopCoroutine(animCoroutine);
            animCoroutine = StartCoroutine(AnimateSwitch(down));
        }

        IEnumerator AnimateSwitch(bool down)
        {
            if (switchHandle == null) yield break;

            Vector3 startLocalPos = switchHandle.localPosition;
            Quaternion startLocalRot = switchHandle.localRotation;
            // A down press targets the end pose, otherwise the start pose cached in Start.
            Vector3 endLocalPos = down ? endPos : startPos;
            Quaternion endLocalRot = down ? endRot : startRot;

            float t = 0f;
            while (t < animDuration)
            {
                // With animDuration 0.15 and t 0.075, lerp is 0.5; a zero duration skips the loop
                // and snaps straight to the target.
                float lerp = t / animDuration;
                switchHandle.localPosition = Vector3.Lerp(startLocalPos, endLocalPos, lerp);
                switchHandle.localRotation = Quaternion.Lerp(startLocalRot, endLocalRot, lerp);
                t += Time.deltaTime;
                yield return null;
            }

            switchHandle.localPosition = endLocalPos;
            switchHandle.localRotation = endLocalRot;
        }
    }
}
