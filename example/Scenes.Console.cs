// The World scene's debug console: its key and buttons, the pause handler and the window with the
// input field that runs typed lines.
using Beldavik.Console;
using Beldavik.Console.UI;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void BuildConsole()
    {
        var console = Inactive("DebugConsole");
        var window = Child(console, "ConsoleWindow");
        var input = Child(console, "ConsoleInput").AddComponent<Beldavik.Console.UI.InputField>();
        input.textComponent = Child(input.gameObject, "Text").AddComponent<Text>();

        var handler = console.AddComponent<InputHandler>();
        Set(handler, "m_allowInReleaseBuild", true);
        Set(handler, "m_key", KeyCode.BackQuote);
        Set(handler, "m_openConsoleButton", Child(console, "OpenConsoleButton").AddComponent<Button>());
        Set(handler, "m_closeConsoleButton", Child(window, "CloseConsoleButton").AddComponent<Button>());
        console.AddComponent<PauseHandler>();

        var consoleWindow = console.AddComponent<ConsoleWindow>();
        Set(consoleWindow, "m_window", window);
        Set(consoleWindow, "m_inputField", input);
        Set(consoleWindow, "m_messages", Child(window, "ConsoleMessages").AddComponent<Text>());
        console.SetActive(true);
    }

    /// <summary>Types a line into the console's input field and submits it, as the Return key would.</summary>
    public static void TypeIntoConsole(string line)
    {
        var input = Object.FindObjectOfType<Beldavik.Console.UI.InputField>();
        input.ActivateInputField();
        input.text = line;
        input.OnSubmit(null);
    }
}
