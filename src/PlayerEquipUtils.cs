using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What equipping shows on the player: the models an equip slot puts on the class's avatar.
/// </summary>
public static class PlayerEquipUtils
{
    /// <summary>
    /// Takes what the slot shows off the class: the weapon, shield or quiver models, or, for the
    /// mount, the summoned horse. Armor is shown by the avatar, which is generated again instead.
    /// </summary>
    public static void UnquipItem(PlayerClass playerClass, PlayerEquipSlotType equipSlot)
    {
        switch (equipSlot)
        {
            case PlayerEquipSlotType.Weapon:
                DestroyModels(playerClass.weaponModels);
                break;
            case PlayerEquipSlotType.QuickSwapWeapon:
                DestroyModels(playerClass.quickSwapWeaponModels);
                break;
            case PlayerEquipSlotType.Shield:
                DestroyModel(ref playerClass.shieldModel);
                break;
            case PlayerEquipSlotType.Quiver:
                DestroyModel(ref playerClass.quiverModel);
                break;
            case PlayerEquipSlotType.Mount:
                if (HorseManager.LoadedHorse != null)
                {
                    Object.Destroy(HorseManager.LoadedHorse.gameObject);
                    HorseManager.LoadedHorse = null;
                }
                break;
        }
    }

    private static void DestroyModels(List<Transform> models)
    {
        if (models == null)
        {
            return;
        }
        foreach (Transform model in models)
        {
            if (model != null)
            {
                Object.Destroy(model.gameObject);
            }
        }
        models.Clear();
    }

    private static void DestroyModel(ref Transform model)
    {
        if (model != null)
        {
            Object.Destroy(model.gameObject);
        }
        model = null;
    }
}
