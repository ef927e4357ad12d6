// The maps and what is kept between them: the World's saving and fast-travel parts, a second map,
// the loading screen's scene, and a streamed world (two split scenes) whose player is spawned.
using System.Collections.Generic;
using Beldavik.Saving;
using Beldavik.SceneManagement;
using Beldavik.UI;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    public const string SecondMap = "Crypt";
    public const string LoadingScene = "Loading";
    public const string StreamedMap = "Highlands";

    static void RegisterMaps()
    {
        Host.RegisterScene(SecondMap, BuildCrypt);
        Host.RegisterScene(LoadingScene, () => new GameObject("Loading Backdrop", typeof(Camera)));
        Host.RegisterScene(StreamedMap, BuildHighlands);
        Host.RegisterScene(StreamedMap + "_0_0", () => BuildSplit(StreamedMap + "_0_0", 0));
        Host.RegisterScene(StreamedMap + "_1_0", () => BuildSplit(StreamedMap + "_1_0", 1));
    }

    /// <summary>The World's parts: the player's saving, the scene loader, kept objects and fast travel.</summary>
    static void BuildWorldMaps(GameObject player, GameObject camera)
    {
        AddSaving(player);
        camera.AddComponent<SimpleRpgCamera>().target = player.transform;
        BuildSceneManager();
        BuildSceneData("World");
        BuildFastTravelDatabase();

        var ruins = Inactive("Ruins");
        ruins.transform.position = new Vector3(-20, 0, 0);
        var area = ruins.AddComponent<BoxCollider>();
        area.isTrigger = true;
        area.size = new Vector3(6, 4, 6);
        ruins.AddComponent<DisableFastTravelInArea>();
        ruins.SetActive(true);
    }

    /// <summary>Built where the scene loader's object is (it needs the debug console of issue 8).</summary>
    static partial void BuildSceneManager();

    /// <summary>The player's state goes into saves: its collector and its fetch quests.</summary>
    static void AddSaving(GameObject player)
    {
        player.AddComponent<FetchQuestTrackingSystem>();
        player.AddComponent<PlayerDataCollector>();
    }

    /// <summary>The scene's collector, its runtime object manager, and a drawbridge whose collider and place are kept.</summary>
    static void BuildSceneData(string id)
    {
        var data = Inactive(id + " Data");
        var collector = data.AddComponent<SceneDataCollector>();
        collector.ID = id;
        var manager = data.AddComponent<RuntimeObjectManager>();
        Set(manager, "m_sceneType", SceneType.Standalone);
        Set(manager, "m_collector", collector);

        var bridge = Child(data, "Drawbridge");
        bridge.transform.position = new Vector3(0, 0, 20);
        bridge.AddComponent<BoxCollider>().size = new Vector3(4, 0.5f, 10);
        Set(bridge.AddComponent<PersistentCollider>(), "m_savePass", SavePass.Active | SavePass.Preserve);
        Set(bridge.AddComponent<PersistentPosition>(), "m_savePass", SavePass.Active);
        var serializer = bridge.AddComponent<GameObjectSerializer>();
        Set(serializer, "m_id", "Drawbridge");
        Set(data.GetComponent<RuntimeDataCollector>(), "m_serializers", new List<GameObjectSerializer> { serializer });
        data.SetActive(true);
    }

    static void BuildFastTravelDatabase()
    {
        var go = Inactive("FastTravelDatabase");
        Set(go.AddComponent<FastTravelDatabase>(), "m_database", Resources.Load<FastTravelDatabaseAsset>("Data/fast_travel_database"));
        go.SetActive(true);
    }

    static GameObject BuildCameraAndGround(float size)
    {
        var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        camera.AddComponent<SimpleRpgCamera>();
        var ground = new GameObject("Ground");
        ground.AddComponent<BoxCollider>().size = new Vector3(size, 1, size);
        ground.transform.position = new Vector3(0, -0.5f, 0);
        return camera;
    }

    /// <summary>The second map: a crypt where fast travel is not allowed.</summary>
    static void BuildCrypt()
    {
        GameObject camera = BuildCameraAndGround(40);
        BuildDatabases();
        BuildConsole();
        BuildAvatarContext();
        GameObject player = BuildPlayer(Vector3.zero, camera, BuildHUD());
        AddSaving(player);
        camera.GetComponent<SimpleRpgCamera>().target = player.transform;
        BuildSceneData(SecondMap);
        var rules = Inactive("Crypt Rules");
        rules.AddComponent<DisableFastTravelInScene>();
        rules.SetActive(true);
    }

    /// <summary>
    /// The streamed world: split scenes of 100 by 100 on the X/Z grid, streamed around the player that
    /// the spawner places at a spawn point; a loading screen until the player's split is in.
    /// </summary>
    static void BuildHighlands()
    {
        GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(SimpleRpgCamera)) { tag = "MainCamera" };
        BuildDatabases();
        BuildConsole();
        BuildAvatarContext();
        GameObject playerPrefab = BuildPlayer(Vector3.zero, camera, BuildHUD(), true);
        AddSaving(playerPrefab);

        var world = Inactive("Streamer");
        var streamer = world.AddComponent<Streamer>();
        streamer.loadingRange = 0;
        streamer.sceneSplits = new List<SceneSplit>
        {
            new SceneSplit { sceneName = StreamedMap + "_0_0", posX = 0, posZ = 0 },
            new SceneSplit { sceneName = StreamedMap + "_1_0", posX = 1, posZ = 0 },
        };
        var colliderStreamer = world.AddComponent<ColliderStreamerManager>();
        var manager = world.AddComponent<RuntimeObjectManager>();
        Set(manager, "m_sceneType", SceneType.Streamed);
        Set(manager, "m_majorStreamer", streamer);

        var spawnPoints = Inactive("Spawn Points");
        var gate = Child(spawnPoints, "Gate");
        gate.transform.position = new Vector3(50, 0, 50);
        var harbor = Child(spawnPoints, "Harbor");
        harbor.transform.position = new Vector3(150, 0, 50);
        harbor.transform.rotation = Quaternion.Euler(0, 90, 0);
        // The waystone is a spawn point too: fast travel to its point arrives at it.
        var waystone = Child(spawnPoints, "Waystone");
        waystone.transform.position = new Vector3(70, 0, 30);
        var trigger = waystone.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.center = new Vector3(0, 1, 0);
        trigger.size = new Vector3(2, 2, 2);
        Set(waystone.AddComponent<FastTravelTrigger>(), "m_fastTravelPointID", 2);
        Set(spawnPoints.AddComponent<SpawnCollection>(), "m_spawnLocations", new List<Transform> { gate.transform, harbor.transform, waystone.transform });

        var screen = Inactive("Streaming Loading Screen");
        screen.AddComponent<Canvas>();
        var loadingScreen = screen.AddComponent<StreamingLoadingScreen>();
        Set(loadingScreen, "m_streamers", new[] { streamer });
        Set(loadingScreen, "m_fill", Child(screen, "Bar").AddComponent<Image>());
        Child(screen, "Message").AddComponent<Text>().text = "Loading the Highlands...";

        var spawner = Inactive("Player Spawner");
        spawner.transform.position = gate.transform.position;
        spawner.AddComponent<CharacterMarker>();
        var playerSpawner = spawner.AddComponent<StreamingPlayerSpawner>();
        Set(playerSpawner, "m_playerPrefab", playerPrefab);
        Set(playerSpawner, "m_loadingScreen", loadingScreen);
        Set(playerSpawner, "m_spawnCollection", spawnPoints.GetComponent<SpawnCollection>());
        Set(playerSpawner, "m_spawnLocation", "Gate");
        Set(playerSpawner, "m_colliderStreamerManager", colliderStreamer);
        Set(playerSpawner, "m_majorStreamer", streamer);
        Set(playerSpawner, "m_minorStreamers", new Streamer[0]);

        world.SetActive(true);
        spawnPoints.SetActive(true);
        BuildFastTravelDatabase();
        spawner.SetActive(true);
    }

    /// <summary>One split scene of the streamed world: its collector on its root (where RuntimeObjectManager looks), its ground and a beacon whose collider is kept.</summary>
    static void BuildSplit(string name, int x)
    {
        var root = Inactive(name);
        root.AddComponent<SceneSplitManager>().sceneName = name;
        var ground = Child(root, "Ground");
        ground.transform.position = new Vector3(x * 100 + 50, -0.5f, 50);
        ground.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);

        root.AddComponent<StreamingEventHandler>();
        root.AddComponent<StreamingDataCollector>().ID = name;

        var beacon = Child(root, "Beacon");
        beacon.transform.position = new Vector3(x * 100 + 60, 0, 60);
        beacon.AddComponent<BoxCollider>();
        Set(beacon.AddComponent<PersistentCollider>(), "m_savePass", SavePass.Active | SavePass.Preserve);
        var serializer = beacon.AddComponent<GameObjectSerializer>();
        Set(serializer, "m_id", "Beacon");
        Set(root.GetComponent<RuntimeDataCollector>(), "m_serializers", new List<GameObjectSerializer> { serializer });
        root.SetActive(true);
    }
}
