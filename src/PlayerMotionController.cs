using UnityEngine;

/// <summary>
/// Moves a player class's model; it sits on the model.
/// </summary>
public class PlayerMotionController : MonoBehaviour
{
}
