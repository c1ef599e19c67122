using UnityEngine;

namespace TaldeNor.UI {
	/// <summary>
	/// Add a Canvas Group with this component to have
	/// a canvas group that doesn't affect the CanvasGroup of its parent.
	/// </summary>
	public class IgnoreCanvasGroup : MonoBehaviour {
	}
}
