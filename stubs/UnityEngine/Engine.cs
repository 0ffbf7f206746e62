/*
 * Stand-in for the Unity engine's player loop: one scene of GameObjects that a host steps by hand.
 * Engine.Step runs Start, FixedUpdate and Update, then coroutines, Invoke calls and timed
 * destroys; Engine.Reset empties it all. Also Instantiate's deep copy, Destroy, the serialized
 * field rules, Time, Coroutine and WaitForSeconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        const float Eps = 1e-4f;
        internal static readonly List<GameObject> Scene = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour target, string method, float at, int frame)> invokes = new List<(MonoBehaviour, string, float, int)>();
        static readonly List<(Object target, float at)> destroys = new List<(Object, float)>();
        static int frame;
        internal static string pendingScene;

        public static void Reset()
        {
            Scene.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            frame = 0;
            pendingScene = null;
            Time.time = Time.deltaTime = 0f;
            Input.Clear();
            Gizmos.Clear();
            Cursor.lockState = default;
            Cursor.visible = true;
            Random.InitState(0);
            SceneManager.Reset();
        }

        public static void Step(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            // One snapshot serves all three: what is made later in the step has not started yet.
            var behaviours = Scene.SelectMany(g => g.components).OfType<MonoBehaviour>().ToArray();
            foreach (var b in behaviours)
                if (b.live && !b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            // FixedUpdate runs exactly once per step, with the step's deltaTime. Unity runs it on
            // a fixed timestep, zero or more times per frame.
            foreach (var b in behaviours) if (b.live && b.started) Call(b, "FixedUpdate");
            foreach (var b in behaviours) if (b.live && b.started) Call(b, "Update");
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.frame < frame && Ready(c)) Resume(c);
            coroutines.RemoveAll(c => c.done);
            foreach (var i in invokes.ToArray())
                if (i.frame < frame && Time.time + Eps >= i.at)
                {
                    invokes.Remove(i);
                    if (i.target) Call(i.target, i.method);
                }
            foreach (var d in destroys.ToArray())
                if (Time.time + Eps >= d.at)
                {
                    destroys.Remove(d);
                    Destroy(d.target);
                }
            Input.EndStep();
            if (pendingScene != null) LoadScene();
        }

        // Calls a method of any access by name, as the engine's messages do.
        internal static bool Call(object target, string method, object arg = null)
        {
            for (var t = target.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int n = m.GetParameters().Length;
                    if (m.Name != method || n > 1) continue;
                    m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, n == 0 ? null : new[] { arg }, null);
                    return true;
                }
            return false;
        }

        // Brings Awake, OnEnable and OnDisable of an object and its children in line with their state.
        internal static void Sync(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (go.destroyed) return;
                if (go.activeInHierarchy && !c.awoken)
                {
                    c.awoken = true;
                    Call(c, "Awake");
                }
                if (c is Behaviour b) Refresh(b);
                if (!go.activeInHierarchy && c is MonoBehaviour m) StopAll(m);
            }
            foreach (var child in go.transform.children.ToArray()) Sync(child.gameObject);
        }

        internal static void Refresh(Behaviour b)
        {
            bool live = b.enabledFlag && b.awoken && !b.destroyed && b.gameObject.activeInHierarchy;
            if (live == b.live) return;
            b.live = live;
            Call(b, live ? "OnEnable" : "OnDisable");
        }

        static void StopAll(MonoBehaviour m)
        {
            foreach (var c in coroutines) if (c.owner == (object)m) c.done = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Resume(c);
            return c;
        }

        static void Resume(Coroutine c)
        {
            c.frame = frame;
            if (!c.routine.MoveNext())
            {
                c.done = true;
                return;
            }
            c.wait = c.routine.Current is IEnumerator nested ? StartCoroutine(c.owner, nested) : c.routine.Current;
            if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
        }

        static bool Ready(Coroutine c) => c.wait switch
        {
            WaitForSeconds _ => Time.time + Eps >= c.until,
            Coroutine inner => inner.done,
            _ => true,
        };

        internal static void Invoke(MonoBehaviour target, string method, float time) => invokes.Add((target, method, Time.time + time, frame));

        internal static void DestroyLater(Object target, float time) => destroys.Add((target, Time.time + time));

        /// <summary>
        /// Destruction takes effect at once here, so the object is gone for the rest of the step.
        /// Unity delays it until after the current Update loop.
        /// </summary>
        internal static void Destroy(Object target)
        {
            if (target == null) return;
            // Destroying a Transform destroys its GameObject here. Unity refuses to destroy a
            // Transform component and logs an error instead.
            if (target is Transform t) target = t.gameObject;
            if (target is Component c)
            {
                c.gameObject.components.Remove(c);
                Kill(c);
            }
            else if (target is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) Destroy(child.gameObject);
                foreach (var part in go.components) Kill(part);
                go.destroyed = true;
                go.transform.Link(null);
                Scene.Remove(go);
            }
            else target.destroyed = true;
        }

        static void Kill(Component c)
        {
            c.destroyed = true;
            if (c is Behaviour b) Refresh(b);
            if (c is MonoBehaviour m) StopAll(m);
        }

        static void LoadScene()
        {
            string sceneName = pendingScene;
            pendingScene = null;
            foreach (var go in Scene.ToArray()) if (go.transform.parent == null) Destroy(go);
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            SceneManager.Loaded(sceneName);
        }

        // Instantiate: copies the whole hierarchy, and references into it point at the copies.
        internal static T Clone<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source.transform, null, map);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                {
                    foreach (var f in SerializedFields(c.GetType()))
                        f.SetValue(pair.Value, CopyValue(f.GetValue(c), map));
                    if (c is Behaviour b) ((Behaviour)pair.Value).enabledFlag = b.enabledFlag;
                }
            // The clone's root is always made active here, even when the original was inactive.
            // Unity's Instantiate keeps the original's active state, so an inactive prefab gives
            // an inactive copy.
            copy.activeSelfFlag = true;
            Sync(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(Transform source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.gameObject.name) { tag = source.gameObject.tag, layer = source.gameObject.layer };
            go.activeSelfFlag = parent != null && source.gameObject.activeSelfFlag;
            map[source.gameObject] = go;
            map[source] = go.transform;
            go.transform.Link(parent);
            go.transform.localPosition = source.localPosition;
            go.transform.localRotation = source.localRotation;
            go.transform.localScale = source.localScale;
            foreach (var c in source.gameObject.components)
                if (!(c is Transform))
                {
                    var copy = (Component)Activator.CreateInstance(c.GetType());
                    go.Attach(copy);
                    map[c] = copy;
                }
            foreach (var child in source.children) CopyTree(child, go.transform, map);
            return go;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList list:
                    var copy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list) copy.Add(CopyValue(item, map));
                    return copy;
            }
            var type = value.GetType();
            if (type.IsValueType || type == typeof(string)) return value;
            var instance = Activator.CreateInstance(type);
            foreach (var f in SerializedFields(type)) f.SetValue(instance, CopyValue(f.GetValue(value), map));
            return instance;
        }

        // AddComponent: serialized lists, arrays and [Serializable] classes start empty, not null.
        internal static void FillEmpty(object target, int depth)
        {
            if (depth > 7) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                var type = f.FieldType;
                if (f.GetValue(target) != null || type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) continue;
                var value = type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type);
                if (!type.IsArray && !typeof(IList).IsAssignableFrom(type)) FillEmpty(value, depth + 1);
                f.SetValue(target, value);
            }
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
                        yield return f;
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            // Element types are checked recursively, so nested lists and arrays of lists count as
            // serialized here, although Unity does not serialize them.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsClass && !t.IsGenericType && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false));
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
}
