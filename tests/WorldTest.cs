using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Base of the tests that run in the example's World scene, loaded as the start loads it.
/// </summary>
public abstract class WorldTest : EngineTest
{
    protected readonly PlayerController Player;

    protected WorldTest()
    {
        Scenes.Register();
        SceneManager.LoadScene(Scenes.First);
        Frames(5);
        Player = PlayerController.GetInstance();
    }
}
