// Stand-in for Unity's engine: the frame loop, time, input, settings, screen, camera, sound and materials.
// It renders nothing and plays no sound. The host registers how each scene is built (Engine.Scenes),
// opens one (Engine.Open), sets input (Input.Set), declares contacts and steps frames (Engine.Frame).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Engine
{
    public static readonly List<GameObject> Objects = new List<GameObject>();
    public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
    public static bool Running = true;
    public static string Scene = "";
    internal static string Load;
    internal static readonly List<GameObject> Destroying = new List<GameObject>();
    internal static readonly List<(MonoBehaviour Target, string Method, float Due)> Invokes = new List<(MonoBehaviour, string, float)>();
    static float Unstepped;

    public static void Reset()
    {
        Remove(Objects.ToList());
        Invokes.Clear();
        PlayerPrefs.DeleteAll();
        Input.Values.Clear();
        Input.Before.Clear();
        (Time.time, Time.frameCount, Unstepped, Running, Screen.fullScreen) = (0, 0, 0, true, true);
    }

    public static void Open(string scene)
    {
        Load = null;
        Remove(Objects.Where(o => !Root(o).Kept).ToList());
        Scene = scene;
        Scenes[scene]();
    }

    public static void KeepOut(GameObject prefab) => Objects.RemoveAll(o => prefab.Tree().Contains(o));

    /// <summary>
    /// Frame calls no Awake or OnEnable, unlike Unity, which calls them before Start.
    /// </summary>
    public static void Frame(float seconds)
    {
        Time.frameCount++;
        Each("Start");
        Time.deltaTime = Time.fixedDeltaTime;
        for (Unstepped += seconds; Unstepped > Time.fixedDeltaTime - 1e-4f; Unstepped -= Time.fixedDeltaTime)
        {
            Each("FixedUpdate");
            Physics.Step();
        }
        Time.deltaTime = seconds;
        Time.time += seconds;
        Each("Update");
        foreach (var due in Invokes.Where(i => i.Due <= Time.time + 1e-4f).ToList())
        {
            Invokes.Remove(due);
            Call(due.Target, due.Method, null);
        }
        Each("LateUpdate");
        Input.Before = new Dictionary<string, float>(Input.Values);
        Remove(Destroying.ToList());
        Destroying.Clear();
        if (Load != null)
        {
            Open(Load);
        }
    }

    static GameObject Root(GameObject o) => o.transform.parent == null ? o : Root(o.transform.parent.gameObject);

    static void Remove(List<GameObject> gone)
    {
        foreach (var o in gone.SelectMany(o => o.Tree()).ToList())
        {
            o.Destroyed = true;
            Objects.Remove(o);
            o.transform.parent?.Children.Remove(o.transform);
        }
        Physics.Clear();
        Invokes.RemoveAll(i => i.Target.gameObject.Destroyed);
    }

    static void Each(string method)
    {
        foreach (var b in Objects.SelectMany(o => o.Components.OfType<MonoBehaviour>()).ToList())
        {
            if (b.gameObject.activeInHierarchy && b.Started != (method == "Start"))
            {
                b.Started = true;
                Call(b, method, null);
            }
        }
    }

    internal static void Send(GameObject target, string method, object argument)
    {
        foreach (var b in target.Components.OfType<MonoBehaviour>().ToList())
        {
            if (target.activeInHierarchy)
            {
                Call(b, method, argument);
            }
        }
    }

    static void Call(MonoBehaviour target, string method, object argument)
    {
        var m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        m?.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { argument });
    }
}

public static class Time
{
    public static float deltaTime;
    public static float time;
    public static int frameCount;
    public static float fixedDeltaTime = 0.02f;
}

public enum KeyCode
{
    T
}

public static class Input
{
    internal static Dictionary<string, float> Values = new Dictionary<string, float>(), Before = new Dictionary<string, float>();

    public static void Set(string name, float value) => Values[name] = value;

    /// <summary>
    /// The set value comes back at once here, unlike Unity, whose GetAxis smooths keyboard axes
    /// toward their target.
    /// </summary>
    public static float GetAxis(string axisName) => Values.GetValueOrDefault(axisName);

    public static float GetAxisRaw(string axisName) => GetAxis(axisName);

    public static bool GetButton(string buttonName) => GetAxis(buttonName) != 0;

    public static bool GetButtonDown(string buttonName) => GetButton(buttonName) && Before.GetValueOrDefault(buttonName) == 0;

    public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
}

public static class PlayerPrefs
{
    /// <summary>
    /// Values live only in memory here, unlike Unity, which saves PlayerPrefs between runs.
    /// </summary>
    static readonly Dictionary<string, int> Values = new Dictionary<string, int>();

    public static int GetInt(string key, int defaultValue) => Values.GetValueOrDefault(key, defaultValue);

    public static void SetInt(string key, int value) => Values[key] = value;

    public static void DeleteAll() => Values.Clear();
}

public static class Application
{
    public static void Quit() => Engine.Running = false;
}

public static class Screen
{
    public static int width = 1920;
    public static int height = 1080;
    public static bool fullScreen = true;

    public static void SetResolution(int width, int height, bool fullscreen) => (Screen.width, Screen.height, fullScreen) = (width, height, fullscreen);
}

public class Camera : Component
{
    public float fieldOfView = 60;

    /// <summary>
    /// Returns the first active Camera, unlike Unity, which returns the first enabled camera tagged
    /// MainCamera.
    /// </summary>
    public static Camera main => FindObjectOfType<Camera>();
}

public class AudioSource : Component
{
    public float volume = 1;
    public float pitch = 1;
    public bool isPlaying;

    /// <summary>
    /// Only sets isPlaying, and nothing clears it, unlike Unity, where it turns false when a clip
    /// ends.
    /// </summary>
    public void Play() => isPlaying = true;
}

public class Renderer : Component
{
    public Material[] materials;
}

public class MeshRenderer : Renderer
{
}

public class SkinnedMeshRenderer : Renderer
{
}

public class Material
{
    readonly Dictionary<string, Vector2> Offsets = new Dictionary<string, Vector2>(), Scales = new Dictionary<string, Vector2>();

    public void SetTextureOffset(string name, Vector2 value) => Offsets[name] = value;

    public Vector2 GetTextureOffset(string name) => Offsets[name];

    public void SetTextureScale(string name, Vector2 value) => Scales[name] = value;

    public Vector2 GetTextureScale(string name) => Scales[name];
}
