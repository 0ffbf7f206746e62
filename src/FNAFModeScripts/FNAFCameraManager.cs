/*
 * Controls a monitor display made of a black screen, a list of view objects and a matching list of
 * camera objects, and reports itself as a power consumer. SwitchToCamera runs a coroutine that
 * plays a sound, blanks everything for switchBlackTime, then shows the chosen view and camera and
 * records it as current. TurnOffCamera and TurnOnCamera toggle cameraOff. Start blanks the display
 * and subscribes ForceBlackout to the power manager's depletion event, which sets powerLocked;
 * while locked, every later switch or on/off call does nothing. IsConsumingPower is true only
 * while the screen is on and unlocked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FistVR;

namespace FNAFModeScripts
{
    public class FNAFCameraManager : MonoBehaviour, IFNAFPowerConsumer
    {
        [Header("屏幕元素")]
        public GameObject blackScreen;
        /// <summary>
        /// Indexed by camera number; the cameras list, when present, is matched by the same index,
        /// and null entries are skipped.
        /// </summary>
        public List<GameObject> cameraViews;
        
        [Header("Cameras（与 Camera Views 一一对应的摄像头 Prefab）")]
        public List<GameObject> cameras;

        public AudioSource audioSource;
        public AudioClip switchSound;
        
        private Coroutine switchRoutine;
        
        [Header("切换效果")]
        public float switchBlackTime = 0.15f;

        public void SwitchToCamera(int index)
        {
            // Requests are dropped while locked or off, so TurnOnCamera has to clear cameraOff
            // before it calls this.
            if (powerLocked) return;
            if (cameraOff) return;
            
            if (cameraViews == null) return;
            if (index < 0 || index >= cameraViews.Count) return;
            // Asking for the camera already shown does nothing: no sound and no black flash.
            if (index == currentIndex) return;
            
            // A newer request cancels a switch in progress, and since the new coroutine blanks
            // everything again, the cancelled target never appears.
            if (switchRoutine != null)
                StopCoroutine(switchRoutine);
            
            switchRoutine = StartCoroutine(SwitchRoutine(index));
        }
        IEnumerator SwitchRoutine(int targetIndex)
        {
            // 播放切换音效
            if (audioSource != null && switchSound != null)
                audioSource.PlayOneShot(switchSound);
            // 先关闭所有摄像头和画面
            if (blackScreen != null)
                blackScreen.SetActive(true);
            // 关闭所有视图
            for (int i = 0; i < cameraViews.Count; i++)
            {
                if (cameraViews[i] != null)
                    cameraViews[i].SetActive(false);
            }
            // 关闭所有摄像头
            if (cameras != null)
            {
                for (int i = 0; i < cameras.Count; i++)
                {
                    if (cameras[i] != null)
                        cameras[i].SetActive(false);
                }
            }

            // 等待黑屏时间
            if (switchBlackTime > 0)
                yield return new WaitForSeconds(switchBlackTime);

            // 黑屏期间被关闭或断电：保持黑屏
            if (cameraOff)
            {
                // If the screen was turned off during the black pause, the switch ends on black
                // without showing the target.
                switchRoutine = null;
                yield break;
            }
            
            GameObject targetView = cameraViews[targetIndex];
            
            if (targetView != null)
                targetView.SetActive(true);
            
            // 打开目标摄像头
            if (cameras != null && targetIndex < cameras.Count)
            {
                // The cameras list may be shorter than the views; past its end only the view is
                // shown.
                GameObject targetCam = cameras[targetIndex];
                if (targetCam != null)
                    targetCam.SetActive(true);
            }

            if (blackScreen != null)
                blackScreen.SetActive(false);

            // currentIndex changes only once the view is visible, so during the pause a repeat
            // request for the same target starts a new switch.
            currentIndex = targetIndex;
            switchRoutine = null;
        }
        public void TurnOffCamera()
        {
            if (powerLocked) return;
            // Blanks at once and forgets the current camera, so a later TurnOnCamera falls back to
            // camera 0.
            cameraOff = true;

            if (blackScreen != null)
                blackScreen.SetActive(true);

            if (cameraViews != null)
            {
                for (int i = 0; i < cameraViews.Count; i++)
                {
                    if (cameraViews[i] != null)
                        cameraViews[i].SetActive(false);
                }
            }

            if (cameras != null)
            {
                for (int i = 0; i < cameras.Count; i++)
                {
                    if (cameras[i] != null)
                        cameras[i].SetActive(false);
                }
            }
            currentIndex = -1;
        }

        public void TurnOnCamera()
        {
            if (powerLocked) return;
            // Cleared before switching because SwitchToCamera returns early while it is set.
            cameraOff = false;

            if (currentIndex >= 0)
            {
                SwitchToCamera(currentIndex);
            }
            else
            {
                if (cameraViews != null && cameraViews.Count > 0)
                    SwitchToCamera(0);
            }
        }
        
        /// <summary>
        /// -1 means no camera is shown; every blanking path resets it to -1.
        /// </summary>
        private int currentIndex = -1;
        void Start()
        {
            // 初始化状态
            cameraOff = true;
            // Starts off and unlocked, so nothing is shown and no power is drawn until
            // TurnOnCamera runs.
            powerLocked = false;
            
            // 初始化时确保只显示黑屏
            ShowOnlyBlackScreen();
            
            // 订阅断电事件
            FNAFPowerManager powerManager = FindObjectOfType<FNAFPowerManager>();
            if (powerManager != null)
            {
                // Once this handler runs, the screen stays locked, since nothing in this class
                // clears powerLocked.
                powerManager.OnPowerDepleted += ForceBlackout;
            }

        }

        private void ShowOnlyBlackScreen()
        {
            // 显示黑屏
            if (blackScreen != null)
                blackScreen.SetActive(true);

            // 关闭所有摄像头视图
            if (cameraViews != null)
            {
                for (int i = 0; i < cameraViews.Count; i++)
                {
                    if (cameraViews[i] != null)
                        cameraViews[i].SetActive(false);
                }
            }

            // 关闭所有摄像头模型
            if (cameras != null)
            {
                for (int i = 0; i < cameras.Count; i++)
                {
                    if (cameras[i] != null)
                        cameras[i].SetActive(false);
                }
            }

            currentIndex = -1; // 标记当前没有激活任何摄像头
        }

        /// <summary>
        /// A switch coroutine already waiting in its black pause also ends on black, because it
        /// checks cameraOff after the pause.
        /// </summary>
        public void ForceBlackout()
        {
            powerLocked = true;
            cameraOff = true;

            // 显示黑屏
            if (blackScreen != null)
                blackScreen.SetActive(true);

            // 关闭所有摄像头
            if (cameraViews != null)
            {
                for (int i = 0; i < cameraViews.Count; i++)
                {
                    if (cameraViews[i] != null)
                        cameraViews[i].SetActive(false);
                }
            }

            if (cameras != null)
            {
                for (int i = 0; i < cameras.Count; i++)
                {
                    if (cameras[i] != null)
                        cameras[i].SetActive(false);
                }
            }

            currentIndex = -1;
        }

        [Header("监控状态")]
        public bool cameraOff = true;
        public bool powerLocked = false;

        [Header("耗电设置")]
        public float cameraDrainRate = 0.2f; // 每秒耗电%

        public bool IsConsumingPower()
        {
            if (powerLocked) return false;
            if (cameraOff) return false;
            return true;
        }

        public float GetPowerDrainRate()
        {
            return cameraDrainRate;
        }
    }
}
