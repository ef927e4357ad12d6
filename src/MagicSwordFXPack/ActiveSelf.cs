/*
 * On each enable, reactivates every Transform found under this object at Awake, including its own,
 * and logs the count.
 */
using UnityEngine;

namespace MagicSwordFXPack
{
	public class ActiveSelf : MonoBehaviour {
		Transform[] childs;
		void Awake () {
			childs=GetComponentsInChildren<Transform>();
		}
		void OnEnable()
		{
			for(int i=0;i<childs.Length;i++)
			{
				childs[i].gameObject.SetActive(true);
			}
			print(childs.Length+"@@@@@@@");
		}
		
	}
}
