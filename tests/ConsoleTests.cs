/*
 * Drives the World scene's debug console as a player would and then reads the player, inventory,
 * class manager, saved settings, log and active scene to check each command's effect. Most lines
 * are typed into the console's input field through Type, but one test calls Program.Line directly
 * and asserts with no frames passing. The last test ends the host, starts a new run and reloads
 * the first scene to check that volumes set through the console come back.
 */
using Beldavik.Console;
using Beldavik.Saving;
using DarkTonic.MasterAudio;
using Beldavik.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// The debug console in the World scene: lines typed into its input field, as the start types
/// them, and its key, buttons and pause.
/// </summary>
public class ConsoleTests : WorldTest
{
    /// <summary>
    /// The asserts after each Type read the result at once, so the line has to be handled within
    /// the two frames given here.
    /// </summary>
    static void Type(string line)
    {
        Scenes.TypeIntoConsole(line);
        Frames(2);
    }

    [Fact]
    public void TheKeyTogglesTheConsoleWhichPausesTimeAndControl()
    {
        // The engine runs a development build, which opens the console whatever the release flag.
        Scenes.Set(Object.FindObjectOfType<InputHandler>(), "m_allowInReleaseBuild", false);
        // The key is held for a single frame only. The asserts then expect the console window
        // present, time stopped, player interaction off and the main UI hidden.
        Input.SetPressed("BackQuote", true);
        Frames(1);
        Input.SetPressed("BackQuote", false);
        Assert.True(DebugConsole.IsOpen);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Player.CanInteract);
        Assert.False(UIInterface.Instance.VisibleSelf);
        Assert.NotNull(GameObject.Find("ConsoleWindow"));

