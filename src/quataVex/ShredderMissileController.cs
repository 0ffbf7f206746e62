/*
 * Sounds a warning, then flies a spawned missile from launchPos to targetPos along a raised arc
 * and destroys it on arrival. Start runs MissileRoutine, which activates and plays warningAudio,
 * waits warningDuration, stores the spawned missile in missileInstance and then starts FlyMissile.
 * FlyMissile moves and turns that instance every frame until flightTime has passed.
 */
using UnityEngine;
using System.Collections;

namespace quataVex
{
    public class ShredderMissileController : MonoBehaviour
    {
        [Header("路径点设置")]
        public Transform launchPos;
        public Transform targetPos;

        [Header("导弹设置")]
        public GameObject missilePrefab;
        public float flightTime = 3f;  // 飞行时间
        public float rotateSpeed = 180f;  // 旋转速度

        [Header("音效设置")]
        public AudioSource warningAudio;

        private GameObject missileInstance;
        public float warningDuration = 2f;  // 警报持续时间

        void Start()
        {
            StartCoroutine(MissileRoutine());
        }

        IEnumerator MissileRoutine()
        {
            // 播放警报声音
            if (warningAudio != null)
            {
                warningAudio.gameObject.SetActive(true);
                warningAudio.Play();
            }

            // 等待警报持续时间
            yield return new WaitForSeconds(warningDuration);

            // 创建导弹
            if (missilePrefab != null && launchPos != null && targetPos != null)
            {
                missileInstance = Instantiate(missilePrefab, launchPos.position, Quaternion.identity);
                StartCoroutine(FlyMissile());
            }
        }

        IEnumerator FlyMissile()
        {
            // Both end points are read once, so moving either transform during flight does not
            // change the path.
            Vector3 start = launchPos.position;
            Vector3 end = targetPos.position;
            float timer = 0f;

            while (timer < flightTime)
            {
                timer += Time.deltaTime;
                float t = timer / flightTime;

                // 正弦弧线插值
                Vector3 currentPos = Vector3.Lerp(start, end, t);
                // The lift peaks at t = 0.5: with flightTime 3, at 1.5 seconds the missile is 20
                // units above the straight line between the points.
                currentPos.y += Mathf.Sin(t * Mathf.PI) * 20f;  // 上下起伏

                missileInstance.transform.position = currentPos;

                // 先计算当前朝向和 targetPos 的差异
                Vector3 dir = (end - missileInstance.transform.position).normalized;
                Quaternion lookRot = Quaternion.LookRotation(dir, Vector3.up);

                // 旋转导弹朝向
                missileInstance.transform.rotation = Quaternion.RotateTowards(missileInstance.transform.rotation, lookRot, rotateSpeed * Time.deltaTime);

                yield return null;
            }

            // 销毁导弹
            Destroy(missileInstance);
        }
    }
}
