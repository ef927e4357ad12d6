/*
 * Provides static lookup of item definitions by id. One ItemDatabase component registers itself in
 * Awake and indexes its asset's usable and equipable lists into two dictionaries. All static
 * getters and Has checks read that instance, so they need it to be registered first. GetUsable and
 * GetEquipable return null for ids missing from the asset.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemDatabase : MonoBehaviour
{
    #region Properties and Variables

    [SerializeField]
    private ItemDatabaseAsset m_databaseAsset;

    [MinValue(0)]
    [SerializeField]
    private int m_fistsItemID;

    [MinValue(0)]
    [SerializeField]
    private int m_healthPotionID;

    [MinValue(0)]
    [SerializeField]
    private int m_energyPotionID = 1;

    private Dictionary<int, UsableItem> m_usableItemCache;
    private Dictionary<int, EquipableItem> m_equipableItemCache;

    private static ItemDatabase m_instance;

    public static int FistsItemID
    {
        get { return m_instance.m_fistsItemID; }
    }

    public static EquipableItem FistsItem
    {
        get { return ItemDatabase.GetEquipable(m_instance.m_fistsItemID); }
    }

    public static int HealthPotionItemID
    {
        get { return m_instance.m_healthPotionID; }
    }

    public static UsableItem HealthPotionItem
    {
        get { return ItemDatabase.GetUsable(m_instance.m_healthPotionID); }
    }

    public static int EnergyPotionItemID
    {
        get { return m_instance.m_energyPotionID; }
    }

    public static UsableItem EnergyPotionItem
    {
        get { return ItemDatabase.GetUsable(m_instance.m_energyPotionID); }
    }

    #endregion

    #region MonoBehaviour Methods

    private void Awake()
    {
        // A second component removes only itself, and the first instance stays registered.
        if (m_instance != null)
        {
            Destroy(this);
            return;
        }

        m_instance = this;

        BuildCache(m_databaseAsset);
    }

    private void OnDestroy()
    {
        // Clears the registration only if this component is the one that was registered.
        if (m_instance == this)
            m_instance = null;
    }

    #endregion

    #region Private Mehods

    private void BuildCache(ItemDatabaseAsset databaseAsset)
    {
        m_usableItemCache = new Dictionary<int, UsableItem>();

        foreach (var item in databaseAsset.usableItems)
        {
            // For example, cooldown 5 gives -6, which places the last use more than one cooldown
            // before time zero. The cached object is the asset's own item, so every lookup of that
            // id sees this value.
            item.LastUseTime = -(item.cooldown + 1);

            // When an id appears twice, the first item listed is kept and later ones are skipped.
            if (!m_usableItemCache.ContainsKey(item.id))
            {
                m_usableItemCache.Add(item.id, item);
            }
        }

        m_equipableItemCache = new Dictionary<int, EquipableItem>();

        foreach (var item in databaseAsset.equipableItems)
        {
            if (!m_equipableItemCache.ContainsKey(item.id))
            {
                m_equipableItemCache.Add(item.id, item);
            }
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Returns null for an id the asset does not contain.
    /// </summary>
    public static UsableItem GetUsable(int id)
    {
        UsableItem item = null;

        if (m_instance.m_usableItemCache.TryGetValue(id, out item))
        {
            return item;
        }

        return null;
    }

    public static bool HasUsable(int id)
    {
        return m_instance.m_usableItemCache.ContainsKey(id);
    }

    public static EquipableItem GetEquipable(int id)
    {
        EquipableItem item = null;

        if (m_instance.m_equipableItemCache.TryGetValue(id, out item))
        {
            return item;
        }

        return null;
    }

    public static bool HasEquipable(int id)
    {
        return m_instance.m_equipableItemCache.ContainsKey(id);
    }

    #endregion
}
