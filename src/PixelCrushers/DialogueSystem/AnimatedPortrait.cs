using UnityEngine;

namespace PixelCrushers.DialogueSystem
{

    /// <summary>
    /// Add this component to a <see cref="DialogueActor"/> to use an animated 
    /// sprite as its portrait. Assign an animator controller that animates an 
    /// Image component in the sprite field.
    /// </summary>
    [AddComponentMenu("Dialogue System/UI/Unity UI/Dialogue/Animated Portrait")]
    public class AnimatedPortrait : MonoBehaviour
    {

        /// <summary>
        /// This class holds data only. Nothing in it applies the controller.
        /// </summary>
        [Tooltip("Animator controller that runs this actor's animated portrait. It should animate an Image component, not a SpriteRenderer.")]
        public RuntimeAnimatorController animatorController;

    }

}
