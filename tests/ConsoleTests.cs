using Beldavik.Console;
using Beldavik.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// The debug console in the World scene: lines typed into its input field, as the start types
/// them, and its key, buttons and pause.
/// </summary>
public class ConsoleTests : WorldTest
{
    static void Type(string line)
    {
        Scenes.TypeIntoConsole(line);
        Frames(2);
    }

    [Fact]
    public void TheKeyTogglesTheConsoleWhichPausesTimeAndControl()
    {
        Input.SetPressed("BackQuote", true);
        Frames(1);
        Input.SetPressed("BackQuote", false);
        Assert.True(DebugConsole.IsOpen);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Player.CanInteract);
        Assert.False(UIInterface.Instance.VisibleSelf);
        Assert.NotNull(GameObject.Find("ConsoleWindow"));

        GameObject.Find("CloseConsoleButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Frames(1);
        Assert.False(DebugConsole.IsOpen);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Player.CanInteract);
        Assert.True(UIInterface.Instance.VisibleSelf);
    }

    [Fact]
    public void AWrongLineLogsTheLuaError()
    {
        Type("foo(");
        Assert.True(Logged("unexpected symbol", LogType.Error));
    }
}
