/*
 * Spawns the player at startup and keeps them frozen until the world around them has streamed in.
 * The SpawnPlayer coroutine picks a spawn point: a one-shot name from temporary save state, else
 * the serialized default, else this object's own transform. It then instantiates the prefab,
 * points the collider streamer and every tile streamer at the player, and waits for the player to
 * initialize. Next it disables HUD, AI, control and gravity, and loads the major streamer and then
 * each minor streamer in turn. The loading screen's Done event turns those back on and raises
 * Spawned.
 */
using UnityEngine;
using System.Collections;

public class StreamingPlayerSpawner : MonoBehaviour
{
    [SerializeField] private GameObject m_playerPrefab;
    [SerializeField] private Beldavik.UI.StreamingLoadingScreen m_loadingScreen;
    [SerializeField] private SpawnCollection m_spawnCollection;
    [SerializeField] private string m_spawnLocation;
    [SerializeField] private ColliderStreamerManager m_colliderStreamerManager;
    [SerializeField] private Streamer m_majorStreamer;
    [SerializeField] private Streamer[] m_minorStreamers;

    private PlayerController m_playerController;

    /// <summary>
    /// True while a spawner instance is alive; set in Awake and cleared in OnDestroy, so with
    /// several instances destroying any one clears it.
    /// </summary>
    public static bool Exists { get; private set; }
    public event UnityEngine.Events.UnityAction Spawned;

    private void Awake()
    {
        Exists = true;
        StartCoroutine(SpawnPlayer());
    }

    private void OnDestroy()
    {
        Exists = false;
    }

    private IEnumerator SpawnPlayer()
    {
        Vector3? position = null;
        Quaternion? rotation = null;

        // Try to get the spawn location from a temporary storage. If we don't have a desired spawn,
        // use the default spawn.
        string desiredSpawnLocation = m_spawnLocation;
        if (Beldavik.Saving.SaveSystem.TempState.Has("DesiredSpawnLocation"))
        {
            desiredSpawnLocation = Beldavik.Saving.SaveSystem.TempState.Get("DesiredSpawnLocation", (string)null);
            if (string.IsNullOrEmpty(desiredSpawnLocation))
            {
                desiredSpawnLocation = m_spawnLocation;
            }

            // The stored name is deleted after reading so it steers only one spawn; a stored empty
            // name falls back to the default.
            Beldavik.Saving.SaveSystem.TempState.Delete("DesiredSpawnLocation");
        }
        else
        {
            Debug.Log("StreamingPlayerSpawner did not receive a desired spawn location.");
        }

        // Get the position and rotation that the player should be spawned at.
        // If we couldn't find them, just use the same position and rotation as the spawn point.
        if (m_spawnCollection != null)
        {
            m_spawnCollection.GetPositionAndRotation(desiredSpawnLocation, out position, out rotation);
        }
        // GetPositionAndRotation sets both values or neither, so they fall back to this transform
        // together, including when no SpawnCollection is assigned.
        if (position == null)
        {
            position = transform.position;
        }
        if (rotation == null)
        {
            rotation = transform.rotation;
        }

        // If the player needed to be moved during world building, move their spawn position.
        WorldMover mover = WorldMover.GetInstance();
        if (mover != null)
        {
            // The mover may shift the spawn point to match where the world was moved during
            // building.
            position = mover.MoveSpawnPosition(position.Value);
        }

        // Finally, spawn the player.
        var playerGO = Instantiate(m_playerPrefab, position.Value, rotation.Value);
        m_playerController = playerGO.GetComponent<PlayerController>();

        m_colliderStreamerManager.player = m_playerController.transform;

        m_majorStreamer.player = m_playerController.transform;
        for (int i = 0; i < m_minorStreamers.Length; ++i)
        {
            m_minorStreamers[i].player = m_playerController.transform;
        }

        // Streamers already know the player, but none is activated until the player reports full
        // initialization.
        while (m_playerController.IsFullyInitialized == false)
        {
            yield return null;
        }

        m_playerController.SetHUDVisibility(false);
        m_playerController.SetAIVisibility(false);
        m_playerController.SetControllable(false);
        // Freezes the player for the whole load; HandleLoadingComplete turns all four back on.
        m_playerController.SetGravityEnabled(false);

        m_majorStreamer.showLoadingScreen = true;
        m_majorStreamer.streamerActive = true;
        m_majorStreamer.CheckPositionTiles();

        m_loadingScreen.Show();
        // Done is never unsubscribed here, so HandleLoadingComplete runs each time the screen
        // raises it.
        m_loadingScreen.Done += HandleLoadingComplete;

        while (m_majorStreamer.LoadingProgress < 1.0f)
        {
            yield return null;
        }

        for (int i = 0; i < m_minorStreamers.Length; ++i)
        {
            m_minorStreamers[i].showLoadingScreen = true;
            m_minorStreamers[i].streamerActive = true;
            m_minorStreamers[i].CheckPositionTiles();

            // Minor streamers load one after another, each only after the previous reached full
            // progress; one whose LoadingProgress never reaches 1 stalls the coroutine here.
            while(m_minorStreamers[i].LoadingProgress < 1.0f)
            {
                yield return null;
            }
        }

        // Remove the spawn position gizmo.
        CharacterMarker marker = GetComponent<CharacterMarker>();
        if(marker != null)
        {
            marker.DrawGizmo = false;
        }
    }

    private void HandleLoadingComplete()
    {
        // m_playerController was set in SpawnPlayer before the handler was subscribed, so it is
        // present here.
        m_playerController.SetHUDVisibility(true);
        m_playerController.SetAIVisibility(true);
        m_playerController.SetControllable(true);
        m_playerController.SetGravityEnabled(true);

        if (Spawned != null)
        {
            Spawned();
        }
    }
}
