/*
 * Drives the save system end to end in the World scene. It writes a changed player through both
 * codecs and compares the bytes, saves a slot and reads it back in a rebuilt host, carries temp,
 * global and preserved state across scene loads, checks persistent objects per save pass, and
 * checks unique-id assignment. NewRun clears the system's static state by reflection before and
 * after each test, and ChangePlayer makes one known set of player changes that the later
 * assertions expect.
 */
using System;
using System.IO;
using System.Linq;
using Beldavik.Saving;
using Beldavik.SceneManagement;
using UnityEngine;

using Xunit;

/// <summary>
/// Saving and loading a game in the World scene: the codecs, save files, the state kept between
/// scenes, per-object storage and unique ids.
/// </summary>
public class SavingTests : WorldTest
{
    /// <summary>
    /// Each test saves into a folder of its own and starts from no kept game state, as a new run.
    /// </summary>
    internal static void NewRun()
    {
        // s_state gets an empty SaveState and s_globalState is set to null. The spawn location in
        // TempState is removed too, because one test sets it.
        typeof(SaveSystem).GetField("s_state", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, new SaveState());
        typeof(SaveSystem).GetField("s_globalState", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        SaveSystem.TempState.Delete("DesiredSpawnLocation");
    }

    public SavingTests() => NewRun();

    public override void Dispose()
    {
        // The state is cleared before the base Dispose, so the base's exception assertion still
        // runs last.
        NewRun();
        base.Dispose();
    }

    /// <summary>
    /// The loaded scene gets 40 frames by default before the assertions run.
    /// </summary>
    static void LoadScene(string name, int frames = 40)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(name);
        Frames(frames);
    }

    /// <summary>Gold, XP, items, gear, attributes, a buff, a skill, a class and a fast-travel point of the running game.</summary>
    void ChangePlayer(int gold)
    {
        // Adding the difference makes the gold end at exactly the given amount; for example, 500 −
        // 0 = 500 on a fresh player.
        Player.Inventory.AddGold(gold - Player.Inventory.Gold);
        // The formula's XP for level 3 plus 5 more. The later checks expect level 3.
        Player.Character.GainXP(RPGUtils.FORMULA_LevelUpExperience(3) + 5);
        Player.Inventory.AddUsableItem(0, 7);
        Player.Inventory.AddEquipableItem(1, 1);
        Player.Inventory.EquipItem(PlayerClassType.Warrior, PlayerEquipSlotType.Weapon, 0, 0);
        Player.CurrentClass.Attributes.Strength = 17;
        Player.CurrentClass.AddBuff(new PowerBuff(ItemDatabase.GetUsable(2), 60f) { AttackPower = 10 });
        SkillDatabase.GetSkill(PlayerClassType.Warrior, 0).UnlockNextRank(Player.Character);
        Player.SkillManager.EquipSkill(PlayerClassType.Warrior, 0, 2);
        Player.ClassManager.UnlockPlayerClass(PlayerClassType.Mage);
        // Cycling after unlocking the Mage makes the Mage current, so the save records a class
        // other than the starting Warrior.
        Player.ClassManager.CycleClass();
        FastTravelDatabase.UnlockFastTravelPoint(4);
    }

    /// <summary>
    /// Writes one save and returns its bytes, so codec outputs can be compared byte for byte.
    /// </summary>
    static byte[] Bytes(DataSerializer serializer, SaveGame saveGame, SaveState saveState)
    {
        var stream = new MemoryStream();
        serializer.Write(stream, saveGame, saveState);
        return stream.ToArray();
    }

