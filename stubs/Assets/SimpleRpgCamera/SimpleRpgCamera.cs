// Stand-in for the SimpleRpgCamera asset (with the game's save additions): a camera orbiting its target.
using UnityEngine;

/// <summary>
/// Orbits the target at a distance, looking at it. While controllable, the "Mouse X" and
/// "Mouse Y" axes turn it around the target. Its orbit (angles and distance) is saved and loaded.
/// The OnCameraShake message shakes it for a moment.
/// </summary>
public class SimpleRpgCamera : MonoBehaviour
{
    public Transform target;

    [SerializeField] private float m_distance = 5f;
    [SerializeField] private float m_rotationSpeed = 3f;
    [SerializeField] private float m_minPitch = -30f;
    [SerializeField] private float m_maxPitch = 80f;

    [SerializeField] private float m_shakeDuration = 0.3f;
    [SerializeField] private float m_shakeStrength = 0.1f;

    private float m_yaw;
    private float m_pitch = 20f;
    private float m_shakeUntil;

    public bool IsControllable { get; set; } = true;

    /// <summary>
    /// Stand-in API: the shake preset playing, or null.
    /// </summary>
    public string ShakingPreset { get; private set; }

    private void OnCameraShake(string presetName)
    {
        ShakingPreset = presetName;
        m_shakeUntil = Time.time + m_shakeDuration;
    }

    /// <summary>
    /// The orbit. Every save pass keeps the same state.
    /// </summary>
    public SimpleRpgCameraSaveData Save(Beldavik.Saving.SavePass savePass)
    {
        return new SimpleRpgCameraSaveData { yaw = m_yaw, pitch = m_pitch, distance = m_distance };
    }

    /// <summary>
    /// Takes back a saved orbit; null (nothing saved) leaves the camera as it is.
    /// </summary>
    public void Load(SimpleRpgCameraSaveData saveData)
    {
        if (saveData != null)
        {
            m_yaw = saveData.yaw;
            m_pitch = saveData.pitch;
            m_distance = saveData.distance;
        }
    }

    private void LateUpdate()
    {
        if (IsControllable)
        {
            m_yaw += Input.GetAxis("Mouse X") * m_rotationSpeed;
            m_pitch = Mathf.Clamp(m_pitch - Input.GetAxis("Mouse Y") * m_rotationSpeed, m_minPitch, m_maxPitch);
        }

        if (target != null)
        {
            Quaternion rotation = Quaternion.Euler(m_pitch, m_yaw, 0f);
            transform.rotation = rotation;
            transform.position = target.position - rotation * Vector3.forward * m_distance;
        }

        if (ShakingPreset != null && Time.time >= m_shakeUntil)
        {
            ShakingPreset = null;
        }
        if (ShakingPreset != null)
        {
            transform.position += UnityEngine.Random.insideUnitSphere * m_shakeStrength;
        }
    }
}
