using UnityEngine;

namespace MagicSwordFXPack
{
	public class BillBoard : MonoBehaviour {
		
		// Update is called once per frame
		void Update () {
			// Copies the main camera's rotation so the sprite always faces the view plane.
			transform.rotation=Camera.main.transform.rotation;
		}
	}

}