    [Fact]
    public void BothCodecsReadBackTheSaveTheyWroteAndRefuseOtherFormats()
    {
        ChangePlayer(1234);
        Player.transform.position = new Vector3(3, 0, 4);
        var saveState = new SaveState();
        Player.GetComponent<PlayerDataCollector>().Collect(saveState, SavePass.Active);
        FastTravelDatabase.Save(saveState);
        var saveGame = new SaveGame { Name = "codec", SceneName = "World" };
        var protobuf = new ProtobufDataSerializer();
        // The protobuf bytes of the original state are the reference. Each codec's read-back,
        // rewritten through protobuf, must equal them exactly.
        byte[] expected = Bytes(protobuf, saveGame, saveState);

        foreach (DataSerializer serializer in new DataSerializer[] { protobuf, new StandardDataSerializer() })
        {
            var stream = new MemoryStream(Bytes(serializer, saveGame, saveState));
            Assert.Equal("World", serializer.ReadHeader(stream).SceneName);
            // The stream is rewound after the header is read, so ReadState starts from the
            // beginning.
            stream.Position = 0;
            SaveState read = serializer.ReadState(stream);
            Assert.Equal(expected, Bytes(protobuf, saveGame, read));

            PlayerStorage player = read.playerStorage;
            Assert.Equal((1234, 3, 17), (player.inventorySaveData.gold, player.level, player.warriorSaveData.strength));
            Assert.Equal(7, player.inventorySaveData.usableItems.Where(s => s.id == 0).Sum(s => s.stackSize));
            Assert.Equal(1, player.warriorSaveData.weapon);
            Assert.IsType<PowerBuff>(Assert.Single(player.warriorSaveData.buffs));
            Assert.Equal(0, player.warriorSaveData.skills[2]);
            Assert.Equal(1, player.skillSaveData.skills.Single(s => s.playerClass == PlayerClassType.Warrior && s.id == 0).rank);
            Assert.True(player.playerClassManagerSaveData.isMageClassUnlocked);
            Assert.Contains(4, read.fastTravelSaveData.unlockedFastTravelPoints);
            Assert.Equal(new Vector3(3, 0, 4), player.position);
        }

        byte[] otherVersion = Bytes(protobuf, saveGame, saveState);
        // One altered byte in an otherwise valid protobuf save makes ReadHeader return null, and
        // the standard codec also returns null for protobuf bytes.
        otherVersion[15]++;
        Assert.Null(protobuf.ReadHeader(new MemoryStream(otherVersion)));
        Assert.Null(new StandardDataSerializer().ReadHeader(new MemoryStream(expected)));

        // A value of a type outside the game, the engine and plain System is not read back.
        var storage = new DataStorage();
        storage.Set("note", new System.Text.StringBuilder("hi"));
        var file = new MemoryStream();
        new StandardDataSerializer().Write(file, storage);
        file.Position = 0;
        // Writing succeeds; the refusal comes only when reading, as a SerializationException.
        Assert.Throws<System.Runtime.Serialization.SerializationException>(() => new StandardDataSerializer().ReadStorage(file));
    }

    [Fact]
    public void ASavedGameIsReadBackByANewRunWithThePlayersValuesAndPlace()
    {
        ChangePlayer(500);
        Player.transform.position = new Vector3(6, 0, -2);
        // The save must hold 500 gold, level 3 and the Mage as current class. The changes made
        // after saving must not reach the file.
        Frames(2);
        SaveSystem.GlobalState.Set("MusicVolume", 0.25f);
        SaveGame saved = SaveSystem.Save("slot1");
        Assert.Equal(("slot1", "World", false), (saved.Name, saved.SceneName, saved.StreamingScene));
        Player.Inventory.AddGold(99);
        Player.Inventory.AddUsableItem(0, 3);

        // A new run: nothing kept in memory, the World built afresh.
        NewRun();
        // Resetting the host and registering the scenes again rebuilds the engine, so the first
        // scene comes up with 0 gold until the save is loaded.
        Host.Reset();
        Scenes.Register();
        LoadScene(Scenes.First);
        Assert.Equal(0, PlayerController.GetInstance().Inventory.Gold);

        SaveGame saveGame = Assert.Single(SaveSystem.GetSaveGames());
        // Load must succeed before the saved scene is loaded. The player's collector then reports
        // that it is fully loaded.
        Assert.True(SaveSystem.Load(saveGame));
        LoadScene(saveGame.SceneName);
        PlayerController player = PlayerController.GetInstance();
        Assert.True(player.GetComponent<PlayerDataCollector>().IsFullyLoaded);
        Assert.Equal(500, player.Inventory.Gold);
        Assert.Equal(7, player.Inventory.GetSlotStackSize(ItemType.Usable, 0, 0));
        Assert.Equal(3, player.Character.Level);
        // The class played when saved, with level 3's max health and energy though it wears nothing.
        Assert.Equal(PlayerClassType.Mage, player.CurrentClass.Type);
        Assert.Equal((160, 150), (player.CurrentClass.Stats.MaxHealth, player.CurrentClass.Stats.MaxEnergy));
        PlayerClass warrior = player.ClassManager.Warrior;
        Assert.Equal(1, warrior.weapon.id);
        Assert.Equal(17, warrior.Attributes.Strength);
        Assert.True(player.ClassManager.IsMageUnlocked);
        Assert.Equal((6f, -2f), (player.transform.position.x, player.transform.position.z));
        Assert.Equal(0.25f, SaveSystem.GlobalState.Get("MusicVolume", 1f));

        // Overwriting the slot's .sav file with text makes that slot unreadable: GetSaveGame
        // returns null and logs an error.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "slot1.sav"), "not a save");
        Assert.Null(SaveSystem.GetSaveGame("slot1"));
        Assert.True(Logged("not in a known format", LogType.Error));
    }

