/*
 * Plays an animated camera pan. Awake spawns a camera from the prefab as an inactive child at this
 * object's origin. PlayCameraPan takes control, UI and camera away from the player and fires the
 * Animator trigger, and OnCameraPanFinished gives them back.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class CameraPan : MonoBehaviour
{
    [SerializeField]
    private GameObject m_cameraPrfab;

    [SerializeField]
    private string m_panTrigger;

    [SerializeField]
    private bool m_playOnStart;

    private Animator m_animator;
    private Camera m_camera;

    private void Awake()
    {
        m_animator = GetComponent<Animator>();
        GameObject panCamera = Instantiate(m_cameraPrfab);
        m_camera = panCamera.GetComponent<Camera>();
        // With false the prefab's transform values are kept as local ones, and the next line then
        // moves the camera onto this object's pivot.
        panCamera.transform.SetParent(transform, false);
        panCamera.transform.localPosition = Vector3.zero;
        panCamera.SetActive(false);
    }

    private void Start()
    {
        if (m_playOnStart)
            PlayCameraPan();
    }

    public void PlayCameraPan()
    {
        PlayerController player = PlayerController.GetInstance();

        if (player != null)
        {
            player.SetControllable(false);
            player.UI.SetActive(false);
            player.Camera.SetActive(false);
        }

        m_camera.gameObject.SetActive(true);
        m_animator.SetTrigger(m_panTrigger);
    }

    /// <summary>
    /// This method is private and nothing in this class calls it, so it runs only when invoked by
    /// name through Unity messaging, such as from an animation event.
    /// </summary>
    private void OnCameraPanFinished()
    {
        PlayerController player = PlayerController.GetInstance();

        if (player != null)
        {
            player.SetControllable(true);
            player.UI.SetActive(true);
            player.Camera.SetActive(true);
        }

        m_camera.gameObject.SetActive(false);
    }
}
