/*
 * Starts an asynchronous scene load, either of the inspector's sceneName or of a name passed in by
 * the caller.
 */
using UnityEngine;
using UnityEngine.Events;
using Beldavik.SceneManagement;

public class LoadSceneAction : MonoBehaviour
{
    public string sceneName;

    public void LoadScene()
    {
        SceneManager.LoadSceneAsync(sceneName);
    }

    public void LoadSceneOther(string sceneName)
    {
        SceneManager.LoadSceneAsync(sceneName);
    }
}
