using UnityEngine;

/// <summary>
/// Builds the model of a player class from the prefab of its gender.
/// </summary>
public static class PlayerAvatarUtils
{
    public static void GenerateAvatar(PlayerClass playerClass)
    {
        if (playerClass.model == null)
        {
            GameObject prefab = playerClass.Gender == PlayerGender.Female ? playerClass.FemalePrefab : playerClass.MalePrefab;
            playerClass.model = Object.Instantiate(prefab);
            playerClass.model.name = playerClass.Type.ToString();
            playerClass.controller = playerClass.model.GetComponent<PlayerMotionController>();
            playerClass.avatarProperties = playerClass.model.GetComponentInChildren<AvatarPrefabSettings>();
            if (playerClass.avatarProperties != null)
            {
                playerClass.weaponSockets = playerClass.avatarProperties.weaponSockets;
                playerClass.aimTransforms = playerClass.avatarProperties.aimTransforms;
            }
        }
    }
}
