using UnityEngine;
using Xunit;

/// <summary>
/// The World scene's bandit fights: its behaviour tree walks it to the player and its punch clip
/// opens the fist's hit window, which deals the fists' damage from the bandit's stats.
/// </summary>
public class BanditFightTests : WorldTest
{
    [Fact]
    public void TheBanditWalksUpToThePlayerNearItAndPunchesIt()
    {
        var bandit = GameObject.Find("Bandit").GetComponent<AICharacter>();
        int health = Player.Character.Health;
        var punches = new System.Collections.Generic.List<int>();
        Player.Character.DamageTaken += (attacker, amount) => punches.Add(-amount);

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
}
