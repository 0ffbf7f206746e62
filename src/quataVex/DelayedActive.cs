/*
 * On every enable, waits delay seconds, or not at all if delay is zero or less, then activates
 * each listed object. Deactivating the GameObject before then stops the wait.
 */
using System.Collections;
using UnityEngine;

namespace quataVex;

public class DelayedActive : MonoBehaviour
{
	[Header("要激活的 Prefab 列表")]
	public GameObject[] prefabsToActivate;

	[Header("延迟多少秒后激活 Prefab")]
	public float delay = 1f;

	private void OnEnable()
	{
		StartCoroutine(ActivateAfterDelay());
	}

	private IEnumerator ActivateAfterDelay()
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		for (int i = 0; i < prefabsToActivate.Length; i++)
		{
			if (prefabsToActivate[i] != null)
			{
				prefabsToActivate[i].SetActive(true);
			}
		}
	}
}
