/*
 * Describes one node on an animatronic route: weighted links to next nodes, door and attack flags,
 * arrival sounds, and an optional timed forced move. When StartForceMove is called on a node with
 * forceMove set, DoForceMove is scheduled after forceMoveDelay seconds. DoForceMove picks the next
 * node by weighted random choice and may break the door at that node. If that door is closed, it
 * redirects to a fail-return node, or back to this node. It then passes the chosen node's index to
 * the FNAFAnimatronicAI on this object or a parent.
 */
using UnityEngine;

namespace FNAFModeScripts
{
    [System.Serializable]
    public class NextPointData
    {
        public FNAFWaypoint nextPoint;
        /// <summary>
        /// A relative weight, not a percentage. Weights of 100 and 50 give chances of 2/3 and 1/3.
        /// </summary>
        public int chance = 100;
    }

    public class FNAFWaypoint : MonoBehaviour
    {
        [HideInInspector]
        public int index;

        [Header("可以前往的路径点（含概率）")]
        public NextPointData[] nextPoints;
        public GameObject doorToCheck;
        public FNAFWaypoint[] failReturnPoints;
        public GameObject attackPrefabToEnable;

        [Header("到达此路径点时的音效（纯随机播放一个）")]
        public AudioClip[] randomSounds;

        [Header("是否为门前节点")]
        public bool isDoorNode = false;

        public bool breakDoor = false;

        [Header("是否为攻击节点")]
        public bool isAttackNode = false;

        [Header("强制移动设置")]
        public bool forceMove = false;
        public float forceMoveDelay = 2f;
        /// <summary>
        /// Prevents stacking several pending Invoke calls. It is cleared when DoForceMove runs.
        /// </summary>
        private bool hasStartedForceMove = false;

        public GameObject Pose => this.gameObject;

        public void TryPlaySound()
        {
            if (randomSounds == null || randomSounds.Length == 0)
                return;

            // 随机选一个
            int randIndex = Random.Range(0, randomSounds.Length);
            AudioClip clip = randomSounds[randIndex];

            if (clip != null)
            {
                AudioSource.PlayClipAtPoint(clip, transform.position);
                Debug.Log($"[FNAFWaypoint] 路径点 {index} 随机播放音效: {clip.name}");
            }
        }

        public void TriggerAttack()
        {
            // Does nothing on nodes not flagged as attack nodes, even if a prefab is assigned.
            if (!isAttackNode) return;

            if (attackPrefabToEnable != null)
            {
                attackPrefabToEnable.SetActive(true);
                Debug.Log($"[FNAFWaypoint] 攻击节点触发，已启用死亡 Prefab: {attackPrefabToEnable.name}");
            }
            else
            {
                Debug.LogWarning("[FNAFWaypoint] 攻击节点没有绑定 attackPrefabToEnable！");
            }
        }

        /// <summary>
        /// 开始强制移动计时器
        /// </summary>
        public void StartForceMove()
        {
            if (forceMove && !hasStartedForceMove)
            {
                hasStartedForceMove = true;
                // Invoke finds DoForceMove by its name string, so the method name and this string
                // must match.
                Invoke("DoForceMove", forceMoveDelay);
                Debug.Log($"[FNAFWaypoint] 节点 {index} 已启动强制移动计时器，{forceMoveDelay} 秒后进入下一个节点");
            }
        }

        /// <summary>
        /// 执行强制移动
        /// </summary>
        void DoForceMove()
        {
            hasStartedForceMove = false;
            if (nextPoints != null && nextPoints.Length > 0)
            {
                int totalChance = 0;
                foreach (var p in nextPoints)
                    totalChance += p.chance;

                // The roll is 0..totalChance-1. With weights 70 and 30, a roll of 0–69 picks the
                // first entry and 70–99 picks the second.
                int randomValue = Random.Range(0, totalChance);
                FNAFWaypoint next = null;

                int current = 0;
                foreach (var p in nextPoints)
                {
                    current += p.chance;
                    if (randomValue < current)
                    {
                        next = p.nextPoint;
                        break;
                    }
                }

                if (next != null)
                {
                    Debug.Log($"[FNAFWaypoint] 节点 {index} 强制移动 → 下一个节点 {next.index}");

                    // 判断下一个节点是不是门前节点（lock mode）
                    if (next.isDoorNode && next.doorToCheck != null)
                    {
                        FNAFDoor door = next.doorToCheck.GetComponent<FNAFDoor>();

                        // The break call runs before the closed-door check, so that check reads
                        // the door state after ForceDoorBroken.
                        if (next.breakDoor && door != null)
                        {
                            door.ForceDoorBroken();
                            Debug.Log($"[FNAFWaypoint] 强制移动时破坏门: {next.index}");
                        }

                        // 如果门是关闭状态 → 回退
                        if (door != null && door.currentState == FNAFDoor.DoorState.Closed)
                        {
                            Debug.Log("[FNAFWaypoint] 强制移动失败，门关闭 → 回退");
                            if (next.failReturnPoints != null && next.failReturnPoints.Length > 0)
                            {
                                int returnIndex = Random.Range(0, next.failReturnPoints.Length);
                                next = next.failReturnPoints[returnIndex];
                            }
                            else
                            {
                                // Even this fallback still calls ForceMoveTo, using this node's
                                // own index.
                                next = this; // 默认退回当前节点
                            }
                        }
                    }

                    // 最终跳转
                    FNAFAnimatronicAI ai = GetComponentInParent<FNAFAnimatronicAI>();
                    if (ai != null)
                    {
                        ai.ForceMoveTo(next.index);
                    }
                }
            }
        }
    }
}
