/*
 * The host's part: sets the screen and data folder, registers the scenes, loads scene 0 and plays
 * the game from typed commands, one a line (GUI pixels, origin top-left; a frame is 1/60 s).
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Printed for any line that fits no command, including a known word with the wrong number of
    /// arguments or a coordinate that does not parse.
    /// </summary>
    const string Usage = "commands: click X Y | press X Y | move X Y | release | wait N | screen | quit";

    public static void Main(string[] args)
    {
        string data = args.Length > 0 ? args[0]
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ApplePuzzle");
        Boot(data, 0);
        float x = 0, y = 0;
        bool held = false;
        string line;
        while (!EngineHost.HasQuit && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            float a = 0, b = 0;
            // A single & makes both parses run; point holds only for a command word plus exactly
            // two numbers, read with a dot as decimal separator whatever the machine's culture, as
            // in "click 400.5 300".
            bool point = words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out a)
                & float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out b);
            int n;
            if (point && words[0] == "click")
            {
                x = a; y = b;
                // A click is two frames at the same spot, pressed then released, so the GUI sees a
                // MouseDown and then a MouseUp; held ends cleared.
                Step(x, y, true);
                Step(x, y, held = false);
            }
            else if (point && (words[0] == "press" || words[0] == "move"))
            {
                x = a; y = b;
                // press sets held, while move keeps it, so a move after a press drags and a move
                // with the button up only moves the pointer.
                Step(x, y, held = held || words[0] == "press");
            }
            else if (words.Length == 1 && words[0] == "release") Step(x, y, held = false);
            else if (words.Length == 2 && words[0] == "wait" && int.TryParse(words[1], out n)) EngineHost.Frames(n);
            else if (words.Length == 1 && words[0] == "screen") PrintScreen();
            else if (words.Length == 1 && words[0] == "quit") EngineHost.Quit();
            else Console.WriteLine(Usage);
        }
        // Also reached on end of input; Quit returns at once when already quit, so
        // OnApplicationQuit runs only once.
        EngineHost.Quit();
    }

    /// <summary>The player's start: screen, data folder and scenes, then the scene is loaded and a frame runs.</summary>
    public static void Boot(string data, int scene)
    {
        // Scenes must be registered before Start loads one by index; the frame after the load runs
        // the scripts' Start and first OnGUI, which fills the draw list.
        EngineHost.SetScreen(800, 600);
        EngineHost.SetDataPath(data);
        Scenes.Register();
        EngineHost.Start(scene);
        EngineHost.Frame();
    }

    public static void Step(float x, float y, bool pressed)
    {
        EngineHost.SetMouse(x, y, pressed);
        EngineHost.Frame();
    }

    static void PrintScreen()
    {
        foreach (string call in EngineHost.DrawList) Console.WriteLine(call);
        // Lists the last frame's draw calls, then the clip name and volume of each playing
        // AudioSource.
        foreach (AudioSource source in UnityEngine.Object.FindSceneObjectsOfType(typeof(AudioSource)))
        {
            if (source.isPlaying) Console.WriteLine("Audio " + source.clip.name + " volume " + source.volume.ToString(CultureInfo.InvariantCulture));
        }
    }
}
