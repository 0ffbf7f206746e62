/*
 * Runs a list of stages in order from a coroutine started on Awake or by StartStages. Each stage
 * activates its objects, then rolls a random chance every rollInterval seconds. It moves on when a
 * roll succeeds or forceAdvanceTime has passed. Objects from earlier stages stay active unless
 * onlyShowCurrentStage hides them first, and the coroutine ends after the last stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FNAFModeScripts;

public class ChancetoNextStage : MonoBehaviour
{
	[System.Serializable]
	public class StageData
	{
		[Header("进入此阶段时激活的 Prefab")]
		public GameObject[] activatePrefabs;

		[Header("每隔多少秒进行一次概率判定")]
		public float rollInterval = 5f;

		[Header("进入下一阶段的概率（0~1）")]
		[Range(0f, 1f)]
		public float chanceToAdvance = 0.2f;

		[Header("如果超过多少秒还没进入下一阶段 → 强制进入")]
		public float forceAdvanceTime = 20f;
	}

	[Header("阶段列表（按顺序执行）")]
	public StageData[] stages;

	[Header("Awake 时自动启动")]
	public bool autoStart = true;

	[Header("是否一次性只显示当前阶段的 Prefab")]
	public bool onlyShowCurrentStage = false;

	private int currentStage = 0;

	private void Awake()
	{
		if (autoStart)
		{
			StartStages();
		}
	}

	public void StartStages()
	{
		currentStage = 0;
		StartCoroutine(RunStages());
	}

	private IEnumerator RunStages()
	{
		while (currentStage < stages.Length)
		{
			StageData stage = stages[currentStage];
			if (onlyShowCurrentStage)
			{
				// Hides every stage's objects, including the ones about to be activated again
				// below.
				HideAllPrefabs();
			}
			ActivatePrefabs(stage.activatePrefabs);
			float elapsed = 0f;
			// For example, an interval of 5 and a force time of 20 allow at most four rolls, at 5,
			// 10, 15 and 20 s, each passing with chanceToAdvance.
			while (elapsed < stage.forceAdvanceTime)
			{
				yield return new WaitForSeconds(stage.rollInterval);
				elapsed += stage.rollInterval;
				float roll = Random.value;
				if (roll <= stage.chanceToAdvance)
				{
					break;
				}
			}
			currentStage++;
			yield return null;
		}
	}

	private void ActivatePrefabs(GameObject[] prefabs)
	{
		if (prefabs == null)
		{
			return;
		}
		foreach (GameObject prefab in prefabs)
		{
			if (prefab != null)
			{
				prefab.SetActive(true);
			}
		}
	}

	private void HideAllPrefabs()
	{
		foreach (StageData stage in stages)
		{
			if (stage.activatePrefabs == null)
			{
				continue;
			}
			foreach (GameObject prefab in stage.activatePrefabs)
			{
				if (prefab != null)
				{
					prefab.SetActive(false);
				}
			}
		}
	}
}
