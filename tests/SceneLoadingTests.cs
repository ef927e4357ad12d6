/*
 * Runs asynchronous scene loads through SceneManager.LoadSceneAsync and SaveGameLoader, and
 * records each operation's AboutToStart, Started and Finished events in one list so their order
 * can be asserted. Each test starts in the World scene that WorldTest loads. SavingTests.NewRun
 * resets the saving state both when a test is built and in Dispose, so saves made by one test are
 * not seen by the next. Loads advance one frame at a time in a bounded loop, and the test checks
 * the loading screen, the player's interaction and HUD, the debug console and restored save data
 * at set points along the way.
 */
using System.Collections.Generic;
using Beldavik.Console;
using Beldavik.Saving;
using Beldavik.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Loading scenes behind the loading screen: the operation's events, failures, save games and fast travel.
/// </summary>
public class SceneLoadingTests : WorldTest
{
    /// <summary>
    /// Filled only by the handlers that Watch attaches. xUnit builds a new instance for each fact,
    /// so the list starts empty in every test.
    /// </summary>
    readonly List<string> m_events = new List<string>();

    /// <summary>
    /// NewRun runs at both ends: here so this test starts without earlier saves, and in Dispose so
    /// the next test does too.
    /// </summary>
    public SceneLoadingTests() => SavingTests.NewRun();

    public override void Dispose()
    {
        SavingTests.NewRun();
        base.Dispose();
    }

    /// <summary>
    /// Subscribes before any frame runs, so no event can be missed. Finished records the
    /// operation's Success, which gives entries such as "finished True". Returns the same operation
    /// so a call can be wrapped inline.
    /// </summary>
    ILoadingOperation Watch(ILoadingOperation op)
    {
        op.AboutToStart += o => m_events.Add("about to start");
        op.Started += o => m_events.Add("started");
        op.Finished += o => m_events.Add("finished " + o.Success);
        return op;
    }

    static void RunWhile(ILoadingOperation op)
    {
        // Steps one frame at a time while the operation runs, capped at 600 frames, so a load that
        // never ends fails the later assertions instead of hanging the run.
        for (int i = 0; i < 600 && op.IsRunning; i++) Frames(1);
    }

    [Fact]
    public void LoadSceneAsyncShowsTheLoadingScreenThenTheSceneWithThePlayerHiddenForAWhile()
    {
        ILoadingOperation op = Watch(SceneManager.LoadSceneAsync(Scenes.SecondMap));
        // The console is refused as soon as the load is requested, before any frame has run.
        DebugConsole.Open();
        Assert.False(DebugConsole.IsOpen);
        Frames(1);
        // The loading screen is instantiated by the first frame, and its Bar image starts empty.
        Image bar = GameObject.Find("Loading Screen(Clone)").transform.Find("Bar").GetComponent<Image>();
        Assert.Equal(0f, bar.fillAmount);
        Frames(1);
        // Two frames in, only AboutToStart has fired.
        Assert.Equal(new[] { "about to start" }, m_events);
        DebugConsole.Open();
        Assert.False(DebugConsole.IsOpen);

        // Waits up to 20 frames for SecondMap to become active, then 5 more before the player is
        // checked.
        for (int i = 0; i < 20 && SceneManager.ActiveSceneName != Scenes.SecondMap; i++) Frames(1);
        Frames(5);
        PlayerController player = PlayerController.GetInstance();
        Assert.True(player.IsFullyInitialized);
        // The player is fully initialized, yet it cannot interact and its HUD stays hidden while
        // the operation is still unfinished.
        Assert.False(player.CanInteract);
        Assert.False(player.UI.activeSelf);
        Assert.Equal(new[] { "about to start", "started" }, m_events);

        // After 2.5 seconds Finished fires with true, and only then are interaction, the HUD and
        // the console available again.
        Seconds(2.5f);
        Assert.Equal(new[] { "about to start", "started", "finished True" }, m_events);
        Assert.True(player.CanInteract);
        Assert.True(player.UI.activeSelf);
        Assert.Null(GameObject.Find("Loading Screen(Clone)"));
        DebugConsole.Open();
        Assert.True(DebugConsole.IsOpen);
        DebugConsole.Close();
    }

