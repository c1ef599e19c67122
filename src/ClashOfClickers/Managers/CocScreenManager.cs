/*
 * Loads screen prefabs from Resources asynchronously, keeps the shared asset prefabs that screens
 * depend on, and adds animation events and a back-button stack to the base screen manager.
 * LoadScreenPrefabAsync creates a controller object, starts the load and registers the screen.
 * UpdateSceneAsyncLoads collects the finished loads, and InstantiateScreenPrefab builds each view,
 * runs the queued load callbacks and presents any deferred shows. ShowScreen and CloseScreen wrap
 * the base calls with controls activation, animation notifications and stack pushes and pops.
 * Closing a screen that unloads always releases the asset prefabs that no other screen still
 * depends on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TaldeNor.UI;
using TaldeNor.DesignPatterns;
using UnityEngine;
using ClashOfClickers.UI;
using TaldeNor.Utils;
using TaldeNor;

namespace ClashOfClickers.Managers
{
	public class CocScreenManager : ScreenManager
	{
		/// <summary>
		/// The values are used as int keys into the asset dictionaries and as indexes into the
		/// dependency array, which is sized by the number of names, so they must stay numbered from
		/// zero without gaps.
		/// </summary>
		public enum ScreenAssetType
		{
			Collect,
			Skills,
			CollectSmall
		}

		/// <summary>
		/// Screen channels by name. The number is the channel the screen is shown on and, through
		/// it, the sorting order of its canvases (higher draws on top); the screens that are not
		/// named here are shown on the plain numbers their callers pass.
		/// </summary>
		public enum ScreenOrder
		{
			DEFAULT = 0,
			BUILDER_HUD = 25,
			PREFIGHT_SCREEN = 29,
			BUILDER_HERO_INFO = 34,
			BUILDER_HERO_LEVEL_UP = 36,
			BUILDER_HERO_ASCEND = 37,
			BUILDER_HUD_MENU = 50,
			BUILDER_MERCHANT_SCREEN = 55,
			BUILDER_PANEL_MISSIONS = 57,
			BUILDER_HUD_FREEMIUMBAR = 60,
			BUILDER_REWARD = 62,
			BUILDER_GACHA_MACHINE = 65,
			POPUP = 75
		}



		public new static CocScreenManager Instance
		{
			get
			{
				// The cast with as yields null if the base singleton is not a CocScreenManager.
				return Singleton<ScreenManager>.Instance as CocScreenManager;
			}
		}

		public event ScreenAnimationBeginEventHandler OnScreenAnimationBegin;
		public event ScreenAnimationEndEventHandler OnScreenAnimationEnd;

		public delegate void ScreenAnimationBeginEventHandler(ScreenController screenController, bool isAnimationIn);
		public delegate void ScreenAnimationEndEventHandler(ScreenController screenController, bool isAnimationIn);

		public delegate void ScreenLoadedEventHandler();
		public delegate void ScreenShownEventHandler();              


		/// <summary>
		/// Created lazily. It holds the callbacks of each controller whose load is still running;
		/// they run in the order they were added once the prefab is instantiated, and then the
		/// controller's entry is removed.
		/// </summary>
		private Dictionary<ScreenController, List<ScreenLoadedEventHandler>> _pendingLoadScreenCallbacks;

		#region Screen assets managment 
		private const string _screenAssetsRoot = "ScreenAssets/";
		/// <summary>
		/// Resources path of each asset type, filled in once in InitializeScreenAssets.
		/// </summary>
		private Dictionary<int, string> _screenAssetsPaths;
		/// <summary>
		/// The live instance of each asset type, or null while it is not loaded; IsAssetLoaded
		/// tests this value.
		/// </summary>
		private Dictionary<int, GameObject> _screenAssetsLoaded;
		/// <summary>
		/// For each asset type index, the screens that requested that asset; an asset is destroyed
		/// only when this list becomes empty.
		/// </summary>
		private List<ScreenController>[] _screenAssetDepencencies;

		#endregion

		#region UIMode
		public enum UIMode
		{
			NORMAL,
			FULL_SCREEN,
			FULL_SCREEN_MENU
		}




		/// <summary>
		/// Starts with a no-op handler, so raising the event with no subscribers does nothing.
		/// </summary>
		public event SetUIModeEventHandler OnSetUIMode = delegate (UIMode mode)
	  {
		  return;
	  };

		public delegate void SetUIModeEventHandler(UIMode mode);



		#endregion

		/// <summary>
		/// Back stack of stacked screens. The escape key acts on its top entry, and closing a
		/// stacked screen pops it.
		/// </summary>
		private Stack<StackedScreenController> _openedScenesStack = new Stack<StackedScreenController>();


		#region Init

		protected override void Awake()
		{
			base.Awake();
			// Runs after base.Awake, so the asset tables exist before any screen load can ask for
			// assets.
			InitializeScreenAssets();
		}

		/// <summary>
		/// Every asset type starts with a path and a null instance, so the dictionary lookups in
		/// LoadScreenAssets and CloseScreenAssets never miss a key.
		/// </summary>
		private void InitializeScreenAssets()
		{
			_screenAssetsPaths = new Dictionary<int, string>();
			_screenAssetsLoaded = new Dictionary<int, GameObject>();

			_screenAssetsPaths.Add((int)ScreenAssetType.Collect, _screenAssetsRoot + "CollectAssets");
			_screenAssetsLoaded.Add((int)ScreenAssetType.Collect, null);

			_screenAssetsPaths.Add((int)ScreenAssetType.Skills, _screenAssetsRoot + "SkillsAssets");
			_screenAssetsLoaded.Add((int)ScreenAssetType.Skills, null);

			_screenAssetsPaths.Add((int)ScreenAssetType.CollectSmall, _screenAssetsRoot + "CollectSmallAssets");
			_screenAssetsLoaded.Add((int)ScreenAssetType.CollectSmall, null);

			string[] names = Enum.GetNames(typeof(ScreenAssetType));
			_screenAssetDepencencies = new List<ScreenController>[names.Length];
			for (int i = 0; i < _screenAssetDepencencies.Length; i++)
			{
				_screenAssetDepencencies[i] = new List<ScreenController>();
			}

		}
		#endregion

		public T LoadAndShowScreenPrefabAsync<T>(ShowParameters parameters, ScreenShownEventHandler screenShownCallback = null,bool showLoadingScreen = false, ScreenAssetType[] loadAssets = null) where T : ScreenController, new()
		{

			// If the screen is already loaded and not still loading, the wrapper callback runs at
			// once, so the screen is shown before this returns; otherwise it is shown later from
			// InstantiateScreenPrefab.
			return LoadScreenPrefabAsync<T>(()=>
				{
					ShowScreen(GetScreen<T>(),parameters);
					if(screenShownCallback != null)
                    {
						screenShownCallback();
					}
				},showLoadingScreen,loadAssets);

		}

		private void InitPendingLoadingScreensDic(ScreenController controller,ScreenLoadedEventHandler screenLoadedCallback)
        {

			// Callbacks for the same controller pile up in one list, so several callers waiting on
			// a single load are each called back.
			if(_pendingLoadScreenCallbacks == null)
			{
				_pendingLoadScreenCallbacks = new Dictionary<ScreenController, List<ScreenLoadedEventHandler>>();

			}

			if(!_pendingLoadScreenCallbacks.ContainsKey(controller))
			{
				_pendingLoadScreenCallbacks.Add(controller,new List<ScreenLoadedEventHandler>());
			}

			_pendingLoadScreenCallbacks[controller].Add(screenLoadedCallback);


		}

		public T LoadScreenPrefabAsync<T>(ScreenLoadedEventHandler screenLoadedCallback = null, bool showLoadingScreen = false, params ScreenAssetType[] loadAssets) where T : ScreenController, new()
		{
			T screenController;

			screenController = GetScreen<T>();

			// An existing valid controller is reused and no second load is started. Its callback
			// runs now if loading has finished, or is queued if the load is still running.
			if (screenController != null && IsScreenValid(screenController))
			{				

				if (screenLoadedCallback != null)
				{ 
					if(_asyncLoadingScenes.ContainsKey(screenController))
                    {
						//stack calls if its loading
						InitPendingLoadingScreensDic(screenController,screenLoadedCallback);
					} else
                    {
						screenLoadedCallback();
					}
				}

				return screenController;
			}

			// The controller lives on an empty object under the screens root; the prefab's
			// children are moved onto it later.
			GameObject screenControllerObject = new GameObject();
			screenControllerObject.transform.parent = _rootScreens.transform;

			screenController = screenControllerObject.AddComponent<T>();

			// SceneName serves both as the object name and as the Resources path loaded below.
			screenControllerObject.name = screenController.SceneName;

			// The shared assets are loaded synchronously, before the async load of the screen
			// starts.
			LoadScreenAssets(loadAssets,screenController);

            NotifyScreenLoadRequest(screenController);
            AsyncOperation asyncOperation = Resources.LoadAsync(screenController.SceneName);
            // Registering the operation here is what lets UpdateSceneAsyncLoads pick it up when
            // isDone becomes true.
            _asyncLoadingScenes.Add(screenController, asyncOperation);
			
			if(screenLoadedCallback != null)
            {
				InitPendingLoadingScreensDic(screenController, screenLoadedCallback);
			}

            ScreenEntry screenEntry = new ScreenEntry(showLoadingScreen);
            _screens.Add(screenController, screenEntry);

            if (!_screensByType.ContainsKey(typeof(T)))
                _screensByType.Add(typeof(T), new List<ScreenController>());

            _screensByType[typeof(T)].Add(screenController);

            // Each screen loaded with showLoadingScreen adds one to the counter;
            // InstantiateScreenPrefab takes it off again when that screen's entry has ShowLoading
            // set.
            if (showLoadingScreen)
                _showLoadingScreenCounter++;
			
            return screenController;
		}

		public void SetUIMode(CocScreenManager.UIMode mode)
		{
			if (this.OnSetUIMode != null)
			{
				this.OnSetUIMode(mode);
			}
		}


		public void NotifyOnScreenAnimationBegin(ScreenController screenController,bool isAnimationIn)
        {
			if(OnScreenAnimationBegin != null)
            {
				OnScreenAnimationBegin(screenController, isAnimationIn);
            }
        }

		public void NotifyOnScreenAnimationEnd(ScreenController screenController, bool isAnimationIn)
		{
			if (OnScreenAnimationEnd != null)
			{
				OnScreenAnimationEnd(screenController, isAnimationIn);
			}
		}




		private void LoadScreenAssets(ScreenAssetType[] loadAssets,ScreenController controller)
        {
			if(loadAssets != null)
            {
				int assetType;
			for(int i =0;i < loadAssets.Length;i++)
                {
					// The asset is recorded against the controller even when it is already loaded,
					// so a shared asset keeps a list with one entry for each screen using it.
					assetType = (int)loadAssets[i];
					// Every screen requesting an asset is recorded as its dependent.
					_screenAssetDepencencies[assetType].Add(controller);
					if(!IsAssetLoaded(loadAssets[i]))
                    {
						// Resources.Load blocks until the prefab is loaded; the instance is
						// parented under the screens root and takes the prefab's name.
						GameObject prefab = Resources.Load(_screenAssetsPaths[assetType]) as GameObject;
						_screenAssetsLoaded[assetType] = GameObject.Instantiate(prefab);
						_screenAssetsLoaded[assetType].transform.parent = _rootScreens.transform;
						_screenAssetsLoaded[assetType].name = prefab.name;
						// Each asset type hands its view component to the matching asset
						// controller singleton; CloseScreenAssets clears the same references.
						if (assetType == (int)ScreenAssetType.Collect)
						{
							ItemsAssetsController.Instance.View = _screenAssetsLoaded[assetType].GetComponent<ItemsAssetsView>();
						}
						else if (loadAssets[i] == ScreenAssetType.CollectSmall)
						{
							ItemsAssetsController.Instance.SmallView = _screenAssetsLoaded[assetType].GetComponent<ItemsAssetsView>();
						}
						else if (loadAssets[i] == ScreenAssetType.Skills)
						{
							HeroSkillsAssetsController.Instance.View = _screenAssetsLoaded[assetType].GetComponent<HeroSkillsAssetsView>();
						}
					}
				}
            }
        }

		private bool IsAssetLoaded(ScreenAssetType assetType)
        {
			return _screenAssetsLoaded[(int)assetType] != null;
        }







		public bool IsScreenLoaded<T>() where T : ScreenController
		{
			T controller = GetScreen<T>();

			// Both checks are needed: a controller can exist while it is not registered in
			// _screens, or while its entry has not finished loading.
			return controller != null && _screens.ContainsKey(controller) && _screens[controller].FinishedLoading;
		}


		protected override void UpdateSceneAsyncLoads()
		{
			// Check if any scene is loaded for each pending async loaded scene
			List<KeyValuePair<ScreenController, AsyncOperation>> finishedLoadingControllers = null;
			// Any exception thrown while processing finished loads is logged, and the remaining
			// finished screens in that pass are skipped.
			try
			{
				// Finished loads are gathered first and handled after the loop, because changing
				// _asyncLoadingScenes while enumerating it would throw.
				foreach (KeyValuePair<ScreenController, AsyncOperation> pair in _asyncLoadingScenes)
				{
					if (pair.Value.isDone)
					{
						// Create collection if not done before
						if (finishedLoadingControllers == null)
						{
							finishedLoadingControllers = new List<KeyValuePair<ScreenController, AsyncOperation>>();
						}

						// Store finished scene to process after async operation is completed
						finishedLoadingControllers.Add(pair);
					}
				}

				if (finishedLoadingControllers != null)
				{
					int count = finishedLoadingControllers.Count;
					for (int index = 0; index < count; ++index)
					{
						// Register screen as loaded
						_asyncLoadingScenes.Remove(finishedLoadingControllers[index].Key);
						// Only ResourceRequest operations carry a prefab to instantiate; other
						// operation types go straight to OnScreenLoaded.
						if (finishedLoadingControllers[index].Value is ResourceRequest)
						{
							InstantiateScreenPrefab(finishedLoadingControllers[index].Key, ((ResourceRequest)finishedLoadingControllers[index].Value).asset as GameObject);
						}
						else
						{
							OnScreenLoaded(finishedLoadingControllers[index].Key);
						}
					}
				}

			}
			catch (Exception e)
			{
				Debug.LogException(e);
            }
		}




        private void InstantiateScreenPrefab(ScreenController screenController,GameObject prefab)
		{
			GameObject screenPrefab = GameObject.Instantiate(prefab);

			// GetChild(0) is always taken because each SetParent call removes that child from the
			// wrapper; the loop ends when the wrapper is empty.
			while(screenPrefab.transform.childCount > 0)
            {
				Transform child = screenPrefab.transform.GetChild(0);
				child.transform.SetParent(screenController.transform);
			}

			// The emptied wrapper is destroyed immediately, so no leftover copy of the prefab
			// remains in the hierarchy.
			GameObject.DestroyImmediate(screenPrefab);

			ScreenEntry screenEntry = _screens[screenController];
			screenController.View = TaldeNor.Utils.Scene.SearchForFirstComponentInHierarchy<ScreenView>(screenController.gameObject);
			// The screen is loaded inactive; it becomes visible only when it is shown.
			screenController.gameObject.SetActive(false);
			screenEntry.FinishedLoading = true;
			screenController.View.OnFinishedLoading(screenController);

			// Notify controller
			screenController.OnScreenLoaded();

			// Notify loaded
			NotifyScreenLoadFinish(screenController);

			// The queued load callbacks run after the screen is marked loaded and the controller
			// has been notified, so they can show it right away.
			if (_pendingLoadScreenCallbacks != null && _pendingLoadScreenCallbacks.ContainsKey(screenController))
			{
				List<ScreenLoadedEventHandler> loadCallbacks = _pendingLoadScreenCallbacks[screenController];
				foreach(ScreenLoadedEventHandler handler in loadCallbacks)
                {
					handler();
                }
				_pendingLoadScreenCallbacks.Remove(screenController);

			}
			// Check if any scene was pendingShowScreen
			bool stillLoading = AreScreenLoadsPending();
			// A show that asked to wait for all pending loads is deferred while any other load is
			// running. For example, if A waits and B is still loading when A finishes, A stays
			// pending; when B finishes no loads remain, and the loop below shows A.
			bool wait = screenEntry.PendingShowScreenParameters.WaitForAllPendingLoads && stillLoading;
			if (screenEntry.HasPendingShowScreen && !wait)
			{
				// Current one was pending show. Present it
				ShowScreenInternal(screenController, screenEntry.PendingShowScreenParameters);
				screenEntry.HasPendingShowScreen = false;
			}

			// Check if there are pending shows on already loaded screens and show them
			Dictionary<ScreenController, ScreenEntry> screens = new Dictionary<ScreenController, ScreenEntry>(_screens);
			if (!stillLoading)
			{
				foreach (KeyValuePair<ScreenController, ScreenEntry> pair in screens)
				{
					if (pair.Value.FinishedLoading && pair.Value.HasPendingShowScreen)
					{
						ShowScreenInternal(pair.Key, pair.Value.PendingShowScreenParameters);
						pair.Value.HasPendingShowScreen = false;
					}
				}
			}

			if (screenEntry.ShowLoading)
				_showLoadingScreenCounter--;


		}

		public override bool ShowScreen(ScreenController screenController, ShowParameters parameters)
		{
			bool isScreenStacked = false;
			// The new screen's controls are activated first; unless the mode is Push, the controls
			// of every screen already on that channel's stack are then turned off.
			screenController.OnControlsActivate(true);
			// Disable canvas on current screens
			if (_channels.ContainsKey(parameters.Channel))
			{


				if (parameters.Mode != ShowMode.Push)
				{
					ChannelEntry channelEntry = _channels[parameters.Channel];
					foreach (ShowScreenEntry screenEntry in channelEntry.ScreenStack)
					{
						screenEntry.Controller.OnControlsActivate(false);

					}
				}
			}


			if (screenController is AnimatedScreenController)
			{
				//animated
				   if(!screenController.gameObject.activeInHierarchy)
					{
					isScreenStacked = StackAndShow(screenController, parameters);
					} else
                    {
					StackScene(screenController as StackedScreenController);
					isScreenStacked = true;
                    }

					NotifyOnScreenAnimationBegin(screenController, true);

					((AnimatedScreenController)screenController).ShowScreenWithAnimation(()=>
					{
						// For animated screens, the end event fires only when the show animation's
						// completion callback runs.
						NotifyOnScreenAnimationEnd(screenController, true);
					});
			} else
            {


				// Screens without animation raise both events at once, before the base show.
				NotifyOnScreenAnimationBegin(screenController, true);
				NotifyOnScreenAnimationEnd(screenController, true);


				if (screenController is StackedScreenController)
				{
					isScreenStacked = StackAndShow(screenController, parameters);
				} else
                {
					isScreenStacked = base.ShowScreen(screenController, parameters);
				}

            }

			return isScreenStacked;
			
		}

		/// <summary>
		/// Shows the screen on a channel with no offset or transition.
		/// </summary>
		public bool ShowScreen(ScreenController screenController, int channel = 0, bool waitForAllPendingLoads = false, ShowMode mode = ShowMode.Push)
		{
			return ShowScreen(screenController, new ShowParameters(channel, 0.0f, 0.0f, waitForAllPendingLoads, mode));
		}

		private bool StackAndShow(ScreenController screenController, ShowParameters parameters)
        {
			if (screenController is StackedScreenController)
			{
				StackScene(screenController as StackedScreenController);
			}

			return base.ShowScreen(screenController, parameters);
		}

		public override bool CloseScreen(int channel, ScreenTransition transitionOverride = null, float transitionDurationOverride = 0)
		{
			bool screenClosed = false;



			// The screen on top of the given channel is the one closed. For a stacked screen the
			// back stack is popped right away, even if the close animation is still playing.
			ScreenController screenController = GetScreenController(channel);
			screenController.OnControlsActivate(false);
			if (screenController is StackedScreenController)
			{
				RemoveLatestScene();
			}

			//animated closing
			if (screenController is AnimatedScreenController)
			{
				// This checks the manager's own object. When it is active, the close runs in the
				// animation callback and true is returned before the screen is actually closed;
				// when it is not, only the two events are raised.
				if(transform.gameObject.activeInHierarchy)
                {
				    NotifyOnScreenAnimationBegin(screenController, false);

				    AnimatedScreenController animatedController = screenController as AnimatedScreenController;
					animatedController.AnimateAndCloseScreen(()=>
					{
						// When the animation ends, the close happens only if the controller is
						// still in the Closing state; otherwise nothing is closed and no end event
						// is raised.
						if (animatedController.AnimState == AnimatedScreenController.State.Closing)
						{
						   CloseAssetsAndScreen(screenController, channel, transitionOverride, transitionDurationOverride);
						   animatedController.ScreenClosed();
						   NotifyOnScreenAnimationEnd(screenController, false);
						}
					});
					screenClosed = true;	
				} else
                {
					NotifyOnScreenAnimationBegin(screenController, false);
					NotifyOnScreenAnimationEnd(screenController, false);
					screenClosed = true;
				}

				
			}
			else
			{
				NotifyOnScreenAnimationBegin(screenController, false);
				NotifyOnScreenAnimationEnd(screenController, false);
				screenClosed = CloseAssetsAndScreen(screenController, channel, transitionOverride, transitionDurationOverride);
			}

			return screenClosed;
		}

		private bool CloseAssetsAndScreen(ScreenController screenController, int channel, ScreenTransition transitionOverride = null, float transitionDurationOverride = 0)
        {
			// Asset dependencies are released only for screens whose persistence is UnloadAlways;
			// other screens keep their assets referenced after closing.
			if (screenController.Persistence == PersistenceHint.UnloadAlways)
			{
				CloseScreenAssets(screenController);
			}

			return base.CloseScreen(channel, transitionOverride, transitionDurationOverride);
		}


		private void CloseScreenAssets(ScreenController controller)
        {
			for(int i = 0; i < _screenAssetDepencencies.Length;i++)
            {
                var item = _screenAssetDepencencies[i];
                // Going backwards removes every entry for this controller, however many times it
                // requested the asset.
                for (int j = item.Count - 1; j > -1; j--)
                {
                    if (item[j] == controller)
                    {
                        item.Remove(controller);
                    }
                }
                // An asset is destroyed only when no dependents remain. For example, if Collect
                // has dependents [A, B], closing A leaves [B] and keeps it; closing B empties the
                // list, so the instance is destroyed and the view reference is cleared.
                if (item.Count <= 0 && _screenAssetsLoaded[i] != null)
                {
                    Destroy(_screenAssetsLoaded[i]);
                    _screenAssetsLoaded[i] = null;
                    if (i == (int)ScreenAssetType.Collect)
                    {
                        ItemsAssetsController.Instance.View = null;
                    }
                    else if (i == (int)ScreenAssetType.CollectSmall)
                    {
                        ItemsAssetsController.Instance.SmallView = null;
                    }
                    else if (i == (int)ScreenAssetType.Skills)
                    {
                        HeroSkillsAssetsController.Instance.View = null;
                    }
                }


            }

        }
        #region StackedScreenManagement
        private void LateUpdate()
        {
            // The device's back button goes back from the latest stacked screen.
            if (Input.GetKeyDown(KeyCode.Escape)) CheckCloseLatestScene();
        }

        public void StackScene(StackedScreenController screenController)
        {
            _openedScenesStack.Push(screenController);

        }

        /// <summary>
        /// The top entry is only peeked; it comes off the stack through RemoveLatestScene when the
        /// stacked screen is closed through CloseScreen.
        /// </summary>
        public void CheckCloseLatestScene()
        {
            if (_openedScenesStack.Count > 0)
            {
				StackedScreenController controller = _openedScenesStack.Peek();
					controller.OnBackButtonClicked();
			}

        }

        public void RemoveLatestScene()
        {
            if (_openedScenesStack.Count > 0)
            {
                    _openedScenesStack.Pop();
            }
        }

        private string ScenesStackToString()
        {
            Stack<StackedScreenController>.Enumerator enumerator = _openedScenesStack.GetEnumerator();
            string s = "SCENES STACK ";
            while (enumerator.MoveNext())
                s += ":" + enumerator.Current.name;

            return s;
        }

        public bool IsOnlyBuilderInStack()
        {
            // True when exactly one screen is on the back stack.
            return _openedScenesStack.Count == 1;
        }

        public bool IsScreenBlockingBuilderView()
        {
            // True if the HUD menu is open, any popup is active, or the missions, prefight or
            // merchant screen is visible.
            return BuilderHUDMenuScreenController.ScreenController.IsMenuOpen() || PopupsScreenController.IsAnyPopupActive() || IsScreenVisible<BuilderPanelMissionsScreenController>() || IsScreenVisible<BuilderPrefightScreenController>() || IsScreenVisible<BuilderMerchantScreenController>();

        }
        #endregion StackedScreenManagement

        public void ChangeScreenSortingOrder(ScreenController screenController,int newSortingOrder)
        {
			foreach(Canvas canvas in screenController.View.GetCanvasList())
            {
				// Canvases that override sorting keep their own order.
				if (!canvas.overrideSorting)
				{
					canvas.sortingOrder = newSortingOrder;
				}
			}
        }
	}
}
