/*
 * Casts a ray forward from the lens and, on a hit in the chosen layers within range, spawns the
 * current airstrike prefab at the hit point facing the level view direction. It then plays a
 * random clip and buzzes the hand. SetAirstrikeType swaps the prefab and clips, and
 * DeployAirstrike applies one cooldown to both trigger and Inspector deploys.
 */
using System;
using FistVR;
using UnityEngine;

namespace quataVex;

public class AirstrikeBinocular : FVRPhysicalObject
{
	[Header("望远镜镜头中心（Ray 起点）")]
	public Transform RayOrigin;

	[Header("默认空袭 Prefab")]
	public GameObject defaultAirstrikePrefab;

	[Header("可命中的层（地面、环境等）")]
	public LayerMask HitLayers;

	[Header("最大射程")]
	public float MaxDistance = 500f;

	[Header("菜单 UI Canvas")]
	public GameObject menuCanvas;

	private GameObject currentAirstrikePrefab;

	private AudioClip[] currentAirstrikeClips;

	[Header("音效播放")]
	public AudioSource audioSource;

	[Header("调试信息")]
	[SerializeField]
	private string currentTypeName = "None";

	[Header("部署方向设置")]
	[SerializeField]
	private Vector3 rotationOffsetEuler = Vector3.zero;

	[Header("冷却时间设置")]
	[SerializeField]
	private float cooldownTime = 5f;

	/// <summary>
	/// Starts far in the past so the cooldown never blocks the first deploy.
	/// </summary>
	private float lastDeployTime = -999f;

	[Header("调试开关")]
	[SerializeField]
	private bool debugTrigger = false;

	private void Start()
	{
		currentAirstrikePrefab = defaultAirstrikePrefab;
		currentTypeName = defaultAirstrikePrefab != null ? defaultAirstrikePrefab.name : "None";
		if (menuCanvas != null)
		{
			menuCanvas.SetActive(false);
		}
		Debug.Log("AirstrikeBinocular当前空袭类型: " + currentTypeName);
	}

	private void Update()
	{
		if (debugTrigger)
		{
			Debug.Log("调试Inspector触发空袭 → " + currentTypeName);
			DeployAirstrike(null);
			debugTrigger = false;
		}
	}

	public void ToggleMenu(bool isOpen)
	{
		if (menuCanvas != null)
		{
			menuCanvas.SetActive(isOpen);
		}
	}

	public void SetAirstrikeType(GameObject prefab, AudioClip[] clips)
	{
		currentAirstrikePrefab = prefab;
		currentAirstrikeClips = clips;
		currentTypeName = prefab != null ? prefab.name : "None";
		Debug.Log("当前空袭类型切换为: " + currentTypeName);
	}

	public override void UpdateInteraction(FVRViveHand hand)
	{
		base.UpdateInteraction(hand);
		// Runs every interaction frame while the trigger is held past 0.8, so a held trigger
		// deploys again as soon as the cooldown ends.
		if (hand.Input.TriggerFloat > 0.8f)
		{
			DeployAirstrike(hand);
		}
	}

	public void DeployAirstrike(FVRViveHand hand)
	{
		// For example, with a 5 s cooldown and a deploy at 10 s, calls before 15 s log the
		// remaining time and return.
		if (Time.time - lastDeployTime < cooldownTime)
		{
			Debug.Log("冷却中,剩余时间: " + (cooldownTime - (Time.time - lastDeployTime)).ToString("F1") + " 秒");
			return;
		}
		if (currentAirstrikePrefab != null && Physics.Raycast(RayOrigin.position, RayOrigin.forward, out var hitInfo, MaxDistance, HitLayers))
		{
			// Pitch is dropped so a strike aimed downward still spawns upright, facing where the
			// player looked. Looking straight down leaves no heading, so world forward is used
			// instead.
			Vector3 forward = RayOrigin.forward;
			forward.y = 0f;
			if (forward.sqrMagnitude < 0.001f)
			{
				forward = Vector3.forward;
			}
			Quaternion rotation = Quaternion.LookRotation(forward, Vector3.up) * Quaternion.Euler(rotationOffsetEuler);
			Instantiate(currentAirstrikePrefab, hitInfo.point, rotation);
			Debug.Log("释放空袭: " + currentTypeName + " 于位置 " + hitInfo.point + "，旋转: " + rotation.eulerAngles);
			// The cooldown starts only on a hit, so a miss can be retried on the next frame.
			lastDeployTime = Time.time;
			if (audioSource != null && currentAirstrikeClips != null && currentAirstrikeClips.Length != 0)
			{
				audioSource.PlayOneShot(currentAirstrikeClips[UnityEngine.Random.Range(0, currentAirstrikeClips.Length)]);
			}
			if (hand != null)
			{
				hand.Buzz(hand.Buzzer.Buzz_OnHoverInteractive);
			}
		}
	}
}
