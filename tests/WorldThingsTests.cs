/*
 * Plays the World scene's interactive objects the way a player would. It teleports the player into
 * their triggers, presses input buttons for one frame, and issues console click and drag commands
 * against named UI elements, then reads UI text, inventory slots and save data. Helpers wrap these
 * actions and build throwaway characters and harvestables whose fields are filled through
 * Scenes.Set while the object is inactive. The Player and its Inventory come from WorldTest, so
 * every test starts on a freshly loaded World scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Beldavik.Saving;
using Beldavik.Tests;
using Beldavik.UI;
using DarkTonic.MasterAudio;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The things of the World scene: chest, loot, pickups, door and gate, merchant, gem shop and the
/// inventory screen, used as the player would: walking into triggers, pressing buttons, clicking
/// and dragging on the screens.
/// </summary>
public class WorldThingsTests : WorldTest
{
    /// <summary>A character whose health running out raises HealthDepleted.</summary>
    class Mortal : CoreRulesTests.TestCharacter
    {
        /// <summary>
        /// Health is checked after the base call, so HealthDepleted is raised only when this damage
        /// leaves exactly zero health. The drop components on the object react to that event.
        /// </summary>
        protected override void TakeDamage(int amount)
        {
            base.TakeDamage(amount);
            if (Health == 0) RaiseHealthDepletedEvent();
        }
    }

    Inventory Bag => Player.Inventory;

    /// <summary>
    /// GameObject.Find returns null for a missing name, so a missing object fails the test with a
    /// NullReferenceException.
    /// </summary>
    static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

    void Walk(GameObject thing)
    {
        // Teleports the player onto the object and then waits two frames for the trigger and the
        // interaction message to update.
        Player.transform.position = thing.transform.position;
        Frames(2);
    }

    void WalkAway()
    {
        Player.transform.position = new Vector3(0, 0, -20);
        Frames(2);
    }

    static void Press(string button)
    {
        // Held for one frame and released for one, so a single press is read.
        Input.SetPressed(button, true);
        Frames(1);
        Input.SetPressed(button, false);
        Frames(1);
    }

    /// <summary>
    /// A click count of 2 makes a double-click.
    /// </summary>
    static void Click(string name, int clickCount = 1) => Program.Line(":click " + name + " " + clickCount);

    static void Drag(string from, string to) => Program.Line(":drag " + from + " > " + to);

    /// <summary>
    /// Lists the non-empty stacks of one page (id −1 marks an empty slot) as "type id xN", joined
    /// by commas; for example "Usable 0 x2, Equipable 5 x1".
    /// </summary>
    static string Items(ItemContainer container, int page = 0)
    {
        var items = new List<string>();
        foreach (ItemStack stack in container.Pages[page].items)
            if (stack.id != -1) items.Add(stack.itemType + " " + stack.id + " x" + stack.stackSize);
        return string.Join(", ", items);
    }

    Mortal LootSource(Action<GameObject> drops)
    {
        var go = new GameObject("bandit");
        // Components added to an inactive object don't get Awake until it is activated, so the
        // drop components start with the fields that drops has set. The bandit has 30 health.
        go.SetActive(false);
        var bandit = go.AddComponent<Mortal>();
        bandit.stats.MaxHealth = 30;
        bandit.Health = 30;
        drops(go);
        go.SetActive(true);
        Frames(1);
        return bandit;
    }

    [Fact]
    public void AChestOpensItsWindowAfterTheLidAnimationWithItsSoundOnTheSFXBusAndGivesWhatThereIsRoomFor()
    {
        // The chest sound must pick up this SFX volume of 0.3.
        Program.Line("game.setSFXVolume(0.3)");
        // Fills two pages of equipable slots so the chest's tunic has no room.
        for (int i = 0; i < 2 * Bag.MaxSlotsPerPage; i++) Bag.AddEquipableItem(1);
        Walk(GameObject.Find("Chest"));
        Assert.Equal("Search", Text("InteractMessage"));
        Press("Interact");
        Assert.Equal(0.3f, GameObject.Find("ChestOpen 1").GetComponent<AudioSource>().volume, 3);
        // The container screen is not open yet; it appears only after the lid animation.
        Assert.Null(Object.FindObjectOfType<UIItemContainerScreen>());

        Seconds(1f);
        Assert.Equal("Health Potion x3", Text("Container Slot 1"));
        // Take All moves the three potions but leaves the tunic, with a notice about space.
        // Freeing equipable slot (0, 0) and clicking the tunic then takes it as id 4.
        Click("Take All");
        Assert.Equal(3, Bag.GetSlotStackSize(ItemType.Usable, 0, 0));
        Assert.Equal("Leather Tunic", Text("Container Slot 2"));
        Assert.Contains("enough space", Text("Notifications"));
        Bag.DestroyInventoryItemInSlot(ItemType.Equipable, 0, 0);
        Click("Container Slot 2");
        Assert.Equal(4, Bag.GetSlotID(ItemType.Equipable, 0, 0));

        Click("Close Container");
        Frames(1);
        Assert.Null(Object.FindObjectOfType<UIItemContainerScreen>());
        // The emptied chest shows "Search(Empty)". After closing, the first press opens no screen
        // and the second opens one.
        Assert.Equal("Search(Empty)", Text("InteractMessage"));
        Press("Interact");
        Seconds(1f);
        Assert.Null(Object.FindObjectOfType<UIItemContainerScreen>());
        Press("Interact");
        Seconds(1f);
        Assert.NotNull(Object.FindObjectOfType<UIItemContainerScreen>());
    }

    [Fact]
    public void TheScarecrowAttackedUntilDeadDropsABagGoldAndXPAndTheEmptiedBagGoesAway()
    {
        var scarecrow = GameObject.Find("Scarecrow").GetComponent<Character>();
        // Stands at (80, 0, 49) by the scarecrow. A second without attacking does not start
        // combat.
        Player.transform.position = new Vector3(80, 0, 49);
        Seconds(1);
        Assert.False(Player.CombatController.IsInCombat);
        // At most 10 swings, each followed by a second, so a scarecrow that does not die ends the
        // loop and fails the health check.
        for (int swings = 0; scarecrow.Health > 0 && swings < 10; swings++)
        {
            // It keeps whoever hit it, so the player's target stays on it between swings.
            Assert.Equal(swings == 0 ? null : scarecrow, Player.CombatController.CurrentTarget);
            Press("Attack");
            Seconds(1);
        }
        Assert.Equal(0, scarecrow.Health);
        // The kill gives 20 gold and 50 XP and leaves a loot bag holding two potions and equipable
        // 5.
        Assert.Equal(20, Bag.Gold);
        Assert.Equal(50, Player.Character.Experience);
        Assert.Equal("+20 Gold", Text("Notifications"));

        LootBag lootBag = Object.FindObjectOfType<LootBag>();
        Assert.Equal("Usable 0 x2, Equipable 5 x1", Items(lootBag.GetComponent<ItemContainer>()));
        Frames(2);
        Assert.Equal("Search", Text("InteractMessage"));
        Press("Interact");
        Click("Take All");
        Click("Close Container");
        Frames(1);
        // Emptying the bag and closing it destroys the bag and clears the player's interaction
        // target.
        Assert.Null(Object.FindObjectOfType<LootBag>());
        Assert.Null(Player.InteractionTarget);
        Assert.Equal(2, Bag.GetSlotStackSize(ItemType.Usable, 0, 0));
        // The dead scarecrow let the player go: the fight is over.
        Seconds(5);
        Assert.False(Player.CombatController.IsInCombat);
    }

    [Fact]
    public void RandomLootIsDrawnUntilTheBudgetIsSpent()
    {
        Mortal wolf = LootSource(go =>
        {
            var drop = go.AddComponent<DropRandomLoot>();
            // The budget of 3 is below the tunic's cost of 5, so only the potion entry can be
            // drawn. Each draw costs 1 and gives exactly 2, so three draws give 3 × 2 = 6, in one
            // stack.
            Scenes.Set(drop, "m_selectionBudget", 3);
            Scenes.Set(drop, "m_entries", new List<DropRandomLoot.LootEntry>
            {
                new DropRandomLoot.LootEntry { itemType = ItemType.Equipable, itemID = 1, selectionCost = 5, chance = 100 },
                new DropRandomLoot.LootEntry { itemType = ItemType.Usable, itemID = 1, minQuantity = 2, maxQuantity = 2, selectionCost = 1, chance = 100 }
            });
        });
        // Thirty damage takes the bandit from 30 to 0, which raises the event that drops the loot.
        wolf.TakeDamage(null, 30);
        Assert.Equal("Usable 1 x6", Items(Object.FindObjectOfType<LootBag>().GetComponent<ItemContainer>()));
    }

    [Fact]
    public void PickupsGoIntoTheInventoryWithANoticeOnlyWhenThereIsRoomAndStayTaken()
    {
        GameObject gold = GameObject.Find("Gold Pouch");
        Walk(GameObject.Find("Chest"));
        Walk(gold);
        Assert.Equal("Take Gold", Text("InteractMessage"));
        Press("Interact");
        // The pouch gives between 10 and 49 gold, the notice shows the exact amount, and the pouch
        // is hidden and saved as looted.
        Assert.InRange(Bag.Gold, 10, 49);
        Assert.Equal("+" + Bag.Gold + " Gold", Text("Notifications"));
        Assert.False(gold.activeSelf);
        Assert.True(((PickupLootSaveData)gold.GetComponent<PickupGold>().Save(SavePass.Active)).hasBeenLooted);

        GameObject key = GameObject.Find("Crypt Key");
        // Fills every usable slot with potion 1 (15 per stack over two pages) so the key cannot
        // fit. It stays in the world with a notice until slot (0, 3) is freed.
        Bag.AddUsableItem(1, 15 * 2 * Bag.MaxSlotsPerPage);
        Walk(key);
        Press("Interact");
        Assert.Contains("enough space", Text("Notifications"));
        Assert.True(key.activeSelf);
        Bag.DestroyInventoryItemInSlot(ItemType.Usable, 0, 3);
        Press("Interact");
        Assert.True(Bag.HasUsableItem(4));
        Assert.False(key.activeSelf);

        var fresh = new GameObject("key copy").AddComponent<PickupLoot>();
        // A new pickup loaded with the taken key's save deactivates itself, so the looted state
        // survives a reload.
        fresh.Load(key.GetComponent<PickupLoot>().Save(SavePass.Active));
        Assert.False(fresh.gameObject.activeSelf);
    }

    [Fact]
    public void ALockedDoorOpensOnlyWithItsKeyWhichItUsesUp()
    {
        GameObject door = GameObject.Find("Crypt Door");
        var dungeonDoor = door.GetComponent<DungeonDoor>();
        Walk(door);
        Assert.Equal("*Locked*", Text("InteractMessage"));
        Press("Interact");
        Seconds(1f);
        // Without key item 4, interacting leaves the door locked.
        Assert.Equal("*Locked*", Text("InteractMessage"));

        WalkAway();
        Bag.AddUsableItem(4, 1);
        Walk(door);
        Assert.Equal("Unlock", Text("InteractMessage"));
        // With the key, "Unlock" uses it up, the door opens within a second, and its save reports
        // it unlocked.
        Press("Interact");
        Assert.False(Bag.HasUsableItem(4));
        Seconds(1f);
        Assert.Equal("Close", Text("InteractMessage"));
        Assert.False(((LockedDoorSaveData)dungeonDoor.Save(SavePass.Active)).isLocked);

        Press("Interact");
        Seconds(1f);
        Assert.Equal("Open", Text("InteractMessage"));
        // Loading a locked save locks the door again, and pressing Interact no longer sets the
        // Open trigger.
        dungeonDoor.Load(new LockedDoorSaveData { isLocked = true });
        Press("Interact");
        Assert.False(door.GetComponent<Animator>().IsTriggerSet("Open"));
    }

    [Fact]
    public void TheWorldMapGateOpensOnceItsKeyHasBeenTaken()
    {
        GameObject gate = GameObject.Find("North Gate");
        Walk(gate);
        Assert.Equal("*Locked*", Text("InteractMessage"));
        Press("Interact");
        Assert.False(gate.GetComponent<Animator>().IsTriggerSet("Open"));

        WalkAway();
        Walk(GameObject.Find("North Gate Key"));
        Press("Interact");
        // The gate's key is recorded as a CloudStorage bool rather than an inventory item, and the
        // gate then offers "Unlock".
        Assert.True(SaveSystem.CloudStorage.GetBool("WorldMap.NorthGate", false));
        Walk(gate);
        Assert.Equal("Unlock", Text("InteractMessage"));
        Press("Interact");
        Seconds(1f);
        Assert.Equal("Close", Text("InteractMessage"));
    }

    [Fact]
    public void TalkingToTheMerchantWithoutTheHUDOpensTheShopWhichBuysAndSellsAtItsPrices()
    {
        Bag.AddGold(100);
        Walk(GameObject.Find("Merchant"));
        Assert.Equal("Talk", Text("InteractMessage"));
        Press("Interact");
        // Talking hides the HUD at once. The shop appears only after the dialogue's three seconds,
        // on the Mobile_UI clone, with no "Can't find UI" log.
        Assert.False(Player.UI.activeSelf);
        Assert.Null(Object.FindObjectOfType<UIItemShopScreen>());
        Seconds(3f);
        Assert.True(GameObject.Find("Mobile_UI(Clone)").activeSelf);
        Assert.False(Logged("Can't find UI"));
        Assert.Equal("Health Potion x10 (25 gold)", Text("Shop Slot 1"));
        Assert.Equal("100", Text("Shop Gold"));

        Click("Shop Slot 1");
        Click("Shop Slot 1");
        // Two purchases at 25 gold: 100 − 2 × 25 = 50, and the stock drops from 10 to 8. Slot 3
        // then costs more than the 50 left, so it is refused and the gold is unchanged.
        Assert.Equal(50, Bag.Gold);
        Assert.Equal(2, Bag.GetSlotStackSize(ItemType.Usable, 0, 0));
        Assert.Equal("Health Potion x8 (25 gold)", Text("Shop Slot 1"));
        Click("Shop Slot 3");
        Assert.Equal(50, Bag.Gold);
        Assert.Equal("You don't have enough gold!", Text("Notifications"));

        Bag.AddEquipableItem(4);
        // Clicking this bag slot sells the tunic from equipable slot (0, 0) for 30 gold, while the
        // shop lists it back at 60.
        Click("Bag Slot " + (2 * Bag.MaxSlotsPerPage + 1));
        Assert.Equal(50 + 30, Bag.Gold);
        Assert.True(Bag.IsSlotEmpty(ItemType.Equipable, 0, 0));
        Assert.Equal("Leather Tunic (60 gold)", Text("Shop Slot 4"));
        Click("Close Shop");
        Frames(1);
        Assert.Null(Object.FindObjectOfType<UIItemShopScreen>());
    }

    [Fact]
    public void TheGemShopOffersItsUnlockedTiersWithinThePlayersLevelAndIsRestoredFromItsSave()
    {
        GemShop shop = Player.GemItemShop;
        // Saved before any change, so the shop can be restored to this state later.
        GlobalItemShopSaveData firstTier = shop.Save();
        shop.UpdateItemPool();
        // The first tier offers 2 items and one IncreaseItemTier raises this to 3. Gaining 920 XP
        // raises it to 4, and the saved tier is then 2.
        Assert.Equal(2, shop.Items.Count);
        shop.IncreaseItemTier();
        shop.UpdateItemPool();
        Assert.Equal(3, shop.Items.Count);
        Player.Character.GainXP(920);
        shop.UpdateItemPool();
        Assert.Equal(4, shop.Items.Count);
        Assert.Equal(2, shop.Save().currentTier);

        Bag.AddUsableItem(5, 1);
        // Loading the first save brings the pool back to 2 items and leaves stack (1, 0) empty.
        shop.Load(firstTier);
        shop.UpdateItemPool();
        Assert.Equal(2, shop.Items.Count);
        Assert.Equal(-1, shop.GetItemStack(1, 0).id);
    }

    [Fact]
    public void TheInventoryButtonOpensTheScreenPausedAndTabsStartOnTheirFirstPage()
    {
        Bag.AddGold(42);
        Bag.AddUsableItem(0, 20);
        Bag.AddEquipableItem(1);
        Press("Inventory");
        // The inventory screen pauses time. Twenty potions fill slot 1 to 15 with the rest
        // elsewhere, and the pager shows two pages.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("42", Text("Gold"));
        Assert.Equal("1/2", Text("Page"));
        Assert.Equal("15", Text("Slot 1 Count"));

        Click("Next Page");
        Assert.Equal("2/2", Text("Page"));
        // On page 2, slot 1 shows no count. Switching to the Gear tab resets the pager to page 1,
        // where slot 1 holds equipable 1.
        Assert.Null(GameObject.Find("Slot 1 Count"));
        Click("Gear Tab");
        Assert.Equal("1/2", Text("Page"));
        Assert.Equal(1, GameObject.Find("Slot 1").GetComponent<UIInventoryItemSlot>().ContentID);

        Click("Close Inventory");
        // Closing the screen restores a time scale of 1 and removes the screen.
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(GameObject.Find("Gold"));
    }

    [Fact]
    public void DoubleClickingAPotionUsesItWithItsSound()
    {
        Bag.AddUsableItem(0, 3);
        // After 80 damage, the double-clicked potion heals exactly 50, the stack drops from 3 to
        // 2, and its sound plays.
        Player.Character.TakeDamage(null, 80);
        int health = Player.Character.Health;
        Press("Inventory");
        Click("Slot 1", 2);
        Assert.Equal(health + 50, Player.Character.Health);
        Assert.Equal("2", Text("Slot 1 Count"));
        Assert.True(GameObject.Find("Potion 1").GetComponent<AudioSource>().isPlaying);
        Click("Close Inventory");
    }

    [Fact]
    public void DraggingGearOntoItsEquipSlotEquipsItAndDraggingItBackUnequipsIt()
    {
        Bag.AddEquipableItem(5);
        Bag.AddEquipableItem(4);
        Press("Inventory");
        Click("Gear Tab");
        // Armor shows on the avatar.
        Drag("Slot 1", "helmet");
        Drag("Slot 2", "torso");
        Frames(2);
        // Reads the UMA avatar's slot names two frames after equipping, so both armour pieces show
        // on the model.
        string[] slots = AvatarTests.SlotNames(Player.CurrentClass.umaDynamicAvatar);
        Assert.Contains("IronHelmet", slots);
        Assert.Contains("LeatherTunic", slots);

        // Dragging the equipped sword (id 1) to Slot 3 unequips it into equipable slot (0, 2).
        // Dragging it back equips it, empties the slot and shows its name.
        Drag("weapon", "Slot 3");
        Assert.Null(Player.CurrentClass.weapon);
        Assert.Equal(1, Bag.GetSlotID(ItemType.Equipable, 0, 2));

        Drag("Slot 3", "weapon");
        Assert.Equal(1, Player.CurrentClass.weapon.id);
        Assert.Equal(-1, GameObject.Find("Slot 3").GetComponent<UIInventoryItemSlot>().ContentID);
        Assert.Equal("Iron Sword", Text("Item Name"));
        Click("Close Inventory");
    }

    [Fact]
    public void APotionSitsInOneUsableSlotAndUnequippingItPlaysItsSound()
    {
        Bag.AddUsableItem(0, 3);
        Press("Inventory");
        Drag("Slot 1", "primaryusable");
        Assert.Equal(0, Player.CurrentClass.primaryUsable.id);
        // Dragging the potion to the secondary slot moves it out of the primary one, so the stack
        // sits in only one usable slot. Unequipping it back plays its sound.
        Drag("Slot 1", "secondaryusable");
        Assert.Null(Player.CurrentClass.primaryUsable);
        Assert.Equal(-1, GameObject.Find("primaryusable").GetComponent<UIInventoryEquipSlot>().ContentID);
        Drag("secondaryusable", "Slot 1");
        Assert.Null(Player.CurrentClass.secondaryUsable);
        Assert.True(GameObject.Find("Potion 1").GetComponent<AudioSource>().isPlaying);
        Click("Close Inventory");
    }

    [Fact]
    public void DroppingAnItemPutsItInALootBagAndOnlyWhatCanGoInOne()
    {
        Bag.AddUsableItem(0, 3);
        Press("Inventory");
        Drag("Slot 1", "primaryusable");
        // Dropping from an equip slot makes no loot bag. Dropping from Slot 1 empties that slot
        // and puts all 3 potions in a new bag.
        Drag("primaryusable", "Drop");
        Assert.Null(Object.FindObjectOfType<LootBag>());

        Drag("Slot 1", "Drop");
        Assert.True(Bag.IsSlotEmpty(ItemType.Usable, 0, 0));
        Assert.Equal("Usable 0 x3", Items(Object.FindObjectOfType<LootBag>().GetComponent<ItemContainer>()));
        Click("Close Inventory");
    }

    [Fact]
    public void TheStatsShownAreThoseOfTheClassShown()
    {
        Player.ClassManager.UnlockPlayerClass(PlayerClassType.Mage);
        Press("Inventory");
        // The stat field shows the max health of the class on screen; NotEqual makes sure the
        // Warrior and Mage values can be told apart.
        Assert.Equal("Health: " + Player.ClassManager.Warrior.Stats.MaxHealth, Object.FindObjectOfType<UIInventoryStatField>().GetComponent<Text>().text);
        Click("Next Class");
        Assert.Equal("Health: " + Player.ClassManager.Mage.Stats.MaxHealth, Object.FindObjectOfType<UIInventoryStatField>().GetComponent<Text>().text);
        Assert.NotEqual(Player.ClassManager.Warrior.Stats.MaxHealth, Player.ClassManager.Mage.Stats.MaxHealth);
        Click("Close Inventory");
    }

    GameObject Harvestable<T>(string name, float x, Action<UnityEvent> listen) where T : MonoBehaviour
    {
        // Created inactive at (x, 0, −50) with a trigger collider, and its m_onHarvest is set
        // before activation, so the component starts with the test's listener.
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = new Vector3(x, 0, -50);
        go.AddComponent<BoxCollider>().isTrigger = true;
        var onHarvest = new UnityEvent();
        listen(onHarvest);
        Scenes.Set(go.AddComponent<T>(), "m_onHarvest", onHarvest);
        go.SetActive(true);
        return go;
    }

    [Fact]
    public void AHealingPlantAndAnObjectPickupFireOnce()
    {
        int plants = 0, pickups = 0;
        GameObject plant = Harvestable<HealingPlant>("plant", 0, e => e.AddListener(() => plants++));
        GameObject apple = Harvestable<GameObjectPickup>("apple", 10, e => e.AddListener(() => pickups++));
        // Each object is used twice with a walk away in between. Its collider is off after the
        // first harvest, so the second press adds nothing and the counts end at (1, 1).
        foreach (GameObject thing in new[] { plant, apple })
        {
            Walk(thing);
            Press("Interact");
            WalkAway();
            Walk(thing);
            Press("Interact");
            Assert.False(thing.GetComponent<Collider>().enabled);
        }
        Assert.Equal((1, 1), (plants, pickups));
    }

    [Fact]
    public void TheXPPickupGivesXPThenReturnsAfter15SecondsAndStartGoldIsGivenOnce()
    {
        var orb = new GameObject("orb");
        orb.transform.position = new Vector3(0, 0, -50);
        orb.AddComponent<BoxCollider>().isTrigger = true;
        orb.AddComponent<MeshRenderer>();
        orb.AddComponent<AssignExperienceToPlayer>();
        Walk(orb);
        // Touching the orb gives a third of the level-2 experience (integer division) plus 10.
        Assert.Equal(RPGUtils.FORMULA_LevelUpExperience(2) / 3 + 10, Player.Character.Experience);
        WalkAway();
        // At 14.5 seconds the collider is still off. One second later, past 15 seconds, the
        // renderer is back on.
        Seconds(14.5f);
        Assert.False(orb.GetComponent<Collider>().enabled);
        Seconds(1f);
        Assert.True(orb.GetComponent<Renderer>().enabled);

        new GameObject("start gold").AddComponent<AssignStartGoldToPlayer>().gold = 100;
        Frames(3);
        // Three frames after the start gold component is added, the bag holds exactly 100 gold, so
        // it was given once.
        Assert.Equal(100, Bag.Gold);
    }
}
