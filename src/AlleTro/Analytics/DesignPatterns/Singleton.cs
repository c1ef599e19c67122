/*
 * Provides a generic base component that records the latest awakened instance of T in a static
 * field and serves it through Instance. Awake registers the instance and OnDestroy clears it, so
 * Instance returns a usable value only between those two calls. Every access before registration
 * or after destruction logs an error and returns null.
 */
using UnityEngine;

namespace AlleTro.Analytics.DesignPatterns
{
    public abstract class Singleton<T> : MonoBehaviour
        where T : MonoBehaviour
    {
        private static T s_instance;
        /// <summary>
        /// Set only when the registered instance is destroyed, and cleared by the next Awake. This
        /// lets Instance tell "destroyed" apart from "never created".
        /// </summary>
        private static bool s_isDestroyed;

        public static T Instance
        {
            get
            {
                // After the current instance is destroyed, every access logs and returns null
                // until a new one wakes.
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
        /// Subclasses that override Awake must call base.Awake(), or Instance stays null for that
        /// type.
        /// </summary>
        protected virtual void Awake()
        {
            // A second instance only logs here and then replaces the first as the registered one.
            if (s_instance != null)
            {
                Debug.LogError($"Error -> One or more instance exists: {GetType().Name}");
            }
            s_instance = this as T;
            s_isDestroyed = false;
        }

        private void OnDestroy()
        {
            // Only the registered instance clears the statics, so destroying a replaced duplicate
            // leaves the current one reachable.
            if (s_instance == this as T)
            {
                s_instance = null;
                s_isDestroyed = true;
            }
        }
    }
}
