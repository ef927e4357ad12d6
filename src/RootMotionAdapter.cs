using UnityEngine;

/// <summary>
/// Forwards the Animator's root motion to the HumanoidMotor instead of letting the Animator move
/// the transform directly.
/// </summary>
public class RootMotionAdapter : MonoBehaviour
{
    [SerializeField]
    private CharacterController m_characterController;

    private HumanoidMotor m_motor;
    private Animator m_animator;

    #region Private Methods

    // Use this for initialization
    private void Start()
    {
        // Setup the root motion adapter
        m_animator = GetComponent<Animator>();
        // The motor must be on the same GameObject, because Start dereferences it without a null
        // check.
        m_motor = GetComponent<HumanoidMotor>();

        // Lookup order: the serialized reference first, then this object, then the direct parent.
        if (m_characterController == null)
            m_characterController = GetComponent<CharacterController>();

        // If there is still no character controller make sure to check if the parent has a character controller
        if (m_characterController == null && transform.parent != null)
            m_characterController = transform.parent.GetComponent<CharacterController>();

        m_motor.CharacterController = m_characterController;
    }

    // Update is called once per frame
    private void Update()
    {
        if (m_animator != null)
        {
            // The animator's GravityWeight parameter is copied every frame, so animations can
            // scale the gravity the motor applies.
            m_motor.GravityWeight = m_animator.GetFloat("GravityWeight");
        }
    }

    /// <summary>
    /// Defining OnAnimatorMove makes Unity hand root motion to this script, and the motor applies
    /// the deltas.
    /// </summary>
    private void OnAnimatorMove()
    {
        // Fetched here in case Start has not cached the animator yet.
        if (m_animator == null)
            m_animator = GetComponent<Animator>();

        if (m_animator != null && m_motor != null)
        {
            m_motor.Move(m_animator.deltaPosition);
            m_motor.Rotate(m_animator.deltaRotation);
        }
    }

    #endregion
}
