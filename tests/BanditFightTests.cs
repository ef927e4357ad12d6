/*
 * Plays fights in the World scene with real input and time. The player is placed at a distance
 * along z from the scene's Bandit, and either the bandit's AI or the Attack and Skill1 buttons
 * drive the combat. Each test then waits in Seconds or Frames and checks health, targets, music
 * and weapon sockets. One test builds a bow dummy by hand and drives its arrow clip events with
 * SendMessage.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

/// <summary>
/// The World scene's bandit fights: its behaviour tree walks it to the player and its punch clip
/// opens the fist's hit window, which deals the fists' damage from the bandit's stats. The player fights
/// back with the Attack button: the Warrior's sword swing, the Ranger's arrows.
/// </summary>
public class BanditFightTests : WorldTest
{
    [Fact]
    public void TheBanditWalksUpToThePlayerNearItAndPunchesIt()
    {
        var bandit = GameObject.Find("Bandit").GetComponent<AICharacter>();
        // DamageTaken hands over the amount with a negative sign, as the expected values show, so
        // it is negated to log positive damage.
        int health = Player.Character.Health;
        var punches = new System.Collections.Generic.List<int>();
        Player.Character.DamageTaken += (attacker, amount) => punches.Add(-amount);

        // At z 14, one second makes the bandit the player's target before any hit lands. Three
        // more seconds bring it to punching range, 1.4 to 1.6 units away.
        Player.transform.position = new Vector3(0, 0, 14);
        Seconds(1);
        Assert.Same(bandit, Player.CombatController.CurrentTarget);
        Assert.Equal(health, Player.Character.Health);

        Seconds(3);
        Assert.InRange(Vector3.Distance(bandit.transform.position, Player.transform.position), 1.4f, 1.6f);
        Assert.True(Player.Character.Health < health);
        // The fists' 1 to 3, tripled by the bandit's attack power 20, less the player's 1% least reduction.
        Assert.All(punches, damage => Assert.Contains(damage, new[] { 2, 5, 8 }));
    }

    /// <summary>
    /// A fresh lookup by name on each read.
    /// </summary>
    AICharacter Bandit => GameObject.Find("Bandit").GetComponent<AICharacter>();

    /// <summary>
    /// Holds Attack for one frame, then waits a second so the swing or arrow lands before the
    /// caller reads health.
    /// </summary>
    void Attack()
    {
        Input.SetPressed("Attack", true);
        Frames(1);
        Input.SetPressed("Attack", false);
        Seconds(1);
    }

    [Fact]
    public void TheWarriorsSwordHitsTheBanditEachAttackWithPopupsUntilItDiesAndTheMusicFollowsTheFight()
    {
        AICharacter bandit = Bandit;
        var music = Object.FindObjectOfType<PlaylistController>();
        // At z 17, two seconds are enough for combat to start, the music to switch and the sword
        // to move to hand_r.
        Player.transform.position = new Vector3(0, 0, 17);
        Seconds(2);
        Assert.Equal("Combat", music.playlistName);
        Assert.Equal("hand_r", Player.CurrentClass.weaponModels[0].parent.name);

        // At most 20 swings, so misses cannot loop forever. The killing swing is not
        // range-checked, since it can deal less than its roll when little health is left.
        for (int swings = 0; bandit.Health > 0 && swings < 20; swings++)
        {
            int health = bandit.Health;
            Attack();
            if (bandit.Health > 0)
            {
                Assert.InRange(health - bandit.Health, 7, 19);
                // A popup TextMesh shows exactly the damage just taken.
                Assert.Contains(Object.FindObjectsOfType<TextMesh>(), popup => popup.text == (health - bandit.Health).ToString());
            }
        }
        Assert.Equal(0, bandit.Health);
        // Six seconds after the death the fight is over: exploration music, no combat stance, and
        // the sword back on the "back" socket.
        Seconds(6);
        Assert.Equal("Exploration", music.playlistName);
        Assert.False(Player.IsInCombatStance);
        Assert.Equal("back", Player.CurrentClass.weaponModels[0].parent.name);
    }

    [Fact]
    public void TheRangersAttackFiresArrowsFromItsQuiverThatHitTheBandit()
    {
        // CycleClass returns true once the Ranger is unlocked and moves the player to it, so
        // CurrentClass below is the Ranger.
        Player.ClassManager.UnlockPlayerClass(PlayerClassType.Ranger);
        Assert.True(Player.ClassManager.CycleClass());
        Player.transform.position = new Vector3(0, 0, 12);
        Seconds(1);
        int health = Bandit.Health;
        Attack();
        // The class's projectile pool still has an arrow live after the one-second wait.
        Assert.True(Player.CurrentClass.weaponProjectile.AnyActiveInstances);
        Assert.InRange(health - Bandit.Health, 5, 16);
    }

    [Fact]
    public void ABowDummyWithoutAnAvatarGeneratorEquipsInAwakeAndItsClipEventsFireOrCancelTheArrow()
    {
        var dummy = new GameObject("Bow Dummy");
        // Kept inactive while it is built, so the bow component's Awake runs only after its
        // private item IDs and attack flag are set.
        dummy.SetActive(false);
        var model = new GameObject("model");
        model.transform.SetParent(dummy.transform, false);
        var animator = model.AddComponent<Animator>();
        var hands = new[] { new GameObject("hand_l").transform, new GameObject("hand_r").transform };
        foreach (Transform hand in hands) hand.SetParent(model.transform, false);
        // The sockets that the weapon and quiver get parented to.
        model.AddComponent<AvatarPrefabSettings>().weaponSockets = hands;
        var bow = dummy.AddComponent<Beldavik.Tests.BowIKDummy>();
        Scenes.Set(bow, "m_weaponItemID", 2);
        Scenes.Set(bow, "m_quiverItemID", 9);
        Scenes.Set(bow, "m_attack", true);
        dummy.SetActive(true);
        Frames(1);
        // The bow sits in the left hand with no avatar generator present, so equipping happened in
        // Awake.
        Assert.Equal("hand_l", GameObject.Find("Hunting Bow(Clone)").transform.parent.name);
        Assert.True(animator.GetBool("IsAttacking"));

        // Clip events are sent by name, as the animation would send them: instantiate sets
        // HasArrowInHand, and fire followed by cancel clears it, with no exception logged.
        dummy.SendMessage("OnInstantiateProjectile");
        Frames(1);
        Assert.True(animator.GetBool("HasArrowInHand"));
        dummy.SendMessage("OnFireProjectile");
        Frames(1);
        dummy.SendMessage("OnCancelProjectile");
        Frames(2);
        Assert.False(animator.GetBool("HasArrowInHand"));
        Assert.DoesNotContain(Log, l => l.type == LogType.Exception);
    }

    [Fact]
    public void InCombatWithTheBanditBattleCryCanBeUsed()
    {
        // Enough XP to reach level 2 lets the first rank of the Warrior's skill 1 unlock before it
        // is equipped.
        Player.Character.GainXP(RPGUtils.FORMULA_LevelUpExperience(2));
        SkillDatabase.GetSkill(PlayerClassType.Warrior, 1).UnlockNextRank(Player.Character);
        Assert.True(Player.SkillManager.EquipSkill(PlayerClassType.Warrior, 1, 0));
        Player.transform.position = new Vector3(0, 0, 14);
        Seconds(1);
        Assert.True(Player.IsInCombatStance);
        int energy = Player.Character.Energy;
        Input.SetPressed("Skill1", true);
        Frames(1);
        Input.SetPressed("Skill1", false);
        // The energy is spent in the same frame as the press, by exactly 30.
        Assert.Equal(energy - 30, Player.Character.Energy);
    }
}
