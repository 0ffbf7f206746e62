/*
 * Moves its transform like a desktop free camera. The horizontal and vertical axes move it along
 * its own right and forward at moveSpeed per second, and mouse deltas build up into yaw and a
 * pitch clamped to ±80°. The cursor is locked and hidden on start.
 */
using UnityEngine;

namespace quataVex;

public class AirstrikeDebugger : MonoBehaviour
{
	[Header("头部对象（联动 UILookAtPlayer）")]
	public Transform headTransform;

	[Header("移动速度")]
	public float moveSpeed = 5f;

	[Header("鼠标灵敏度")]
	public float mouseSensitivity = 2f;

	private float rotationX = 0f;

	private float rotationY = 0f;

	private void Start()
	{
		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;
	}

	private void Update()
	{
		float moveX = Input.GetAxis("Horizontal");
		float moveZ = Input.GetAxis("Vertical");
		transform.position += (transform.right * moveX + transform.forward * moveZ) * moveSpeed * Time.deltaTime;
		float mouseX = Input.GetAxis("Mouse X") * mouseSensitivity;
		float mouseY = Input.GetAxis("Mouse Y") * mouseSensitivity;
		rotationY += mouseX;
		rotationX -= mouseY;
		rotationX = Mathf.Clamp(rotationX, -80f, 80f);
		transform.rotation = Quaternion.Euler(rotationX, rotationY, 0f);
		if (headTransform != null)
		{
			// Keeps the head 1.6 units above this transform, with the same rotation.
			headTransform.position = transform.position + Vector3.up * 1.6f;
			headTransform.rotation = transform.rotation;
		}
	}
}
