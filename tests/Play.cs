using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the example's scenes as its host does, from a fresh engine and data folder.</summary>
static class Play
{
    public static string Data { get; private set; }
    static StringWriter log;

    public static void Start(int scene, string data = null)
    {
        EngineHost.Reset();
        SoundsSettings.Instance = null;
        Data = data ?? Directory.CreateTempSubdirectory().FullName;
        EngineHost.SetDataPath(Data);
        Scenes.Register();
        log = new StringWriter();
        Console.SetOut(log);
        EngineHost.Start(scene);
        EngineHost.Frame();
    }

    public static string Log { get { return log.ToString(); } }
    public static string Screen { get { return string.Join("\n", EngineHost.DrawList); } }

    public static void Click(float x, float y)
    {
        Press(x, y);
        Release();
    }

    public static void Press(float x, float y) { Step(x, y, true); }
    public static void Move(float x, float y) { Step(x, y, Input.GetMouseButton(0)); }
    public static void Release() { Step(Input.mousePosition.x, UnityEngine.Screen.height - Input.mousePosition.y, false); }
    public static void Wait(int frames) { EngineHost.Frames(frames); }

    static void Step(float x, float y, bool pressed)
    {
        EngineHost.SetMouse(x, y, pressed);
        EngineHost.Frame();
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindSceneObjectsOfType(typeof(T)).Cast<T>().FirstOrDefault();
    }

    public static GameObject Named(string name)
    {
        return UnityEngine.Object.FindSceneObjectsOfType(typeof(GameObject)).Cast<GameObject>().FirstOrDefault(g => g.name == name);
    }

    /// <summary>The first drawing-list line that starts with the call and name, e.g. "Button StartButton".</summary>
    public static string Drawn(string start)
    {
        return EngineHost.DrawList.FirstOrDefault(l => l.StartsWith(start));
    }

    /// <summary>A RaycastManager on a new object, its fields set before it wakes, as a scene's would be.</summary>
    public static RaycastManager AddRaycastManager(AInput input)
    {
        GameObject holder = new GameObject("Raycasts") { active = false };
        RaycastManager raycasts = holder.AddComponent<RaycastManager>();
        raycasts.input = input;
        raycasts.view = Camera.main;
        holder.active = true;
        return raycasts;
    }
}