    [Fact]
    public void TempAndGlobalStateSurviveASceneLoadAndPreservedDataCarriesThePlayerOver()
    {
        SaveSystem.TempState.Set("DesiredSpawnLocation", "Harbor");
        SaveSystem.GlobalState.Set("SFXVolume", 0.5f);
        ChangePlayer(777);
        Player.transform.position = new Vector3(8, 0, 8);
        // PreserveData before the load is what carries the player's state over. The next scene has
        // a new PlayerController with the same gold and level, placed at the origin rather than at
        // (8, 0, 8).
        SaveSystem.PreserveData();
        LoadScene(Scenes.SecondMap);

        PlayerController player = PlayerController.GetInstance();
        Assert.NotSame(Player, player);
        Assert.Equal("Harbor", SaveSystem.TempState.Get("DesiredSpawnLocation", (string)null));
        Assert.Equal(0.5f, SaveSystem.GlobalState.Get("SFXVolume", 1f));
        Assert.Equal(777, player.Inventory.Gold);
        Assert.Equal(3, player.Character.Level);
        Assert.Equal(Vector3.zero, player.transform.position);

        // The player's state is handed on once: a later scene load without preserving starts afresh.
        LoadScene(Scenes.First);
        Assert.Equal(0, PlayerController.GetInstance().Inventory.Gold);
    }

    [Fact]
    public void PersistentObjectsKeepTheirStateInThePassesTheyTakePartIn()
    {
        GameObject bridge = GameObject.Find("Drawbridge");
        var collider = bridge.GetComponent<BoxCollider>();
        collider.enabled = false;
        collider.size = new Vector3(1, 2, 3);
        bridge.transform.localPosition = new Vector3(0, 5, 20);
        // In the Preserve pass the position component saves nothing, so it takes no part in the
        // preserved state.
        Assert.Null(bridge.GetComponent<PersistentPosition>().Save(SavePass.Preserve));

        SaveSystem.PreserveData();
        LoadScene(Scenes.First);
        bridge = GameObject.Find("Drawbridge");
        Assert.False(bridge.GetComponent<BoxCollider>().enabled);
        Assert.Equal(new Vector3(1, 2, 3), bridge.GetComponent<BoxCollider>().size);
        // The collider's enabled flag and size survive the load, but the lifted y of 5 does not.
        Assert.Equal(new Vector3(0, 0, 20), bridge.transform.localPosition);

        bridge.transform.localPosition = new Vector3(0, 5, 20);
        SaveSystem.Save("bridge");
        bridge.transform.localPosition = Vector3.zero;
        SaveSystem.Load(SaveSystem.GetSaveGame("bridge"));
        // A full save keeps the position, so the load restores y = 5 even though it was zeroed
        // after saving.
        LoadScene(Scenes.First);
        Assert.Equal(new Vector3(0, 5, 20), GameObject.Find("Drawbridge").transform.localPosition);
    }

    [Fact]
    public void TheRegistryHandsOutUniqueIdsAndRefusesASecondRegistry()
    {
        var registryObject = new GameObject("registry");
        registryObject.SetActive(false);
        var registry = registryObject.AddComponent<UniqueIDRegistry>();
        // Each item is built inactive, so its id and registry fields are set before it wakes.
        UniqueID Item(string id)
        {
            var go = new GameObject("item");
            go.SetActive(false);
            var item = go.AddComponent<UniqueID>();
            Scenes.Set(item, "m_id", id);
            Scenes.Set(item, "m_registry", registry);
            go.SetActive(true);
            return item;
        }

        // The first item wakes before the registry does.
        UniqueID a = Item("");
        registryObject.SetActive(true);
        UniqueID b = Item(""), c = Item("gate"), d = Item("gate");
        Assert.Same(a, registry.GetByID(a.ID));
        // Empty ids get generated values, and the duplicate "gate" gets a different one, so all
        // four ids differ. The first "gate" keeps its id, and the duplicate is still found under
        // its new one.
        Assert.Equal(4, new[] { a.ID, b.ID, c.ID, d.ID }.Distinct().Count());
        Assert.Equal("gate", c.ID);
        Assert.Same(d, registry.GetByID(d.ID));
        Assert.Same(registry, UniqueIDRegistry.Find());

        var second = new GameObject("second").AddComponent<UniqueIDRegistry>();
        Frames(1);
        // Within a frame, a second registry logs an error and is destroyed. The == check relies on
        // Unity treating destroyed objects as null.
        Assert.True(Logged("You can't have more than one Unique ID Registry in the scene", LogType.Error));
        Assert.True(second == null);
    }
}