    [Fact]
    public void AnUnknownSceneFinishesUnsuccessfullyAndAnEmptyNameIsRefused()
    {
        // A name that matches no scene still raises all three events, but it finishes with Success
        // false, and the World scene and its player remain.
        ILoadingOperation op = Watch(SceneManager.LoadSceneAsync("Nowhere"));
        RunWhile(op);
        Assert.Equal(new[] { "about to start", "started", "finished False" }, m_events);
        Frames(2);
        Assert.Equal(Scenes.First, SceneManager.ActiveSceneName);
        Assert.NotNull(PlayerController.GetInstance());

        // An empty name returns null instead of an operation and logs an error.
        Assert.Null(SceneManager.LoadSceneAsync(""));
        Assert.True(Logged("Scene name is not valid: ", LogType.Error));
    }

    [Fact]
    public void ASaveGameLoadsInItsSceneAndInAStreamedOneOnceThePlayerIsSpawned()
    {
        Player.Inventory.AddGold(250);
        SaveSystem.Save("world");
        ILoadingOperation op = SceneManager.LoadSceneAsync(Scenes.StreamedMap);
        RunWhile(op);
        Frames(10);
        // Moves the player to (160, 0, 30) in the streamed map and waits 20 frames before saving,
        // so this save is flagged as a streaming scene.
        PlayerController.GetInstance().transform.position = new Vector3(160, 0, 30);
        Frames(20);
        SaveGame streamed = SaveSystem.Save("highlands");
        Assert.True(streamed.StreamingScene);

        // Loading the "world" save returns to the first scene with the 250 gold that was saved.
        op = Watch(SaveGameLoader.Create(SaveSystem.GetSaveGame("world")).Load());
        RunWhile(op);
        Assert.True(op.Success);
        Assert.Equal(Scenes.First, SceneManager.ActiveSceneName);
        Assert.Equal(250, PlayerController.GetInstance().Inventory.Gold);

        op = SaveGameLoader.Create(SaveSystem.GetSaveGame("highlands")).Load();
        // Stays null until the spawner exists, is set to false once the handler is attached, and
        // takes op.IsRunning when Spawned fires. True therefore means the load was still running
        // when the player spawned.
        bool? runningWhenSpawned = null;
        for (int i = 0; i < 600 && op.IsRunning; i++)
        {
            Frames(1);
            StreamingPlayerSpawner spawner = Object.FindObjectOfType<StreamingPlayerSpawner>();
            if (spawner != null && runningWhenSpawned == null)
            {
                runningWhenSpawned = false;
                spawner.Spawned += () => runningWhenSpawned = op.IsRunning;
            }
        }
        Assert.True(runningWhenSpawned);
        Assert.True(op.Success);
        Vector3 position = PlayerController.GetInstance().transform.position;
        // Only x and z are compared; the height is left out.
        Assert.Equal((160f, 30f), (position.x, position.z));
    }

    [Fact]
    public void FastTravelArrivesAtTheSpawnPointWithThePlayersState()
    {
        Player.Inventory.AddGold(300);
        // The spawner in the streamed map reads this key to choose Harbor.
        SaveSystem.TempState.Set("DesiredSpawnLocation", "Harbor");
        ILoadingOperation op = SceneManager.LoadSceneAsync(Scenes.StreamedMap);
        // Calling PreserveData as the load starts carries the player's 300 gold into the new
        // scene.
        op.AboutToStart += o => SaveSystem.PreserveData();
        RunWhile(op);
        Frames(10);
        PlayerController player = PlayerController.GetInstance();
        // Harbor lies at x 150, z 50.
        Assert.Equal((150f, 50f), (player.transform.position.x, player.transform.position.z));
        Assert.Equal(300, player.Inventory.Gold);
    }
}
