/*
 * Moves a reticle with the mouse and reports pointer enter, exit and click events for whatever
 * collider the reticle is touching to VRInputModule.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Extensions/VR Cursor")]
    public class VRCursor : MonoBehaviour {
        public float xSens;
        public float ySens;

        private Collider currentCollider;

        void Update()
        {
            // Mouse (400, 300) with both sensitivities at 0.01 gives (4, 2): the y value is
            // shifted down by 1, and z keeps its current value.
            Vector3 reticlePosition = new Vector3(
                Input.mousePosition.x * xSens,
                Input.mousePosition.y * ySens - 1.0f,
                transform.position.z);

            this.transform.position = reticlePosition;
            VRInputModule.cursorPosition = this.transform.position;
            // A click is submitted only while a collider is being touched; Unity's bool check on
            // Collider is false once currentCollider is null.
            if (Input.GetMouseButtonDown(0) && currentCollider)
            {
                VRInputModule.PointerSubmit(currentCollider.gameObject);
            }
        }

        void OnTriggerEnter(Collider other)
        {
            VRInputModule.PointerEnter(other.gameObject);
            currentCollider = other;
        }

        void OnTriggerExit(Collider other)
        {
            VRInputModule.PointerExit(other.gameObject);
            // Any exit clears the current target, so a click does nothing until the next trigger
            // enter.
            currentCollider = null;
        }
    }
}
