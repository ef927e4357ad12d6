/*
 * Runs the inventory menu: a menu state that pauses time while open and shows one player class's
 * equipment, a paged grid of usable or equipable items, the gold total and the details of a single
 * selected slot. Start wires the inventory's change events and every slot, tab and drop-zone event
 * to handlers here, and builds stat rows from an XML asset; OnDestroy removes the same
 * subscriptions. Clicks, double clicks, drags and drops call into the Inventory to use, move,
 * merge, equip, unequip or drop items into a loot bag, then repaint slots, stats and sounds.
 * Shared state is the viewed class, the content type, the zero-based page, and at most one
 * selected slot across both slot groups, held as an index with -1 for none.
 */
using DarkTonic.MasterAudio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using TeamUtility.IO;

namespace Beldavik.UI
{
    /* CLASS : UIInventoryScreen
     * -------------------------
     * 
     */
    public class UIInventoryScreen : MenuState
    {
        //
        // PARAMETERS
        // ----------
        #region PARAMETERS
        [Header("Parameters")]
        [SerializeField] private MenuStateMachine m_menuStateMachine;
        /// <summary>
        /// Modal box used to refuse a mount change while the player is riding.
        /// </summary>
        [SerializeField] private UIDialogBox m_dialogBox;
        /// <summary>
        /// XML text whose root holds Stat elements; CreateStatFields turns each into one stat row.
        /// </summary>
        [SerializeField] private TextAsset m_statData;
        #endregion

        //
        // COMPONENTS
        // ----------
        #region COMPONENTS
        [SerializeField] private Image m_classIcon;
        /// <summary>
        /// Shows the inventory gold; set once in Start and then kept current by
        /// HandleGoldValueChanged.
        /// </summary>
        [SerializeField] private Text m_goldField;
        [SerializeField] private Text m_itemName;
        [SerializeField] private Text m_itemLevel;
        [SerializeField] private Text m_itemDescription;
        [SerializeField] private Text m_itemStats;
        /// <summary>
        /// Page label in the form "current/total", with the current page shown one-based, for
        /// example "1/3" on page index 0 of three pages.
        /// </summary>
        [SerializeField] private Text m_inventoryPage;
        /// <summary>
        /// Drop zone outside the slots; dropping an item here moves it into a loot bag.
        /// </summary>
        [SerializeField] private UIInventoryDropSlot m_dropSlot;
        /// <summary>
        /// Row cloned once per Stat element; the clones are parented beside it and activated.
        /// </summary>
        [SerializeField] private GameObject m_statFieldTemplate;
        /// <summary>
        /// Each slot's ID is set to its array index in Start, so m_selectedEquipSlot can index this
        /// array directly.
        /// </summary>
        [SerializeField] private UIInventoryEquipSlot[] m_equipSlots;
        /// <summary>
        /// Each slot's ID is set to its array index in Start; that ID is also the slot index within
        /// the current inventory page.
        /// </summary>
        [SerializeField] private UIInventoryItemSlot[] m_itemSlots;
        [SerializeField] private UIInventoryItemTab[] m_itemTabs;
        #endregion

        //
        // FIELDS
        // ------
        #region FIELDS
        private List<UIInventoryStatField> m_statFields;
        /// <summary>
        /// Found through the singleton in Start; also supplies the class manager, inventory and
        /// character components and the riding check in HandleOnEquip.
        /// </summary>
        private PlayerController m_playerController;
        private PlayerClassManager m_classManager;
        /// <summary>
        /// Supplies the character level used to colour the level line in ShowItemStats.
        /// </summary>
        private ILeveledCharacter m_playerCharacter;
        private Inventory m_inventory;
        /// <summary>
        /// Current loot bag reused across drops until it is full; cleared on exit so the next
        /// session starts a new one.
        /// </summary>
        private ItemContainer m_lootBag;
        /// <summary>
        /// Which item kind the grid shows; the grid, page count, tabs and slot-change filter all
        /// depend on it.
        /// </summary>
        private ItemType m_currentContent;
        /// <summary>
        /// Class whose equipment and stats are shown; set to the manager's current class on entry
        /// but changed by the class arrows, so it can differ from the active class.
        /// </summary>
        private PlayerClass m_playerClass;
        /// <summary>
        /// Index into m_equipSlots of the selected equip slot, or -1 when none; at most one of this
        /// and m_selectedItemSlot is ever 0 or above.
        /// </summary>
        private int m_selectedEquipSlot;
        /// <summary>
        /// Index into m_itemSlots of the selected item slot on the current page, or -1 when none.
        /// </summary>
        private int m_selectedItemSlot;
        /// <summary>
        /// Zero-based page within the current content type; reset to 0 on entry and on every
        /// content switch.
        /// </summary>
        private int m_currentPage;
        #endregion

        //
        // EVENTS
        // ------
        #region EVENTS
        public event Action<ItemType> ContentChanged;
        #endregion

