// The start: does the engine's part. Registers the game's scenes, loads the first, steps frames, feeds
// each line of standard input to the game (lines starting with ':' go to the host), and prints the log,
// each visible UI Text that changed and each sound that starts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Program
{
    const float FrameTime = 1f / 60f;
    static Dictionary<UnityEngine.Object, string> s_shown = new Dictionary<UnityEngine.Object, string>();
    static readonly HashSet<AudioSource> s_playing = new HashSet<AudioSource>();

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
            Line(line);
            Run(0.25f);
        }
        Run(0.25f);
        Host.End();
        return 0;
    }

    /// <summary>
    /// A typed line: one starting with ':' is the host's, any other goes to the game's debug console. As
    /// the engine does for an exception thrown in a frame, it is logged and the program goes on.
    /// </summary>
    public static void Line(string line)
    {
        try
        {
            if (line.StartsWith(":")) HostCommand(line.Substring(1));
            else
            {
                Console.WriteLine("> " + line);
                Scenes.TypeIntoConsole(line);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
        }
    }

    static void HostCommand(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Trim().Substring(words.Length > 0 ? words[0].Length : 0).Trim();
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
            case "hold":
            case "release":
                // A button held down from this frame until released (Block).
                Input.SetPressed(words[1], words[0] == "hold");
                break;
            case "move":
                // Walking is root motion, which the host has not: it puts the player at the point.
                PlayerController.GetGameObject().transform.position = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture));
                Run(0.1f);
                break;
            case "where":
                Console.WriteLine("player at " + PlayerController.GetGameObject().transform.position);
                break;
            case "click":
                Click(rest);
                break;
            case "drag":
                string[] ends = rest.Split(" > ");
                Drag(Find(ends[0].Trim()), Find(ends[1].Trim()));
                break;
            default:
                Console.WriteLine("host commands: :wait <seconds>, :press <key or button>, :hold <button>, :release <button>, :move <x> <y> <z>, :where, :click <name> [count], :drag <from> > <to>");
                break;
        }
    }

    /// <summary>The event system's click on the active object of that name; a last number not part of the name is the click count.</summary>
    static void Click(string name)
    {
        int count = 1, space = name.LastIndexOf(' ');
        if (GameObject.Find(name) == null && space > 0 && int.TryParse(name.Substring(space + 1), out int n))
        {
            name = name.Substring(0, space);
            count = n;
        }
        foreach (IPointerClickHandler handler in Find(name).GetComponents<IPointerClickHandler>())
            handler.OnPointerClick(new PointerEventData { clickCount = count });
    }

    static GameObject Find(string name) => GameObject.Find(name) ?? throw new ArgumentException("no active object named '" + name + "'");

    /// <summary>The event system's drag: begin on the first object, drop on the second.</summary>
    static void Drag(GameObject from, GameObject to)
    {
        var data = new PointerEventData { pointerDrag = from };
        foreach (IBeginDragHandler handler in from.GetComponents<IBeginDragHandler>()) handler.OnBeginDrag(data);
        foreach (IDropHandler handler in to.GetComponents<IDropHandler>()) handler.OnDrop(data);
    }

    static void Run(float seconds)
    {
        for (float t = 0; t < seconds && !Host.QuitRequested; t += FrameTime)
        {
            Host.Step(FrameTime);
            PrintChangedText();
        }
    }

    /// <summary>
    /// The renderer's part: prints each visible UI Text and world text (a damage popup) whose text changed.
    /// A text that stops being visible is forgotten, so its next showing prints (a pooled popup's same number).
    /// </summary>
    static void PrintChangedText()
    {
        var shown = new Dictionary<UnityEngine.Object, string>();
        foreach (UnityEngine.UI.Text text in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>()) PrintIfChanged(text, text.text, shown);
        foreach (TextMesh text in UnityEngine.Object.FindObjectsOfType<TextMesh>()) PrintIfChanged(text, text.text, shown);
        s_shown = shown;
        foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
        {
            if (source.isPlaying && s_playing.Add(source)) Console.WriteLine($"(sound {source.name}) volume {source.volume:0.00}");
            else if (!source.isPlaying) s_playing.Remove(source);
        }
    }

    static void PrintIfChanged(UnityEngine.Object shownBy, string text, Dictionary<UnityEngine.Object, string> shown)
    {
        shown[shownBy] = text;
        if (s_shown.TryGetValue(shownBy, out string before) && before == text) return;
        if (!string.IsNullOrEmpty(text)) Console.WriteLine($"[{shownBy.name}] {text}");
    }
}
