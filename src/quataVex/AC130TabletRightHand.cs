/*
 * Holds the strike controllers and their matching UI objects. It turns a camera pivot from the
 * right stick within yaw and pitch limits, and on a trigger press flags the selected controller to
 * fire. The left-hand tablet shares the selection index and changes it through CurrentIndex, so
 * clamping and the UI refresh always happen together.
 */
using System;
using FistVR;
using Valve.VR;
using UnityEngine;

namespace quataVex;

public class AC130TabletRightHand : FVRPhysicalObject
{
	[Header("炮艇控制器")]
	public OrbitalStrikeController[] strikeControllers;

	public GameObject[] cannonUIPrefabs;

	[Header("摄像头角度限制")]
	public Transform cameraPivot;

	private Vector2 _rAxes;

	public float yawLimit = 60f;

	public float pitchLimit = 30f;

	public float rotationSpeed = 2f;

	[Header("Debug 模拟输入")]
	public bool SimTrigger;

	public bool SimStickLeft;

	public bool SimStickRight;

	public bool SimStickUp;

	public bool SimStickDown;

	private int currentIndex = 0;

	public int CurrentIndex
	{
		get
		{
			return currentIndex;
		}
		set
		{
			// Keeps the index within the controller list; for example, setting 5 with three
			// controllers gives 2, and -1 gives 0.
			currentIndex = Mathf.Clamp(value, 0, strikeControllers.Length - 1);
			UpdateUI();
		}
	}

	public override void UpdateInteraction(FVRViveHand hand)
	{
		base.UpdateInteraction(hand);
		if (hand.HandSource == SteamVR_Input_Sources.RightHand)
		{
			if (hand.CMode == ControlMode.Index || hand.CMode == ControlMode.Oculus)
			{
				_rAxes = hand.Input.Secondary2AxisInputAxes;
			}
			else
			{
				_rAxes = hand.Input.TouchpadAxes;
			}
			if (SimStickLeft)
			{
				_rAxes.x = -1f;
				SimStickLeft = false;
			}
			if (SimStickRight)
			{
				_rAxes.x = 1f;
				SimStickRight = false;
			}
			if (SimStickUp)
			{
				_rAxes.y = 1f;
				SimStickUp = false;
			}
			if (SimStickDown)
			{
				_rAxes.y = -1f;
				SimStickDown = false;
			}
			// DeltaAngle turns the stored 0..360 euler angle into -180..180 so the clamp works
			// across zero. For example, 350° reads as -10°, and a full-right stick at speed 2
			// makes it -8°. The step is applied per frame, not per second.
			float y = Mathf.Clamp(Mathf.DeltaAngle(0f, cameraPivot.localEulerAngles.y) + _rAxes.x * rotationSpeed, -yawLimit, yawLimit);
			float x = Mathf.Clamp(Mathf.DeltaAngle(0f, cameraPivot.localEulerAngles.x) - _rAxes.y * rotationSpeed, -pitchLimit, pitchLimit);
			cameraPivot.localRotation = Quaternion.Euler(x, y, 0f);
			if (hand.Input.TriggerDown || SimTrigger)
			{
				if (strikeControllers != null && strikeControllers.Length > 0)
				{
					OrbitalStrikeController selected = strikeControllers[currentIndex];
					if (selected != null)
					{
						selected.shouldFire = true;
					}
				}
				SimTrigger = false;
			}
		}
	}

	public void UpdateUI()
	{
		for (int i = 0; i < cannonUIPrefabs.Length; i++)
		{
			if (cannonUIPrefabs[i] != null)
			{
				// Only the UI object at the selected index stays active. Entries past the end of
				// the strike list are always hidden.
				cannonUIPrefabs[i].SetActive(i == currentIndex);
			}
		}
	}

	public void SetCurrentIndex(int index)
	{
		CurrentIndex = index;
	}
}
