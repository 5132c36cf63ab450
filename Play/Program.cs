using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host example: runs a root prefab (Game, Tutorial or Credits) on the engine stand-in and
/// plays it from commands on standard input, one a line.
/// </summary>
public static class Program
{
    // Game time run after each command, so that short animations end.
    const float SettleSeconds = 1.5f;

    // Frames over which `drag` moves the pointer: well within the half second in which a press
    // must start to move to pan.
    const int DragFrames = 10;

    const string Help =
        "Commands: key <KeyCode> | click <x> <y> | hold <x> <y> | rclick <x> <y> | drag <x1> <y1> <x2> <y2>\n" +
        "          press <button name or path> | type <text> | wait <seconds> | show | quit   (x, y are world positions)";

    public static int Main(string[] args)
    {
        string scene = "Game";
        int seed = Environment.TickCount & 0x7fffffff;
        string data = Path.Combine(Directory.GetCurrentDirectory(), "PlayData");
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--seed" && i + 1 < args.Length) seed = int.Parse(args[++i], CultureInfo.InvariantCulture);
            else if (args[i] == "--data" && i + 1 < args.Length) data = Path.GetFullPath(args[++i]);
            else if (args[i] == "--help" || args[i] == "-h")
            {
                Console.WriteLine("dotnet run --project Play -- [Game|Tutorial|Credits] [--seed N] [--data DIR]");
                Console.WriteLine(Help);
                return 0;
            }
            else scene = args[i];
        }

        string resources = FindResources();
        if (resources == null)
        {
            Console.Error.WriteLine("Assets/Resources not found above " + Directory.GetCurrentDirectory() + " or " + AppContext.BaseDirectory);
            return 1;
        }

        Console.WriteLine("Playing " + scene + " (seed " + seed + ", data " + data + ")");
        Engine.Start(resources, data, seed);
        try
        {
            SceneManager.LoadScene(scene);
        }
        catch (ArgumentException e)
        {
            Console.Error.WriteLine(e.Message);
            return 1;
        }
        Engine.Run(SettleSeconds);

        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try
            {
                if (!Execute(line)) break;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: " + e);
            }
        }
        return 0;
    }

    /// <summary>Runs one command; false ends the session.</summary>
    static bool Execute(string line)
    {
        int space = line.IndexOf(' ');
        string command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
        string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
        switch (command)
        {
            case "quit":
            case "exit":
                return false;
            case "show":
                Console.WriteLine("Frame " + Engine.FrameCount + ", time " + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + " s, time scale " + Time.timeScale.ToString(CultureInfo.InvariantCulture));
                Console.Write(Engine.Describe());
                Console.Write(MapPicture.Describe());
                return true;
            case "wait":
                Engine.Run(ParseFloat(rest));
                return true;
            case "key":
                KeyCode key;
                if (!Enum.TryParse(rest, true, out key))
                {
                    Console.WriteLine("Unknown key " + rest);
                    return true;
                }
                Engine.KeyDown(key);
                Engine.Step();
                Engine.KeyUp(key);
                Engine.Step();
                break;
            case "click":
                Pointer(rest, 0, 0.1f);
                break;
            case "hold":
                Pointer(rest, 0, 0.8f);
                break;
            case "rclick":
                Pointer(rest, 1, 0.1f);
                break;
            case "drag":
                Drag(rest);
                break;
            case "press":
                if (!Engine.Press(rest))
                {
                    Console.WriteLine("No active button " + rest);
                    return true;
                }
                break;
            case "type":
                InputField field = null;
                foreach (InputField f in UnityEngine.Object.FindObjectsOfType<InputField>())
                {
                    if (f.enabled && f.interactable)
                    {
                        field = f;
                        break;
                    }
                }
                if (field == null)
                {
                    Console.WriteLine("No active input field");
                    return true;
                }
                field.text = rest;
                break;
            default:
                Console.WriteLine(Help);
                return true;
        }
        Engine.Run(SettleSeconds);
        return true;
    }

    /// <summary>Moves the pointer over a world point, presses the button, holds it, releases it.</summary>
    static void Pointer(string arguments, int button, float holdSeconds)
    {
        string[] parts = arguments.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length < 2) throw new FormatException("expected <x> <y>");
        Engine.SetMouseWorldPosition(new Vector2(ParseFloat(parts[0]), ParseFloat(parts[1])));
        Engine.MouseDown(button);
        Engine.Run(holdSeconds);
        Engine.MouseUp(button);
        Engine.Step();
    }

    /// <summary>
    /// Presses the left button over the first world point and moves the pointer, over some frames,
    /// to where the second one was on the screen, so the map follows it; then releases it.
    /// </summary>
    static void Drag(string arguments)
    {
        string[] parts = arguments.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length < 4) throw new FormatException("expected <x1> <y1> <x2> <y2>");
        Vector2 start = new Vector2(ParseFloat(parts[0]), ParseFloat(parts[1]));
        Vector2 end = new Vector2(ParseFloat(parts[2]), ParseFloat(parts[3]));
        Vector2 camera = Camera.main.transform.position;
        Engine.SetMouseWorldPosition(start);
        Engine.MouseDown(0);
        Engine.Step();
        for (int i = 1; i <= DragFrames; i++)
        {
            // The camera moves under the pointer: the same screen point is as far off in the world.
            Engine.SetMouseWorldPosition(Vector2.Lerp(start, end, (float)i / DragFrames) + (Vector2)Camera.main.transform.position - camera);
            Engine.Step();
        }
        Engine.MouseUp(0);
        Engine.Step();
    }

    static float ParseFloat(string s)
    {
        return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    /// <summary>Assets/Resources above the current folder, else above the binary.</summary>
    static string FindResources()
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                string candidate = Path.Combine(d.FullName, "Assets", "Resources");
                if (Directory.Exists(candidate)) return candidate;
            }
        }
        return null;
    }
}
