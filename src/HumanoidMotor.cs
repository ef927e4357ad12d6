using UnityEngine;

/// <summary>
/// Moves and turns a humanoid by the motion it is given (the animation's root motion). With a
/// CharacterController the body moves through it and falls by gravity scaled by GravityWeight;
/// without one, this object moves.
/// </summary>
public class HumanoidMotor : MonoBehaviour
{
    private float m_fallSpeed;

    public CharacterController CharacterController { get; set; }

    /// <summary>
    /// How much of the gravity pulls: 0 none, 1 all.
    /// </summary>
    public float GravityWeight { get; set; }

    public void Move(Vector3 motion)
    {
        if (CharacterController == null)
        {
            transform.position += motion;
            return;
        }

        m_fallSpeed = CharacterController.isGrounded ? 0f : m_fallSpeed + Physics.gravity.y * GravityWeight * Time.deltaTime;
        CharacterController.Move(motion + Vector3.up * m_fallSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Turns the body by the rotation.
    /// </summary>
    public void Rotate(Quaternion rotation)
    {
        Transform body = CharacterController != null ? CharacterController.transform : transform;
        body.rotation = body.rotation * rotation;
    }
}
