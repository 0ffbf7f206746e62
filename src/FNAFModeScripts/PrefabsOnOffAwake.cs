/*
 * Starts one coroutine per listed object in Awake to activate or deactivate it after its own
 * delay. Delays are matched by index. A missing delay counts as zero, and a delay of zero or less
 * takes effect right away, inside Awake.
 */
using UnityEngine;
using System.Collections;

namespace FNAFModeScripts
{
    public class PrefabsOnOffAwake : MonoBehaviour
    {
        [Header("Awake 后延迟开启的 Prefab 列表")]
        public GameObject[] enablePrefabs;
        public float[] enableDelays;

        [Header("Awake 后延迟关闭的 Prefab 列表")]
        public GameObject[] disablePrefabs;
        public float[] disableDelays;

        void Awake()
        {
            for (int i = 0; i < enablePrefabs.Length; i++)
            {
                // Example: three objects with delays {1, 2.5} wait 1 s, 2.5 s and 0 s.
                float delay = (i < enableDelays.Length) ? enableDelays[i] : 0f;
                StartCoroutine(EnableAfterDelay(enablePrefabs[i], delay));
            }

            for (int i = 0; i < disablePrefabs.Length; i++)
            {
                float delay = (i < disableDelays.Length) ? disableDelays[i] : 0f;
                StartCoroutine(DisableAfterDelay(disablePrefabs[i], delay));
            }
        }

        private IEnumerator EnableAfterDelay(GameObject obj, float delay)
        {
            if (delay > 0f)
                yield return new WaitForSeconds(delay);

            if (obj != null)
                obj.SetActive(true);
        }

        private IEnumerator DisableAfterDelay(GameObject obj, float delay)
        {
            if (delay > 0f)
                yield return new WaitForSeconds(delay);

            if (obj != null)
                obj.SetActive(false);
        }
    }
}
