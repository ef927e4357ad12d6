// Stand-in for World Streamer's Streamer: loads the split scenes around the player additively and unloads the others.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Streams a world cut into tiles on the X/Z grid, each its own scene. While active, every tile
/// within loadingRange tiles of the player's tile is loaded, one scene after another, and every
/// loaded tile out of that range is unloaded. Positions are read in the world's first place,
/// before the WorldMover moved it.
/// </summary>
public class Streamer : MonoBehaviour
{
    public List<SceneSplit> sceneSplits = new List<SceneSplit>();
    // Only x and z are used: the grid lies flat.
    public Vector3 tileSize = new Vector3(100f, 0f, 100f);
    public int loadingRange = 1;

    public Transform player;
    /// <summary>
    /// Whether a loading screen follows LoadingProgress while the tiles around the player load
    /// (the screen itself is the game's).
    /// </summary>
    public bool showLoadingScreen;
    public bool streamerActive;

    private readonly Queue<SceneSplit> m_loadQueue = new Queue<SceneSplit>();
    private SceneSplit m_loadingSplit;
    private AsyncOperation m_loadingOperation;
    private int m_checkedX, m_checkedZ;
    private bool m_hasChecked;

    /// <summary>
    /// The share of the tiles around the player that are loaded: 1 when all are (or there are
    /// none), 0 without a player.
    /// </summary>
    public float LoadingProgress
    {
        get
        {
            if (player == null)
            {
                return 0f;
            }

            int x, z;
            GetTile(player.position, out x, out z);
            int wanted = 0, loaded = 0;
            foreach (SceneSplit split in sceneSplits)
            {
                if (IsInRange(split, x, z))
                {
                    wanted++;
                    if (split.sceneGo != null)
                    {
                        loaded++;
                    }
                }
            }
            return wanted == 0 ? 1f : (float)loaded / wanted;
        }
    }

    /// <summary>
    /// Queues the tiles around the player that are not loaded and unloads the loaded ones out of
    /// range.
    /// </summary>
    public void CheckPositionTiles()
    {
        if (player == null)
        {
            return;
        }

        GetTile(player.position, out m_checkedX, out m_checkedZ);
        m_hasChecked = true;

        foreach (SceneSplit split in sceneSplits)
        {
            if (IsInRange(split, m_checkedX, m_checkedZ))
            {
                if (split.sceneGo == null && split != m_loadingSplit && !m_loadQueue.Contains(split))
                {
                    m_loadQueue.Enqueue(split);
                }
            }
            else if (split.sceneGo != null)
            {
                Unload(split);
            }
        }
    }

    /// <summary>
    /// The tile that holds the position (loaded or not), or null when the world has none there.
    /// </summary>
    public SceneSplit GetSceneSplitAtPosition(Vector3 position)
    {
        int x, z;
        GetTile(position, out x, out z);
        foreach (SceneSplit split in sceneSplits)
        {
            if (split.posX == x && split.posZ == z)
            {
                return split;
            }
        }
        return null;
    }

    private void Update()
    {
        if (!streamerActive || player == null)
        {
            return;
        }

        int x, z;
        GetTile(player.position, out x, out z);
        if (!m_hasChecked || x != m_checkedX || z != m_checkedZ)
        {
            CheckPositionTiles();
        }

        if (m_loadingOperation != null && m_loadingOperation.isDone)
        {
            FinishLoading();
        }

        while (m_loadingOperation == null && m_loadQueue.Count > 0)
        {
            SceneSplit split = m_loadQueue.Dequeue();
            if (split.sceneGo == null && IsInRange(split, m_checkedX, m_checkedZ))
            {
                // An unknown scene gives no operation (the engine logs it) and is skipped.
                m_loadingOperation = SceneManager.LoadSceneAsync(split.sceneName, LoadSceneMode.Additive);
                m_loadingSplit = m_loadingOperation != null ? split : null;
            }
        }
    }

    private void FinishLoading()
    {
        SceneSplit split = m_loadingSplit;
        m_loadingSplit = null;
        m_loadingOperation = null;

        foreach (SceneSplitManager manager in FindObjectsOfType<SceneSplitManager>())
        {
            if (manager.sceneName == split.sceneName && !IsClaimed(manager.gameObject))
            {
                split.sceneGo = manager.gameObject;
                break;
            }
        }

        if (split.sceneGo == null)
        {
            Debug.LogError("Streamer: scene " + split.sceneName + " has no SceneSplitManager root.");
            return;
        }

        WorldMover mover = WorldMover.GetInstance();
        if (mover != null)
        {
            split.sceneGo.transform.position += mover.CurrentMove;
        }

        split.sceneGo.GetComponent<SceneSplitManager>().RaiseLoaded();

        // The player may have moved on while the scene loaded.
        if (!IsInRange(split, m_checkedX, m_checkedZ))
        {
            Unload(split);
        }
    }

    private bool IsClaimed(GameObject sceneGo)
    {
        foreach (Streamer streamer in FindObjectsOfType<Streamer>())
        {
            foreach (SceneSplit split in streamer.sceneSplits)
            {
                if (split.sceneGo == sceneGo)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private void Unload(SceneSplit split)
    {
        GameObject sceneGo = split.sceneGo;
        split.sceneGo = null;
        sceneGo.GetComponent<SceneSplitManager>().RaiseWillBeUnloaded();
        Destroy(sceneGo);
    }

    private bool IsInRange(SceneSplit split, int x, int z)
    {
        return Mathf.Abs(split.posX - x) <= loadingRange && Mathf.Abs(split.posZ - z) <= loadingRange;
    }

    private void GetTile(Vector3 position, out int x, out int z)
    {
        WorldMover mover = WorldMover.GetInstance();
        if (mover != null)
        {
            position -= mover.CurrentMove;
        }
        x = Mathf.FloorToInt(position.x / tileSize.x);
        z = Mathf.FloorToInt(position.z / tileSize.z);
    }
}
