/*
 * Saves this object's local position, rotation and scale as TransformSaveData for the save passes
 * in its mask, and writes them back on Load. For a pass outside the mask, Save returns null, so
 * nothing is stored.
 */
using Beldavik.Saving;
using UnityEngine;

public class PersistentPosition : MonoBehaviour, ISavableComponent
{
    [SerializeField]
    [EnumMask]
    private SavePass m_savePass;

    #region ISavableComponent Implementation

    /// <see cref="ISavableComponent.Save(SavePass)"/>
    public ComponentStorage Save(SavePass savePass)
    {
        if(m_savePass.Has(savePass))
        {
            return new TransformSaveData() { savePass = savePass, 
                                             localPosition = transform.localPosition,
                                             localRotation = transform.localRotation,
                                             localScale = transform.localScale };
        }

        return null;
    }

    /// <see cref="ISavableComponent.Load(ComponentStorage)"/>
    public void Load(ComponentStorage storage)
    {
        // Load applies the data for any pass and expects the TransformSaveData that Save returns.
        TransformSaveData data = storage as TransformSaveData;

        transform.localPosition = data.localPosition;
        transform.localRotation = data.localRotation;
        transform.localScale = data.localScale;
    }

    #endregion
}
