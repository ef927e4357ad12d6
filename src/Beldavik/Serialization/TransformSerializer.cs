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
            Transform t = component as Transform;
            return new TransformSaveData() { savePass = savePass, localPosition = t.localPosition, localRotation = t.localRotation, localScale = t.localScale };
        }

        /// <see cref="IComponentSerializer.Load(Component, ComponentStorage)"/>
        public void Load(Component component, ComponentStorage saveData)
        {
            Transform t = component as Transform;
            TransformSaveData td = saveData as TransformSaveData;

            t.localPosition = td.localPosition;
            t.localRotation = td.localRotation;
            t.localScale = td.localScale;
        }

        #endregion
    }
}
