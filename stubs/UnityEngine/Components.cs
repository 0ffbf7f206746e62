/*
 * Stand-in for the Unity engine's built-in components and services that src/ calls: audio,
 * particles, lights, cameras, rigidbodies, box and sphere colliders with Raycast and
 * OverlapSphere, a character controller on the ground plane y = 0, input set by the host, the
 * cursor, the log, gizmo records and the inspector attributes. Nothing is rendered or simulated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public readonly List<AudioClip> OneShots = new List<AudioClip>();

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip) => OneShots.Add(clip);

        /// <summary>
        /// Unity's PlayClipAtPoint destroys its "One shot audio" object once the clip ends. This
        /// one leaves the object in the scene and only marks its source as playing.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.Play();
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = new Color(1f, 1f, 1f);
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Returns any Camera found, with no tag check. Unity's Camera.main returns the first
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();
    }

    public enum ForceMode { VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;

        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
    }

    public abstract class Collider : Component
    {
        internal abstract Vector3 extent { get; }

        /// <summary>
        /// The box is centred on the transform's position and ignores scale, rotation and any
        /// collider centre offset, unlike Unity's world-space bounds.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, extent);

        public virtual Vector3 ClosestPoint(Vector3 position)
        {
            Bounds b = bounds;
            return new Vector3(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y),
                Mathf.Clamp(position.z, b.min.z, b.max.z));
        }

        // Distance along a unit ray to the box's surface, by the slab method.
        internal virtual bool Ray(Vector3 origin, Vector3 direction, out float distance)
        {
            // An origin inside the box counts as a hit at distance 0 here, and the sphere override
            // does the same. Unity's Raycast does not detect colliders that the ray starts inside.
            Bounds b = bounds;
            float near = 0f, far = float.MaxValue;
            float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
            float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) { distance = 0f; return false; }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override Vector3 extent => size;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override Vector3 extent => Vector3.one * (radius * 2f);

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            return offset.sqrMagnitude <= radius * radius ? position : transform.position + offset.normalized * radius;
        }

        internal override bool Ray(Vector3 origin, Vector3 direction, out float distance)
        {
            Vector3 m = origin - transform.position;
            float b = m.x * direction.x + m.y * direction.y + m.z * direction.z, c = m.sqrMagnitude - radius * radius;
            float disc = b * b - c;
            distance = Math.Max(0f, -b - Mathf.Sqrt(Math.Max(disc, 0f)));
            return disc >= 0f && (c <= 0f || b <= 0f);
        }
    }

    public class Collision
    {
        public Collider collider;
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool hit = false;
            Vector3 d = direction.normalized;
            foreach (var c in Colliders(layerMask))
                if (c.Ray(origin, d, out float distance) && distance <= maxDistance)
                {
                    maxDistance = distance;
                    hitInfo.point = origin + d * distance;
                    hit = true;
                }
            return hit;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
            => Colliders(layerMask).Where(c => Vector3.Distance(c.ClosestPoint(position), position) <= radius).ToArray();

        static IEnumerable<Collider> Colliders(int layerMask)
            => Object.FindObjectsOfType<Collider>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0);
    }

    public class CharacterController : Component
    {
        public bool isGrounded { get; private set; }

        /// <summary>
        /// Moves without colliding with any collider; only the plane y = 0 stops it and sets
        /// isGrounded. Unity's controller slides against colliders.
        /// </summary>
        public void Move(Vector3 motion)
        {
            Vector3 p = transform.position + motion;
            isGrounded = p.y <= 0f;
            if (isGrounded) p.y = 0f;
            transform.position = p;
        }
    }

    public enum KeyCode { Mouse0 }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> buttons = new HashSet<string>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        /// <summary>
        /// An axis never set gives 0, and an unknown button gives false. Unity throws for axis and
        /// button names that are not set up in its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;

        public static bool GetButtonDown(string buttonName) => buttons.Contains(buttonName);

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        // Host side: an axis holds until set again; a press lasts for the next step.
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        public static void PressButton(string buttonName) => buttons.Add(buttonName);

        public static void PressKey(KeyCode key) => keys.Add(key);

        internal static void EndStep()
        {
            buttons.Clear();
            keys.Clear();
        }

        internal static void Clear()
        {
            axes.Clear();
            EndStep();
        }
    }

    public enum CursorLockMode { Locked = 1 }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Gizmos
    {
        public static Color color;
        public static readonly List<(Vector3 from, Vector3 to)> Lines = new List<(Vector3, Vector3)>();
        public static readonly List<(Vector3 center, float radius, Color color)> WireSpheres = new List<(Vector3, float, Color)>();

        public static void DrawLine(Vector3 from, Vector3 to) => Lines.Add((from, to));

        public static void DrawWireSphere(Vector3 center, float radius) => WireSpheres.Add((center, radius, color));

        internal static void Clear()
        {
            color = default;
            Lines.Clear();
            WireSpheres.Clear();
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    public class HideInInspector : Attribute
    {
    }

    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal readonly Type type;

        public RequireComponent(Type requiredComponent) => type = requiredComponent;
    }
}
