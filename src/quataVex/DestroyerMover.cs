/*
 * Flies the destroyerRoot model through a scripted pass from entryPos to stayPoint, pauses, spawns
 * one strike effect, then leaves for exitPos and destroys the whole object. DestroyerRoutine
 * chains timed waits with MoveToPoint, which moves at a fixed speed and turns the model toward its
 * target each frame.
 */
using System.Collections;
using UnityEngine;

namespace quataVex
{
    public class DestroyerMover : MonoBehaviour
    {
        [Header("路径点")]
        public Transform entryPos;        // 入场位置
        public Transform stayPoint;       // 停留位置
        public Transform exitPos;         // 退场位置
        public Transform strikePos;       // 轰炸开始点（可选）

        [Header("Prefab 设置")]
        public GameObject strikePrefab;   // 攻击特效 prefab

        [Header("音效控制")]
        public GameObject arriveStayPrefab;
        public GameObject leaveStayPrefab;

        [Header("驱逐舰模型设置")]
        public Transform destroyerRoot;       // 必须指定：舰体子物体（模型根）
        /// <summary>
        /// Applied after the look rotation, so a model whose nose is not along its local +Z axis
        /// can still face its direction of travel.
        /// </summary>
        public Vector3 modelForwardOffsetEuler; // 模型方向修正（欧拉角）

        [Header("速度设置")]
        public float entrySpeed = 300f;   // 入场速度
        public float exitSpeed = 400f;    // 退场速度
        public float rotateSpeed = 90f;   // 转向速度 (度/秒)

        [Header("时间设置")]
        public float waitBeforeStrike = 1f;     // 达到 stayPoint 后停留时间
        public float strikeDuration = 2f;       // 攻击总时长
        public float waitAfterExit = 3f;        // 退场后等待时间
        public float arriveSoundDuration = 2f;
        public float leaveSoundLeadTime = 0.5f;

        public bool yawOnly = true;

        void Start()
        {
            if (destroyerRoot == null)
            {
                Debug.LogError("[DestroyerMover] 请在 Inspector 指定 destroyerRoot（驱逐舰模型子物体）");
                enabled = false;
                return;
            }

            // 确保初始化位置
            if (entryPos != null)
                destroyerRoot.position = entryPos.position;

            StartCoroutine(DestroyerRoutine());
        }

        IEnumerator DestroyerRoutine()
        {
            // 1. 入场到 stayPoint
            if (arriveStayPrefab != null)
            {
                arriveStayPrefab.SetActive(true);
                var audio = arriveStayPrefab.GetComponent<AudioSource>();
                if (audio != null) audio.Play();
                yield return new WaitForSeconds(arriveSoundDuration);
            }
            yield return MoveToPoint(stayPoint.position, entrySpeed);

            // 2. 停留
            yield return new WaitForSeconds(waitBeforeStrike);

            // 3. 攻击特效
            if (strikePrefab != null && strikePos != null)
            {
                Instantiate(strikePrefab, strikePos.position, strikePos.rotation);
            }

            
            // 离开音效要提前播放
            if (leaveStayPrefab != null)
            {
                // Split so the leave sound starts leaveSoundLeadTime before the strike time ends:
                // with strikeDuration 2 and lead 0.5 it waits 1.5 s, plays, then waits 0.5 s, 2 s
                // in total; a lead longer than the strike makes the first wait zero.
                yield return new WaitForSeconds(Mathf.Max(0f, strikeDuration - leaveSoundLeadTime));
                leaveStayPrefab.SetActive(true);
                var audio = leaveStayPrefab.GetComponent<AudioSource>();
                if (audio != null) audio.Play();
                yield return new WaitForSeconds(leaveSoundLeadTime);
            }
            else
            {
                yield return new WaitForSeconds(strikeDuration);
            }

            // 4. 离开到 exitPos
            yield return MoveToPoint(exitPos.position, exitSpeed);

            // 5. 等待后销毁
            yield return new WaitForSeconds(waitAfterExit);
            Destroy(gameObject);
        }

        IEnumerator MoveToPoint(Vector3 targetPos, float speed)
        {

            Quaternion modelOffset = Quaternion.Euler(modelForwardOffsetEuler);

            // The loop ends once within 0.1 units, so the model can stop up to that far short of
            // the waypoint.
            while (Vector3.Distance(destroyerRoot.position, targetPos) > 0.1f)
            {
                // 平滑移动
                destroyerRoot.position = Vector3.MoveTowards(
                    destroyerRoot.position, targetPos, speed * Time.deltaTime
                );

                // 计算方向
                Vector3 dir = targetPos - destroyerRoot.position;
                if (yawOnly) dir.y = 0; // 🚢船舰一般水平转向

                // Turning is skipped when the remaining vector is nearly zero, as on the last step
                // or when yawOnly flattens a purely vertical move, since LookRotation needs a
                // nonzero direction.
                if (dir.sqrMagnitude > 0.001f)
                {
                    Quaternion targetRot = Quaternion.LookRotation(dir.normalized, Vector3.up) * modelOffset;
                    // Turning is capped at rotateSpeed degrees per second, so at 90 a 180-degree
                    // reversal takes two seconds and may still be under way when the move ends.
                    destroyerRoot.rotation = Quaternion.RotateTowards(
                        destroyerRoot.rotation,
                        targetRot,
                        rotateSpeed * Time.deltaTime
                    );
                }

                yield return null;
            }
        }
    }
}
