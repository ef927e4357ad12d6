// The World's scene manager: it loads scenes behind a loading screen, through the loading screen's scene.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Makes the scene loader a prefab that the scene manager holds. The loader gets the loading
    /// screen prefab, the name of the loading screen's scene, and First as the scene to fall back
    /// on.
    /// </summary>
    static partial void BuildSceneManager()
    {
        var loadingScreen = new GameObject("Loading Screen").AsPrefab();
        loadingScreen.AddComponent<Canvas>();
        Child(loadingScreen, "Bar").AddComponent<Image>();
        Child(loadingScreen, "Message").AddComponent<Text>().text = "Loading...";

        var loader = new GameObject("Scene Loader").AsPrefab();
        var sceneLoader = loader.AddComponent<Beldavik.SceneManagement.SceneLoader>();
        Set(sceneLoader, "m_loadingScreenPrefab", loadingScreen);
        Set(sceneLoader, "m_loadingScreenScene", LoadingScene);
        // This path names the Bar child added to the loading screen above, so the two names have
        // to match.
        Set(sceneLoader, "m_loadingBarPath", "Bar");
        Set(sceneLoader, "m_fallbackScene", First);

        // The manager's fields are set while its object is inactive, and the object is activated
        // only at the end.
        var manager = Inactive("Scene Manager");
        var sceneManager = manager.AddComponent<Beldavik.SceneManagement.SceneManager>();
        Set(sceneManager, "m_sceneLoaderPrefab", loader);
        Set(sceneManager, "m_dontDestroyOnLoad", true);
        manager.SetActive(true);
    }
}
