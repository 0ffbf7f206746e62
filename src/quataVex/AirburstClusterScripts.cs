/*
 * Spawns a batch of physics projectiles once, delay seconds after Start, in one of two patterns.
 * Airburst fires fragments from pos1 in random directions inside a cone that points at pos2 and
 * has a base radius of coneRadius at pos2. Cluster throws submunitions from this object's position
 * with random velocities inside a sphere. TriggerSpawn may also be called directly, but a flag
 * lets the batch spawn only once. A gizmo draws the cone while the object is selected.
 */
using System.Collections;
using UnityEngine;

namespace quataVex
{
    public class AirburstClusterScripts : MonoBehaviour
    {
        public GameObject fragmentPrefab;      // Airburst frag
        public GameObject subBombPrefab;       // Cluster submunition
        [Header("Cone Settings (for Airburst)")]
        public Transform pos1;                 // AirStrike.pos1 과 동일
        public Transform pos2;                 // AirStrike.pos2 과 동일

        [Header("General Settings")]
        public StrikeMode mode = StrikeMode.Airburst;
        public int count = 10;                 // 몇 개를 생성할지
        public float delay = 2f;               // 생성 전 딜레이
        public float initialSpeed = 20f;       // 파편 초기 속도
        public float coneRadius = 10f;          // 샷건 분포 원뿔 반경

        /// <summary>
        /// Set by the first TriggerSpawn call, whether it comes from the timer or from outside, so
        /// later calls do nothing.
        /// </summary>
        private bool triggered = false;

        void Start()
        {
            StartCoroutine(SpawnRoutine());
        }

        IEnumerator SpawnRoutine()
        {
            yield return new WaitForSeconds(delay);
            TriggerSpawn();
        }

        public void TriggerSpawn()
        {
            if (triggered) return;
            triggered = true;

            if (mode == StrikeMode.Airburst)
            {
                SpawnAirburst();
            }
            else if (mode == StrikeMode.Cluster)
            {
                SpawnCluster();
            }
        }

        private void SpawnAirburst()
        {
            if (pos1 == null || pos2 == null)
            {
                Debug.LogError("Airburst mode requires pos1 and pos2 to define cone.");
                return;
            }

            // Vector from pos1 → pos2
            Vector3 axis = (pos2.position - pos1.position).normalized;
            float dist = Vector3.Distance(pos1.position, pos2.position);

            // Max angle from pos2 to cone radius
            float maxAngle = Mathf.Atan2(coneRadius, dist);

            // Build a coordinate system around "axis"
            OrthonormalBasis(axis, out Vector3 u, out Vector3 v);

            for (int i = 0; i < count; i++)
            {
                // Sample direction inside cone (uniform distribution trick)
                float cosTheta = Mathf.Lerp(1f, Mathf.Cos(maxAngle), UnityEngine.Random.value);
                float sinTheta = Mathf.Sqrt(1f - cosTheta * cosTheta);
                float phi = UnityEngine.Random.Range(0f, Mathf.PI * 2f);

                // Direction in cone
                Vector3 dir = axis * cosTheta + (u * Mathf.Cos(phi) + v * Mathf.Sin(phi)) * sinTheta;
                dir.Normalize();

                // Spawn fragment at pos1 position
                GameObject frag = Instantiate(fragmentPrefab, pos1.position, Quaternion.identity);

                // Apply velocity
                Rigidbody rb = frag.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    rb.velocity = dir * initialSpeed;
                }
            }
        }

        private void SpawnCluster()
        {
            for (int i = 0; i < count; i++)
            {
                GameObject sub = Instantiate(subBombPrefab, transform.position, Quaternion.identity);
                Rigidbody rb = sub.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    // insideUnitSphere returns vectors of length up to 1, so speeds range from
                    // zero to initialSpeed in any direction.
                    rb.velocity = UnityEngine.Random.insideUnitSphere * initialSpeed;
                }
            }
        }

        // --- Helper: create orthonormal basis around axis ---
        static void OrthonormalBasis(Vector3 axis, out Vector3 u, out Vector3 v)
        {
            // Pick any non-parallel vector for cross
            Vector3 a = Mathf.Abs(axis.y) < 0.99f ? Vector3.up : Vector3.right;
            u = Vector3.Normalize(Vector3.Cross(a, axis));
            // v is already unit length when axis is unit length, because axis and u are
            // perpendicular.
            v = Vector3.Normalize(Vector3.Cross(axis, u));
        }

        private void OnDrawGizmosSelected()
        {
            if (pos1 == null || pos2 == null) return;

            // Visualize ideal trajectory line
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(pos1.position, pos2.position);

            // Visualize ideal cone at pos2
            Vector3 axis = (pos2.position - pos1.position).normalized;
            OrthonormalBasis(axis, out var u, out var v);

            // 36 segments give 10-degree steps around the rim.
            int segments = 36;
            Vector3 prev = pos2.position + u * coneRadius;
            for (int i = 1; i <= segments; i++)
            {
                float a = ((float)i / segments) * Mathf.PI * 2f;
                Vector3 p = pos2.position + (u * Mathf.Cos(a) + v * Mathf.Sin(a)) * coneRadius;
                Gizmos.DrawLine(prev, p);
                Gizmos.DrawLine(pos1.position, p); // lines from the cone tip to the rim
                prev = p;
            }
        }

        public enum StrikeMode { Airburst, Cluster }
    }
}
