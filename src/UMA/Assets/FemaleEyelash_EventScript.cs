using UnityEngine;

namespace UMA.Assets
{
    public class FemaleEyelash_EventScript : MonoBehaviour
    {
        /// <summary>
        /// This function sets the eyelash colors according to the slot's overlay colors.
        /// </summary>
        public void SlotAtlasEvent(UMAData umaData, SlotData slotData, Material material, Rect atlasRect)
        {
            // Only the first overlay's colour is used. If it yields null, the material keeps its
            // colour.
            OverlayData overlay = slotData.GetOverlay(0);
            
            if (overlay != null)
            {
                material.color = overlay.colorData.color;
            }
        }
    }
}
