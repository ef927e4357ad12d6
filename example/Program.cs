// The start: does the engine's part. Registers the game's scenes, loads the first, steps frames, feeds
// each line of standard input to the game (lines starting with ':' go to the host), and prints the log
// and each visible UI Text that changed.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    const float FrameTime = 1f / 60f;
    static readonly Dictionary<UnityEngine.UI.Text, string> s_shown = new Dictionary<UnityEngine.UI.Text, string>();

    public static int Main()
    {
        Scenes.Register();
        SceneManager.LoadScene(Scenes.First);
        Run(1f);
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0) continue;
            if (line.StartsWith(":")) HostCommand(line.Substring(1).Split(' ', StringSplitOptions.RemoveEmptyEntries));
            else Submit(line);
            Run(0.25f);
        }
        Run(0.25f);
        Host.End();
        return 0;
    }

    /// <summary>Hands a typed line to the game's debug console.</summary>
    static void Submit(string line)
    {
        Console.WriteLine("> " + line);
        Scenes.TypeIntoConsole(line);
    }

    static void HostCommand(string[] words)
    {
        switch (words.Length > 0 ? words[0] : "")
        {
            case "wait":
                Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "press":
                Input.SetPressed(words[1], true);
                Host.Step(FrameTime);
                Input.SetPressed(words[1], false);
                break;
            case "move":
                // Walking is root motion, which the host has not: it puts the player at the point.
                PlayerController.GetGameObject().transform.position = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture));
                Run(0.1f);
                break;
            default:
                Console.WriteLine("host commands: :wait <seconds>, :press <key or button>, :move <x> <y> <z>");
                break;
        }
    }

    static void Run(float seconds)
    {
        for (float t = 0; t < seconds && !Host.QuitRequested; t += FrameTime)
        {
            Host.Step(FrameTime);
            PrintChangedText();
        }
    }

    /// <summary>The renderer's part: prints each visible UI Text whose text changed.</summary>
    static void PrintChangedText()
    {
        foreach (UnityEngine.UI.Text text in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>())
        {
            if (s_shown.TryGetValue(text, out string shown) && shown == text.text) continue;
            s_shown[text] = text.text;
            if (!string.IsNullOrEmpty(text.text)) Console.WriteLine($"[{text.name}] {text.text}");
        }
    }
}
