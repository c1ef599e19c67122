/*
 * Raises OnDestroyInstance with itself when Unity destroys its GameObject, so code tracking that
 * object can drop its references.
 */
using UnityEngine;

namespace TaldeNor.Instancing
{
    public class Instance : MonoBehaviour
    {
        public delegate void DestroyInstanceEventHandler(Instance instance);
        public event DestroyInstanceEventHandler OnDestroyInstance;
        void OnDestroy()
        {
            if(OnDestroyInstance != null)
            {
                OnDestroyInstance(this);
            }
        }
    }
}
