/*
 * Rains eagle prefabs onto an area for a fixed time: Start launches StormRoutine, which calls
 * SpawnEagle once per spawnInterval until stormDuration seconds have passed. Each call picks a
 * random prefab, a random point on a horizontal disc of spawnRadius around floorPos, and either a
 * random yaw or the fixed Euler rotation.
 */
using FistVR;
using System.Collections;
using UnityEngine;

namespace quataVex
{
    public class DSSEagleStorm : MonoBehaviour
    {
        [Header("生成设置")]
        public GameObject[] eaglePrefabs; // 支持多种鹰预制体
        public Transform floorPos;        // 地面基准点
        public float spawnRadius = 50f;   // 生成范围
        public float spawnInterval = 1f;  // 每次生成间隔
        public float stormDuration = 10f; // 暴雨持续时间

        [Header("角度设置")]
        public bool randomRotation = true;       // 是否随机旋转
        public Vector3 fixedRotationEuler;       // 若不随机，则用这个固定角度

        void Start()
        {
            StartCoroutine(StormRoutine());
        }

        IEnumerator StormRoutine()
        {
            float startTime = Time.time;
            // The time check runs before each spawn, so with stormDuration 10 and spawnInterval 1
            // eagles appear at roughly 0, 1, ... 9 seconds, about ten in all, and a duration of
            // zero spawns none.
            while (Time.time - startTime < stormDuration)
            {
                SpawnEagle();
                yield return new WaitForSeconds(spawnInterval);
            }
        }

        void SpawnEagle()
        {
            if (eaglePrefabs == null || eaglePrefabs.Length == 0 || floorPos == null) return;

            // 随机挑一个鹰预制体
            GameObject eaglePrefab = eaglePrefabs[Random.Range(0, eaglePrefabs.Length)];

            // 随机位置
            float angle = Random.Range(0f, 360f);
            float dist = Random.Range(0f, spawnRadius);
            Vector3 offset = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad) * dist, 0, Mathf.Sin(angle * Mathf.Deg2Rad) * dist);
            Vector3 spawnPos = floorPos.position + offset;

            // 计算旋转
            Quaternion rot;
            if (randomRotation)
            {
                rot = Quaternion.Euler(0, Random.Range(0f, 360f), 0);
            }
            else
            {
                rot = Quaternion.Euler(fixedRotationEuler);
            }

            // 生成实例，并传递旋转
            Instantiate(eaglePrefab, spawnPos, rot);
        }
    }
}
