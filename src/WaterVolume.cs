/*
 * Defines a box of water whose top face sits at m_position.y and reaches m_size.y downward, built
 * at Start as a trigger BoxCollider. GetWaterDepth raycasts from the surface down to the ground
 * mask. SampleWater tests whether a capsule below the surface is free of the sample mask. The
 * trigger callbacks notify the on-foot player or the loaded horse's swimming component on entry
 * and exit. Start also switches on the linked ocean object and, in the editor, can stop its grid
 * from rendering.
 */
using UnityEngine;
using UnityEngine.Serialization;
using Beldavik.Saving;
using FastOcean;

[RequireComponent(typeof(UniqueID))]
public class WaterVolume : MonoBehaviour
{
    [SerializeField] private LayerMask m_groundMask;
    [SerializeField] private LayerMask m_sampleMask;
    [SerializeField] private FOcean m_oceanObject;
    [FormerlySerializedAs("m_offset")]
    [SerializeField] private Vector3 m_position;
    [SerializeField] private Vector3 m_size;
    [SerializeField] private Vector3 m_oceanGridScale;
    [SerializeField] private Color m_gizmoColor;
    [SerializeField] private bool m_showGizmo;
    [SerializeField] private bool m_hideOcean;

    private FOceanGrid m_oceanGrid;
    private BoxCollider m_collider;

    /// <summary>
    /// This is the box's top face, because Start places the collider center half the height below
    /// m_position.
    /// </summary>
    public float WaterLevel
    {
        get { return m_position.y; }
    }

    public Vector3 GetPosition(Vector3 position)
    {
        position.y = WaterLevel;
        return position;
    }

    /// <summary>
    /// Needs m_collider, which exists only after Start. Returns -1 when the surface point above or
    /// below the given position lies outside the box, the distance down to the first ground-mask
    /// hit otherwise, and positive infinity when nothing is hit. Example: water level 10 with
    /// ground at 7 gives 3.
    /// </summary>
    public float GetWaterDepth(Vector3 position)
    {
        position.y = WaterLevel;
        if(m_collider.bounds.Contains(position) == false)
        {
            return -1.0f;
        }

        RaycastHit hit;
        if(Physics.Raycast(position, Vector3.down, out hit, float.PositiveInfinity, m_groundMask))
        {
            return hit.distance;
        }
        return float.PositiveInfinity;
    }

    public bool SampleWater(Vector3 position, Vector3 offset, float height, float radius)
    {
        // The test point sits 0.7 of the height below the surface before the bounds check.
        position.y = WaterLevel - (height * 0.7f);
        if (m_collider.bounds.Contains(position) == false)
        {
            return false;
        }

        // The capsule's end-sphere centers are half the height above and below the shifted point.
        // Example: water level 10 and height 2 with zero offset give a point at 8.6 and centers at
        // 9.6 and 7.6.
        Vector3 capsuleTop = (position + offset) + Vector3.up * (height * 0.5f);
        Vector3 capsuleBottom = capsuleTop - Vector3.up * height;
        DebugExtension.DebugCapsule(capsuleTop, capsuleBottom, Color.magenta, radius, 2.0f, true);
        // Returns true only when nothing on the sample mask overlaps the capsule.
        return !Physics.CheckCapsule(capsuleTop, capsuleBottom, radius, m_sampleMask);
    }

    private void Start()
    {
        if(m_oceanObject != null)
        {
            m_oceanGrid = m_oceanObject.GetComponentInChildren<FOceanGrid>(true);
            if(m_oceanGrid != null)
            {
                m_oceanObject.gameObject.SetActive(true);
                m_oceanGrid.gameObject.SetActive(true);
                if(m_hideOcean && Application.isEditor)
                {
                    m_oceanGrid.renderEnabled = false;
                }
            }
        }

        // The collider is added at runtime, so it exists only in play mode after Start. Example:
        // m_position.y 5 and m_size.y 4 give center y 3, a box spanning 1 to 5 in local space.
        m_collider = gameObject.AddComponent<BoxCollider>();
        m_collider.center = m_position - Vector3.up * (m_size.y / 2.0f);
        m_collider.size = m_size;
        m_collider.isTrigger = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Player entry is ignored while riding; exit below applies the same test.
        if(other.tag == "Player")
        {
            var player = PlayerController.GetInstance();
            if (player.IsRiding == false)
            {
                player.OnWaterVolumeEnter(this);
            }
        }

        if(other.tag == "Mount")
        {
            // A Mount-tagged collider always notifies the currently loaded horse, whichever mount
            // touched the volume.
            var horse = HorseManager.LoadedHorse;
            horse.SwimmingStarter.OnWaterVolumeEnter(this);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if(other.tag == "Player")
        {
            var player = PlayerController.GetInstance();
            if (player.IsRiding == false)
            {
                player.OnWaterVolumeExit(this);
            }
        }

        if(other.tag == "Mount")
        {
            var horse = HorseManager.LoadedHorse;
            horse.SwimmingStarter.OnWaterVolumeExit(this);
        }
    }

    private void Reset()
    {
        m_oceanObject = null;
        m_position = Vector3.zero;
        m_size = Vector3.zero;
        // Inspector defaults: a shown, translucent blue gizmo and a zero-size box.
        m_gizmoColor = new Color32(0, 127, 255, 64);
        m_showGizmo = true;
    }

    private void OnValidate()
    {
        // do not allow ocean grid to have a scale less than 1
        m_oceanGridScale.x = Mathf.Max(m_oceanGridScale.x, 1.0f);
        m_oceanGridScale.y = Mathf.Max(m_oceanGridScale.y, 1.0f);
        m_oceanGridScale.z = Mathf.Max(m_oceanGridScale.z, 1.0f);

        // m_oceanGrid is set only in Start, so outside play mode only the clamping applies.
        if(m_oceanGrid != null)
        {
            m_oceanGrid.renderEnabled = !m_hideOcean;
        }
    }

    private void OnDrawGizmos()
    {
        if (m_showGizmo)
        {
            FOceanGrid grid = m_oceanObject != null ? m_oceanObject.GetComponentInChildren<FOceanGrid>(true) : null;
            float oceanOffset = grid != null ? grid.baseParam.oceanHeight : 0.0f;
            // Same center rule as the collider, so the gizmo previews the box Start will build.
            Vector3 oceanOrigin = m_position - Vector3.up * (m_size.y / 2.0f);
            Gizmos.color = m_gizmoColor;
            Gizmos.DrawCube(oceanOrigin, m_size);
        }
    }
}
