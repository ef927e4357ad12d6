/*
 * Exercises the example's maps through console commands, direct scene loads and player moves. It
 * covers waystone unlocking and fast travel between World, Highlands and Crypt, fast travel
 * refused by an area or a scene, the StreamingPlayerSpawner in the streamed map, split scenes
 * keeping their state across an unload and reload, and where objects instantiated at runtime are
 * parented. Like the loading tests, it resets saving with SavingTests.NewRun when a test is built
 * and in Dispose. Scene loads here use Unity's own SceneManager and then run a fixed number of
 * frames before anything is asserted.
 */
using System.Linq;
using Beldavik.Saving;
using Beldavik.SceneManagement;
using UnityEngine;
using Xunit;

/// <summary>
/// The example's maps: fast travel, the streamed world's spawn and split scenes, and objects
/// spawned during play.
/// </summary>
public class ScenesTests : WorldTest
{
    public ScenesTests() => SavingTests.NewRun();

    public override void Dispose()
    {
        SavingTests.NewRun();
        base.Dispose();
    }

    /// <summary>
    /// Internal so other test classes can reuse it. The default of 40 frames is the wait used
    /// before checking a freshly loaded map, including the splits streamed around the player.
    /// </summary>
    internal static void LoadScene(string name, int frames = 40)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(name);
        Frames(frames);
    }

    [Fact]
    public void TheWaystoneOnceWalkedIntoStaysUnlockedAndFastTravelToItArrivesAtIt()
    {
        // Program.Line runs a console command. After travelling to Highlands with no spawn name,
        // waystone 2 of group 1 is still locked.
        Program.Line("player.fastTravel(\"Highlands\")");
        Seconds(3f);
        Assert.False(FastTravelDatabase.GetFastTravelPointsByGroup(1).Single(p => p.ID == 2).IsUnlocked);
        // Moving the player onto the waystone's position unlocks it at once, without any extra
        // frame.
        Program.Line(":move 70 0 30");
        Assert.True(FastTravelDatabase.GetFastTravelPointsByGroup(1).Single(p => p.ID == 2).IsUnlocked);

        // Travels away and back to show that the unlock survives both scene loads, and that naming
        // "Waystone" as the spawn point places the player at x 70, z 30.
        Program.Line("player.fastTravel(\"World\")");
        Seconds(3f);
        Program.Line("player.fastTravel(\"Highlands\", \"Waystone\")");
        Seconds(3f);
        Assert.True(FastTravelDatabase.GetFastTravelPointsByGroup(1).Single(p => p.ID == 2).IsUnlocked);
        Vector3 position = PlayerController.GetInstance().transform.position;
        Assert.Equal((70f, 30f), (position.x, position.z));
    }

    [Fact]
    public void AnAreaAndASceneRefuseFastTravelWhileThePlayerIsInThem()
    {
        const string refused = "You can't fast travel from here!";
        // At x -20 the player is in an area that refuses fast travel: an error is logged, and the
        // player is neither replaced nor moved.
        Player.transform.position = new Vector3(-20, 0, 0);
        Frames(2);
        Scenes.TypeIntoConsole("player.fastTravel(\"Highlands\", \"Harbor\")");
        Seconds(3f);
        Assert.True(Logged(refused, LogType.Error));
        Assert.Same(Player, PlayerController.GetInstance());
        Assert.Equal(-20f, Player.transform.position.x);

        Player.transform.position = Vector3.zero;
        Frames(2);
        // From the origin, travel to Crypt is allowed and is given 8 seconds. Crypt is SecondMap,
        // and travel out of it is refused by the scene itself, which makes the second refusal
        // logged.
        Scenes.TypeIntoConsole("player.fastTravel(\"Crypt\")");
        Seconds(8f);
        Assert.Equal(Scenes.SecondMap, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Scenes.TypeIntoConsole("player.fastTravel(\"World\")");
        Seconds(3f);
        Assert.Equal(2, Log.FindAll(l => l.message == refused).Count);
        Assert.Equal(Scenes.SecondMap, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // Two frames after World is loaded again, fast travel is allowed, so the Crypt's refusal
        // does not carry over.
        LoadScene(Scenes.First, 2);
        Assert.True(PlayerController.AllowFastTravel);
    }

    [Fact]
    public void TheSpawnerPlacesThePlayerAtTheDesiredSpawnFrozenUntilTheWorldAroundIsLoaded()
    {
        // The spawner consumes this key within the first frame after the load and places the
        // player at Harbor, (150, 0, 50), to within 0.01.
        SaveSystem.TempState.Set("DesiredSpawnLocation", "Harbor");
        var spawned = 0;
        UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.StreamedMap);
        Frames(1);
        // Subscribed after the first frame, when Spawned has not fired yet, which the count of 0
        // below confirms.
        Object.FindObjectOfType<StreamingPlayerSpawner>().Spawned += () => spawned++;
        Assert.False(SaveSystem.TempState.Has("DesiredSpawnLocation"));
        PlayerController player = PlayerController.GetInstance();
        Assert.InRange(Vector3.Distance(new Vector3(150, 0, 50), player.transform.position), 0f, 0.01f);

        Frames(3);
        // The height is sampled a frame apart: while the surrounding splits load, the player does
        // not move vertically, cannot interact, and the streaming loading screen is shown.
        float height = player.transform.position.y;
        Frames(1);
        Assert.Equal(0, spawned);
        Assert.False(player.CanInteract);
        Assert.True(GameObject.Find("Streaming Loading Screen").activeSelf);
        Assert.Equal(height, player.transform.position.y);

        Frames(10);
        // Ten frames later Spawned has fired exactly once, split _1_0 (the one holding Harbor) is
        // loaded, the player is released and the streaming screen is removed.
        Assert.Equal(1, spawned);
        Assert.NotNull(GameObject.Find(Scenes.StreamedMap + "_1_0"));
        Assert.True(player.CanInteract);
        Assert.Null(GameObject.Find("Streaming Loading Screen"));

        LoadScene(Scenes.StreamedMap);
        // With no desired location, the spawner logs the fact and places the player at (50, 0,
        // 50).
        Assert.True(Logged("StreamingPlayerSpawner did not receive a desired spawn location."));
        Assert.InRange(Vector3.Distance(new Vector3(50, 0, 50), PlayerController.GetInstance().transform.position), 0f, 0.01f);
    }

    [Fact]
    public void ASplitSceneKeepsItsStateWhenItIsUnloadedAndLoadedAgain()
    {
        LoadScene(Scenes.StreamedMap);
        PlayerController player = PlayerController.GetInstance();
        GameObject beacon = GameObject.Find(Scenes.StreamedMap + "_0_0").transform.Find("Beacon").gameObject;
        // Turning the Beacon's collider into a trigger is the state that must outlive the unload.
        beacon.GetComponent<BoxCollider>().isTrigger = true;

        player.transform.position = new Vector3(150, 0, 50);
        // Twenty frames at (150, 0, 50) unload split _0_0. Back at (50, 0, 50), the split loads
        // again as a new Beacon object, which still has isTrigger set.
        Frames(20);
        Assert.Null(GameObject.Find(Scenes.StreamedMap + "_0_0"));
        player.transform.position = new Vector3(50, 0, 50);
        Frames(20);
        beacon = GameObject.Find(Scenes.StreamedMap + "_0_0").transform.Find("Beacon").gameObject;
        Assert.True(beacon.GetComponent<BoxCollider>().isTrigger);
    }

    [Fact]
    public void RuntimeObjectsGoIntoTheCollectorOfTheirSceneOrSplit()
    {
        // Builds a campfire prefab by hand: a RuntimeDataCollector with a resource path and one
        // GameObjectSerializer that saves the transform. The prefab is registered under that path
        // so a load can instantiate it again.
        var prefab = new GameObject("Campfire").AsPrefab();
        Scenes.Set(prefab.AddComponent<RuntimeDataCollector>(), "m_resourceID", "Prefabs/Campfire");
        var serializer = prefab.AddComponent<GameObjectSerializer>();
        Scenes.Set(serializer, "m_id", "Campfire");
        Scenes.Set(serializer, "m_customSerializedComponents", new System.Collections.Generic.List<Component> { prefab.transform });
        Scenes.Set(prefab.GetComponent<RuntimeDataCollector>(), "m_serializers", new System.Collections.Generic.List<GameObjectSerializer> { serializer });
        Resources.Register("Prefabs/Campfire", prefab);

        GameObject fire = SaveSystem.RuntimeObjectManager.InstantiateRuntimeObject(prefab, new Vector3(4, 0, 7), Quaternion.identity);
        // In World, a runtime object is parented under "World Data". PreserveData followed by a
        // reload brings it back as "Campfire(Clone)" at (4, 0, 7).
        Assert.Same(GameObject.Find("World Data").transform, fire.transform.parent);
        SaveSystem.PreserveData();
        LoadScene(Scenes.First);
        Transform restored = GameObject.Find("World Data").transform.Find("Campfire(Clone)");
        Assert.Equal(new Vector3(4, 0, 7), restored.position);

        LoadScene(Scenes.StreamedMap);
        PlayerController.GetInstance().transform.position = new Vector3(150, 0, 50);
        Frames(20);
        // In the streamed map, an object created at (160, 0, 40) is parented to the root of split
        // _1_0, the split loaded around the player at (150, 0, 50).
        fire = SaveSystem.RuntimeObjectManager.InstantiateRuntimeObject(prefab, new Vector3(160, 0, 40), Quaternion.identity);
        Assert.Same(GameObject.Find(Scenes.StreamedMap + "_1_0").transform, fire.transform.parent);
    }
}
