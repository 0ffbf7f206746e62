/*
 * Destroys its own GameObject killDelay seconds after Start runs.
 */
using UnityEngine;

namespace quataVex
{
    public class SuperKillAfter : MonoBehaviour
    {
        [Header("销毁延迟时间 (秒)")]
        public float killDelay = 5f;

        void Start()
        {
            Destroy(gameObject, killDelay);
        }
    }
}
