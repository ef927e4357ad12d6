using UnityEngine;

/// <summary>
/// Pulls a bow's string to the drawing hand: while drawn, the string sits at the hand's goal (a
/// socket and an offset in it); released, it goes back to where it rests on the bow.
/// </summary>
public class BowIK : MonoBehaviour
{
    [SerializeField] private Transform m_string;

    private Transform m_goal;
    private Vector3 m_goalPosition;
    private Quaternion m_goalRotation;
    private Vector3 m_restPosition;
    private Quaternion m_restRotation;
    private bool m_isDrawn;

    private void Awake()
    {
        if (m_string != null)
        {
            m_restPosition = m_string.localPosition;
            m_restRotation = m_string.localRotation;
        }
    }

    public void SetIKGoal(Transform goal, Vector3 positionOffset, Quaternion rotationOffset)
    {
        m_goal = goal;
        m_goalPosition = positionOffset;
        m_goalRotation = rotationOffset;
    }

    public void Draw()
    {
        m_isDrawn = true;
    }

    public void Release()
    {
        m_isDrawn = false;
    }

    private void LateUpdate()
    {
        if (m_string == null)
        {
            return;
        }

        if (m_isDrawn && m_goal != null)
        {
            m_string.position = m_goal.TransformPoint(m_goalPosition);
            m_string.rotation = m_goal.rotation * m_goalRotation;
        }
        else
        {
            m_string.localPosition = m_restPosition;
            m_string.localRotation = m_restRotation;
        }
    }
}
