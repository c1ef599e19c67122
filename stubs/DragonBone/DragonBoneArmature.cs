// Stands in for the DragonBone_Unity converter's runtime components (DragonBone.DragonBoneArmature,
// DragonBone.SpriteMesh): state holders for the baked rig's flip and a slot mesh's atlas material.
using UnityEngine;

namespace DragonBone
{
    public class DragonBoneArmature : MonoBehaviour
    {
        [SerializeField]
        private bool _flipX;

        public bool flipX
        {
            get { return _flipX; }
            set { _flipX = value; }
        }
    }

    public class SpriteMesh : MonoBehaviour
    {
        public Material atlasMat;
    }
}
