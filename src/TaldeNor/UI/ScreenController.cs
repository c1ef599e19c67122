using UnityEngine;
namespace TaldeNor.UI { 
/// <summary>
/// Base class for all screen controllers. This class provides
/// base methods that a screen controller will inherit and that
/// the screen manager uses to properly transition screens.
/// </summary>
public abstract class ScreenController : MonoBehaviour {
	/// <summary>
	/// The name of the specific scene implementation.
	/// This should be overridden by child classes.
	/// </summary>
	public abstract string SceneName { get; }

	/// <summary>
	/// How the screen should persist in the background.
	/// </summary>
	public virtual ScreenManager.PersistenceHint Persistence { get { return ScreenManager.PersistenceHint.Default; } }

	/// audio properties
	public virtual string AudioBundleName { get { return "main"; } }
	/// <summary>
	/// An empty name is the default, so screens that do not override this have no specific audio.
	/// </summary>
	public virtual string AudioName { get { return string.Empty; } }
	public virtual bool AudioLoop { get { return true; } }
	public virtual bool AudioOverrides { get { return false; } }
	public virtual float AudioVolume { get { return 1f; } }

	/// <summary>
	/// The implementing class for the screen view.
	/// This is a component attached to a game object that
	/// manages the display of the data of this screen.
	/// </summary>
	protected ScreenView _screenView;
	/// <summary>
	/// Can be null; OnGameObjectCreated and OnGameObjectReleased skip registration in that case.
	/// </summary>
	public ScreenView View { get { return _screenView; } set { _screenView = value; } }

	/// <summary>
	/// Called when the screen has checked that we've
	/// finished loading the scene.
	/// </summary>
	public virtual void OnScreenLoaded() {}

	/// <summary> Called when the screen request to close is successfully accepted. </summary>
	public virtual void OnScreenClose() {}

	/// <summary>
	/// Called when the screen is being destroyed or no longer needed.
	/// You should not destroy the game object, the screen delegate
	/// will take care of that for you.
	/// </summary>
	public virtual void OnScreenDestroy() {}

	/// <summary>
	/// Called when the screen is switching from non active to active.
	/// You should override this method to handle the logic of this
	/// and enable/disable your gameobject accordingly
	/// </summary>
	public virtual void OnScreenActivate() {}

	/// <summary>
	/// Called when the screen is switchin from active to non active.
	/// You should override this method to handle the logic of this
	/// and enable/disable your gameobject accordingly.
	/// </summary>
	public virtual void OnScreenDeactivate() {}

	/// <summary>
	/// Called when the transitioning in/out of screen starts.
	/// </summary>
	public virtual void OnTransitionBegin(bool isTransitionIn) {}

	/// <summary>
	/// Called when the transitioning in screen ends.
	/// </summary>
	public virtual void OnTransitionEnd(bool isTransitionIn) {}

	/// <summary>
	/// Called when the controls need to be activated or deactivated.
	/// </summary>
	public virtual void OnControlsActivate(bool isEnable) {}

	/// <summary>
	/// DO NOT OVERRIDE THIS METHOD
	/// 
	/// Determines if we activate this screen and cals the proper function that
	/// derived classes should use.
	/// </summary>
	public void ActivateScreen(bool isActive) {
		// Order matters. On activation the object is enabled first, so overrides run on an active
		// hierarchy. On deactivation the override runs before the object is disabled, so it can
		// still use components, coroutines and active children.
		if (isActive) {
			gameObject.SetActive(true);
			OnScreenActivate();
		} else {
			OnScreenDeactivate();
			gameObject.SetActive(false);
		}
	}

	#region Package Wide Methods
	/// <summary>
	/// Lets the view register ControlInputs on objects spawned after the screen was built. Objects
	/// created while _screenView is still unset are never registered.
	/// </summary>
	internal void OnGameObjectCreated(GameObject go) {
		if (_screenView != null) {
			_screenView.RegisterControlInput(go);
		}
	}

	/// <summary>
	/// Counterpart of OnGameObjectCreated, so a released object stops delivering input to the view.
	/// </summary>
	internal void OnGameObjectReleased(GameObject go) {
		if (_screenView != null) {
			_screenView.UnregisterControlInput(go);
		}
	}
	#endregion
}
}