        //
        // MONOBEHAVIOR
        // ------------
        #region MONOBEHAVIOR
        void Start()
        {
            // Find player controller, class manager, character stat system and inventory
            //
            m_playerController = PlayerController.GetInstance();

            // All three components live on the player object, so the player controller must exist
            // before Start.
            m_classManager = m_playerController.GetComponent<PlayerClassManager>();
            m_inventory = m_playerController.GetComponent<Inventory>();
            m_playerCharacter = m_playerController.GetComponent<ILeveledCharacter>();

            // Initialize fields
            //
            m_currentContent = ItemType.Usable;
            // No loot bag yet; GetLootBag creates one on the first drop.
            m_lootBag = null;
            m_goldField.text = m_inventory.Gold.ToString();
            m_selectedEquipSlot = -1;
            m_selectedItemSlot = -1;
            m_currentPage = 0;
            // Placeholder class until OnEnter replaces it with the manager's current class.
            m_playerClass = m_classManager.GetPlayerClass(PlayerClassType.Warrior);
            m_statFields = new List<UIInventoryStatField>();

            // HOOK-UP AND INITIALIZE EVENTS
            //
            m_inventory.GoldValueChanged += HandleGoldValueChanged;
            // Keeps the visible page in step with inventory changes; HandleItemSlotChanged ignores
            // changes on other pages or content types.
            m_inventory.SlotChanged += HandleItemSlotChanged;
            // When equipping one item forces another out, the inventory names the equip slot type
            // to empty.
            m_inventory.ConflictingItemUnequipped += ClearConflictingEquipSlotContent;

            m_dropSlot.OnDropEquippedItem += HandleOnDropEquippedItem;
            m_dropSlot.OnDropInventoryItem += HandleOnDropInventoryItem;

            // The loop index becomes the slot ID, which the selection indices and
            // DeselectCurrentEquipSlot rely on.
            for(int i = 0; i < m_equipSlots.Length; i++)
            {
                m_equipSlots[i].ID = i;
                m_equipSlots[i].Clicked += HandleEquipSlotClicked;
                m_equipSlots[i].DragStarted += HandleEquipSlotDragStarted;
                m_equipSlots[i].OnEquip += HandleOnEquip;
            }

            // Item slot IDs double as slot positions within the page passed to every Inventory
            // call.
            for(int i = 0; i < m_itemSlots.Length; i++)
            {
                m_itemSlots[i].ID = i;
                m_itemSlots[i].Clicked += HandleItemSlotClicked;
                m_itemSlots[i].DoubleClicked += HandleItemSlotDoubleClicked;
                m_itemSlots[i].ItemDropReceived += HandleItemDropReceived;
                m_itemSlots[i].EquipDropReceived += HandleOnUnequip;
            }

            foreach(var tab in m_itemTabs)
            {
                tab.Clicked += HandleItemTabClicked;
            }

            // Create stat fields
            //
            CreateStatFields();

            // Hide item stats
            //
            HideItemStats();
        }

        void Update()
        {
            // Only opening is polled here; closing goes through Close.
            if(IsOpen == false && InputManager.GetButtonDown("Inventory"))
            {
                Open();
            }
        }

        // Create stat fields dynamically using values defined
        // in the _statData_ XML file.
        //
        void CreateStatFields()
        {
            // Parses the whole asset each time; called once, from Start.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(m_statData.text);

            // Only direct children of the root named Stat are read; other elements are ignored.
            XmlNodeList stats = doc.DocumentElement.SelectNodes("Stat");
            foreach(XmlNode stat in stats)
            {
                // Each Stat element must carry both a type and a content attribute, because their
                // Value is read directly; a type that does not match a CharacterStatID is skipped.
                object typeVal = Utility.ToEnum(stat.Attributes["type"].Value, typeof(CharacterStatID));
                if(typeVal == null) continue;
                
                string fieldContent = stat.Attributes["content"].Value;

                // The clone is parented with worldPositionStays false so it takes the template's
                // local layout, and activated because only the clone is switched on here.
                GameObject fieldObject = GameObject.Instantiate(m_statFieldTemplate);
                fieldObject.SetActive(true);
                fieldObject.transform.SetParent(m_statFieldTemplate.transform.parent, false);
                
                UIInventoryStatField statField = fieldObject.GetComponent<UIInventoryStatField>();
                statField.Initialize((CharacterStatID)typeVal, fieldContent);

                m_statFields.Add(statField);
            }
        }

        /// <summary>
        /// Removes exactly the subscriptions made in Start so the inventory and slots stop calling
        /// into a destroyed screen.
        /// </summary>
        void OnDestroy()
        {
            // UNHOOK EVENTS
            //
            if(m_inventory != null)
            {
                m_inventory.GoldValueChanged -= HandleGoldValueChanged;
                m_inventory.SlotChanged -= HandleItemSlotChanged;
                m_inventory.ConflictingItemUnequipped -= ClearConflictingEquipSlotContent;
            }

            m_dropSlot.OnDropEquippedItem -= HandleOnDropEquippedItem;
            m_dropSlot.OnDropInventoryItem -= HandleOnDropInventoryItem;

            for(int i = 0; i < m_equipSlots.Length; i++)
            {
                m_equipSlots[i].Clicked -= HandleEquipSlotClicked;
                m_equipSlots[i].DragStarted -= HandleEquipSlotDragStarted;
                m_equipSlots[i].OnEquip -= HandleOnEquip;
            }

            for(int i = 0; i < m_itemSlots.Length; i++)
            {
                m_itemSlots[i].Clicked -= HandleItemSlotClicked;
                m_itemSlots[i].DoubleClicked -= HandleItemSlotDoubleClicked;
                m_itemSlots[i].ItemDropReceived -= HandleItemDropReceived;
                m_itemSlots[i].EquipDropReceived -= HandleOnUnequip;
            }

            foreach(var tab in m_itemTabs)
            {
                tab.Clicked -= HandleItemTabClicked;
            }
        }
        #endregion

        //
        // INVENTORY STATE
        // ---------------
        #region INVENTORY_STATE
        public override void OnEnter()
        {
            // Pause is taken here and released in OnExit, so each enter must be matched by an
            // exit.
            base.OnEnter();

            TimeManager.Pause();

            // Each opening starts on the class the player is actually using, even if the arrows
            // showed another one last time.
            m_playerClass = m_classManager.CurrentClass;
            m_classIcon.sprite = m_playerClass.Icon;
            m_currentPage = 0;
            m_currentContent = ItemType.Usable;
            // The page count is asked for the content type just chosen; with the page at index 0
            // and four pages the label reads "1/4".
            m_inventoryPage.text = string.Format("{0}/{1}", m_currentPage+1, m_inventory.GetPageCount(m_currentContent));
            
            // Stats, equip slots and item grid are all redrawn from m_playerClass and the
            // inventory, so changes made while closed appear on entry.
            UpdateCharacterStats();
            UpdateEquipSlots();
            UpdateItemSlots();
            UpdateCharacterStats();
            // Tells the tabs and any listener that the grid is back on usable items.
            RaiseContentChangedEvent();
        }

        public override void OnExit()
        {
            base.OnExit();

            TimeManager.UnPause();

            // The next session creates a fresh loot bag rather than filling one from an earlier
            // visit.
            m_lootBag = null;
            // Clears both selections and hides the detail panel so a reopened screen starts with
            // nothing selected.
            DeselectCurrentEquipSlot();
            DeselectCurrentItemSlot();
        }
        #endregion

