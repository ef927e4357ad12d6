/*
 * Saves and restores a Transform's local position, rotation and scale as TransformSaveData, for
 * components of the type named in its CustomSerializer attribute. The values are local, so they
 * are applied relative to the parent when restored.
 */
using Beldavik.Saving;
using UnityEngine;

namespace Beldavik.Serialization
{
    [CustomSerializer(typeof(Transform))]
    public class TransformSerializer : IComponentSerializer
    {
        #region IComponentSerializer Implementation

        /// <see cref="IComponentSerializer.Save(Component, SavePass)"/>
        public ComponentStorage Save(Component component, SavePass savePass)
        {
            Transform transform = component as Transform;
            // The save pass is stored with the data, and every call saves whatever the pass.
            return new TransformSaveData() { savePass = savePass, localPosition = transform.localPosition, localRotation = transform.localRotation, localScale = transform.localScale };
        }

        /// <see cref="IComponentSerializer.Load(Component, ComponentStorage)"/>
        public void Load(Component component, ComponentStorage saveData)
        {
            Transform transform = component as Transform;
            // Expects the storage produced by Save; the as casts give null for any other type.
            TransformSaveData transformData = saveData as TransformSaveData;

            transform.localPosition = transformData.localPosition;
            transform.localRotation = transformData.localRotation;
            transform.localScale = transformData.localScale;
        }

        #endregion
    }
}
