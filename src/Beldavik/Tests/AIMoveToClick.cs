/*
 * Lets a RAIN AI be steered with the mouse. On every frame the left button is held, a ray from the
 * camera is cast against the ground layers, and the hit point becomes the AI's destination in
 * working memory, with a marker shown there. A miss hides the marker and leaves the last
 * destination in place.
 */
using UnityEngine;
using RAIN.Core;

namespace Beldavik.Tests
{
    public class AIMoveToClick : MonoBehaviour
    {
        public Camera mainCamera;

        public AIRig aiRig;

        public Transform clickMarker;

        public LayerMask groundMask;

        // Use this for initialization
        void Start()
        {
            clickMarker.gameObject.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetMouseButton(0))
            {
                Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);

                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, Mathf.Infinity, groundMask))
                {
                    clickMarker.gameObject.SetActive(true);
                    clickMarker.position = hit.point;
                    aiRig.AI.WorkingMemory.SetItem("destination", hit.point);
                }
                else
                {
                    clickMarker.gameObject.SetActive(false);
                }
            }
        }
    }
}