        //
        // INVENTORY COMMANDS
        // ------------------
        #region INVENTORY_COMMANDS
        public void Open()
        {
            // Checking IsOpen keeps the same state from being pushed twice.
            if(IsOpen == false)
            {
                m_menuStateMachine.PushState(ID);
            }
        }

        /// <summary>
        /// Pops whatever state is on top of the machine, which is this screen while IsOpen is true.
        /// </summary>
        public void Close()
        {
            if(IsOpen == true)
            {
                m_menuStateMachine.PopState();
            }
        }

        public void ShowNextInventoryPage()
        {
            // Stops at the last page: with 3 pages, index 2 is the last, so a call at index 2
            // changes nothing.
            if(m_currentPage < (m_inventory.GetPageCount(m_currentContent) - 1))
            {
                m_currentPage++;

                m_inventoryPage.text = string.Format("{0}/{1}", m_currentPage+1, m_inventory.GetPageCount(m_currentContent));

                // Slot indices are positions on a page, so a kept selection would point at a
                // different item on the new page.
                if(m_selectedItemSlot >= 0)
                {
                    DeselectCurrentItemSlot();
                }

                UpdateItemSlots();
            }
        }

        public void ShowPreviousInventoryPage()
        {
            // Stops at the first page; at index 0 the call does nothing.
            if(m_currentPage > 0)
            {
                m_currentPage--;

                m_inventoryPage.text = string.Format("{0}/{1}", m_currentPage+1, m_inventory.GetPageCount(m_currentContent));

                if(m_selectedItemSlot >= 0)
                {
                    DeselectCurrentItemSlot();
                }

                UpdateItemSlots();
            }
        }

        /// <summary>
        /// Cycles the viewed class without changing the class the player uses; nothing happens when
        /// no other class is unlocked.
        /// </summary>
        public void ShowNextPlayerClass()
        {
            PlayerClassType? nextClass = this.GetNextPlayerClass(m_playerClass.Type);
            if(nextClass.HasValue == true)
            {
                m_playerClass = m_classManager.GetPlayerClass(nextClass.Value);
                m_classIcon.sprite = m_playerClass.Icon;

                // The equip slots are about to be refilled with the new class's gear, so the old
                // equip selection no longer applies.
                if(m_selectedEquipSlot >= 0)
                {
                    DeselectCurrentEquipSlot();
                }

                // Reselecting the same item slot redraws its details, whose level and name colours
                // for equipables depend on the viewed class.
                if(m_selectedItemSlot >= 0)
                {
                    SelectItemSlot(m_itemSlots[m_selectedItemSlot]);
                }

                UpdateEquipSlots();
                UpdateCharacterStats();
            }
        }

        /// <summary>
        /// Same as ShowNextPlayerClass but walks the class order backwards.
        /// </summary>
        public void ShowPreviousPlayerClass()
        {
            PlayerClassType? previousClass = this.GetPreviousPlayerClass(m_playerClass.Type);
            if(previousClass.HasValue == true)
            {
                m_playerClass = m_classManager.GetPlayerClass(previousClass.Value);
                m_classIcon.sprite = m_playerClass.Icon;
                
                if(m_selectedEquipSlot >= 0)
                {
                    DeselectCurrentEquipSlot();
                }

                if(m_selectedItemSlot >= 0)
                {
                    SelectItemSlot(m_itemSlots[m_selectedItemSlot]);
                }

                UpdateEquipSlots();
                UpdateCharacterStats();
            }
        }
        
        /// <summary>
        /// Switching to the content already shown does nothing, so the page and selection survive a
        /// click on the active tab.
        /// </summary>
        void ShowContent(ItemType type)
        {
            if(m_currentContent != type)
            {
                m_currentContent = type;
                // Pages belong to one content type, so the page restarts at 0.
                m_currentPage = 0;
                m_inventoryPage.text = string.Format("{0}/{1}", m_currentPage+1, m_inventory.GetPageCount(m_currentContent));

                if(m_selectedItemSlot >= 0)
                {
                    DeselectCurrentItemSlot();
                    HideItemStats();
                }

                UpdateItemSlots();
                RaiseContentChangedEvent();
            }
        }

