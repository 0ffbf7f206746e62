/*
 * Shows one randomly chosen object from targets at a time and switches after a random interval
 * between minInterval and maxInterval seconds while loop is set. Start hides all targets and picks
 * the first interval. Each switch hides everything, then activates one index, which may be the
 * same one as before.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FNAFModeScripts
{
    public class RandomAppearance : MonoBehaviour
    {
        [Header("可随机激活的子物体列表")]
        public List<GameObject> targets = new List<GameObject>();

        [Header("随机间隔时间范围 (秒)")]
        public float minInterval = 0.1f;
        public float maxInterval = 0.5f;

        [Header("是否循环随机")]
        public bool loop = true;

        private float timer = 0f;
        private float nextInterval = 0f;

        void Start()
        {
            ScheduleNext();
            DeactivateAll(); // 初始全部关闭
        }

        void Update()
        {
            // Turning loop off freezes whichever target is currently showing.
            if (!loop) return;

            timer += Time.deltaTime;
            if (timer >= nextInterval)
            {
                timer = 0f;
                ScheduleNext();
                RandomToggle();
            }
        }

        void ScheduleNext()
        {
            // With the defaults 0.1 and 0.5, a switch happens every 0.1–0.5 s.
            nextInterval = Random.Range(minInterval, maxInterval);
        }

        void RandomToggle()
        {
            if (targets == null || targets.Count == 0) return;

            // 先全部关闭
            DeactivateAll();

            // 随机开启一个
            int index = Random.Range(0, targets.Count);
            // A null entry still uses up a turn, leaving all targets hidden until the next switch.
            if (targets[index] != null)
                targets[index].SetActive(true);
        }

        void DeactivateAll()
        {
            foreach (var obj in targets)
            {
                if (obj != null)
                    obj.SetActive(false);
            }
        }
    }
}
