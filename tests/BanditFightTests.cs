using UnityEngine;
using Xunit;

/// <summary>
/// The World scene's bandit fights: its behaviour tree walks it to the player and its punch clip
/// opens the fist's hit window, which deals the game's standard damage.
/// </summary>
public class BanditFightTests : WorldTest
{
    [Fact]
    public void TheBanditWalksUpToThePlayerNearItAndPunchesIt()
    {
        var bandit = GameObject.Find("Bandit").GetComponent<AICharacter>();
        int health = Player.Character.Health;

        Player.transform.position = new Vector3(0, 0, 14);
        Seconds(1);
        Assert.Same(bandit, Player.CombatController.CurrentTarget);
        Assert.Equal(health, Player.Character.Health);

        Seconds(3);
        Assert.InRange(Vector3.Distance(bandit.transform.position, Player.transform.position), 1.4f, 1.6f);
        Assert.True(Player.Character.Health < health);
    }
}
