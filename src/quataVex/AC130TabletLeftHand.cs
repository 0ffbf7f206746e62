/*
 * Reads the left controller's stick each interaction frame to step the right-hand tablet's
 * selected strike controller, and activates the countermeasure object on a trigger press. Each Sim
 * flag injects one frame of full-deflection input or a trigger press, then resets itself.
 */
using System;
using FistVR;
using Valve.VR;
using UnityEngine;

namespace quataVex;

public class AC130TabletLeftHand : FVRInteractiveObject
{
	[Header("平板主控制器")]
	public AC130TabletRightHand tabletController;

	[Header("干扰弹 Prefab")]
	public GameObject countermeasurePrefab;

	private Vector2 _lAxes;

	private bool _stickHeld;

	[Header("Debug 模拟输入")]
	public bool SimTrigger;

	public bool SimStickLeft;

	public bool SimStickRight;

	public bool SimStickUp;

	public bool SimStickDown;

	public override void UpdateInteraction(FVRViveHand hand)
	{
		base.UpdateInteraction(hand);
		if (hand.HandSource == SteamVR_Input_Sources.LeftHand)
		{
			// Index and Oculus controllers report the stick on the secondary 2-axis input; other
			// control modes use the touchpad.
			if (hand.CMode == ControlMode.Index || hand.CMode == ControlMode.Oculus)
			{
				_lAxes = hand.Input.Secondary2AxisInputAxes;
			}
			else
			{
				_lAxes = hand.Input.TouchpadAxes;
			}
			if (SimStickLeft)
			{
				_lAxes.x = -1f;
				SimStickLeft = false;
			}
			if (SimStickRight)
			{
				_lAxes.x = 1f;
				SimStickRight = false;
			}
			if (SimStickUp)
			{
				_lAxes.y = 1f;
				SimStickUp = false;
			}
			if (SimStickDown)
			{
				_lAxes.y = -1f;
				SimStickDown = false;
			}
			// The index moves once per push past 0.8, not on every frame the stick stays there; the
			// CurrentIndex setter clamps it and refreshes the UI.
			if (_lAxes.x > 0.8f)
			{
				if (!_stickHeld) tabletController.CurrentIndex++;
			}
			else if (_lAxes.x < -0.8f)
			{
				if (!_stickHeld) tabletController.CurrentIndex--;
			}
			_stickHeld = Mathf.Abs(_lAxes.x) > 0.8f;
			if (hand.Input.TriggerDown || SimTrigger)
			{
				if (countermeasurePrefab != null)
				{
					countermeasurePrefab.SetActive(true);
				}
				SimTrigger = false;
			}
		}
	}
}
