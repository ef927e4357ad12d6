/*
 * Pools damage popups and places them through one static instance, so any code can call Show
 * without holding a reference. Popups are built from the prefab under this object, reactivated and
 * given a random offset when shown, and handed back to the pool when their Done event fires, which
 * deactivates them.
 */
using UnityEngine;

public class DamagePopupManager : MonoBehaviour
{
    [SerializeField]
    private GameObject m_damagePopupPrefab;
    [SerializeField]
    private float m_positionVariation;
    [SerializeField]
    private bool m_dontDestroyOnLoad;

    private GenericPool<DamagePopup> m_popupPool;

    private static DamagePopupManager m_instance;

    #region Unity Methods

    void Awake()
    {
        // The manager that woke most recently becomes the instance; the static Show methods need
        // one to exist and fail with a null reference otherwise.
        m_instance = this;

        m_popupPool = new GenericPool<DamagePopup>(
            CreateNewPopup,
            FreePopup,
            null);

        if (m_dontDestroyOnLoad)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    void OnDestroy()
    {
        // Clears the instance only if it is still this manager, so a newer manager stays
        // registered.
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    #endregion // Unity Methods

    #region Private Methods

    private void ShowInternal(Vector3 position, int damage, int style)
    {
        DamagePopup popup = m_popupPool.GetObject();
        popup.gameObject.SetActive(true);

        Transform popupTransform = popup.transform;
        // Shifts the popup along its right axis by a random amount in [-v, v]; with a variation of
        // 0.5, a popup lands up to half a unit to either side.
        popupTransform.position = position + popupTransform.right * Random.Range(-m_positionVariation, m_positionVariation);

        popup.Show(damage, style);
    }

    private DamagePopup CreateNewPopup()
    {
        GameObject popupObj = Object.Instantiate(m_damagePopupPrefab);
        // Parenting under the manager keeps pooled popups alive across scene loads when
        // m_dontDestroyOnLoad is set; false keeps the prefab's local transform.
        popupObj.transform.SetParent(transform, false);

        DamagePopup popup = popupObj.GetComponent<DamagePopup>();
        popup.Done += HandlePopupDone;

        return popup;
    }

    private void FreePopup(DamagePopup popup)
    {
        popup.gameObject.SetActive(false);
    }

    private void HandlePopupDone(DamagePopup popup)
    {
        m_popupPool.FreeObject(popup);
    }

    #endregion // Private Methods

    #region Static Methods

    public static void Show(Vector3 position, int damage, int style)
    {
        m_instance.ShowInternal(position, damage, style);
    }

    public static void Show(Transform target, int damage, int style)
    {
        // Find with a plain name checks only direct children; without a marker, the transform's
        // own position is used.
        Transform marker = target.Find("popup_marker");
        if (marker != null)
        {
            m_instance.ShowInternal(marker.position, damage, style);
        }
        else
        {
            m_instance.ShowInternal(target.position, damage, style);
        }
    }

    public static void ShowStandard(Transform target, int damage, bool isCritical)
    {
        Transform marker = target.Find("popup_marker");
        Vector3 popupPosition = marker != null ? marker.position : target.position;
        if (isCritical)
        {
            m_instance.ShowInternal(popupPosition, damage, DamagePopup.STYLE_DAMAGE | DamagePopup.STYLE_CRITICAL);
        }
        else
        {
            m_instance.ShowInternal(popupPosition, damage, DamagePopup.STYLE_DAMAGE);
        }
    }

    #endregion // Static Methods
}
