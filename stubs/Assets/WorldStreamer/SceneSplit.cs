// Stand-in for World Streamer's SceneSplit: one tile of a streamed world, a scene of its own.
using System;
using UnityEngine;

/// <summary>
/// One tile of the streamed world: the scene that holds it, its place on the X/Z grid and, while
/// it is loaded, the root object of that scene.
/// </summary>
[Serializable]
public class SceneSplit
{
    public string sceneName;
    public int posX;
    public int posZ;

    /// <summary>
    /// The loaded scene's root (the object with its SceneSplitManager); null while not loaded.
    /// </summary>
    [NonSerialized] public GameObject sceneGo;
}
