/*
 * Drives a character that hops between child waypoint nodes on a random timer. Start indexes every
 * FNAFWaypoint under this object and shows only node 0's pose. It also subscribes to the night
 * clock's hour changes, which pick the AI level from the six hourly fields, and then rolls once
 * immediately. After that, Update rolls a 1–20 number every minRollTime–maxRollTime seconds, and a
 * roll at or under the level moves the character along the current node's chance-weighted links. A
 * door node can break its door or send the character to a fallback node when that door is closed.
 * After any move the new node's sound, attack and force-move calls run.
 */
using UnityEngine;

namespace FNAFModeScripts
{
    public class FNAFAnimatronicAI : MonoBehaviour
    {
        [Header("注释")]
        [TextArea(2, 5)]
        public string developerNote;
        /// <summary>
        /// Filled in Start from children, inactive ones included, in hierarchy order; each
        /// waypoint's index is overwritten with its array slot, and links resolve through that
        /// index.
        /// </summary>
        private FNAFWaypoint[] waypoints;

        [Header("移动概率（每小时 AI Level）")]
        [Range(0, 20)]
        public int AI_12AM = 20;
        [Range(0, 20)]
        public int AI_1AM = 20;
        [Range(0, 20)]
        public int AI_2AM = 20;
        [Range(0, 20)]
        public int AI_3AM = 20;
        [Range(0, 20)]
        public int AI_4AM = 20;
        [Range(0, 20)]
        public int AI_5AM = 20;

        [Header("AI Roll 时间范围 (秒)")]
        public float minRollTime = 1f;
        public float maxRollTime = 2f;
        private float rollTimer = 0f;       
        private float nextRollTime = 0f;   

        /// <summary>
        /// The character starts on node 0, the first child found, and at level 0 until Start calls
        /// SetAILevelByHour.
        /// </summary>
        private int currentAILevel = 0;  
        private int currentIndex = 0;   
        private bool aiActive = false;
    
        private void Start()
        {
            waypoints = GetComponentsInChildren<FNAFWaypoint>(true);
            for (int i = 0; i < waypoints.Length; i++)
                waypoints[i].index = i;

            SetAllPosesInactive();
            ActivatePose(currentIndex);

            // 订阅小时变化
            FNAFNightClock clock = FindObjectOfType<FNAFNightClock>();
            // With no clock in the scene the level is set once from the 12 AM value and never
            // changes afterward.
            if (clock != null)
                clock.OnHourChanged += SetAILevelByHour;

            aiActive = true;
            if (clock != null) SetAILevelByHour(clock.currentHour);
            else SetAILevelByHour(12);

            // 初始化第一次 Roll 时间
            ScheduleNextRoll();
            // Because this first roll happens at once, a level-20 character can leave its first
            // node on the very first frame.
            TryMove(); // 立刻做一次移动检查

            Debug.Log(name + " AI Enable");
        }

        void Update()
        {
            if (!aiActive) return;

            rollTimer += Time.deltaTime;

            if (rollTimer >= nextRollTime)
            {
                // The timer goes back to zero instead of carrying over the overshoot, and every
                // roll draws a fresh interval.
                rollTimer = 0f;
                ScheduleNextRoll(); 
                TryMove();
            }
        }

        // 安排下一次 Roll 的间隔
        private void ScheduleNextRoll()
        {
            nextRollTime = Random.Range(minRollTime, maxRollTime);
        }

        private void SetAllPosesInactive()
        {
            for (int i = 0; i < waypoints.Length; i++)
            {
                if (waypoints[i].Pose != null)
                    waypoints[i].Pose.SetActive(false);
            }
        }

        private void ActivatePose(int index)
        {
            if (waypoints[index].Pose != null)
                waypoints[index].Pose.SetActive(true);
        }
        
