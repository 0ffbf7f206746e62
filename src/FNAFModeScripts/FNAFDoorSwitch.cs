/*
 * Drives an FNAFDoor from a flipper-based wall switch: switch down asks the door to close, and
 * switch up asks it to open. Update first applies any Inspector debug inputs, then compares the
 * flipper's m_isLargeAperture with switchDown. On a mismatch it flips switchDown, animates the
 * handle, plays the toggle sound plus an open or close sound, and calls TryCloseDoor or
 * TryOpenDoor. After every change, switchDown, the flipper value and both debug-state fields are
 * made equal, so the change checks do not fire again on the next frame.
 */
using System.Collections;
using UnityEngine;
using FistVR;

namespace FNAFModeScripts
{
    public class FNAFDoorSwitch : MonoBehaviour
    {
        [Header("门本体引用")]
        public FNAFDoor door;

        [Header("开关动画")]
        public Transform switchHandle; 
        public GameObject handleStartPrefab;
        public GameObject handleEndPrefab;
        private Vector3 startPos;
        private Vector3 endPos;
        private Quaternion startRot;
        private Quaternion endRot;
        public float animDuration = 0.2f;
        private Coroutine animCoroutine;
        private AR15HandleSightFlipper flipper;

        [Header("开关音效")]
        public AudioSource switchAudioSource; // 播放开关音效的 AudioSource
        public AudioClip switchToggleSound; // 普通切换音效
        public AudioClip switchOpenSound;   // 打开门音效
        public AudioClip switchCloseSound;  // 关闭门音效

        private void PlayToggleSound()
        {
            if (switchAudioSource != null && switchToggleSound != null)
                switchAudioSource.PlayOneShot(switchToggleSound);
        }

        private void PlayOpenSound()
        {
            if (switchAudioSource != null && switchOpenSound != null)
                switchAudioSource.PlayOneShot(switchOpenSound);
        }

        private void PlayCloseSound()
        {
            if (switchAudioSource != null && switchCloseSound != null)
                switchAudioSource.PlayOneShot(switchCloseSound);
        }


        /// <summary>
        /// True means down, which is the door-closing side; set from initialState in Start.
        /// </summary>
        private bool switchDown = false;
        
        [Header("初始开关状态（Play 前设置）")]
        public SwitchInitialState initialState = SwitchInitialState.Off;
        
        [Header("Debug 控制")]
        public bool debugForceOpen = false;
        public bool debugForceClose = false;
        public bool debugToggleSwitch = false;
        [Header("Debug：直接控制开关状态（On=关门 / Off=开门）")]
        [SerializeField] private bool debugSwitchState = false;  // on = 关门，off = 开门
        /// <summary>
        /// Last seen value of debugSwitchState, so that an edit in the Inspector shows up as a
        /// change.
        /// </summary>
        private bool lastDebugSwitchState = false;


        void Start()
        {
            flipper = GetComponent<AR15HandleSightFlipper>();

            // initialState On puts the switch down, but the door is not told here, so the door
            // keeps whatever currentState it starts with.
            switchDown = initialState == SwitchInitialState.On;

            // 先让 debug 开关的初始状态和 switchDown 保持一致
            debugSwitchState = switchDown;
            // Matching the debug fields now stops Update from treating the initial state as a
            // debug edit on the first frame.
            lastDebugSwitchState = debugSwitchState;
            
            // 保存动画 Prefab 的 transform
            if (switchHandle != null && handleStartPrefab != null && handleEndPrefab != null)
            {
                startPos = handleStartPrefab.transform.localPosition;
                startRot = handleStartPrefab.transform.localRotation;
                endPos   = handleEndPrefab.transform.localPosition;
                endRot   = handleEndPrefab.transform.localRotation;

                // 根据开关状态设置初始位置
                if (switchDown)
                {
                    // The handle is placed directly, so no animation plays at start.
                    switchHandle.localPosition = endPos;
                    switchHandle.localRotation = endRot;
                }
                else
                {
                    switchHandle.localPosition = startPos;
                    switchHandle.localRotation = startRot;
                }
            }

            // 初始化 flipper
            if (flipper != null) flipper.m_isLargeAperture = switchDown;
        }

