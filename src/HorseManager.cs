using Beldavik.Saving;
using UnityEngine.SceneManagement;

/// <summary>
/// The player's horse, while one is summoned.
/// </summary>
public static class HorseManager
{
    public static Horse LoadedHorse { get; set; }

    /// <summary>
    /// Set while a mount is equipped: the horse can be summoned only then.
    /// </summary>
    public static bool AllowHorseSummoning { get; set; }

    /// <summary>
    /// Keeps where the summoned horse stands, and in which scene; null without a horse.
    /// </summary>
    public static void Save(SaveState saveState)
    {
        saveState.horseSaveData = null;
        if (LoadedHorse != null)
        {
            saveState.horseSaveData = new HorseSaveData()
            {
                position = LoadedHorse.transform.position,
                rotation = LoadedHorse.transform.rotation,
                sceneName = SceneManager.GetActiveScene().name
            };
        }
    }

    /// <summary>
    /// Puts the summoned horse back where it stood when saved in this scene.
    /// </summary>
    public static void Load(SaveState saveState)
    {
        HorseSaveData saveData = saveState.horseSaveData;
        if (LoadedHorse != null && saveData != null && saveData.sceneName == SceneManager.GetActiveScene().name)
        {
            LoadedHorse.transform.position = saveData.position;
            LoadedHorse.transform.rotation = saveData.rotation;
        }
    }
}
