using UnityEngine;

namespace TaldeNor.UI {
	/// <summary>
	/// A component that can be attached to any object where you have a loading meter and you would
	/// like to update as a scene loads.
	/// </summary>
	public class LoadingProgressUpdate : MonoBehaviour {
		private void Start() {
			// Reports zero at start so the meter begins empty before any real progress arrives.
			OnLoadingProgressUpdate(0);
		}

		public virtual void OnLoadingProgressUpdate(float progress) {}
	}
}
