/*
 * Lets a developer walk a CharacterController with keyboard and mouse and simulate a hand
 * interaction without VR. Each Update applies movement with gravity and jumping, turns the body
 * and tilts cameraPivot from the mouse, then checks the trigger. On triggerKey it toggles the
 * aperture flag of each sight flipper found inside interactSphere on interactLayer. That flag is
 * the value MenuButton watches, so pressing the key fires those buttons.
 */
using UnityEngine;

namespace FNAFModeScripts
{
    [RequireComponent(typeof(CharacterController))]
    public class FlatDebugController : MonoBehaviour
    {
        [Header("自定义交互球体")]
        public SphereCollider interactSphere;   // 可自由放置的交互范围
        public LayerMask interactLayer;         // 指定哪些层算可交互对象

        private CharacterController controller;
        public Transform cameraPivot;
        private Camera cam;

        [Header("移动设置")]
        public float moveSpeed = 5f;
        public float lookSpeed = 2f;

        [Header("调试输入模拟")]
        public KeyCode triggerKey = KeyCode.Mouse0;

        [Header("重力设置")]
        public float gravity = -9.81f;
        public float jumpHeight = 1.5f;

        private float pitch = 0f;
        private float verticalVelocity = 0f;

        void Start()
        {
            controller = GetComponent<CharacterController>();
            cam = Camera.main;
            Cursor.lockState = CursorLockMode.Locked;
        }

        void Update()
        {
            HandleMovement();
            HandleMouseLook();
            HandleTrigger();
        }

        void HandleMovement()
        {
            float moveX = Input.GetAxis("Horizontal");
            float moveZ = Input.GetAxis("Vertical");
            Vector3 move = transform.right * moveX + transform.forward * moveZ;

            if (controller.isGrounded)
            {
                // A small downward speed rather than zero keeps the controller pressed against the
                // ground, so isGrounded stays true on the next frame.
                verticalVelocity = -1f; // 贴地保持
                if (Input.GetButtonDown("Jump"))
                {
                    // From v² = 2gh: with jumpHeight 1.5 and gravity -9.81, v = √29.43 ≈ 5.42
                    // upward.
                    verticalVelocity = Mathf.Sqrt(jumpHeight * -2f * gravity); // 跳跃
                }
            }
            else
            {
                verticalVelocity += gravity * Time.deltaTime; // 空中下坠
            }

            move *= moveSpeed;
            // The vertical speed is set after multiplying by moveSpeed, so gravity is not scaled
            // by it. The whole vector is then multiplied by deltaTime once.
            move.y = verticalVelocity;
            controller.Move(move * Time.deltaTime);
        }

        void HandleMouseLook()
        {
            float mouseX = Input.GetAxis("Mouse X") * lookSpeed;
            float mouseY = Input.GetAxis("Mouse Y") * lookSpeed;

            transform.Rotate(Vector3.up * mouseX);

            pitch -= mouseY;
            // The clamp keeps the camera from tipping past ±80 degrees, so it cannot flip over.
            pitch = Mathf.Clamp(pitch, -80f, 80f);
            cameraPivot.localRotation = Quaternion.Euler(pitch, 0f, 0f);
        }

        void HandleTrigger()
        {
            if (Input.GetKeyDown(triggerKey) && interactSphere != null)
            {
                Vector3 sphereCenter = interactSphere.transform.position;
                // The collider radius is scaled by the X scale only. The gizmo below uses the same
                // formula, so the drawn sphere matches this query.
                float radius = interactSphere.radius * interactSphere.transform.localScale.x;

                // Only colliders on interactLayer are returned, and each hit's own GameObject is
                // checked for the flipper.
                Collider[] hits = Physics.OverlapSphere(sphereCenter, radius, interactLayer);
                foreach (var hit in hits)
                {
                    FistVR.AR15HandleSightFlipper flipper = hit.GetComponent<FistVR.AR15HandleSightFlipper>();
                    if (flipper != null)
                    {
                        flipper.m_isLargeAperture = !flipper.m_isLargeAperture; // 模拟切换
                        Debug.Log("[FlatDebugController] 模拟触发 AR15HandleSightFlipper → " + flipper.m_isLargeAperture);
                    }
                }
            }
        }

        void OnDrawGizmosSelected()
        {
            if (interactSphere != null)
            {
                Gizmos.color = Color.green;
                Vector3 sphereCenter = interactSphere.transform.position;
                float radius = interactSphere.radius * interactSphere.transform.localScale.x;
                Gizmos.DrawWireSphere(sphereCenter, radius);
            }
        }
    }
}
