/*
 * Drives the World scene's HUD through the player and UIInterface, and checks it by finding HUD
 * objects by name: the interact prompt near a trigger, timed notifications, the breath meter under
 * water, and the class-switch button. GameObject.Find only returns active objects, so a hidden HUD
 * part reads as null.
 */
using Beldavik.Tests;
using Beldavik.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The HUD as the World scene builds it: the interact prompt, notifications and the breath meter.
/// </summary>
public class HudTests : WorldTest
{
    static Text TextOf(string name) => GameObject.Find(name).GetComponent<Text>();

    [Fact]
    public void WalkingIntoAnInteractableShowsThePromptAndLeavingHidesIt()
    {
        var plant = new GameObject("plant");
        plant.AddComponent<BoxCollider>().isTrigger = true;
        plant.AddComponent<HealingPlant>();
        plant.transform.position = new Vector3(10, 0, 0);
        // The plant stands 10 units from the player at the origin, so there is no prompt yet. The
        // extra frames after each move let trigger contacts be processed.
        Frames(2);
        Assert.Null(GameObject.Find("InteractPrompt"));

        Player.transform.position = new Vector3(10, 0, 0);
        Frames(3);
        Assert.NotNull(GameObject.Find("InteractPrompt"));
        Assert.Equal("Harvest", TextOf("InteractMessage").text);

        Player.transform.position = Vector3.zero;
        Frames(3);
        Assert.Null(GameObject.Find("InteractPrompt"));
    }

    [Fact]
    public void ANotificationShowsFormattedAndGoesAwayAfterItsTime()
    {
        UIInterface.Instance.PushNotification("+{0} Gold", 25);
        Seconds(1f);
        UIInterface.Instance.PushNotification("Found {0}", "a key");
        // The notifications are pushed at 0 s and 1 s, and both show, oldest first, with their
        // arguments formatted in. At 3.5 s only the first has aged out, and by 4.5 s the second
        // has too, so each notification lasts between 2.5 and 3.5 s.
        Assert.Equal("+25 Gold\nFound a key", TextOf("Notifications").text);
        Seconds(2.5f);
        Assert.Equal("Found a key", TextOf("Notifications").text);
        Seconds(1f);
        Assert.Equal("", TextOf("Notifications").text);
    }

    [Fact]
    public void TheBreathMeterShowsFillsAndHidesUnderWater()
    {
        var water = new GameObject("lake").AddComponent<WaterVolume>();
        Scenes.Set(water, "m_position", new Vector3(0, 5, 0));
        Scenes.Set(water, "m_size", new Vector3(20, 10, 20));
        Frames(2);
        Assert.NotNull(GameObject.Find("BreathMeter"));
        Seconds(10f);
        // Ten seconds under water leave the fill near half, so a full meter drains in about twenty
        // seconds.
        Assert.InRange(GameObject.Find("Fill").GetComponent<Image>().fillAmount, 0.45f, 0.55f);
        Player.transform.position = new Vector3(0, 20, 0);
        Frames(2);
        Assert.Null(GameObject.Find("BreathMeter"));
    }

    [Fact]
    public void TheSwitchClassButtonChangesOnlyToAnUnlockedClass()
    {
        // With only the Warrior unlocked, the button leaves the class as it is. Once the Ranger is
        // unlocked, the same click switches to it, and the Ranger has a controller.
        Program.Line(":click Switch Class");
        Assert.Equal(PlayerClassType.Warrior, Player.CurrentClass.Type);
        Program.Line("player.unlockRanger()");
        Program.Line(":click Switch Class");
        Assert.Equal(PlayerClassType.Ranger, Player.CurrentClass.Type);
        Assert.NotNull(Player.CurrentClass.controller);
    }
}
