using UnityEngine;

namespace ClashOfClickers.Managers
{
    /// <summary>
    /// Draw order of the 2D battle and builder units: a unit lower on the screen gets a depth
    /// closer to the camera, so it is drawn over the units behind it.
    /// </summary>
    public class DepthReorder : MonoBehaviour
    {
        /// <summary>
        /// Depth moved per world unit of height: small enough to keep every unit between the
        /// background and the camera.
        /// </summary>
        private const float DepthPerHeightUnit = 0.01f;

        private float _baseDepth;

        /// <summary>
        /// Takes the depth of this object (the pool root) as the depth of height 0.
        /// </summary>
        public void Init()
        {
            _baseDepth = transform.position.z;
        }

        /// <summary>
        /// Returns the position with its depth set from its height.
        /// </summary>
        public Vector3 DoDepthReorder(Vector3 position)
        {
            position.z = _baseDepth + position.y * DepthPerHeightUnit;
            return position;
        }
    }
}
