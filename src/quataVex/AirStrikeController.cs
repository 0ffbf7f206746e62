/*
 * Flies the object it is attached to along a quadratic Bézier curve from pos1 to pos2, drops
 * configured bombs on timers and reveals a hidden flare during the flight. Awake checks the
 * endpoints and hides the flare. Start fixes the three curve points, moves the object to the
 * start, derives the flight time and launches one coroutine per bomb. Update then advances along
 * the curve and faces the object along its tangent. After flareDelay seconds, Update releases the
 * flare and schedules the object's destruction.
 */
using System.Collections;
using UnityEngine;

namespace quataVex
{
    public class AirStrikeController : MonoBehaviour
    {
        public Transform pos1;                 // Bomber első pontja (világkoordináta)
        public Transform pos2;                 // Bomber második pontja (világkoordináta)
        public Transform controlPoint;         // (Opcionális) Bézier közbülső pont; ha nincs, üresen hagyva

        /// <summary>
        /// Each bomb is spawned once, delay seconds after Start, using its drop point's rotation
        /// combined with the offset.
        /// </summary>
        [System.Serializable]
        public class BombConfig
        {
            public Transform dropPoint;        // Honnan indul
            public GameObject prefab;          // Melyik prefab legyen
            [Header("额外参数")]
            public Vector3 spawnRotationOffset;            // egyedi tengelybeállítás
            public float delay = 2f;           // Mikor essen le
            public float forwardForce = 50f;   // Előre löket
            public float downwardForce = 20f;  // Lefelé gyorsulás
        }

        [Header("多少个boomboom炸弹")]
        public BombConfig[] bombs;             // Bombs to drop

        [Header("Flare 参数（机身自带隐藏的 Flare 对象）")]
        public GameObject flareObject;         // Hidden flare object component

        [Header("飞行参数")]
        public float flightSpeed = 80f;
        [Header("贝塞尔控制点")]
        public bool useAutoControlPoint = true;
        public float bendHeight = 50f;         // Amplitude along UP from chord midpoint
        public float bendSide = 0f;            // Amplitude along RIGHT from chord midpoint
        public float flareDelay = 5f;          // Timestamp along flight curve to deploy flare
        [Header("生命周期")]
        public float cleanupDelayAfterFlare = 5f; // 0 = prefab marad a végén

        // Runtime
        private Vector3 p0, p1, p2;
        /// <summary>
        /// Counts seconds from the first Update and drives both the curve position and the flare
        /// timer.
        /// </summary>
        private float elapsedTime = 0f;
        /// <summary>
        /// Derived in Start from straight-line distance over speed. The longer curved path is
        /// covered in that same time, so the actual speed exceeds flightSpeed when the curve bends.
        /// </summary>
        private float totalTime = 0f;
        private bool flareReleased = false;

        void Awake()
        {
            // pos1–pos2 kötelező
            if (pos1 == null || pos2 == null)
            {
                Debug.LogError("[AirStrikeController] 请在 Inspector 设置 pos1 和 pos2。脚本已禁用。");
                enabled = false;
                return;
            }

            // Flare alap letiltva indításkor
            if (flareObject != null)
                flareObject.SetActive(false);
        }

        void Start()
        {
            // Bomber pontok beállítása
            p0 = pos1.position;
            p2 = pos2.position;

            if (useAutoControlPoint)
            {
                // The automatic control point sits above the chord midpoint in world axes. For
                // example, p0 (0,0,0), p2 (100,0,0) and bendHeight 50 give p1 (50,50,0), and the
                // curve peaks at half that height, y = 25 at t = 0.5.
                Vector3 mid = (p0 + p2) * 0.5f;
                Vector3 right = Vector3.right * bendSide;
                Vector3 up = Vector3.up * bendHeight;
                p1 = mid + up + right;
            }
            else
            {
                if (controlPoint == null)
                {
                    Debug.LogError("[AirStrikeController] useAutoControlPoint = false 时必须指定 controlPoint。脚本已禁用。");
                    enabled = false;
                    // The object stays disabled at its placed position, and no bombs are launched.
                    return;
                }
                p1 = controlPoint.position;
            }

            // Mozgatandó prefab a start pozícióra
            transform.position = p0;

            float dist = Vector3.Distance(p0, p2);
            // Both floors avoid division by zero. For example, 400 units at speed 80 gives 5 s,
            // and coincident endpoints give 0.01 s.
            totalTime = Mathf.Max(0.01f, dist / Mathf.Max(0.01f, flightSpeed));

            // Soros bomba-lerakók indítása
            foreach (var bomb in bombs)
            {
                if (bomb == null) continue;
                if (bomb.prefab != null && bomb.dropPoint != null)
                    StartCoroutine(DropBombWithDelay(bomb));
            }
        }

        void Update()
        {
            elapsedTime += Time.deltaTime;
            // t is clamped, so after totalTime the object rests at p2 while Update keeps running
            // for the flare timer.
            float t = Mathf.Clamp01(elapsedTime / totalTime);

            // Quadratic Bézier
            Vector3 newPos = (1 - t) * (1 - t) * p0 + 2 * (1 - t) * t * p1 + t * t * p2;
            transform.position = newPos;

            // Heading
            Vector3 velocity = 2 * (1 - t) * (p1 - p0) + 2 * t * (p2 - p1);
            if (velocity.sqrMagnitude > 1e-6f)
                transform.forward = velocity.normalized;

            // Flare időzítése
            if (!flareReleased && elapsedTime >= flareDelay)
            {
                flareReleased = true;
                DeployFlare();

                if (cleanupDelayAfterFlare > 0f)
                    Destroy(gameObject, cleanupDelayAfterFlare);
            }
        }

        private IEnumerator DropBombWithDelay(BombConfig bomb)
        {
            // All bomb coroutines start together in Start, so their delays run in parallel rather
            // than one after another.
            yield return new WaitForSeconds(bomb.delay);

            // Instantiáljuk a bombát
            Quaternion spawnRotation = bomb.dropPoint.rotation * Quaternion.Euler(bomb.spawnRotationOffset);
            GameObject bombInstance = Instantiate(bomb.prefab, bomb.dropPoint.position, spawnRotation);

            // Fizikai löket
            Rigidbody rb = bombInstance.GetComponent<Rigidbody>();
            if (rb != null)
            {
                // Velocity follows the bomber's heading at the moment of the drop. downwardForce
                // is then added as an instant velocity change, so 50 and 20 give 50 along forward
                // plus 20 straight down.
                rb.velocity = transform.forward * bomb.forwardForce;
                rb.AddForce(Vector3.down * bomb.downwardForce, ForceMode.VelocityChange);
            }
        }

        private void DeployFlare()
        {
            if (flareObject == null)
            {
                Debug.LogWarning("[AirStrikeController] 未设置 flareObject，跳过 Flare 释放。");
                return;
            }

            // Aktiváljuk a hidden flare-t
            flareObject.SetActive(true);

            // Opcionális: meghívjuk a flare-en egy szabadon definiálható metódust
            flareObject.SendMessage("StartDeploy", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Runs when values change in the Inspector, and clamps speed, flare delay and cleanup
        /// delay to the ranges the timing math expects.
        /// </summary>
        void OnValidate()
        {
            // Inspector guard rails
            flightSpeed = Mathf.Max(0.01f, flightSpeed);
            flareDelay = Mathf.Max(0f, flareDelay);
            cleanupDelayAfterFlare = Mathf.Max(0f, cleanupDelayAfterFlare);
        }
    }
}
