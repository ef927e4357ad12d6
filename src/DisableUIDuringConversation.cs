/*
 * Hides the spawned mobile UI object during a conversation and restores it afterwards, caching the
 * object once it is found.
 */
using UnityEngine;

public class DisableUIDuringConversation : MonoBehaviour
{
	// Hide player UI during conversation:
    void OnConversationStart (Transform actor) { SetUI (false); }
    void OnConversationEnd (Transform actor) { SetUI (true); }
    void SetUI(bool value) {
        if (ui == null) ui = GameObject.Find("Mobile_UI(Clone)");
        if (ui == null) Debug.LogWarning("Can't find UI to deactivate it.");
        else ui.SetActive(value);
    }

    GameObject ui;
}