        private void TryMove()
        {
            // The integer Random.Range excludes its upper bound, so this yields 1 through 20.
            int roll = Random.Range(1, 21);
            Debug.Log($"{name} Roll = {roll} / AI Level = {currentAILevel}");

            if (roll <= currentAILevel)
            {
                MoveToNextWaypoint();
            }
        }

        
        private void MoveToNextWaypoint()
        {
            FNAFWaypoint wp = waypoints[currentIndex];
            // A node with no outgoing links keeps the character in place without touching poses or
            // calling the node's hooks.
            if (wp.nextPoints == null || wp.nextPoints.Length == 0) return;

            int nextIndex = ChooseNextWaypoint(wp);
            FNAFWaypoint targetWp = waypoints[nextIndex];

            // Door logic looks at the target node only; its FNAFDoor component is read from
            // doorToCheck and may be absent.
            if (targetWp.isDoorNode && targetWp.doorToCheck != null)
            {
                FNAFDoor door = targetWp.doorToCheck.GetComponent<FNAFDoor>();

                if (targetWp.breakDoor && door != null)
                {
                    // Breaking happens before the closed check, so a breakDoor node still goes on
                    // to test whether the door reads as closed.
                    door.ForceDoorBroken();
                    Debug.Log($"{name} 把门破坏了！门无法关闭！");
                }

                if (door != null && door.currentState == FNAFDoor.DoorState.Closed)
                {
                    Debug.Log($"{name} Door Closed, gets back");

                    // When the door is closed the character goes to a random fallback node, or
                    // stays put if none are listed; the node calls below still run either way.
                    if (targetWp.failReturnPoints != null && targetWp.failReturnPoints.Length > 0)
                    {
                        int randomIndex = UnityEngine.Random.Range(0, targetWp.failReturnPoints.Length);
                        nextIndex = targetWp.failReturnPoints[randomIndex].index;
                    }
                    else
                    {
                        nextIndex = currentIndex;
                    }
                }
            }

            // Hides the old pose, then shows the new one; when the index did not change, the same
            // pose is switched off and back on.
            waypoints[currentIndex].Pose.SetActive(false);
            currentIndex = nextIndex;
            waypoints[currentIndex].Pose.SetActive(true);

            Debug.Log($"{name} Move to waypoint: {currentIndex}");
            // These three node calls run on every move, a bounce back included.
            waypoints[currentIndex].TryPlaySound();
            waypoints[currentIndex].TriggerAttack();
            waypoints[currentIndex].StartForceMove();
            
        }


        /// <summary>
        /// Sums every link's chance and draws an integer in [0, total); the first link whose
        /// running sum exceeds it wins. Chances 3 and 1 give total 4: values 0–2 pick the first
        /// link, 3 picks the second.
        /// </summary>
        private int ChooseNextWaypoint(FNAFWaypoint wp)
        {
            if (wp.nextPoints == null || wp.nextPoints.Length == 0) return wp.index;
            // A single link is returned without reading its chance.
            if (wp.nextPoints.Length == 1) return wp.nextPoints[0].nextPoint.index;

            int total = 0;
            for (int i = 0; i < wp.nextPoints.Length; i++)
                total += wp.nextPoints[i].chance;

            int randomValue = Random.Range(0, total);
            int sum = 0;
            for (int i = 0; i < wp.nextPoints.Length; i++)
            {
                sum += wp.nextPoints[i].chance;
                if (randomValue < sum)
                    return wp.nextPoints[i].nextPoint.index;
            }

            // Reached only when the loop returns nothing, such as all chances summing to 0, so the
            // first link is the default.
            return wp.nextPoints[0].nextPoint.index;
        }
        
        /// <summary>
        /// Jumps to a node by array index with no roll, link or door check; the index must lie
        /// within the waypoint array.
        /// </summary>
        public void ForceMoveTo(int waypointIndex)
        {
            waypoints[currentIndex].Pose.SetActive(false);

            currentIndex = waypointIndex;
            waypoints[currentIndex].Pose.SetActive(true);

            Debug.Log($"{name} 强制移动到节点: {currentIndex}");
            waypoints[currentIndex].TryPlaySound();
            waypoints[currentIndex].TriggerAttack();
            waypoints[currentIndex].StartForceMove();
        }

        /// <summary>
        /// Stops Update's rolls only; the current pose stays visible and ForceMoveTo still works.
        /// </summary>
        public void DeactivateAI()
        {
            aiActive = false;
            Debug.Log(name + " AI Stopped");
        }
        
        /// <summary>
        /// Hours other than 12 and 1–5 leave the level unchanged, though the log still reports the
        /// hour.
        /// </summary>
        public void SetAILevelByHour(int hour)
        {
            switch (hour)
            {
                case 12: currentAILevel = AI_12AM; break;
                case 1: currentAILevel = AI_1AM; break;
                case 2: currentAILevel = AI_2AM; break;
                case 3: currentAILevel = AI_3AM; break;
                case 4: currentAILevel = AI_4AM; break;
                case 5: currentAILevel = AI_5AM; break;
            }
            Debug.Log($"{name} AI Level to: {currentAILevel}（Now Time: {hour}AM）");
        }
    }
}
