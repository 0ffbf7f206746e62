/*
 * Waits delay seconds after spawning, then sinks the object by embedDepth, creates every assigned
 * explosion prefab, starts each particle system and AudioSource inside the new instances, and
 * finally destroys its own game object.
 */
using UnityEngine;
using System.Collections;

namespace quataVex
{
    public class DelayedExplosion : MonoBehaviour
    {
        public GameObject[] explosionPrefabs;  // 可以放多个爆炸颗粒/音效 prefab
        [Header("爆炸参数")]
        public float delay = 0.5f;             // 爆炸延迟时间
        public Transform spawnPoint;           // 爆炸生成位置（可选）

        [Header("插入地表参数")]
        public float embedDepth = 0.5f;        // 物体插入地表的深度

        void Start()
        {
            Debug.Log("[DelayedExplosion] 出生，开始延迟爆炸倒计时");
            StartCoroutine(ExplodeAfterDelay());
        }

        IEnumerator ExplodeAfterDelay()
        {
            yield return new WaitForSeconds(delay);

            // 1. 插入地表
            transform.position += Vector3.down * embedDepth;

            // 2. 实例化所有爆炸效果
            foreach (GameObject prefab in explosionPrefabs)
            {
                // Empty slots in the prefab array are skipped.
                if (prefab == null) continue;

                // The fallback position is read after the sink, so without spawnPoint the effects
                // appear embedDepth below where this object started, with no rotation.
                Vector3 pos = spawnPoint != null ? spawnPoint.position : transform.position;
                Quaternion rot = spawnPoint != null ? spawnPoint.rotation : Quaternion.identity;

                GameObject eff = Instantiate(prefab, pos, rot);

                // 3. 播放所有粒子系统
                foreach (var ps in eff.GetComponentsInChildren<ParticleSystem>())
                    ps.Play();

                // 4. 播放所有 AudioSource
                foreach (var audio in eff.GetComponentsInChildren<AudioSource>())
                    audio.Play();
            }

            // 5. 销毁自身
            Destroy(gameObject);
        }
    }
}
