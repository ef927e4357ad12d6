/*
 * Looks up named spawn points by Transform name in an inspector-assigned list and returns their
 * world position and rotation, with null meaning no match.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnCollection : MonoBehaviour
{
    [SerializeField] private List<Transform> m_spawnLocations;

    public Vector3? GetPosition(string spawnLocation)
    {
        // Find returns the first match, so duplicate names resolve to the earliest entry in the
        // list.
        Transform location = m_spawnLocations.Find(item => item.name == spawnLocation);
        if (location != null)
        {
            return location.position;
        }
        return null;
    }

    public Quaternion? GetRotation(string spawnLocation)
    {
        Transform location = m_spawnLocations.Find(item => item.name == spawnLocation);
        if (location != null)
        {
            return location.rotation;
        }
        return null;
    }

    public void GetPositionAndRotation(string spawnLocation, out Vector3? position, out Quaternion? rotation)
    {
        // Null entries are skipped here, so an unassigned slot in the list does not stop the
        // search.
        Transform location = m_spawnLocations.Find(item => item != null && item.name == spawnLocation);
        if (location != null)
        {
            position = location.position;
            rotation = location.rotation;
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
            // Empty slots are left out, so the result can be shorter than the list.
            if (item != null)
            {
                names.Add(item.name);
            }
        }
        return names;
    }
}