        // Closing through the button rather than the key must undo all four effects checked above.
        GameObject.Find("CloseConsoleButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Frames(1);
        Assert.False(DebugConsole.IsOpen);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Player.CanInteract);
        Assert.True(UIInterface.Instance.VisibleSelf);
    }

    [Fact]
    public void AWrongLineOrAThrowingCommandIsLoggedAndTheNextLineRuns()
    {
        // A line that does not parse logs an error containing 'unexpected symbol'. Item id 99
        // makes the command throw, and the exception is logged.
        Type("foo(");
        Assert.True(Logged("unexpected symbol", LogType.Error));
        Program.Line("player.addUsableItemsToInventory(99,1)");
        Assert.True(Logged("NullReferenceException", LogType.Exception));
        // The expected exception is cleared once checked. The gold line that follows shows the
        // console still runs commands after one has thrown.
        m_exceptions.Clear();
        Program.Line("player.addGold(5)");
        Assert.Equal(5, Player.Inventory.Gold);
    }

    static string Shown(string name) => GameObject.Find(name).GetComponent<UnityEngine.UI.Text>().text;

    [Fact]
    public void AddGoldRaisesTheGoldAndShowsAtLeastZero()
    {
        // A negative amount still lowers gold, 100 to 95, but the notification shows +0. EndsWith
        // allows earlier notification text in front of it.
        Type("player.addGold(100)");
        Assert.Equal(100, Player.Inventory.Gold);
        Assert.Equal("+100 Gold", Shown("Notifications"));
        Type("player.addGold(-5)");
        Assert.Equal(95, Player.Inventory.Gold);
        Assert.EndsWith("+0 Gold", Shown("Notifications"));
    }

    [Fact]
    public void PlayerCommandsChangeThePlayer()
    {
        // Health and energy are spent first so that heal and restoreEnergy have something to
        // restore. Both must return the values to the maxima in Stats.
        Player.Character.TakeDamage(null, 50);
        Player.Character.ConsumeEnergy(20);
        Type("player.heal()");
        Type("player.restoreEnergy()");
        Assert.Equal(Player.Character.Stats.MaxHealth, Player.Character.Health);
        Assert.Equal(Player.Character.Stats.MaxEnergy, Player.Character.Energy);

        // Level 6 is the sum of what 304 experience gives, one levelUp and three increaseLevel
        // steps.
        Type("player.addExperience(304)");
        Type("player.levelUp()");
        Type("player.increaseLevel(3)");
        Assert.Equal(6, Player.Character.Level);
        Type("player.addAttributePoints(\"mage\", 2)");
        // The mage holds five levels' worth of points plus the two added by the command.
        Assert.Equal(5 * Player.Character.AttributePointsPerLevel + 2, Player.ClassManager.Mage.AttributePoints);

        Type("player.unlockRanger()");
        Type("player.unlockMage()");
        Assert.True(Player.ClassManager.IsRangerUnlocked && Player.ClassManager.IsMageUnlocked);
        // Health is zeroed by hand so the mage counts as dead before reviveDeadClasses runs.
        Player.ClassManager.Mage.Health = 0;
        Type("player.reviveDeadClasses()");
        Assert.False(Player.ClassManager.Mage.IsDead);

        Type("player.addUsableItemsToInventory(0, 3)");
        Type("player.addEquipableItemsToInventory(1, 2)");
        Assert.Equal(3, Player.Inventory.GetSlotStackSize(ItemType.Usable, 0, 0));
        Assert.Equal(1, Player.Inventory.GetSlotID(ItemType.Equipable, 0, 1));
        // Gems start from zero so that the exact value 40 can be checked.
        CurrencyService.Gems = 0;
        Type("player.addGems(40)");
        Assert.Equal(40, CurrencyService.Gems);
        Type("player.setInfiniteAir(true)");
        Assert.True(PlayerBreathController.InfiniteAir);
        // InfiniteAir is read through the type rather than an instance, so it is turned back off
        // after the check.
        PlayerBreathController.InfiniteAir = false;
    }

    [Fact]
    public void SkillCommandsUnlockEquipAndUnequipOrSayWhyNot()
    {
        // Each refusal is logged as an error with an exact message: an unknown skill id, too low a
        // level, a skill not yet unlocked, and a slot outside 0 to 3.
        Type("player.unlockNextSkillRank(\"warrior\", 9)");
        Assert.True(Logged("Skill with ID '9' not found!", LogType.Error));
        Type("player.unlockNextSkillRank(\"warrior\", 0)");
        Assert.True(Logged("Player needs 2 more level(s) to unlock next skill rank!", LogType.Error));
        Type("player.equipSkill(\"warrior\", 1, 0)");
        Assert.True(Logged("Skill is not unlocked!", LogType.Error));
        Type("player.equipSkill(\"warrior\", 0, 4)");
        Assert.True(Logged("Skill slot must be in the [0, 3] interval!", LogType.Error));

        // Two more levels let the first unlock succeed, and the second unlock finds no further
        // rank. The skill equipped into slot 1 then reports rank index 1, and unequipping leaves
        // that slot null.
        Type("player.increaseLevel(2)");
        Type("player.unlockNextSkillRank(\"warrior\", 0)");
        Type("player.unlockNextSkillRank(\"warrior\", 0)");
        Assert.True(Logged("Skill has no more ranks!", LogType.Error));
        Type("player.equipSkill(\"warrior\", 0, 1)");
        Assert.Equal(1, Player.ClassManager.Warrior.skills[1].CurrentRankIndex);
        Type("player.unequipSkill(\"warrior\", 1)");
        Assert.Null(Player.ClassManager.Warrior.skills[1]);
    }

    [Fact]
    public void KillTargetAndFastTravelNeedATargetAndNoCombat()
    {
        Type("player.killTarget()");
        Assert.True(Logged("Player has no target!", LogType.Error));
        var enemy = new GameObject("enemy").AddComponent<CoreRulesTests.TestCharacter>();
        enemy.faction = Faction.Bandit;
        enemy.stats.MaxHealth = 50;
        enemy.Health = 50;
        // Registering the enemy gives the player a target and also puts the player in combat. That
        // is why fast travel is refused while killTarget brings the enemy's health to 0.
        Player.CombatController.OnRegisterEnemy(enemy);
        Type("player.fastTravel(\"Crypt\", \"Gate\")");
        Assert.True(Logged("You can't fast travel during combat!", LogType.Error));
        Type("player.killTarget()");
        Assert.Equal(0, enemy.Health);

        Player.CombatController.OnUnregisterEnemy(enemy);
        // After the enemy is unregistered, 5.5 seconds pass before fast travel is tried. Another 8
        // seconds let the scene load and the player finish initializing.
        Seconds(5.5f);
        Type("player.fastTravel(\"Crypt\")");
        Seconds(8f);
        Assert.Equal(Scenes.SecondMap, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(PlayerController.GetInstance().IsFullyInitialized);
    }

    [Fact]
    public void WithoutAPlayerPlayerCommandsSaySo()
    {
        Object.Destroy(Player.gameObject);
        Frames(1);
        Type("player.addGold(1)");
        Type("player.heal()");
        // Each player command logs the same message once, so two commands give exactly two
        // matches.
        Assert.Equal(2, Log.FindAll(l => l.message == "Player is not loaded!").Count);
    }

    [Fact]
    public void GameCommandsSetVolumesLoadScenesAndExit()
    {
        Type("game.systemInfo()");
        Assert.True(Logged("Operating system:"));
        // A music volume of 1.5 is saved as 1, so the value is held at no more than 1.
        Type("game.setMusicVolume(1.5)");
        Assert.Equal(1f, SaveSystem.GlobalState.Get("MusicVolume", 0f));
        Type("game.setMusicVolume(0.4)");
        Type("game.setSFXVolume(0.25)");
        Assert.Equal(0.25f, SaveSystem.GlobalState.Get("SFXVolume", 0f));
        // With the playlist controller gone, the music command logs an error instead of applying
        // the volume.
        Object.Destroy(Object.FindObjectOfType<PlaylistController>().gameObject);
        Frames(1);
        Type("game.setMusicVolume(0.5)");
        Assert.True(Logged("Can't find playlist controller", LogType.Error));

        Type("game.loadScene(\"Crypt\")");
        Frames(5);
        Assert.Equal(Scenes.SecondMap, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Type("game.exit()");
        Assert.True(Host.QuitRequested);

        // The next run starts with the kept volumes.
        Host.End();
        SavingTests.NewRun();
        Host.Reset();
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.First);
        Frames(30);
        // The last music value that was accepted is 0.4, because the 0.5 call failed without a
        // controller. The new run must restore 0.4 to the playlist and 0.25 to the SFX bus.
        Assert.Equal(0.4f, PlaylistController.InstanceByName("playlist_controller", false).playlistVolume);
        Assert.Equal(0.25f, Object.FindObjectOfType<MasterAudio>().groupBuses.Find(b => b.busName == "SFX").volume);
    }
}
