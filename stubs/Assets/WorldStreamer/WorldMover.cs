// Stand-in for World Streamer's WorldMover: moves the streamed world back toward the origin when the player goes far out.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the player near the origin: when the player is more than maxDistance from it on X or Z,
/// the loaded tiles of its streamers and their player are moved back by whole tiles. The total
/// move is what Save returns and Load restores.
/// </summary>
public class WorldMover : MonoBehaviour
{
    private static WorldMover s_instance;

    public Streamer[] streamers = new Streamer[0];
    public float maxDistance = 1000f;

    private Vector3 m_currentMove;

    internal Vector3 CurrentMove
    {
        get { return m_currentMove; }
    }

    public static WorldMover GetInstance()
    {
        return s_instance;
    }

    /// <summary>
    /// How far the world has been moved so far.
    /// </summary>
    public Vector3 Save()
    {
        return m_currentMove;
    }

    /// <summary>
    /// Moves the loaded tiles to a saved total move. The player is not moved: its saved position
    /// was taken in the moved world.
    /// </summary>
    public void Load(Vector3 currentMove)
    {
        MoveWorld(currentMove - m_currentMove, false);
    }

    /// <summary>
    /// A spawn position placed in the world's first place, moved as the world has been.
    /// </summary>
    public Vector3 MoveSpawnPosition(Vector3 position)
    {
        return position + m_currentMove;
    }

    private void Awake()
    {
        s_instance = this;
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    private void Update()
    {
        if (streamers.Length == 0 || streamers[0].player == null)
        {
            return;
        }

        Vector3 position = streamers[0].player.position;
        if (Mathf.Abs(position.x) > maxDistance || Mathf.Abs(position.z) > maxDistance)
        {
            Vector3 tile = streamers[0].tileSize;
            Vector3 move = new Vector3(-Mathf.Round(position.x / tile.x) * tile.x, 0f, -Mathf.Round(position.z / tile.z) * tile.z);
            MoveWorld(move, true);
        }
    }

    private void MoveWorld(Vector3 move, bool movePlayers)
    {
        m_currentMove += move;
        var players = new List<Transform>();
        foreach (Streamer streamer in streamers)
        {
            foreach (SceneSplit split in streamer.sceneSplits)
            {
                if (split.sceneGo != null)
                {
                    split.sceneGo.transform.position += move;
                }
            }

            if (movePlayers && streamer.player != null && !players.Contains(streamer.player))
            {
                players.Add(streamer.player);
                streamer.player.position += move;
            }
        }
    }
}
