/*
 * Starts the night when this object awakes: it starts the assigned clock, shows the toy objects,
 * hides the prop objects, and enables or disables the listed AI components. Because the work
 * happens in Awake, it runs when this object first becomes active in the scene. A missing clock is
 * logged as an error, but the object and AI changes still run.
 */
using UnityEngine;

namespace FNAFModeScripts
{
    public class NightStartOnAwake : MonoBehaviour
    {
        [Header("夜晚时钟")]
        public FNAFNightClock nightClock;

        [Header("要激活的玩具 Prefabs（默认隐藏）")]
        public GameObject[] toyPrefabsToEnable;

        [Header("要关闭的 Prop Prefabs（可选）")]
        public GameObject[] propPrefabsToDisable;

        [Header("夜晚开始时要启用的 AI 脚本")]
        public FNAFAnimatronicAI[] aiScriptsToEnable;

        [Header("夜晚开始时要关闭的 AI 脚本")]
        public FNAFAnimatronicAI[] aiScriptsToDisable;

        void Awake()
        {
            // 启动夜晚时钟
            if (nightClock != null)
            {
                nightClock.StartClock();
                Debug.Log("[NightStartOnAwake] 夜晚开始！");
            }
            else
            {
                Debug.LogError("[NightStartOnAwake] 没有绑定 NightClock！");
            }

            // 激活玩具 prefabs
            foreach (var obj in toyPrefabsToEnable)
            {
                if (obj != null) obj.SetActive(true);
            }

            // 关闭 prop prefabs
            foreach (var obj in propPrefabsToDisable)
            {
                if (obj != null) obj.SetActive(false);
            }

            // 开启指定的 AI 脚本
            foreach (var ai in aiScriptsToEnable)
            {
                if (ai != null)
                {
                    ai.enabled = true;
                    Debug.Log($"[NightStartOnAwake] 启用 AI 脚本: {ai.name}");
                }
            }

            // 关闭指定的 AI 脚本
            foreach (var ai in aiScriptsToDisable)
            {
                // The disable loop runs last, so an AI listed in both arrays ends up disabled.
                if (ai != null)
                {
                    ai.enabled = false;
                    Debug.Log($"[NightStartOnAwake] 关闭 AI 脚本: {ai.name}");
                }
            }
        }
    }
}
