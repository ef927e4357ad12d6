// The things of the World scene: a chest, gold and item pickups, a locked door with its key, a
// world-map gate with its key, a merchant with a shop, the player's gem shop and loot bag, and the
// windows of containers, shops and the inventory.
using System;
using System.Collections.Generic;
using System.IO;
using Beldavik.UI;
using DarkTonic.MasterAudio;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the World's interactive things along the row at z 50, from x 10 to 80. It works on
    /// the player returned by PlayerController.GetInstance: its Inventory gets the loot bag prefab,
    /// its m_gemItemShop gets the gem shop, and the gem shop becomes its child.
    /// </summary>
    static void BuildWorldThings()
    {
        PlayerController player = PlayerController.GetInstance();
        // Makes one Master Audio group per name on the SFX bus, each with a single variation
        // playing an empty half-second clip. The chest below names two of these groups.
        foreach (string sound in new[] { "ChestOpen", "ChestClose", "Potion", "ChangeClass" })
        {
            var group = new GameObject(sound);
            group.AddComponent<MasterAudioGroup>().busName = "SFX";
            Child(group, sound + " 1").AddComponent<SoundGroupVariation>().VarAudio.clip = new AudioClip { length = 0.5f };
        }

        // The loot bag and the chest share this one container window prefab.
        GameObject containerWindow = ContainerWindow();
        var bag = new GameObject("Loot Bag").AsPrefab();
        Trigger(bag);
        Pages(bag, 1, 6);
        Set(bag.AddComponent<LootBag>(), "m_containerUIPrefab", containerWindow);
        Set(player.Inventory, "m_lootBagPrefab", bag);

        // The chest's first page holds 3 of usable 0 in slot 0 and 1 of equipable 4 in slot 1.
        GameObject chest = Thing("Chest", 10);
        ItemContainer chestItems = Pages(chest, 1, 6);
        chestItems.Pages[0].items[0] = new ItemStack { itemType = ItemType.Usable, id = 0, stackSize = 3 };
        chestItems.Pages[0].items[1] = new ItemStack { itemType = ItemType.Equipable, id = 4, stackSize = 1 };
        var chestComponent = chest.AddComponent<Chest>();
        // The animator sits on the lid, so its clip events reach components on the lid's object.
        // The helper there points back at the chest.
        var lid = Child(chest, "Lid");
        Set(lid.AddComponent<ChestAnimEventHelper>(), "m_chest", chestComponent);
        Set(chestComponent, "m_animator", OpenAndClose(lid, "OnChestOpened", "OnChestClosed"));
        Set(chestComponent, "m_containerUIPrefab", containerWindow);
        // These names must match groups made in the loop at the top of this method.
        Set(chestComponent, "m_openingSoundGroup", "ChestOpen");
        Set(chestComponent, "m_closingSoundGroup", "ChestClose");
        chest.SetActive(true);

        // PickupGold has no fields set here, so the pouch is activated as soon as the component is
        // added.
        Thing("Gold Pouch", 20).AddComponent<PickupGold>().gameObject.SetActive(true);
        ItemPickup("Crypt Key", 30, 4);
        GameObject door = Thing("Crypt Door", 40);
        var dungeonDoor = door.AddComponent<DungeonDoor>();
        Set(dungeonDoor, "m_requireKey", true);
        // Key id 4 is the usable id that the Crypt Key pickup at x 30 gives.
        Set(dungeonDoor, "m_keyID", 4);
        Set(dungeonDoor, "m_animator", OpenAndClose(door, "OnDoorOpened", "OnDoorClosed"));
        door.SetActive(true);

        ItemPickup("North Gate Key", 50, 5);
        GameObject gate = Thing("North Gate", 60);
        var worldMapGate = gate.AddComponent<WorldMapGate>();
        // The gate's key id is read from the worldMapKeyID of usable 5, the North Gate Key
        // pickup's item, rather than from the item id itself. The item database is read while
        // building.
        Set(worldMapGate, "m_keyID", ItemDatabase.GetUsable(5).worldMapKeyID);
        Set(worldMapGate, "m_animator", OpenAndClose(gate, "OnDoorOpened", "OnDoorClosed"));
        gate.SetActive(true);

        var lootSource = Inactive("Scarecrow");
        lootSource.transform.position = new Vector3(80, 0, 50);
        var scarecrow = lootSource.AddComponent<AICharacter>();
        // Prey: neutral to the player, who targets it only by hitting it, so standing beside it starts no fight.
        Set(scarecrow, "m_faction", Faction.Prey);
        // Uses the same 10 m range sensor on the 'character' aspect as the bandit. The bandit's
        // rig adds that aspect.
        Set(scarecrow, "m_startHealth", 30);
        // A passive mind, ever wary (fleeing), so a neutral it senses stays its opponent: whoever hits it
        // keeps fighting it until it dies, and it lets them go then.
        lootSource.AddComponent<AICombatController>();
        var ai = lootSource.AddComponent<RAIN.Core.AIRig>().AI;
        ai.Senses.Add(new RAIN.Perception.Sensors.RangeSensor { AspectName = "character", Range = 10f });
        ai.WorkingMemory.SetItem("isFleeing", true);
        ai.AddCustomElement<AIPassiveCombatModule>();
        // The box is centred 1 m up and is 2 m tall, so it spans from the ground to 2 m.
        var hitbox = Child(lootSource, "hitbox");
        var box = hitbox.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 1, 0);
        box.size = new Vector3(1, 2, 1);
        hitbox.AddComponent<CharacterHitbox>();
        // The drops give a bag, 20 gold and 50 XP.
        AddLootDrops(lootSource);
        lootSource.SetActive(true);

        BuildMerchant(70, player);
        var gemShop = Inactive("Gem Shop");
        // With worldPositionStays false, the gem shop keeps its local transform under the player
        // and moves with it.
        gemShop.transform.SetParent(player.transform, false);
        // Tier 1 sells potions and a helmet, tier 2 the north gate key and gauntlets of level 5.
        JsonUtility.FromJsonOverwrite(@"{ ""levelRange"": 2, ""itemTiers"": [
            { ""name"": ""Starter"", ""items"": [ { ""itemType"": ""Usable"", ""id"": 0, ""stackSize"": 5 }, { ""itemType"": ""Equipable"", ""id"": 5, ""stackSize"": 1 } ] },
            { ""name"": ""North"", ""items"": [ { ""itemType"": ""Usable"", ""id"": 5, ""stackSize"": 1 }, { ""itemType"": ""Equipable"", ""id"": 8, ""stackSize"": 1 } ] } ] }",
            gemShop.AddComponent<GemShop>());
        Set(player, "m_gemItemShop", gemShop.GetComponent<GemShop>());
        gemShop.SetActive(true);

        // The inventory screen gets one item slot per slot of an inventory page.
        BuildInventoryScreen(player.Inventory.MaxSlotsPerPage);
    }

    /// <summary>Drops for a killable character: a bag with potions and a helmet, gold and XP.</summary>
    public static void AddLootDrops(GameObject character)
    {
        // Entries: 2 of usable 0, and equipable 5 with no quantity given.
        Set(character.AddComponent<DropLoot>(), "m_entries", new List<DropLoot.LootEntry>
        {
            new DropLoot.LootEntry { name = "potions", itemType = ItemType.Usable, itemID = 0, quantity = 2 },
            new DropLoot.LootEntry { name = "helmet", itemType = ItemType.Equipable, itemID = 5 }
        });
        var gold = character.AddComponent<DropGold>();
        // The minimum and maximum are equal, so the range holds only the value 20.
        Set(gold, "m_minGold", 20);
        Set(gold, "m_maxGold", 20);
        Set(character.AddComponent<DropXP>(), "m_amount", 50);
    }

    static void BuildMerchant(float x, PlayerController player)
    {
        GameObject merchant = Thing("Merchant", x);
        var shop = merchant.AddComponent<ItemShop>();
        // The page has eight slots. Every id starts at -1 before the first three are filled, so
        // the five empty slots differ from id 0, the usable the first stack holds.
        var page = new ItemShop.Page { items = new ItemStack[8] };
        for (int i = 0; i < page.items.Length; i++) page.items[i].id = -1;
        page.items[0] = new ItemStack { itemType = ItemType.Usable, id = 0, stackSize = 10 };
        page.items[1] = new ItemStack { itemType = ItemType.Usable, id = 1, stackSize = 10 };
        page.items[2] = new ItemStack { itemType = ItemType.Equipable, id = 1, stackSize = 1 };
        // This matches the page's eight items.
        Set(shop, "m_maxSlotsPerPage", 8);
        Set(shop, "m_pages", new List<ItemShop.Page> { page });
        Set(shop, "m_sellValue", 0.5f);

        var window = new GameObject("Shop Window").AsPrefab();
        window.AddComponent<Canvas>();
        var screen = window.AddComponent<UIItemShopScreen>();
        Set(screen, "m_shopSlots", Buttons(window, "Shop Slot", page.items.Length));
        // The button count is (usable pages + equipable pages) × slots per page. For example, 1
        // page and 1 page of 6 slots gives 12 buttons.
        Set(screen, "m_inventorySlots", Buttons(window, "Bag Slot", (player.Inventory.GetPageCount(ItemType.Usable) + player.Inventory.GetPageCount(ItemType.Equipable)) * player.Inventory.MaxSlotsPerPage));
        Set(screen, "m_goldField", Child(window, "Shop Gold").AddComponent<Text>());
        Set(screen, "m_closeButton", NewButton(window, "Close Shop", "Close"));
        Set(merchant.AddComponent<Merchant>(), "m_shopUIPrefab", window);
        // The merchant talks through its own conversation, named "Merchant", when the player
        // interacts.
        TalksOnInteract(merchant, "Merchant");
        merchant.AddComponent<DisableUIDuringConversation>();
        merchant.SetActive(true);
    }

    /// <summary>The inventory screen, a state of the menus, with its dialog box.</summary>
    static void BuildInventoryScreen(int slotsPerPage)
    {
        var menus = Inactive("Menus");
        menus.AddComponent<Canvas>();
        var dialogBox = Child(menus, "Dialog Box").AddComponent<UIDialogBox>();
        Set(dialogBox, "m_message", Child(dialogBox.gameObject, "Dialog Message").AddComponent<Text>());
        Set(dialogBox, "m_okButton", NewButton(dialogBox.gameObject, "OK", "OK"));
        // The dialog box is hidden only after its message and OK button are built.
        dialogBox.gameObject.SetActive(false);

        var screen = Child(menus, "Inventory").AddComponent<UIInventoryScreen>();
        var content = Child(screen.gameObject, "Content");
        Set(screen, "m_id", 1);
        Set(screen, "m_content", content);
        Set(screen, "m_menuStateMachine", menus.AddComponent<MenuStateMachine>());
        Set(screen, "m_dialogBox", dialogBox);
        // The stats are read from Data/inventory_stats.xml beside the program. If the file is
        // missing, File.ReadAllText throws and the build stops here.
        Set(screen, "m_statData", new TextAsset { text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "inventory_stats.xml")) });
        Set(screen, "m_classIcon", Child(content, "Class Icon").AddComponent<Image>());
        Set(screen, "m_goldField", Child(content, "Gold").AddComponent<Text>());
        Set(screen, "m_itemName", Child(content, "Item Name").AddComponent<Text>());
        Set(screen, "m_itemLevel", Child(content, "Item Level").AddComponent<Text>());
        Set(screen, "m_itemDescription", Child(content, "Item Description").AddComponent<Text>());
        Set(screen, "m_itemStats", Child(content, "Item Stats").AddComponent<Text>());
        Set(screen, "m_inventoryPage", Child(content, "Page").AddComponent<Text>());
        Set(screen, "m_dropSlot", Child(content, "Drop").AddComponent<UIInventoryDropSlot>());
        // The stat field is a hidden template under Stats, and its own Text is its m_text.
        var statField = Child(Child(content, "Stats"), "Stat");
        Set(statField.AddComponent<UIInventoryStatField>(), "m_text", statField.AddComponent<Text>());
        statField.SetActive(false);
        Set(screen, "m_statFieldTemplate", statField);

        var equipSlotsParent = Child(content, "equip_slots");
        // Makes one equip slot per value of PlayerEquipSlotType, named with the value in
        // lowercase, so a new enum value adds a slot.
        var equipTypes = (PlayerEquipSlotType[])Enum.GetValues(typeof(PlayerEquipSlotType));
        var equipSlots = new UIInventoryEquipSlot[equipTypes.Length];
        for (int i = 0; i < equipTypes.Length; i++)
        {
            equipSlots[i] = Child(equipSlotsParent, equipTypes[i].ToString().ToLowerInvariant()).AddComponent<UIInventoryEquipSlot>();
            Set(equipSlots[i], "m_equipType", equipTypes[i]);
            Set(equipSlots[i], "m_icon", Child(equipSlots[i].gameObject, "Icon").AddComponent<Image>());
            Set(equipSlots[i], "m_selection", Hidden(equipSlots[i].gameObject, "Selection"));
        }
        Set(screen, "m_equipSlots", equipSlots);

        var itemSlotsParent = Child(content, "items");
        // There are slotsPerPage item slots, named Slot 1 to Slot n, each with its own count Text
        // and hidden selection.
        var itemSlots = new UIInventoryItemSlot[slotsPerPage];
        for (int i = 0; i < itemSlots.Length; i++)
        {
            itemSlots[i] = Child(itemSlotsParent, "Slot " + (i + 1)).AddComponent<UIInventoryItemSlot>();
            Set(itemSlots[i], "m_icon", Child(itemSlots[i].gameObject, "Icon").AddComponent<Image>());
            Set(itemSlots[i], "m_stackSize", Child(itemSlots[i].gameObject, "Slot " + (i + 1) + " Count").AddComponent<Text>());
            Set(itemSlots[i], "m_selection", Hidden(itemSlots[i].gameObject, "Selection"));
        }
        Set(screen, "m_itemSlots", itemSlots);

        // Tab 0 shows Usable items and tab 1, the Gear Tab, shows Equipable items.
        var tabs = new UIInventoryItemTab[2];
        for (int i = 0; i < tabs.Length; i++)
        {
            tabs[i] = Child(content, i == 0 ? "Usables Tab" : "Gear Tab").AddComponent<UIInventoryItemTab>();
            Set(tabs[i], "m_content", i == 0 ? ItemType.Usable : ItemType.Equipable);
            Set(tabs[i], "m_highlight", Hidden(tabs[i].gameObject, "Highlight"));
        }
        Set(screen, "m_itemTabs", tabs);

        // Each button's name and label are the same. Its onClick gets a persistent listener
        // calling the screen's method of the paired name.
        foreach (var (name, method) in new[] { ("Next Page", "ShowNextInventoryPage"), ("Previous Page", "ShowPreviousInventoryPage"),
                     ("Next Class", "ShowNextPlayerClass"), ("Previous Class", "ShowPreviousPlayerClass"), ("Close Inventory", "Close") })
        {
            NewButton(content, name, name).onClick.AddPersistentListener(screen, method);
        }
        // The content starts hidden, and the menus object is activated last.
        content.SetActive(false);
        menus.SetActive(true);
    }

    /// <summary>The window of a chest or a loot bag: a button per slot, Take All and Close.</summary>
    static GameObject ContainerWindow()
    {
        var window = new GameObject("Container Window").AsPrefab();
        window.AddComponent<Canvas>();
        var screen = window.AddComponent<UIItemContainerScreen>();
        // This has six slot buttons, Container Slot 1 to 6.
        Set(screen, "m_slots", Buttons(window, "Container Slot", 6));
        Set(screen, "m_takeAllButton", NewButton(window, "Take All", "Take All"));
        Set(screen, "m_closeButton", NewButton(window, "Close Container", "Close"));
        return window;
    }

    /// <summary>An Animator whose Open and Close clips (a second each, a plain choice) send their event as they end.</summary>
    static Animator OpenAndClose(GameObject go, string opened, string closed)
    {
        var animator = go.AddComponent<Animator>();
        AddClip(animator, "Open", 1f, opened);
        AddClip(animator, "Close", 1f, closed);
        return animator;
    }

    /// <summary>Gives the Animator a clip started by the parameter that sends the event just before it ends.</summary>
    static void AddClip(Animator animator, string parameter, float length, string evt)
    {
        var clip = new AnimationClip { name = parameter, length = length };
        // The event fires 0.05 s before the end. That is 0.95 s for a 1 s clip, and 1.45 s for the
        // 1.5 s ShowCritical clip.
        clip.AddEvent(new AnimationEvent { time = length - 0.05f, functionName = evt });
        animator.AddClip(parameter, clip);
    }

    /// <summary>An object at x along the row of things (z 50), with a trigger the player walks into; inactive until its fields are set.</summary>
    static GameObject Thing(string name, float x)
    {
        var go = Inactive(name);
        // Every thing sits on the z 50 row, so x alone sets its place.
        go.transform.position = new Vector3(x, 0, 50);
        Trigger(go);
        return go;
    }

    static void Trigger(GameObject go)
    {
        var trigger = go.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        // The trigger is a 3 m cube around the object's origin, reaching 1.5 m on each side.
        trigger.size = new Vector3(3, 3, 3);
    }

    static void ItemPickup(string name, float x, int usableID)
    {
        GameObject go = Thing(name, x);
        // The pickup's id is a usable item id, and nothing else needs setting, so it is activated
        // straight away.
        Set(go.AddComponent<PickupLoot>(), "m_itemID", usableID);
        go.SetActive(true);
    }

    static GameObject Hidden(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        // The child is created and then deactivated, so a screen can show it later, such as a
        // selection mark or highlight.
        go.SetActive(false);
        return go;
    }

    /// <summary>A button whose label is a Text of the same name.</summary>
    static Button NewButton(GameObject parent, string name, string label)
    {
        GameObject go = Child(parent, name);
        // The Text is added to the same object as the Button, before it.
        go.AddComponent<Text>().text = label;
        return go.AddComponent<Button>();
    }

    static Button[] Buttons(GameObject parent, string name, int count)
    {
        var buttons = new Button[count];
        // Buttons are numbered from 1 with empty labels, such as "Shop Slot 1" to "Shop Slot 8"
        // for a count of 8.
        for (int i = 0; i < count; i++) buttons[i] = NewButton(parent, name + " " + (i + 1), "");
        return buttons;
    }
}
