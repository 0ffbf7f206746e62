/*
 * Fires shell prefabs from firePos toward landPos for a set time, each one tilted at random within
 * a cone. Start checks the references and runs DelayedStart, which holds shouldFire false for
 * startDelay seconds. FixedUpdate then starts FireShells once and clears shouldFire, so setting it
 * true again from outside starts another barrage. FireShells raises isFiring while it runs, and
 * FixedUpdate copies that into ispublicFiring on every physics step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace quataVex
{
    public class OrbitalStrikeController : MonoBehaviour
    {
        [Header("炮击参数")]
        public GameObject shellPrefab;
        public GameObject explosionPrefab;
        public Transform firePos;
        public Transform landPos;
        public float fireInterval = 0.2f;
        public float duration = 10f;
        public float shellSpeed = 100f;

        [Header("锥形散布参数")]
        [Range(0f, 45f)] public float coneAngle = 5f;

        [Header("三连发模式参数")]
        public bool burstMode = false;
        public int burstCount = 3;
        public float burstInterval = 0.1f;

        [Header("启动延迟")]
        public float startDelay = 0f;

        [Header("状态变量")]
        public bool ispublicFiring = false;
        private bool isFiring = false;

        /// <summary>
        /// Starts true, but DelayedStart sets it false inside Start, before the first physics step,
        /// so nothing fires until the delay ends.
        /// </summary>
        public bool shouldFire = true;
        void Start()
        {
            if (shellPrefab == null || firePos == null || landPos == null)
            {
                Debug.LogError("[OrbitalStrikeController] 请在 Inspector 设置 shellPrefab、firePos 和 landPos。");
                enabled = false;
                return;
            }

            StartCoroutine(DelayedStart());
        }
        IEnumerator DelayedStart()
        {
            shouldFire = false;
            yield return new WaitForSeconds(startDelay);
            shouldFire = true;
        }
        void FixedUpdate()
        {
            ispublicFiring = isFiring;
            if (shouldFire)
            {
                StartCoroutine(FireShells());
                shouldFire = false;
            }
        }
        IEnumerator FireShells()
        {
            isFiring = true;
            float timer = 0f;
            while (timer < duration)
            {
                if (burstMode)
                {
                    for (int i = 0; i < burstCount; i++)
                    {
                        SpawnShell();
                        yield return new WaitForSeconds(burstInterval);
                    }
                }
                else
                {
                    SpawnShell();
                }
                yield return new WaitForSeconds(fireInterval);
                // Only fireInterval is added to timer, so burst waits are not counted: with
                // duration 10 and fireInterval 0.2 the loop runs about 50 rounds, and burst mode
                // adds burstCount times burstInterval of extra time to each round.
                timer += fireInterval;
            }
            isFiring = false;
        }

        void SpawnShell()
        {
            Vector3 direction = (landPos.position - firePos.position).normalized;
            // Turning by up to coneAngle degrees about a random axis tilts the aim by at most that
            // angle, so by at most 5 degrees at the default.
            Quaternion randomRot = Quaternion.AngleAxis(Random.Range(0f, coneAngle), Random.onUnitSphere);
            Vector3 finalDir = randomRot * direction;

            GameObject shell = Instantiate(shellPrefab, firePos.position, Quaternion.LookRotation(finalDir));

            Rigidbody rb = shell.GetComponent<Rigidbody>();
            if (rb != null)
            {
                // A shell without a Rigidbody is still spawned but never moves.
                rb.velocity = finalDir * shellSpeed;
            }

            if (explosionPrefab != null)
            {
                Instantiate(explosionPrefab, shell.transform.position, Quaternion.identity);
            }
        }
    }
}
