/*
 * Controls a room light that toggles each time a flipper changes position, flickers at random
 * while on, and reports itself as a power consumer while lit. Update needs the power manager found
 * in Start. It handles debug inputs, latches a power-out once, then reads the flipper and runs the
 * flicker timer. After the latch the light stays dark, TurnOn refuses, and the flipper component
 * is disabled.
 */
using UnityEngine;
using FistVR;
using System.Collections;

namespace FNAFModeScripts
{
    public class FNAFLightSwitch : MonoBehaviour, IFNAFPowerConsumer
    {
        [Header("灯光 Prefab（初始应为关闭状态）")]
        public GameObject lightObject;

        public AudioSource audioSource;
        public AudioClip lightOnSound;
        public AudioClip lightOffSound;
        [Header("AR15HandleSightFlipper 作为开关")]
        public AR15HandleSightFlipper flipSwitch;

        /// <summary>
        /// Found by a scene search in Start rather than assigned; if none exists, Update does
        /// nothing at all, debug inputs included.
        /// </summary>
        private FNAFPowerManager pm;

        [Header("电量系统")]
        public float powerDrainPerSecond = 0.5f;

        [SerializeField] public bool isOn = false;

        [Header("闪烁效果 Flickering")]
        [Range(0f, 1f)]
        public float flickerChance = 0.05f;
        public float flickerCooldown = 0.05f;

        private float flickerTimer = 0f;

        [Header("初始灯光状态")]
        public bool startOn = false;

        [Header("Debug 控制")]
        public bool debugForceOn = false;
        public bool debugForceOff = false;

        [SerializeField] private bool powerOut = false;

        // Flipper 上一帧状态
        private bool lastFlipState = false;

        void Start()
        {
            pm = FindObjectOfType<FNAFPowerManager>();
            if (pm == null)
            {
                Debug.LogError("[FNAFLightSwitch] 找不到 FNAFPowerManager，灯光无法正常工作！");
            }

            // TurnOn and TurnOff also play their sound here, so a sound plays at scene start.
            if (startOn) TurnOn();
            else TurnOff();

            // Recording the flipper's current value stops its starting position from counting as a
            // toggle.
            if (flipSwitch != null)
                lastFlipState = flipSwitch.m_isLargeAperture;
        }

        void Update()
        {
            if (pm == null) return;

            if (debugForceOn)
            {
                debugForceOn = false;
                TurnOn();
            }
            if (debugForceOff)
            {
                debugForceOff = false;
                TurnOff();
            }

            // 断电检测
            if (!powerOut && pm.IsPowerOut())
            {
                TriggerPowerOut();
            }

            // 断电后不处理任何路径相关逻辑
            if (powerOut) return;

            // ============ 检查 Flipper 是否被玩家切换 ============
            if (flipSwitch != null && flipSwitch.m_isLargeAperture != lastFlipState)
            {
                lastFlipState = flipSwitch.m_isLargeAperture;

                // Any change toggles the light, so the flipper's own value does not mean on or
                // off; after a debug force, the flipper and the light can point opposite ways.
                if (isOn) TurnOff();
                else TurnOn();
            }

            // 灯光闪烁
            if (isOn)
            {
                flickerTimer += Time.deltaTime;
                // With the defaults of 0.05 s and 0.05 chance, about 20 rolls a second, each with
                // 5% odds, give roughly one flicker per second.
                if (flickerTimer >= flickerCooldown)
                {
                    flickerTimer = 0f;
                    if (Random.value < flickerChance)
                        StartCoroutine(FlickerOnce());
                }
            }
        }

        /// <summary>
        /// Runs once, because Update only calls it while powerOut is false and nothing here resets
        /// the flag.
        /// </summary>
        void TriggerPowerOut()
        {
            powerOut = true;
            isOn = false;

            if (lightObject != null) lightObject.SetActive(false);
            if (audioSource != null && lightOffSound != null) audioSource.PlayOneShot(lightOffSound);

            // 停止检测 Flipper
            if (flipSwitch != null) flipSwitch.enabled = false;
        }

        void TurnOn()
        {
            if (powerOut) return;

            isOn = true;

            if (lightObject != null) lightObject.SetActive(true);
            if (audioSource != null && lightOnSound != null)
                audioSource.PlayOneShot(lightOnSound);
        }

        void TurnOff()
        {
            isOn = false;

            if (lightObject != null) lightObject.SetActive(false);
            if (audioSource != null && lightOffSound != null)
                audioSource.PlayOneShot(lightOffSound);
        }

        IEnumerator FlickerOnce()
        {
            if (powerOut || lightObject == null) yield break;

            lightObject.SetActive(false);
            yield return new WaitForSeconds(Random.Range(0.02f, 0.08f));
            // Restores isOn rather than true, so a light that was switched off or lost power
            // during the dark moment stays off.
            lightObject.SetActive(isOn);
        }

        // ============================================================
        // IFNAFPowerConsumer 接口实现
        // ============================================================

        public bool IsConsumingPower()
        {
            return isOn && !powerOut;
        }

        public float GetPowerDrainRate()
        {
            return powerDrainPerSecond;
        }
    }
}
