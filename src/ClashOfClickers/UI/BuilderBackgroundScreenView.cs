/*
 * Shows or hides an animated background and tracks its state in _backgroundShowing, so repeated
 * requests in the same direction do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TaldeNor;
using TaldeNor.UI;

namespace ClashOfClickers.UI
{
	public class BuilderBackgroundScreenView : ScreenView
	{
		#region members
		[SerializeField] CocAnimator _backgroundCocAnimator;

		bool _backgroundShowing;
		#endregion

		#region accesors
		#endregion
		#region methods
		public void Init()
		{
			_backgroundCocAnimator.gameObject.SetActive(false);
			_backgroundShowing = false;
		}

		public void ShowBackground(bool show)
		{
			// Deactivating before activating makes Unity enable the object again, so it runs its
			// enable step on every show.
			if (show) {
				if (!_backgroundShowing) {
					_backgroundCocAnimator.gameObject.SetActive (false);
					_backgroundCocAnimator.gameObject.SetActive (true);
					_backgroundShowing = true;
				}
			} else {
				if (_backgroundShowing) {
					// The flag is cleared before the animation ends, so a show request during the
					// hide animation reactivates the object right away.
					_backgroundShowing = false;
					_backgroundCocAnimator.Play((List<CocAnimation>)null, () =>
						{
							_backgroundCocAnimator.gameObject.SetActive (false);
						}, true);
				}
			}
		}
		#endregion
	}
}