        /// <summary>
        /// Each equip slot is filled from the matching field of m_playerClass or cleared when that
        /// field is null; slot types not listed in the switch are left as they are.
        /// </summary>
        void UpdateEquipSlots()
        {
            foreach(var slot in m_equipSlots)
            {
                switch(slot.EquipType)
                {
                    // UPDATE WEAPON SLOT
                    case PlayerEquipSlotType.Weapon:
                        // A weapon of type Fists is shown as an empty slot, the same as no weapon.
                        if(m_playerClass.weapon != null && m_playerClass.weapon.type != EquipableType.Fists)
                        {
                            slot.SetContent(ItemType.Equipable, m_playerClass.weapon.id, m_playerClass.weapon.equipSlotIcon);
                        }
                        else
                        {
                            ClearEquipSlotContent(slot);
                        }
                        break;
                        
                    // UPDATE QUICKSWAP WEAPON SLOT
                    case PlayerEquipSlotType.QuickSwapWeapon:
                        if(m_playerClass.quickSwapWeapon != null && m_playerClass.quickSwapWeapon.type != EquipableType.Fists)
                        {
                            slot.SetContent(ItemType.Equipable, m_playerClass.quickSwapWeapon.id, m_playerClass.quickSwapWeapon.equipSlotIcon);
                        }
                        else
                        {
                            ClearEquipSlotContent(slot);
                        }
                        break;

                    // UPDATE TORSO SLOT
                    case PlayerEquipSlotType.Torso:
                        if(m_playerClass.torso != null)
                        {
                            slot.SetContent(ItemType.Equipable, m_playerClass.torso.id, m_playerClass.torso.equipSlotIcon);
                        }
                        else
                        {
                            ClearEquipSlotContent(slot);
                        }
                        break;
                        
                    // UPDATE HEAD SLOT
                    case PlayerEquipSlotType.Helmet:
                        if(m_playerClass.helmet != null)
                        {
                            slot.SetContent(ItemType.Equipable, m_playerClass.helmet.id, m_playerClass.helmet.equipSlotIcon);
                        }
                        else
                        {
                            ClearEquipSlotContent(slot);
                        }
                        break;
                        
                    // UPDATE TROUSERS SLOT
                    case PlayerEquipSlotType.Trousers:
                        if(m_playerClass.trousers != null)
                        {
                            slot.SetContent(ItemType.Equipable, m_playerClass.trousers.id, m_playerClass.trousers.equipSlotIcon);
                        }
                        else
                        {
                            ClearEquipSlotContent(slot);
                        }
                        break;
                        
                    // UPDATE BOOTS SLOT
                    case PlayerEquipSlotType.Boots:
                        if(m_playerClass.boots != null)
                        {
                            slot.SetContent(ItemType.Equipable, m_playerClass.boots.id, m_playerClass.boots.equipSlotIcon);
                        }
                        else
                        {
                            ClearEquipSlotContent(slot);
                        }
                        break;
                        
                    // UPDATE GLOVES SLOT
                    case PlayerEquipSlotType.Gloves:
                        if(m_playerClass.gloves != null)
                        {
                            slot.SetContent(ItemType.Equipable, m_playerClass.gloves.id, m_playerClass.gloves.equipSlotIcon);
                        }
                        else
                        {
                            ClearEquipSlotContent(slot);
                        }
                        break;
                        
                    // UPDATE SHOULDERS SLOT
                    case PlayerEquipSlotType.Shoulders:
                        if(m_playerClass.shoulders != null)
                        {
                            slot.SetContent(ItemType.Equipable, m_playerClass.shoulders.id, m_playerClass.shoulders.equipSlotIcon);
                        }
                        else
                        {
                            ClearEquipSlotContent(slot);
                        }
                        break;
                        
                    // UPDATE SHIELD SLOT
                    case PlayerEquipSlotType.Shield:
                        if(m_playerClass.shield != null)
                        {
                            slot.SetContent(ItemType.Equipable, m_playerClass.shield.id, m_playerClass.shield.equipSlotIcon);
                        }
                        else
                        {
                            ClearEquipSlotContent(slot);
                        }
                        break;
                        
                    // UPDATE POUCH SLOT
                    case PlayerEquipSlotType.Quiver:
                        if(m_playerClass.quiver != null)
                        {
                            slot.SetContent(ItemType.Equipable, m_playerClass.quiver.id, m_playerClass.quiver.equipSlotIcon);
                        }
                        else
                        {
                            ClearEquipSlotContent(slot);
                        }
                        break;
                        
                    // UPDATE NECKLACE SLOT
                    case PlayerEquipSlotType.Neckless:
                        if(m_playerClass.necklace != null)
                        {
                            slot.SetContent(ItemType.Equipable, m_playerClass.necklace.id, m_playerClass.necklace.equipSlotIcon);
                        }
                        else
                        {
                            ClearEquipSlotContent(slot);
                        }
                        break;
                        
                    // UPDATE RING SLOT
                    case PlayerEquipSlotType.Ring:
                        if(m_playerClass.ring != null)
                        {
                            slot.SetContent(ItemType.Equipable, m_playerClass.ring.id, m_playerClass.ring.equipSlotIcon);
                        }
                        else
                        {
                            ClearEquipSlotContent(slot);
                        }
                        break;

                    // UPDATE PRIMARY USABLE SLOT
                    case PlayerEquipSlotType.PrimaryUsable:
                        // The last three slot kinds hold usable items, so their content is tagged
                        // Usable; all slots above hold Equipable items.
                        if(m_playerClass.primaryUsable != null)
                        {
                            slot.SetContent(ItemType.Usable, m_playerClass.primaryUsable.id, m_playerClass.primaryUsable.equipSlotIcon);
                        }
                        else
                        {
                            ClearEquipSlotContent(slot);
                        }
                        break;

                    // UPDATE SECONDARY USABLE SLOT
                    case PlayerEquipSlotType.SecondaryUsable:
                        if(m_playerClass.secondaryUsable != null)
                        {
                            slot.SetContent(ItemType.Usable, m_playerClass.secondaryUsable.id, m_playerClass.secondaryUsable.equipSlotIcon);
                        }
                        else
                        {
                            ClearEquipSlotContent(slot);
                        }
                        break;

                    // UPDATE MOUNT SLOT
                    case PlayerEquipSlotType.Mount:
                        if(m_playerClass.mount != null)
                        {
                            slot.SetContent(ItemType.Usable, m_playerClass.mount.id, m_playerClass.mount.equipSlotIcon);
                        }
                        else
                        {
                            ClearEquipSlotContent(slot);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Redraws every item slot for the current content type and page from the inventory and
        /// item database.
        /// </summary>
        void UpdateItemSlots()
        {
            // CACHED VARIABLES
            //
            UsableItem usable = null;
            EquipableItem equipable = null;

            for(int i = 0; i < m_itemSlots.Length; i++)
            {
                // HIDE EMPTY ITEM SLOTS
                //
                if(i >= m_inventory.MaxSlotsPerPage || m_inventory.IsSlotEmpty(m_currentContent, m_currentPage, i) == true)
                {
                    HideItemSlot(m_itemSlots[i]);
                    continue;
                }
                
                // UPDATE USABLE ITEM SLOTS
                //
                if(m_currentContent == ItemType.Usable)
                {
                    usable = ItemDatabase.GetUsable(m_inventory.GetSlotID(ItemType.Usable, m_currentPage, i));
                    
                    m_itemSlots[i].Show();
                    m_itemSlots[i].Content = ItemType.Usable;
                    m_itemSlots[i].ContentID = usable.id;
                    m_itemSlots[i].EquipSlotIcon = usable.equipSlotIcon;
                    m_itemSlots[i].SetIcon(usable.inventoryIcon);
                    // Usables stack, so their count comes from the inventory slot.
                    m_itemSlots[i].SetStackSize(m_inventory.GetSlotStackSize(ItemType.Usable, m_currentPage, i));
                }
                // UPDATE EQUIPABLE ITEM SLOTS
                //
                else
                {
                    equipable = ItemDatabase.GetEquipable(m_inventory.GetSlotID(ItemType.Equipable, m_currentPage, i));
                    
                    m_itemSlots[i].Show();
                    m_itemSlots[i].Content = ItemType.Equipable;
                    m_itemSlots[i].ContentID = equipable.id;
                    m_itemSlots[i].EquipSlotIcon = equipable.equipSlotIcon;
                    m_itemSlots[i].SetIcon(equipable.inventoryIcon);
                    // Equipables never stack; 0 is passed as the stack size.
                    m_itemSlots[i].SetStackSize(0);
                }
            }
        }

        /// <summary>
        /// Each stat field recomputes from the viewed class, so this must follow any change to its
        /// equipment or to m_playerClass.
        /// </summary>
        void UpdateCharacterStats()
        {
            foreach(var statField in m_statFields)
            {
                statField.OnPlayerClassChanged(m_playerClass);
            }
        }
        #endregion

        //
        // EVENT HANLDERS
        // --------------
        #region EVENT_HANDLERS
        void HandleItemSlotChanged(ItemType itemType, int id, int pageIndex, int slotIndex)
        {
            // IGNORE EVENT IF IT IS NOT INTERESTING
            if(pageIndex != m_currentPage || itemType != m_currentContent || IsOpen == false)
            {
                return;
            }

            // An id of -1 means the inventory slot became empty.
            if(id == -1)
            {
                HideItemSlot(m_itemSlots[slotIndex]);
            }
            else if(itemType == ItemType.Usable)
            {
                // When the slot already shows the same usable, only the stack count changed, so
                // just the count is redrawn.
                if(m_itemSlots[slotIndex].Content != itemType || m_itemSlots[slotIndex].ContentID != id)
                {
                    UsableItem item = ItemDatabase.GetUsable(id);
                    
                    m_itemSlots[slotIndex].Show();
                    m_itemSlots[slotIndex].Content = ItemType.Usable;
                    m_itemSlots[slotIndex].ContentID = id;
                    m_itemSlots[slotIndex].EquipSlotIcon = item.equipSlotIcon;
                    m_itemSlots[slotIndex].SetIcon(item.inventoryIcon);
                    m_itemSlots[slotIndex].SetStackSize(m_inventory.GetSlotStackSize(ItemType.Usable, pageIndex, slotIndex));
                }
                else
                {
                    m_itemSlots[slotIndex].SetStackSize(m_inventory.GetSlotStackSize(ItemType.Usable, pageIndex, slotIndex));
                }
            }
            else if(itemType == ItemType.Equipable) 
            {
                // An equipable that is already shown needs no update, since equipables carry no
                // stack count.
                if(m_itemSlots[slotIndex].Content != itemType || m_itemSlots[slotIndex].ContentID != id)
                {
                    EquipableItem item = ItemDatabase.GetEquipable(id);
                    
                    m_itemSlots[slotIndex].Show();
                    m_itemSlots[slotIndex].Content = ItemType.Equipable;
                    m_itemSlots[slotIndex].ContentID = id;
                    m_itemSlots[slotIndex].EquipSlotIcon = item.equipSlotIcon;
                    m_itemSlots[slotIndex].SetIcon(item.inventoryIcon);
                    m_itemSlots[slotIndex].SetStackSize(0);
                }
            }
        }

        void HandleGoldValueChanged(int gold)
        {
            m_goldField.text = gold.ToString();
        }

        /// <summary>
        /// Selecting shows the item's details and clears any other selection.
        /// </summary>
        void HandleItemSlotClicked(UIInventoryItemSlot itemSlot)
        {
            SelectItemSlot(itemSlot);
        }
        
        /// <summary>
        /// Double-clicking a usable uses it for the viewed class; double-clicking an equipable only
        /// selects it.
        /// </summary>
        void HandleItemSlotDoubleClicked(UIInventoryItemSlot itemSlot)
        {
            if(itemSlot.Content == ItemType.Usable)
            {
                UsableItem item = ItemDatabase.GetUsable(itemSlot.ContentID);

                // CanBeUsed is checked first, so the inventory is not asked to use an item that
                // cannot be used.
                if(item.CanBeUsed == true && m_inventory.UseItem(m_playerClass.Type, m_currentPage, itemSlot.ID) == true)
                {
                    // The slot is reselected only while some of the stack is left; once the count
                    // reaches 0 it is not selected.
                    if(m_inventory.GetSlotStackSize(ItemType.Usable, m_currentPage, itemSlot.ID) > 0 && m_selectedItemSlot != itemSlot.ID)
                    {
                        SelectItemSlot(itemSlot);
                    }

                    // A mount's use sound plays only when horse summoning is allowed; every other
                    // usable always plays its sound after a successful use.
                    if (item.type != UsableType.Mount || HorseManager.AllowHorseSummoning)
                    {
                        MasterAudio.PlaySound(item.inventoryUseSoundGroup);
                    }
                }
            }
            else
            {
                SelectItemSlot(itemSlot);
            }
        }

        /// <summary>
        /// Both slots sit on the current page, so m_currentPage is passed for source and
        /// destination alike.
        /// </summary>
        void HandleItemDropReceived(UIInventoryItemSlot source, UIInventoryItemSlot destination)
        {
            if(source.Content == ItemType.Usable)
            {
                // A ContentID of -1 marks an empty destination, so the item simply moves there.
                if(destination.ContentID == -1)
                {
                    UsableItem usableItem = ItemDatabase.GetUsable(source.ContentID);
                    
                    m_inventory.SwapSlots(ItemType.Usable, m_currentPage, source.ID, destination.ID);

                    MasterAudio.PlaySound(usableItem.inventorySoundGroup);
                }
                else if(source.ContentID == destination.ContentID)
                {
                    UsableItem usableItem = ItemDatabase.GetUsable(source.ContentID);

                    // AddUsableItem returns how many units did not fit; with 7 in the source and
                    // room for 5 at the destination, rest is 2.
                    int rest = m_inventory.AddUsableItem(
                        source.ContentID,
                        m_inventory.GetSlotStackSize(ItemType.Usable, m_currentPage, source.ID),
                        m_currentPage,
                        destination.ID
                    );

                    // Leftover units stay in the source slot with the reduced count; with nothing
                    // left the source slot is emptied.
                    if(rest > 0)
                    {
                        m_inventory.ChangeUsableItemStackSize(rest, m_currentPage, source.ID);
                    }
                    else
                    {
                        m_inventory.DestroyInventoryItemInSlot(source.Content, m_currentPage, source.ID);
                    }

                    MasterAudio.PlaySound(usableItem.inventorySoundGroup);
                }
            }
            else
            {
                // Equipables only move into an empty slot, as they cannot stack.
                if(destination.ContentID == -1)
                {
                    EquipableItem equipableItem = ItemDatabase.GetEquipable(source.ContentID);

                    m_inventory.SwapSlots(source.Content, m_currentPage, source.ID, destination.ID);
                    
                    MasterAudio.PlaySound(equipableItem.inventorySoundGroup);
                }
            }

            // The destination is selected even when no move happened, unless it already is.
            if(m_selectedItemSlot != destination.ID)
            {
                SelectItemSlot(destination);
            }
        }

        void HandleEquipSlotClicked(UIInventoryEquipSlot equipSlot)
        {
            SelectEquipSlot(equipSlot);
        }

        /// <summary>
        /// Switches the grid to the dragged item's kind so the drop lands on slots of the matching
        /// type.
        /// </summary>
        void HandleEquipSlotDragStarted(UIInventoryEquipSlot equipSlot)
        {
            ShowContent(equipSlot.Content);
        }

        /// <summary>
        /// Handles an item slot dropped on an equip slot: the item must fit the slot and the
        /// inventory must accept the equip before the UI changes.
        /// </summary>
        void HandleOnEquip(UIInventoryEquipSlot equipSlot, UIInventoryItemSlot itemSlot)
        {
            // Trying to change the mount while riding it
            //
            if(equipSlot.EquipType == PlayerEquipSlotType.Mount && m_playerController.IsRiding == true)
            {
                m_dialogBox.Open("You can't change the mount while riding it!", UIDialogBox.ButtonLayout.OK);
                return;
            }

            // Icon and id are read before the inventory call, which may raise SlotChanged and
            // rewrite this item slot through HandleItemSlotChanged.
            Sprite sprite = itemSlot.EquipSlotIcon;
            int id = itemSlot.ContentID;

            if(itemSlot.Content == ItemType.Usable)
            {
                UsableItem item = ItemDatabase.GetUsable(id);
                // The compatibility check runs first, so the inventory is asked to equip only
                // items the slot accepts.
                if(equipSlot.IsCompatibleWithItem(item) == true && m_inventory.EquipUsableItem(m_playerClass.Type, equipSlot.EquipType, m_currentPage, itemSlot.ID) == true)
                {
                    equipSlot.SetContent(ItemType.Usable, id, sprite);
                    if(m_selectedEquipSlot != equipSlot.ID)
                    {
                        SelectEquipSlot(equipSlot);
                    }

                    if(equipSlot.EquipType == PlayerEquipSlotType.Mount)
                    {
                        // Equipping a mount turns horse summoning on; dropping a mount from the
                        // inventory turns it off.
                        HorseManager.AllowHorseSummoning = true;
                    }
                    Debug.Log(HorseManager.AllowHorseSummoning);
                    MasterAudio.PlaySound(item.equipSoundGroup);
                }
            }
            else
            {
                EquipableItem item = ItemDatabase.GetEquipable(id);

                if(equipSlot.IsCompatibleWithItem(item) == true && m_inventory.EquipItem(m_playerClass.Type, equipSlot.EquipType, m_currentPage, itemSlot.ID) == true)
                {
                    equipSlot.SetContent(ItemType.Equipable, id, sprite);
                    // The item has left this grid slot, so its selection is dropped.
                    if(m_selectedItemSlot == itemSlot.ID)
                    {
                        DeselectCurrentItemSlot();
                    }

                    if(m_selectedEquipSlot != equipSlot.ID)
                    {
                        SelectEquipSlot(equipSlot);
                    }

                    // Only armor changes the avatar, which is rebuilt on the next frame.
                    if(item.IsArmor == true)
                    {
                        StartCoroutine(GenerateAvatar());
                    }

                    // Equipable gear changes the character's stats, so the stat rows are
                    // refreshed.
                    UpdateCharacterStats();
                    MasterAudio.PlaySound(item.equipSoundGroup);
                }
            }
        }
        
        /// <summary>
        /// Handles an equip slot dropped on an item slot: the item goes back into the inventory at
        /// that slot position on the current page.
        /// </summary>
        void HandleOnUnequip(UIInventoryEquipSlot equipSlot, UIInventoryItemSlot itemSlot)
		{
            // The mount can't be unequipped this way
            //
            if(equipSlot.EquipType == PlayerEquipSlotType.Mount)
            {
                return;
            }

            // The item is looked up before unequipping, because ClearEquipSlotContent below
            // empties the slot's ContentID. A usable slot holds a usable item.
            EquipableItem item = equipSlot.Content == ItemType.Equipable ? ItemDatabase.GetEquipable(equipSlot.ContentID) : null;
            string soundGroup = item != null ? item.inventorySoundGroup : ItemDatabase.GetUsable(equipSlot.ContentID).inventorySoundGroup;

            // The equip slot is cleared only after the inventory accepts the unequip; on refusal
            // the UI is left as it was.
            if(m_inventory.UnequipItem(m_playerClass.Type, equipSlot.EquipType, m_currentPage, itemSlot.ID) == true)
            {
                ClearEquipSlotContent(equipSlot);
                
                // A usable stays on its page, so the slot it was dropped on may be empty.
                if(m_selectedItemSlot != itemSlot.ID && itemSlot.ContentID != -1)
                {
                    SelectItemSlot(itemSlot);
                }

                if(item != null && item.IsArmor == true)
                {
                    StartCoroutine(GenerateAvatar());
                }

                UpdateCharacterStats();
                // Uses the sound group read before the slot was cleared.
                MasterAudio.PlaySound(soundGroup);
            }
		}

        /// <summary>
        /// Started with StartCoroutine after an armor piece is equipped or unequipped.
        /// </summary>
        IEnumerator GenerateAvatar()
        {
            // Wait until inventory item stats on the player are updated first
            //
            yield return null;
            // Builds the avatar from m_playerClass as it is when the coroutine resumes.
            PlayerAvatarUtils.GenerateAvatar(m_playerClass);
        }

        /// <summary>
        /// Drops an equipped item into a loot bag; usable equip slots are ignored here.
        /// </summary>
        void HandleOnDropEquippedItem(UIInventoryEquipSlot equipSlot)
        {
            if(equipSlot.Content == ItemType.Equipable)
            {
                ItemContainer lootBag = this.GetLootBag();
                EquipableItem item = ItemDatabase.GetEquipable(equipSlot.ContentID);
                // The equipped item is destroyed only once the loot bag accepts it, so a refusal
                // leaves everything unchanged.
                if(lootBag.AddEquipableItem(item) == true)
                {
                    m_inventory.DestroyEquippedItem(m_playerClass.Type, equipSlot.EquipType);
                    ClearEquipSlotContent(equipSlot);
                    UpdateCharacterStats();

                    MasterAudio.PlaySound(item.inventorySoundGroup);
                }
            }
        }

        /// <summary>
        /// Moves an inventory item into a loot bag: usables keep any leftover units in their slot,
        /// equipables leave only when the bag accepts them.
        /// </summary>
        void HandleOnDropInventoryItem(UIInventoryItemSlot itemSlot)
        {
            if(itemSlot.Content == ItemType.Usable)
            {
                UsableItem item = ItemDatabase.GetUsable(itemSlot.ContentID);
                // Usables flagged as not droppable stay put and play no sound.
                if(item.CanBeDropped == true)
                {
                    if(item.type == UsableType.Mount)
                    {
                        // The mount equip slot is found by scene object names, so the hierarchy
                        // must hold an equip_slots object with a child named mount carrying a
                        // UIInventoryEquipSlot.
                        UIInventoryEquipSlot mountSlot = GameObject.Find("equip_slots").transform.Find("mount").GetComponent<UIInventoryEquipSlot>();

                        // Dropping a mount usable also removes the equipped mount: summoning is
                        // disabled, the equipped mount destroyed, its slot cleared and the class
                        // unequipped of it.
                        HorseManager.AllowHorseSummoning = false;

                        m_inventory.DestroyEquippedItem(m_playerClass.Type, mountSlot.EquipType);
                        ClearEquipSlotContent(mountSlot);

                        PlayerEquipUtils.UnquipItem(m_playerClass, mountSlot.EquipType);
                    }

                    ItemContainer lootBag = this.GetLootBag();
                    // The loot bag returns how many units it could not take; with 10 units and
                    // room for 6, rest is 4 and the slot keeps 4.
                    int rest = lootBag.AddUsableItem(item, m_inventory.GetSlotStackSize(ItemType.Usable, m_currentPage, itemSlot.ID));
                    if(rest > 0)
                    {
                        m_inventory.ChangeUsableItemStackSize(rest, m_currentPage, itemSlot.ID);
                    }
                    else
                    {
                        m_inventory.DestroyInventoryItemInSlot(itemSlot.Content, m_currentPage, itemSlot.ID);
                    }

                    MasterAudio.PlaySound(item.inventorySoundGroup);
                }
            }
            else
            {
                EquipableItem item = ItemDatabase.GetEquipable(itemSlot.ContentID);
                ItemContainer lootBag = this.GetLootBag();
                if(lootBag.AddEquipableItem(item) == true)
                {
                    // The slot is emptied only after the loot bag accepts the equipable.
                    m_inventory.DestroyInventoryItemInSlot(itemSlot.Content, m_currentPage, itemSlot.ID);
                    MasterAudio.PlaySound(item.inventorySoundGroup);
                }
            }
        }
        
        /// <summary>
        /// Tabs carry their content type; switching is skipped when it is already shown.
        /// </summary>
        void HandleItemTabClicked(UIInventoryItemTab itemTab)
        {
            ShowContent(itemTab.Content);
        }
        #endregion

        //
        // ITEM SLOT SELECTION HANDLING
        // ----------------------------
        #region ITEM_SLOT_SELECTION
        void SelectItemSlot(UIInventoryItemSlot itemSlot)
        {
            if(m_selectedItemSlot >= 0)
            {
                DeselectCurrentItemSlot();
            }

            if(m_selectedEquipSlot >= 0)
            {
                DeselectCurrentEquipSlot();
            }

            ShowItemStats(itemSlot.Content, itemSlot.ContentID);
            m_selectedItemSlot = itemSlot.ID;
            itemSlot.OnSelected();
        }

        /// <summary>
        /// Always hides the details and sets the sentinel, even when nothing was selected.
        /// </summary>
        void DeselectCurrentItemSlot()
        {
            if(m_selectedItemSlot >= 0)
            {
                m_itemSlots[m_selectedItemSlot].OnDeselected();
            }
            m_selectedItemSlot = -1;
            HideItemStats();
        }
        
        /// <summary>
        /// Drops the selection first so m_selectedItemSlot never points at a hidden slot.
        /// </summary>
        void HideItemSlot(UIInventoryItemSlot itemSlot)
        {
            if(m_selectedItemSlot == itemSlot.ID)
            {
                DeselectCurrentItemSlot();
            }
            itemSlot.Hide();
        }
        #endregion

        // EQUIP SLOT SELECTION HANDLING
        //
        #region EQUIP_SLOT_SELECTION
        void SelectEquipSlot(UIInventoryEquipSlot equipSlot)
        {
            if(m_selectedItemSlot >= 0)
            {
                DeselectCurrentItemSlot();
            }

            if(m_selectedEquipSlot >= 0)
            {
                DeselectCurrentEquipSlot();
            }

            ShowItemStats(equipSlot.Content, equipSlot.ContentID);
            m_selectedEquipSlot = equipSlot.ID;
            equipSlot.OnSelected();
        }

        void DeselectCurrentEquipSlot()
        {
            if(m_selectedEquipSlot >= 0)
            {
                m_equipSlots[m_selectedEquipSlot].OnDeselected();
            }
            m_selectedEquipSlot = -1;
            HideItemStats();
        }

        /// <summary>
        /// Drops the selection first so m_selectedEquipSlot never points at an emptied slot.
        /// </summary>
        void ClearEquipSlotContent(UIInventoryEquipSlot equipSlot)
        {
            if(m_selectedEquipSlot == equipSlot.ID)
            {
                DeselectCurrentEquipSlot();
            }
            equipSlot.ClearContent();
        }
        
        /// <summary>
        /// Clears only the first equip slot whose type matches; the loop stops there.
        /// </summary>
        void ClearConflictingEquipSlotContent(PlayerEquipSlotType equipType)
        {
            for(int i = 0; i < m_equipSlots.Length; i++)
            {
                if(m_equipSlots[i].EquipType == equipType)
                {
                    ClearEquipSlotContent(m_equipSlots[i]);
                    break;
                }
            }
        }
        #endregion

        // ITEM STATS
        //
        #region ITEM_STATS
        void ShowItemStats(ItemType itemType, int itemID)
        {
            m_itemName.gameObject.SetActive(true);
            m_itemDescription.gameObject.SetActive(true);
            m_itemStats.gameObject.SetActive(true);
            m_itemLevel.gameObject.SetActive(true);

            if(itemType == ItemType.Usable)
            {
                UsableItem item = ItemDatabase.GetUsable(itemID);
                
                // The level line stays visible for usables only when the item can require a level.
                m_itemLevel.gameObject.SetActive(item.CanRequireLevel);
                // Usable level colour depends only on the character level; the equipable branch
                // also passes the viewed class.
                m_itemLevel.color = UITextUtils.GetItemLevelColor(item, m_playerCharacter.Level);
                m_itemLevel.text = string.Format("Level {0}", item.requiredLevel);
                
                m_itemName.color = UITextUtils.GetItemNameColor(item);
                m_itemName.text = item.displayName;
                m_itemDescription.text = item.description;
                m_itemStats.text = UITextUtils.RenderItemStats(item);
            }
            else
            {
                EquipableItem item = ItemDatabase.GetEquipable(itemID);
                
                m_itemLevel.color = UITextUtils.GetItemLevelColor(item, m_playerClass.Type, m_playerCharacter.Level);
                // Equipables add their tier after the level, for example "Level 5, " followed by
                // the tier.
                m_itemLevel.text = string.Format("Level {0}, {1}", item.requiredLevel, item.tier);
                
                m_itemName.color = UITextUtils.GetItemNameColor(item, m_playerClass.Type);
                m_itemName.text = item.displayName;
                m_itemDescription.text = item.description;
                m_itemStats.text = UITextUtils.RenderItemStats(item);
            }
        }

        /// <summary>
        /// Hides the four detail texts; called whenever a selection is dropped.
        /// </summary>
        void HideItemStats()
        {
            m_itemLevel.gameObject.SetActive(false);
            m_itemName.gameObject.SetActive(false);
            m_itemDescription.gameObject.SetActive(false);
            m_itemStats.gameObject.SetActive(false);
        }
        #endregion

        //
        // UTILITIES
        // ---------
        #region UTILITIES
        PlayerClassType? GetNextPlayerClass(PlayerClassType currentClassType)
        {
            // For example from Warrior with Ranger locked and Mage unlocked, Mage is returned.
            if(currentClassType == PlayerClassType.Warrior)
            {
                if(m_classManager.IsRangerUnlocked == true)
                {
                    return PlayerClassType.Ranger;
                }
                else if(m_classManager.IsMageUnlocked == true)
                {
                    return PlayerClassType.Mage;
                }
            }
            else if(currentClassType == PlayerClassType.Ranger)
            {
                if(m_classManager.IsMageUnlocked == true)
                {
                    return PlayerClassType.Mage;
                }
                else if(m_classManager.IsWarriorUnlocked == true)
                {
                    return PlayerClassType.Warrior;
                }
            }
            else if(currentClassType == PlayerClassType.Mage)
            {
                if(m_classManager.IsWarriorUnlocked == true)
                {
                    return PlayerClassType.Warrior;
                }
                else if(m_classManager.IsRangerUnlocked == true)
                {
                    return PlayerClassType.Ranger;
                }
            }

            return null;
        }

        /// <summary>
        /// Walks the same order backwards: Warrior, Mage, Ranger, back to Warrior, skipping locked
        /// classes and returning null when no other class is unlocked.
        /// </summary>
        PlayerClassType? GetPreviousPlayerClass(PlayerClassType currentClassType)
        {
            if(currentClassType == PlayerClassType.Warrior)
            {
                if(m_classManager.IsMageUnlocked == true)
                {
                    return PlayerClassType.Mage;
                }
                else if(m_classManager.IsRangerUnlocked == true)
                {
                    return PlayerClassType.Ranger;
                }
            }
            else if(currentClassType == PlayerClassType.Ranger)
            {
                if(m_classManager.IsWarriorUnlocked == true)
                {
                    return PlayerClassType.Warrior;
                }
                else if(m_classManager.IsMageUnlocked == true)
                {
                    return PlayerClassType.Mage;
                }
            }
            else if(currentClassType == PlayerClassType.Mage)
            {
                if(m_classManager.IsRangerUnlocked == true)
                {
                    return PlayerClassType.Ranger;
                }
                else if(m_classManager.IsWarriorUnlocked == true)
                {
                    return PlayerClassType.Warrior;
                }
            }

            return null;
        }

        /// <summary>
        /// Keeps filling one loot bag until it reports full, then asks the inventory for a new one;
        /// m_lootBag is cleared in OnExit.
        /// </summary>
        ItemContainer GetLootBag()
        {
            if(m_lootBag != null && m_lootBag.IsFull == false)
            {
                return m_lootBag;
            }

            m_lootBag = m_inventory.CreateLootBag();
            return m_lootBag;
        }

        // EVENT RAISING UTILITIES
        //
        void RaiseContentChangedEvent()
        {
            if(this.ContentChanged != null)
            {
                this.ContentChanged(m_currentContent);
            }

            foreach(UIInventoryItemTab itemTab in m_itemTabs)
            {
                itemTab.OnContentChanged(m_currentContent);
            }
        }
        #endregion
    }
}
