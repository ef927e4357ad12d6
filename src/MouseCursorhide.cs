/*
 * Locks and hides the cursor on start. Each Escape press then toggles between locked-hidden and
 * free-visible, with CursorLockedVar tracking the state that was last set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MouseCursorhide : MonoBehaviour {

	bool CursorLockedVar;
	// Use this for initialization
	void Start () {
		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;  
		CursorLockedVar = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown("escape") && CursorLockedVar == false){
				Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;  
				CursorLockedVar = true;
				}
				else if(Input.GetKeyDown("escape") && CursorLockedVar == true){
				   Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;  
				CursorLockedVar = false;
				}
		
		
	}}
