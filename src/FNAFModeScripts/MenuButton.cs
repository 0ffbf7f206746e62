/*
 * Fires a one-shot action whenever the watched sight flipper's aperture flag changes, in either
 * direction: it disables one list of objects, enables another, and plays a sound. Start records
 * the initial flag value, so a value set beforehand does not count as a press. TriggerAction can
 * also be called directly or through the debugTrigger checkbox.
 */
using UnityEngine;

namespace FNAFModeScripts
{
    public class MenuButton : MonoBehaviour
    {
        [Header("监听输入：AR15HandleSightFlipper")]
        public FistVR.AR15HandleSightFlipper flipSwitch;

        [Header("要关闭的 Prefabs")]
        public GameObject[] prefabsToDisable;

        [Header("要开启的 Prefabs")]
        public GameObject[] prefabsToEnable;

        [Header("音效")]
        public AudioSource audioSource;
        public AudioClip triggerSound;

        /// <summary>
        /// The last flag value seen. Any change, on or off, counts as one press.
        /// </summary>
        private bool lastFlipState;

        [Header("Debug 控制")]
        public bool debugTrigger = false; // inspector 里可手动触发

        void Start()
        {
            if (flipSwitch != null)
                lastFlipState = flipSwitch.m_isLargeAperture;
        }

        void Update()
        {
            // 手动调试触发
            if (debugTrigger)
            {
                debugTrigger = false;
                TriggerAction();
            }

            // The debug trigger is checked first, so it works even with no flipper assigned.
            if (flipSwitch == null) return;

            if (flipSwitch.m_isLargeAperture != lastFlipState)
            {
                lastFlipState = flipSwitch.m_isLargeAperture;
                TriggerAction();
            }
        }

        public void TriggerAction()
        {
            // 关闭 Prefabs
            if (prefabsToDisable != null)
            {
                foreach (var obj in prefabsToDisable)
                    if (obj != null) obj.SetActive(false);
            }

            // 开启 Prefabs
            if (prefabsToEnable != null)
            {
                foreach (var obj in prefabsToEnable)
                    if (obj != null) obj.SetActive(true);
            }

            // 播放音效
            if (audioSource != null && triggerSound != null)
                audioSource.PlayOneShot(triggerSound);

            Debug.Log("[MenuButton] Button Triggered");
        }
    }
}
