using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the example's scenes through its own start and steps, from a fresh engine and data folder.</summary>
static class Play
{
    public static string Data { get; private set; }
    static StringWriter log;

    public static void Start(int scene, string data = null)
    {
        EngineHost.Reset();
        SoundsSettings.Instance = null;
        Data = data ?? Directory.CreateTempSubdirectory().FullName;
        log = new StringWriter();
        Console.SetOut(log);
        Program.Boot(Data, scene);
    }

    public static string Log { get { return log.ToString(); } }

    public static void Click(float x, float y)
    {
        Press(x, y);
        Release();
    }

    public static void Press(float x, float y) { Program.Step(x, y, true); }
    public static void Move(float x, float y) { Program.Step(x, y, Input.GetMouseButton(0)); }
    public static void Release() { Program.Step(Input.mousePosition.x, UnityEngine.Screen.height - Input.mousePosition.y, false); }
    public static void Wait(int frames) { EngineHost.Frames(frames); }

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
