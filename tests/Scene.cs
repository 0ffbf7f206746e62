/*
 * The host's part for the tests: a fresh engine and an inactive scene root before each test,
 * objects built under it, then activated and stepped.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest
{
    protected readonly GameObject Root;

    protected SceneTest()
    {
        Engine.Reset();
        Root = new GameObject("Scene");
        Root.SetActive(false);
    }

    protected static GameObject Obj(string name, GameObject parent, float x = 0f, float y = 0f, float z = 0f)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    protected GameObject Obj(string name, float x = 0f, float y = 0f, float z = 0f) => Obj(name, Root, x, y, z);

    protected T Add<T>(string name = null) where T : Component => Obj(name ?? typeof(T).Name).AddComponent<T>();

    protected void Play() => Root.SetActive(true);

    protected static void Run(float seconds, float step = 0.05f)
    {
        for (int i = 0; i < Mathf.Max(1f, seconds / step - 0.001f); i++) Engine.Step(step);
    }

    protected static AudioClip Clip(string name) => new AudioClip { name = name };
}
