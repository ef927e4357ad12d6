using UnityEngine;
using System.Collections.Generic;

public class SpawnCollection : MonoBehaviour
{
    [SerializeField] private List<Transform> m_spawnLocations;

    public Vector3? GetPosition(string spawnLocation)
    {
        Transform transform = m_spawnLocations.Find(obj => obj.name == spawnLocation);
        if (transform != null)
        {
            return transform.position;
        }
        return null;
    }

    public Quaternion? GetRotation(string spawnLocation)
    {
        Transform transform = m_spawnLocations.Find(obj => obj.name == spawnLocation);
        if (transform != null)
        {
            return transform.rotation;
        }
        return null;
    }

    public void GetPositionAndRotation(string spawnLocation, out Vector3? position, out Quaternion? rotation)
    {
        Transform transform = m_spawnLocations.Find(obj => obj != null && obj.name == spawnLocation);
        if (transform != null)
        {
            position = transform.position;
            rotation = transform.rotation;
        }
        else
        {
            position = null;
            rotation = null;
        }
    }

    public List<string> GetNames()
    {
        List<string> names = new List<string>();
        foreach (Transform item in m_spawnLocations)
        {
            if (item != null)
            {
                names.Add(item.name);
            }
        }
        return names;
    }
}
