using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What equipping shows on the player: the models an equip slot puts on the class's avatar.
/// </summary>
public static class PlayerEquipUtils
{
    /// <summary>
    /// Shows what the slot now holds on the class: the weapon (two models for a dual-wield weapon),
    /// shield or quiver model, loaded from the item's weaponModelPath into the class model's holster
    /// sockets; each model's attack status hits for the character. A quiver's arrows become the
    /// class's weapon projectile. Fists and armor show no model.
    /// </summary>
    public static void EquipItem(PlayerClass playerClass, PlayerEquipSlotType equipSlot, Character character)
    {
        UnquipItem(playerClass, equipSlot);
        EquipableItem item = playerClass.GetEquippedItem(equipSlot);
        switch (equipSlot)
        {
            case PlayerEquipSlotType.Weapon:
            case PlayerEquipSlotType.QuickSwapWeapon:
                List<Transform> models = equipSlot == PlayerEquipSlotType.Weapon ? playerClass.weaponModels : playerClass.quickSwapWeaponModels;
                AddModel(models, LoadModel(playerClass, item, item.primaryHolsterSocket, character));
                if (item.dualWield)
                {
                    AddModel(models, LoadModel(playerClass, item, item.secondaryHolsterSocket, character));
                }
                break;
            case PlayerEquipSlotType.Shield:
                playerClass.shieldModel = LoadModel(playerClass, item, item.primaryHolsterSocket, character);
                break;
            case PlayerEquipSlotType.Quiver:
                playerClass.quiverModel = LoadModel(playerClass, item, item.primaryHolsterSocket, character);
                playerClass.weaponProjectile = CombatUtils.InstantiateProjectile(Resources.Load<GameObject>(item.projectilePrefabPath));
                break;
        }
    }

    /// <summary>
    /// Puts the model at the class model's socket of that name, with the socket's offsets; a model
    /// or socket that is missing leaves it where it is.
    /// </summary>
    public static void AttachToSocket(PlayerClass playerClass, Transform model, WeaponSocket socket)
    {
        Transform parent = socket != null ? playerClass.FindWeaponSocket(socket.name) : null;
        if (model != null && parent != null)
        {
            model.SetParent(parent);
            model.localPosition = socket.positionOffset;
            model.localEulerAngles = socket.rotationOffset;
        }
    }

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
                if (playerClass.weaponProjectile != null)
                {
                    Object.Destroy(playerClass.weaponProjectile.gameObject);
                    playerClass.weaponProjectile = null;
                }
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

    private static Transform LoadModel(PlayerClass playerClass, EquipableItem item, WeaponSocket socket, Character character)
    {
        GameObject prefab = item.IsFists ? null : Resources.Load<GameObject>(item.weaponModelPath);
        if (prefab == null)
        {
            return null;
        }
        Transform model = Object.Instantiate(prefab).transform;
        AttachToSocket(playerClass, model, socket);
        IAttackStatus attackStatus = model.GetComponent<IAttackStatus>();
        if (attackStatus != null)
        {
            attackStatus.SetAttacker(character);
        }
        return model;
    }

    private static void AddModel(List<Transform> models, Transform model)
    {
        if (model != null)
        {
            models.Add(model);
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
