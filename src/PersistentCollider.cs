/*
 * Saves and restores this object's Collider state for the save passes set in its mask. The enabled
 * and trigger flags are kept for any collider. Shape values are kept only for box, sphere and
 * capsule colliders, chosen by the collider's runtime type. Load applies them the same way, and
 * Save returns null for a pass outside the mask.
 */
using Beldavik.Saving;
using UnityEngine;

/// <summary>
/// RequireComponent keeps a Collider on the object, so GetComponent in Save and Load finds one.
/// </summary>
[RequireComponent(typeof(Collider))]
public class PersistentCollider : MonoBehaviour, ISavableComponent
{
    [SerializeField]
    [EnumMask]
    private SavePass m_savePass;

    #region ISavableComponent Implementation

    /// <see cref="ISavableComponent.Save(SavePass)"/>
    public ComponentStorage Save(SavePass savePass)
    {
        // A save pass outside the mask gives null, meaning nothing is stored for this component.
        if(m_savePass.Has(savePass))
        {
            Collider collider = GetComponent<Collider>();

            ColliderSaveData data = new ColliderSaveData();
            data.savePass = savePass;

            data.enabled = collider.enabled;
            data.isTrigger = collider.isTrigger;

            // Other collider types, such as MeshCollider, keep only the enabled and trigger flags.
            if(collider is BoxCollider)
            {
                BoxCollider trueCollider = collider as BoxCollider;
                data.center = trueCollider.center;
                data.size = trueCollider.size;
            }
            else if(collider is SphereCollider)
            {
                SphereCollider trueCollider = collider as SphereCollider;
                data.center = trueCollider.center;
                // Sphere and capsule colliders share the center and radius fields of
                // ColliderSaveData.
                data.radius = trueCollider.radius;
            }
            else if(collider is CapsuleCollider)
            {
                CapsuleCollider trueCollider = collider as CapsuleCollider;
                data.center = trueCollider.center;
                data.direction = trueCollider.direction;
                data.height = trueCollider.height;
                data.radius = trueCollider.radius;
            }

            return data;
        }

        return null;
    }

    /// <see cref="ISavableComponent.Load(ComponentStorage)"/>
    public void Load(ComponentStorage storage)
    {
        Collider collider = GetComponent<Collider>();

        ColliderSaveData data = storage as ColliderSaveData;

        collider.enabled = data.enabled;
        collider.isTrigger = data.isTrigger;

        // The branch follows the collider's current type, so the saved shape fields must come from
        // a collider of the same type.
        if(collider is BoxCollider)
        {
            BoxCollider trueCollider = collider as BoxCollider;
            trueCollider.center = data.center;
            trueCollider.size = data.size;
        }
        else if(collider is SphereCollider)
        {
            SphereCollider trueCollider = collider as SphereCollider;
            trueCollider.center = data.center;
            trueCollider.radius = data.radius;
        }
        else if(collider is CapsuleCollider)
        {
            CapsuleCollider trueCollider = collider as CapsuleCollider;
            trueCollider.center = data.center;
            trueCollider.direction = data.direction;
            trueCollider.height = data.height;
            trueCollider.radius = data.radius;
        }
    }

    #endregion
}
