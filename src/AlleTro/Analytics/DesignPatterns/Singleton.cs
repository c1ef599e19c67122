using UnityEngine;

namespace AlleTro.Analytics.DesignPatterns
{
    public abstract class Singleton<T> : MonoBehaviour
        where T : MonoBehaviour
    {
        private static T s_instance;
        private static bool s_isDestroyed;

        public static T Instance
        {
            get
            {
                // s_isDestroyed is never cleared, so after the first OnDestroy every access logs
                // and returns null.
                if (s_isDestroyed)
                {
                    Debug.LogError($"Error -> Trying to access to singleton type {(typeof(T))} after have been destroyed");
                    return null;
                }
                if (s_instance == null)
                {
                    Debug.LogError($"Error -> Trying to access to singleton type {(typeof(T))} before have been initialized");
                    return null;
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Overrides must call base.Awake() or Instance stays null.
        /// </summary>
        protected virtual void Awake()
        {
            // A second instance only logs and still replaces s_instance, so the latest Awake wins.
            if (s_instance != null)
            {
                Debug.LogError($"Error -> One or more instance exists: {GetType().Name}");
            }
            s_instance = this as T;
        }

        private void OnDestroy()
        {
            s_instance = null;
            s_isDestroyed = true;
        }
    }
}
