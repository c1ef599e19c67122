/*
 * Generic MonoBehaviour base that keeps the most recently awakened T in a static field, separate
 * for each closed type T. Awake logs an error if an instance already exists but still replaces it.
 * OnDestroy clears the field only for the current instance. Subclasses overriding Awake must call
 * base.Awake.
 */
using UnityEngine;

namespace TaldeNor.DesignPatterns
{
	public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T s_instance;
		private static bool s_isDestroyed = false;

		protected Singleton()
		{
		}

		public static T Instance
		{
			get
			{
				if (s_isDestroyed)
				{
					return null;
				}

				if (s_instance == null)
				{
					return null;
				}

				return s_instance;
			}
		}

		protected virtual void Awake()
		{
			if (s_instance != null)
			{
				UnityEngine.Debug.LogError("Existe más de una instancia de " + GetType().Name);
			}

			s_instance = this as T;
			s_isDestroyed = false;
		}

		/// <summary>
		/// After the current instance is destroyed, Instance returns null until a new one wakes.
		/// </summary>
		private void OnDestroy()
		{
			if (s_instance == this as T)
			{
				s_instance = null;
				s_isDestroyed = true;
			}
		}
	}
}