        void Update()
        {
            if (debugSwitchState != lastDebugSwitchState)
            {
                lastDebugSwitchState = debugSwitchState;

                switchDown = debugSwitchState;
                // Writing the flipper here keeps the player check further down from seeing a
                // mismatch and toggling back in the same frame.
                if (flipper != null) flipper.m_isLargeAperture = switchDown;
                PlaySwitchAnimation(switchDown);
                PlayToggleSound();

                if (switchDown)
                {
                    PlayCloseSound();
                    door.TryCloseDoor();   // 调用 try 版方法
                }
                else
                {
                    PlayOpenSound();
                    door.TryOpenDoor();
                }
            }
            if (debugForceOpen)
            {
                debugForceOpen = false;
                switchDown = false;
                // Both debug fields are set so the debug-state check above does not fire again on
                // the next frame.
                lastDebugSwitchState = debugSwitchState = false;
                if (flipper != null) flipper.m_isLargeAperture = switchDown;
                PlaySwitchAnimation(false);
                PlayToggleSound();
                PlayOpenSound();
                door.TryOpenDoor();
            }

            if (debugForceClose)
            {
                debugForceClose = false;
                switchDown = true;
                lastDebugSwitchState = debugSwitchState = true;
                if (flipper != null) flipper.m_isLargeAperture = switchDown;
                PlaySwitchAnimation(true);
                PlayToggleSound();
                PlayCloseSound();
                door.TryCloseDoor();
            }

            // Debug 反转开关
            if (debugToggleSwitch)
            {
                debugToggleSwitch = false;
                // Only the flipper is changed here; the player check below sees the mismatch in
                // this same frame and does the rest, so the toggle sound plays twice on that
                // frame.
                if (flipper != null) flipper.m_isLargeAperture = !flipper.m_isLargeAperture;
                PlayToggleSound();
            }

            // ===== 检查玩家操作 =====
            if (flipper != null && flipper.m_isLargeAperture != switchDown)
            {
                // Flipping instead of copying the flipper works because the two are known to
                // differ at this point.
                switchDown = !switchDown;

                lastDebugSwitchState = debugSwitchState = switchDown; // 同步 debug
                PlaySwitchAnimation(switchDown);
                PlayToggleSound(); // 点击即响

                if (switchDown)
                {
                    PlayCloseSound();
                    // TryCloseDoor returns without effect while power is out or the door is
                    // broken; the switch still moves and shows down.
                    door.TryCloseDoor();
                }
                else
                {
                    PlayOpenSound();
                    door.TryOpenDoor();
                }
            }
        }


        private void PlaySwitchAnimation(bool down)
        {
            // There is no lock: a new move replaces the running one and starts from the handle's
            // current pose.
            if (animCoroutine != null) StopCoroutine(animCoroutine);
            animCoroutine = StartCoroutine(AnimateSwitch(down));
        }

        private IEnumerator AnimateSwitch(bool down)
        {
            // With no handle assigned, the door is still controlled; only the animation is
            // skipped.
            if (switchHandle == null) yield break;

            Vector3 startP = switchHandle.localPosition;
            Quaternion startR = switchHandle.localRotation;
            Vector3 targetP = down ? endPos : startPos;
            Quaternion targetR = down ? endRot : startRot;

            float t = 0f;
            // With animDuration 0.2 and 0.05 s frames, lerp runs 0, 0.25, 0.5 and 0.75, then the
            // target pose is set exactly after the loop.
            while (t < animDuration)
            {
                float lerp = t / animDuration;
                switchHandle.localPosition = Vector3.Lerp(startP, targetP, lerp);
                switchHandle.localRotation = Quaternion.Lerp(startR, targetR, lerp);
                t += Time.deltaTime;
                yield return null;
            }

            switchHandle.localPosition = targetP;
            switchHandle.localRotation = targetR;
        }
    }
}
