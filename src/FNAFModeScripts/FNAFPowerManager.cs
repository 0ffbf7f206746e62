/*
 * Drains a power pool each frame while the linked night clock runs, summing the drain of every
 * consumer that reports it is using power. Two bars show the remaining charge and the current load
 * by interpolating position and scale between marker objects. Consumers are listed as
 * MonoBehaviours and cast once in Start, keeping their indexes aligned with consumerWeights. When
 * power reaches zero, OnPowerDepleted fires, and Start subscribes HandleBlackout to it to swap
 * object lists and play a sound once. Two inspector flags act as one-shot debug commands that
 * refill or empty the pool.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FNAFModeScripts
{
    public class FNAFPowerManager : MonoBehaviour
    {
        [Header("电量动画")]
        public Transform powerBarTarget;
        public GameObject powerStartPrefab;
        public GameObject powerEndPrefab;
        /// <summary>
        /// Local poses captured from the marker objects in Start. The power bar sits at the start
        /// marker when full and at the end marker when empty.
        /// </summary>
        private Vector3 startPos;
        private Vector3 endPos;
        private Vector3 startScale;
        private Vector3 endScale;

        public System.Action OnPowerDepleted;

        [Header("停电后启用的 Prefab 列表")]
        public GameObject[] enableOnBlackout;

        [Header("停电后禁用的 Prefab 列表")]
        public GameObject[] disableOnBlackout;

        [Header("停电音效")]
        public AudioClip blackoutSound;
        public AudioSource blackoutAudioSource;

        [Header("夜晚绑定")]
        public FNAFNightClock nightClock;

        [Header("用电指示器")]
        public Transform usageBarTarget;
        public GameObject usageStartPrefab;
        public GameObject usageEndPrefab;
        private Vector3 usageStartPos;
        private Vector3 usageEndPos;
        private Vector3 usageStartScale;
        private Vector3 usageEndScale;

        [Header("电量设置")]
        public float maxPower = 100f;
        public float currentPower = 100f;

        [Header("耗电设备列表（添加脚本而不是空GameObject）")]
        public List<MonoBehaviour> powerConsumers = new List<MonoBehaviour>();
        /// <summary>
        /// Runs parallel to powerConsumers. Entries that are null or lack the interface are stored
        /// as null, so index i still matches consumerWeights[i].
        /// </summary>
        private List<IFNAFPowerConsumer> consumerInterfaces = new List<IFNAFPowerConsumer>();

        [Header("每个设备的耗电占比（和 powerConsumers 一一对应）")]
        public List<float> consumerWeights = new List<float>();

        [Header("Debug控制")]
        public bool debugForceFullPower = false;
        public bool debugForceZeroPower = false;

        [SerializeField] private bool isPowerOut = false;
        /// <summary>
        /// Limits HandleBlackout to a single run. Only the debug refill clears this flag, while
        /// isPowerOut clears whenever power is above zero.
        /// </summary>
        private bool blackoutTriggered = false;

        void Start()
        {
            // 初始化电量动画
            if (powerStartPrefab != null)
            {
                startPos = powerStartPrefab.transform.localPosition;
                startScale = powerStartPrefab.transform.localScale;
            }
            if (powerEndPrefab != null)
            {
                endPos = powerEndPrefab.transform.localPosition;
                endScale = powerEndPrefab.transform.localScale;
            }

            // 初始化用电指示器
            if (usageStartPrefab != null)
            {
                usageStartPos = usageStartPrefab.transform.localPosition;
                usageStartScale = usageStartPrefab.transform.localScale;
            }
            if (usageEndPrefab != null)
            {
                usageEndPos = usageEndPrefab.transform.localPosition;
                usageEndScale = usageEndPrefab.transform.localScale;
            }

            // 自动缓存 IFNAFPowerConsumer 接口（空位也占位，下标与 consumerWeights 对应）
            foreach (var mb in powerConsumers)
            {
                var consumer = mb as IFNAFPowerConsumer;
                // Added even when null, so the indexes stay aligned with the weights.
                consumerInterfaces.Add(consumer);
                if (consumer == null && mb != null)
                    Debug.LogWarning($"[PowerManager] 你添加的对象没有实现 IFNAFPowerConsumer: {mb.name}");
            }

            // 绑定停电事件
            OnPowerDepleted += HandleBlackout;
        }

        void Update()
        {
            // With no clock assigned, the manager runs every frame. With a clock assigned, nothing
            // is processed while the clock is stopped, including the debug flags.
            if (nightClock != null && !nightClock.IsRunning())
                return;

            // Debug：强制满电
            if (debugForceFullPower)
            {
                // Each debug flag clears itself, so ticking it in the inspector acts exactly once.
                debugForceFullPower = false;
                currentPower = maxPower;
                isPowerOut = false;
                blackoutTriggered = false;
                UpdatePowerBar();
                UpdateUsageBar(0f);
            }
            // Debug：强制断电
            else if (debugForceZeroPower)
            {
                debugForceZeroPower = false;
                currentPower = 0f;
                isPowerOut = true;
                UpdatePowerBar();
                UpdateUsageBar(1f);
                OnPowerDepleted?.Invoke();
            }
            else
            {
                // 正常耗电
                float totalDrain = 0f;
                foreach (var consumer in consumerInterfaces)
                {
                    if (consumer != null && consumer.IsConsumingPower())
                        totalDrain += consumer.GetPowerDrainRate() * Time.deltaTime;
                }

                currentPower -= totalDrain;
                currentPower = Mathf.Clamp(currentPower, 0f, maxPower);

                // 更新电量条
                UpdatePowerBar();

                // 开启中的设备权重总和（未设置权重按 10），上限 100
                float usagePercent = 0f;
                for (int i = 0; i < consumerInterfaces.Count; i++)
                {
                    if (consumerInterfaces[i] != null && consumerInterfaces[i].IsConsumingPower())
                    {
                        float weight = (i < consumerWeights.Count) ? consumerWeights[i] : 10f;
                        usagePercent += weight;
                    }
                }
                // Example: active weights of 30 and 50 plus one consumer with no weight give 30 +
                // 50 + 10 = 90, so the usage bar moves to 0.9.
                usagePercent = Mathf.Clamp(usagePercent, 0f, 100f);

                // 更新用电指示器
                UpdateUsageBar(usagePercent / 100f);

                // 停电触发
                if (currentPower <= 0f && !isPowerOut)
                {
                    isPowerOut = true;
                    OnPowerDepleted?.Invoke();
                }
                else if (currentPower > 0f)
                {
                    isPowerOut = false;
                }
            }
        }

        private void UpdatePowerBar()
        {
            if (powerBarTarget == null) return;
            // t is 1 at full charge and 0 when empty, because currentPower is clamped to
            // 0..maxPower.
            float t = currentPower / maxPower;
            powerBarTarget.localPosition = Vector3.Lerp(endPos, startPos, t);
            powerBarTarget.localScale = Vector3.Lerp(endScale, startScale, t);
        }

        private void UpdateUsageBar(float percent)
        {
            if (usageBarTarget == null) return;
            // A percent of 1 places the bar at the usage start marker, and 0 places it at the end
            // marker.
            usageBarTarget.localPosition = Vector3.Lerp(usageEndPos, usageStartPos, percent);
            usageBarTarget.localScale = Vector3.Lerp(usageEndScale, usageStartScale, percent);
        }

        public bool IsPowerOut() => isPowerOut;

        private void HandleBlackout()
        {
            // The debug empty path can invoke the event again. This guard keeps the object swap
            // and sound to one run until a debug refill resets it.
            if (blackoutTriggered) return;
            blackoutTriggered = true;

            // 启用 Prefab 列表
            foreach (var obj in enableOnBlackout)
                if (obj != null) obj.SetActive(true);

            // 禁用 Prefab 列表
            foreach (var obj in disableOnBlackout)
                if (obj != null) obj.SetActive(false);

            // 播放音效
            if (blackoutAudioSource != null && blackoutSound != null)
                blackoutAudioSource.PlayOneShot(blackoutSound);

            Debug.Log("[PowerManager] 停电触发：启用 enableOnBlackout + 禁用 disableOnBlackout + 播放音效");
        }
    }
}
