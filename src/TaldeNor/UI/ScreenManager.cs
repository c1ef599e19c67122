/*
 * Loads UI screens as additive scenes, each owned by a ScreenController on a GameObject under a
 * shared root, and shows them on numbered channels that each hold a stack of screens. A show
 * request for a screen that is still loading is parked on its ScreenEntry and replayed by
 * OnScreenLoaded. A request for a channel busy with a running transition is queued and replayed by
 * Update. Showing or closing runs paired in and out transitions through CreateTransition, which
 * either finishes at once or registers a TransitionState that UpdateTransitions advances each
 * frame. When an out transition ends, HandleTransitionOutEnd trims the stack according to the
 * ShowMode, and CloseScreenInternal unloads the screen unless it is still in a stack or its
 * persistence keeps it.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TaldeNor.DesignPatterns;
using System.Linq;
using UnityEngine.Assertions;

namespace TaldeNor.UI
{
    /// <summary>
    /// Class handling the screen manager (display 2d UI into the 3d world)
    /// </summary>
    public class ScreenManager : Singleton<ScreenManager>
    {
        /// <summary>
        /// Per-screen unload rule read in CloseScreenInternal: Default defers to
        /// DefaultPersistence, UnloadAlways unloads the scene once the screen has left every stack,
        /// and KeepAlways leaves it loaded and hidden for reuse.
        /// </summary>
        public enum PersistenceHint
        {
            Default = 0,
            UnloadAlways,
            KeepAlways
        };

        /// <summary>
        /// Popup variant of ShowParameters with no channel or mode: ShowScreenPopup supplies the
        /// next popup channel and always uses ShowMode.Push without waiting for pending loads.
        /// </summary>
        public struct ShowParametersPopup
        {
            float _offsetX;
            float _offsetY;
            ScreenTransition _transitionIn;
            ScreenTransition _transitionOut;
            float _transitionDuration;

            public ShowParametersPopup(float offsetX = 0.0f, float offsetY = 0.0f, float transitionDuration = 0.0f, ScreenTransition transitionIn = null, ScreenTransition transitionOut = null)
            {
                _offsetX = offsetX;
                _offsetY = offsetY;
                _transitionDuration = transitionDuration;
                _transitionIn = transitionIn;
                _transitionOut = transitionOut;
            }

            public float OffsetX { get { return _offsetX; } }
            public float OffsetY { get { return _offsetY; } }
            public ScreenTransition TransitionIn { get { return _transitionIn; } }
            public ScreenTransition TransitionOut { get { return _transitionOut; } }
            public float TransitionDuration { get { return _transitionDuration; } }

            public static ShowParameters Defaults = new ShowParameters();
        };

        /// <summary>
        /// Options for one show request. A copy is stored with each stack entry, so CloseScreen
        /// later reuses the same transitions, duration and mode the screen was shown with.
        /// </summary>
        public struct ShowParameters
        {
            int _channel;
            float _offsetX;
            float _offsetY;
            bool _waitForAllPendingLoads;
            ShowMode _mode;
            ScreenTransition _transitionIn;
            ScreenTransition _transitionOut;            
            float _transitionDuration;

            /// <summary>
            /// These defaults apply only when this constructor is actually called, e.g. new
            /// ShowParameters(channel: 2) gives Mode Push and no waiting for pending loads.
            /// </summary>
            public ShowParameters(int channel = 0, float offsetX = 0.0f, float offsetY = 0.0f, bool waitForAllPendingLoads = false, ShowMode showMode = ShowMode.Push, float transitionDuration = 0.0f, ScreenTransition transitionIn = null, ScreenTransition transitionOut = null)
            {
                _channel = channel;
                _offsetX = offsetX;
                _offsetY = offsetY;
                _waitForAllPendingLoads = waitForAllPendingLoads;
                _mode = showMode;
                _transitionDuration = transitionDuration;
                _transitionIn = transitionIn;
                _transitionOut = transitionOut;
            }

            public int Channel { get { return _channel; } }
            public float OffsetX { get { return _offsetX; } }
            public float OffsetY { get { return _offsetY; } }
            public bool WaitForAllPendingLoads { get { return _waitForAllPendingLoads; } }
            public ShowMode Mode { get { return _mode; } }
            public ScreenTransition TransitionIn { get { return _transitionIn; } }
            public ScreenTransition TransitionOut { get { return _transitionOut; } }
            public float TransitionDuration { get { return _transitionDuration; } }
            
            /// <summary>
            /// Created through the implicit parameterless struct constructor, so every field is
            /// zero or null: channel 0, no transitions and Mode Replace (the enum's 0), not Push.
            /// </summary>
            public static ShowParameters Defaults = new ShowParameters();
        };

        /// <summary>
        /// Load and show bookkeeping for one controller, kept in _screens from LoadScreenAsync
        /// until OnScreenUnload or CloseAllScreens removes it.
        /// </summary>
        protected class ScreenEntry
        {
            /// <summary>
            /// Whether this screen counts toward _showLoadingScreenCounter; OnScreenLoaded reads it
            /// to undo the increment made at load time.
            /// </summary>
            bool _showLoading;

            public ScreenEntry(bool showLoading)
            {
                _showLoading = showLoading;
                FinishedLoading = false;
                HasPendingShowScreen = false;
            }

            public bool ShowLoading { get { return _showLoading; } }
            public bool FinishedLoading { get; set; }
            /// <summary>
            /// Holds at most one deferred show: a second ShowScreen call before loading ends
            /// overwrites PendingShowScreenParameters.
            /// </summary>
            public bool HasPendingShowScreen { get; set; }
            public ShowParameters PendingShowScreenParameters { get; set; }
            /// <summary>
            /// Parameters of the most recent show request, read by GetInitialScreenPosition for the
            /// screen's offsets.
            /// </summary>
            public ShowParameters LastShowScreenParameters { get; set; }
        };

        /// <summary>
        /// Per-channel state. The visible screen is the last element of ScreenStack. IsBusy is set
        /// while a timed transition runs on this channel; during that time new shows are queued in
        /// PendingShowScreens and CloseScreen refuses to act.
        /// </summary>
        protected class ChannelEntry
        {
            List<ShowScreenEntry> _screenStack;
            Queue<ShowScreenEntry> _pendingShowScreens;
            /// <summary>
            /// Type of the most recently closed screen, written both when CloseScreen pops it and
            /// when CloseScreenInternal finishes closing it.
            /// </summary>
            Type _lastScreenClosed;

            public ChannelEntry()
            {
                IsBusy = false;
                _screenStack = new List<ShowScreenEntry>();
                _pendingShowScreens = new Queue<ShowScreenEntry>();
                _lastScreenClosed = null;
            }

            public bool IsBusy { get; set; }
            public List<ShowScreenEntry> ScreenStack { get { return _screenStack; } }
            public Queue<ShowScreenEntry> PendingShowScreens { get { return _pendingShowScreens; } }
            public Type LastScreenClosed { get { return _lastScreenClosed; } set { _lastScreenClosed = value; } }
        };

        /// <summary>
        /// One entry in a channel stack or pending queue, pairing a controller with the parameters
        /// it was shown with.
        /// </summary>
        protected class ShowScreenEntry
        {
            ScreenController _controller;
            ShowParameters _parameters;

            public ShowScreenEntry(ScreenController controller, ShowParameters parameters)
            {
                _controller = controller;
                _parameters = parameters;
            }

            public ScreenController Controller { get { return _controller; } }
            public ShowParameters Parameters { get { return _parameters; } }
        };

        /// <summary>
        /// Progress of one running transition, keyed by controller in _activeTransitions. Channel,
        /// Mode and IsCloseTransition are handed to HandleTransitionOutEnd when an out transition
        /// finishes.
        /// </summary>
        private class TransitionState
        {
            ScreenTransition _transition;
            int _channel;
            ShowMode _mode;
            float _duration;
            bool _isCloseTransition;

            public TransitionState(ScreenTransition transition, int channel, ShowMode mode, float duration, bool isCloseTransition)
            {
                _transition = transition;
                _channel = channel;
                _mode = mode;
                _duration = duration;
                _isCloseTransition = isCloseTransition;
            }

            public ScreenTransition Transition { get { return _transition; } }
            public int Channel { get { return _channel; } }
            public ShowMode Mode { get { return _mode; } }
            public float Duration { get { return _duration; } }
            public bool IsCloseTransition { get { return _isCloseTransition; } }
            /// <summary>
            /// CurrentTime accumulates unscaled seconds; FrameCount decides when accumulation
            /// starts.
            /// </summary>
            public float CurrentTime { get; set; }
            public int FrameCount { get; set; }
        };

        public delegate void ScreenLoadRequestEventHandler(ScreenController screenController);
        public delegate void ScreenUnloadRequestEventHandler(ScreenController screenController);
        public delegate void ScreenLoadFinishEventHandler(ScreenController screenController);
        /// <summary>
        /// isCloseScreen is true when raised from CloseScreen or CloseAllScreens and false when
        /// raised from ShowScreenInternal; either controller may be null when there is no screen on
        /// that side.
        /// </summary>
        public delegate void ScreenTransitionRequestEventHandler(ScreenController screenControllerIn, ScreenController screenControllerOut, float duration, bool isCloseScreen);
        public delegate void ScreenTransitionBeginEventHandler(ScreenController screenController, bool isTransitionIn);
        public delegate void ScreenTransitionProgressEventHandler(ScreenController screenController, bool isTransitionIn, float t);
        public delegate void ScreenTransitionEndEventHandler(ScreenController screenController, bool isTransitionIn);

        public event ScreenLoadRequestEventHandler OnScreenLoadRequest;
        public event ScreenUnloadRequestEventHandler OnScreenUnloadRequest;
        public event ScreenLoadFinishEventHandler OnScreenLoadFinish;
        public event ScreenTransitionRequestEventHandler OnScreenTransitionRequest;
        public event ScreenTransitionBeginEventHandler OnScreenTransitionBegin;
        public event ScreenTransitionProgressEventHandler OnScreenTransitionProgress;
        public event ScreenTransitionEndEventHandler OnScreenTransitionEnd;

        /// <summary>
        /// Push keeps the covered screen in the stack, hidden, so CloseScreen can bring it back.
        /// Replace removes the covered screen once its out transition ends. ReplaceAll empties the
        /// whole channel stack at that point.
        /// </summary>
        public enum ShowMode
        {
            Replace = 0,
            ReplaceAll,
            Push
        };

        /// <summary>
        /// Optional loading overlay that Update shows or hides from _showLoadingScreenCounter; a
        /// LoadingProgressUpdate component on it receives load progress.
        /// </summary>
        [SerializeField]
        private GameObject _loadingScreenRoot = null;
        /// <summary>
        /// Channel of the first popup; each further popup takes the channel above the current top.
        /// Because ShowScreenInternal copies the channel into canvas sortingOrder, popups draw
        /// above ordinary channels numbered below this value.
        /// </summary>
        private const int FirstPopupChannel = 10000;

        protected GameObject _rootScreens;
        /// <summary>
        /// Load operations still in flight; UpdateSceneAsyncLoads polls them and removes each one
        /// after OnScreenLoaded has run for it.
        /// </summary>
        protected Dictionary<ScreenController, AsyncOperation> _asyncLoadingScenes;
        protected Dictionary<ScreenController, ScreenEntry> _screens;
        /// <summary>
        /// Controllers grouped by exact concrete type in load order, so GetScreen returns the
        /// earliest loaded one that is still registered.
        /// </summary>
        protected Dictionary<Type, List<ScreenController>> _screensByType;
        /// <summary>
        /// Sorted, so GetScreenChannel and Update visit channels in ascending number.
        /// </summary>
        protected SortedDictionary<int, ChannelEntry> _channels;
        /// <summary>
        /// Popup channels currently in use, with the most recently opened on top; ShowScreenPopup
        /// pushes and CloseScreenPopup pops, each only on success.
        /// </summary>
        Stack<int> _popupChannels;
        private Dictionary<ScreenController, TransitionState> _activeTransitions;
        /// <summary>
        /// Controllers whose transitions finished during the current UpdateTransitions pass. Their
        /// removal is deferred because _activeTransitions cannot be changed while it is being
        /// enumerated.
        /// </summary>
        private List<ScreenController> _transitionsToRemove;
        /// <summary>
        /// Number of screens loading with showLoadingScreen set; raised in LoadScreenAsync and
        /// lowered in OnScreenLoaded.
        /// </summary>
        protected int _showLoadingScreenCounter;
        private PersistenceHint _defaultScreenPersistence = PersistenceHint.KeepAlways;

        public PersistenceHint DefaultPersistence
        {
            get { return _defaultScreenPersistence; }
            set { _defaultScreenPersistence = value; }
        }

        /// <summary>
        /// Creates the "Screens" root that every LoadScreenAsync GameObject is parented to, plus
        /// the empty collections the other members rely on.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _rootScreens = new GameObject("Screens");
            _asyncLoadingScenes = new Dictionary<ScreenController, AsyncOperation>();
            _screens = new Dictionary<ScreenController, ScreenEntry>();
            _screensByType = new Dictionary<Type, List<ScreenController>>();
            _channels = new SortedDictionary<int, ChannelEntry>();
            _popupChannels = new Stack<int>();
            _activeTransitions = new Dictionary<ScreenController, TransitionState>();
            _transitionsToRemove = new List<ScreenController>();
            _showLoadingScreenCounter = 0;
        }

        /// <summary>
        /// Completed scene loads are handled first, so shows parked on them can start this frame.
        /// Transitions then advance with unscaled time, so they keep running when Time.timeScale is
        /// 0.
        /// </summary>
        private void Update()
        {
            UpdateSceneAsyncLoads();
            UpdateTransitions(Time.unscaledDeltaTime);

            // The overlay follows the counter: it is shown while the counter is above 0 and hidden
            // once it is back to 0.
            if (_loadingScreenRoot != null)
            {
                if (_showLoadingScreenCounter == 0 &&
                    _loadingScreenRoot.activeSelf)
                {
                    _loadingScreenRoot.SetActive(false);
                }

                if (_showLoadingScreenCounter > 0 &&
                    !_loadingScreenRoot.activeSelf)
                {
                    _loadingScreenRoot.SetActive(true);
                }

                LoadingProgressUpdate loadingProgressUpdate = _loadingScreenRoot.GetComponent<LoadingProgressUpdate>();

                if (_loadingScreenRoot.activeSelf && loadingProgressUpdate != null)
                {
                    bool isAnySceneLoading = false;
                    float loadingProgress = 0;

                    // Progress is the largest value among screens still loading with ShowLoading
                    // set, e.g. two loads at 0.3 and 0.6 report 0.6.
                    foreach (KeyValuePair<ScreenController, ScreenEntry> screenEntry in _screens)
                    {
                        AsyncOperation sceneAsyncLoader;

                        if (!screenEntry.Value.FinishedLoading &&
                            screenEntry.Value.ShowLoading &&
                            _asyncLoadingScenes.TryGetValue(screenEntry.Key, out sceneAsyncLoader))
                        {
                            loadingProgress = Mathf.Max(loadingProgress, sceneAsyncLoader.progress);
                            isAnySceneLoading = true;
                        }
                    }

                    if (isAnySceneLoading)
                    {
                        // Unity's load progress stops at 0.9 before scene activation, so this
                        // division rescales it to 0..1: 0.45 becomes 0.5 and 0.9 becomes 1.
                        loadingProgressUpdate.OnLoadingProgressUpdate(loadingProgress / 0.9f);
                    }
                }
            }

            // Replays at most one queued show per idle channel per frame. If that show starts a
            // timed transition, the channel turns busy again and the next queued entry waits for
            // it to finish.
            foreach (KeyValuePair<int, ChannelEntry> channelEntry in _channels)
            {
                if (!channelEntry.Value.IsBusy &&
                    channelEntry.Value.PendingShowScreens.Count > 0)
                {
                    ShowScreenEntry showScreenEntry = channelEntry.Value.PendingShowScreens.Dequeue();

                    if (showScreenEntry != null)
                    {
                        ShowScreenInternal(showScreenEntry.Controller, showScreenEntry.Parameters);
                    }
                }
            }
        }
        
        /// <summary>
        /// Helper for dialog screens positioning. Converts from a Canvas based position (offsets would be in Canvas units) to world position to be used by the ScreenManager ShowScreen method as offsets
        /// In ScreenManager, canvas and world space are the same (value in X and Y equal in both coordinate systems), but positions are relative to the screen, with 0,0 at screen center.
        /// Canvas position (e.g. mouse input) has a different 0,0, at screen lower left, so we need to subtract screen bounds
        /// </summary>
        public static Vector2 GetDialogScreenPosition(Vector3 canvasPosition)
        {
            // For a 1920x1080 screen, canvas point (960, 540) maps to (0, 0) and the lower left
            // corner (0, 0) maps to (-960, -540).
            return new Vector2(canvasPosition.x - Screen.width / 2.0f, canvasPosition.y - Screen.height / 2.0f);
        }

        /// <summary>
        /// Starts an additive load of the controller's SceneName and registers the new controller
        /// in every lookup at once, so GetScreen and ShowScreen can use it before the scene is
        /// ready. Each call creates a new controller, so loading the same type twice gives two
        /// screens.
        /// </summary>
        public T LoadScreenAsync<T>(bool showLoadingScreen = false) where T : ScreenController, new()
        {
            GameObject rootGo = new GameObject();
            rootGo.transform.parent = _rootScreens.transform;
            T controller = rootGo.AddComponent<T>();
            // SceneName is read straight after AddComponent, both for the name here and for the
            // load below, so the component has to provide it without further setup.
            rootGo.name = controller.SceneName;

            if (OnScreenLoadRequest != null)
            {
                OnScreenLoadRequest(controller);
            }

            AsyncOperation op = SceneManager.LoadSceneAsync(controller.SceneName, LoadSceneMode.Additive);
            _asyncLoadingScenes.Add(controller, op);
            ScreenEntry entry = new ScreenEntry(showLoadingScreen);
            _screens.Add(controller, entry);

            if (!_screensByType.ContainsKey(typeof(T)))
            {
                _screensByType.Add(typeof(T), new List<ScreenController>());
            }

            _screensByType[typeof(T)].Add(controller);

            // Balanced by the decrement at the end of OnScreenLoaded.
            if (showLoadingScreen)
            {
                ++_showLoadingScreenCounter;
            }

            return controller;
        }

        /// <summary>
        /// Return the currently loaded or active screen controller of type T.
        /// If it's not loaded, load it.
        /// </summary>
        public T LoadAsyncOrGetScreen<T>(bool showLoadingScreen = false) where T : ScreenController, new()
        {
            // Any registered screen of type T counts, including one still loading, so no second
            // load starts while the first is in flight.
            T screenController = GetScreen<T>();

            if (screenController != null)
            {
                return screenController;
            }

            return LoadScreenAsync<T>(showLoadingScreen);
        }

        /// <summary>
        /// Unregistered or already unloaded controllers report false instead of throwing.
        /// </summary>
        public bool HasScreenFinishedLoading(ScreenController screenController)
        {
            if (!_screens.ContainsKey(screenController))
            {
                return false;
            }

            return _screens[screenController].FinishedLoading;
        }

        /// <summary>
        /// Determines if the screen is still loaded (not unloaded since the unload is delayed until all close transitions are completed)
        /// </summary>
        public bool IsScreenValid(ScreenController screenController)
        {
            return _screens.ContainsKey(screenController);
        }

        public T GetScreen<T>() where T : ScreenController
        {
            return GetScreen(typeof(T)) as T;
        }

        /// <summary>
        /// Returns null both when the type was never loaded and when all its screens were unloaded.
        /// Lookup is by exact type, so a subclass controller is not found under its base type.
        /// </summary>
        public ScreenController GetScreen(Type t)
        {
            if (!_screensByType.ContainsKey(t))
            {
                return null;
            }

            if (_screensByType[t].Count == 0)
            {
                return null;
            }

            return _screensByType[t][0];
        }

        /// <summary>
        /// Null when the type was never registered; an empty array when every screen of that type
        /// has been unloaded.
        /// </summary>
        public T[] GetScreens<T>() where T : ScreenController
        {
            ScreenController[] screens = GetScreens(typeof(T));
            return screens != null ? screens.Cast<T>().ToArray() : null;
        }

        public ScreenController[] GetScreens(Type t)
        {
            if (!_screensByType.ContainsKey(t))
            {
                return null;
            }

            return _screensByType[t].ToArray();
        }

        /// <summary>
        /// Walks from go up through its parents and returns the first ScreenController found. For
        /// screen content, this is the controller its objects were reparented under in
        /// OnScreenLoaded.
        /// </summary>
        public ScreenController GetObjectScreen(GameObject go)
        {
            do
            {
                ScreenController controller = go.GetComponent<ScreenController>();

                if (controller != null)
                {
                    return controller;
                }

                go = go.transform.parent != null ? go.transform.parent.gameObject : null;
            }
            while (go != null);

            return null;
        }

        /// <summary>
        /// Shows the screen and returns true in case of success.
        /// Returns false if the screen was unloaded or is currently transitioning out (and is thus closing).
        /// </summary>
        public virtual bool ShowScreen(ScreenController screenController, ShowParameters parameters)
        {
            // This is the only place that returns false, for a controller not in _screens; a
            // deferred show still returns true.
            if (!IsScreenValid(screenController))
            {
                return false;
            }

            ScreenEntry screenEntry = _screens[screenController];
            // Waiting applies only when it is requested and some registered screen is still
            // loading.
            bool waitForPendingLoads = parameters.WaitForAllPendingLoads && AreScreenLoadsPending();

            if (screenEntry.FinishedLoading && !waitForPendingLoads)
            {
                // The screen is already displayed
                if (_channels.ContainsKey(parameters.Channel))
                {
                    int stackCount = _channels[parameters.Channel].ScreenStack.Count;

                    // Showing the screen that is already on top of the target channel does
                    // nothing, so repeated calls do not restart its transition. The same screen
                    // lower in the stack, or on another channel, is shown again.
                    if (stackCount > 0 &&
                        _channels[parameters.Channel].ScreenStack[stackCount - 1].Controller == screenController)
                    {
                        return true;
                    }
                }

                ShowScreenInternal(screenController, parameters);
            }
            else
            {
                // Deferred: OnScreenLoaded shows it when this screen finishes loading, or, if
                // WaitForAllPendingLoads was set, when the last pending load finishes.
                screenEntry.HasPendingShowScreen = true;
                screenEntry.PendingShowScreenParameters = parameters;
                screenEntry.LastShowScreenParameters = parameters;
            }

            return true;
        }

        public bool ShowScreenPopup(ScreenController screenController, ShowParametersPopup parameters)
        {
            // Example: with no popups open the channel is 10000; with popups open on 10000 and
            // 10001, the next one uses 10002.
            int popupChannel = _popupChannels.Count != 0 ? _popupChannels.Peek() + 1 : FirstPopupChannel;

            if (!ShowScreen(screenController, new ShowParameters(popupChannel, parameters.OffsetX, parameters.OffsetY, false, ShowMode.Push, parameters.TransitionDuration, parameters.TransitionIn, parameters.TransitionOut)))
            {
                return false;
            }

            // Pushed only after ShowScreen accepts, so a rejected popup does not leave its channel
            // on the stack.
            _popupChannels.Push(popupChannel);
            return true;
        }

        public bool IsScreenVisible<T>() where T : ScreenController
        {
            T screenController = GetScreen<T>();
            // Checks the first registered screen of type T by its GameObject's own active flag.
            // Returns false when none is registered or when it is inactive, as every screen is
            // right after loading.
            return screenController != null ? screenController.gameObject.activeSelf : false;
        }

        /// <summary>
        /// Returns the offsets from the last show request, the same values ShowScreenInternal
        /// applied to the transform. Throws KeyNotFoundException for an unregistered controller.
        /// </summary>
        public Vector3 GetInitialScreenPosition(ScreenController screenController)
        {
            float offsetX = _screens[screenController].LastShowScreenParameters.OffsetX;
            float offsetY = _screens[screenController].LastShowScreenParameters.OffsetY;
            return new Vector3(offsetX, offsetY, 0.0f);
        }

        /// <summary>
        /// Scans every channel stack in ascending channel order and returns the first channel
        /// holding the controller. Returns -1 when it is in no stack, e.g. hidden, only queued, or
        /// never shown.
        /// </summary>
        public int GetScreenChannel(ScreenController screenController)
        {
            foreach (KeyValuePair<int, ChannelEntry> channelEntry in _channels)
            {
                foreach (ShowScreenEntry showScreenEntry in channelEntry.Value.ScreenStack)
                {
                    if (showScreenEntry.Controller == screenController)
                    {
                        return channelEntry.Key;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Finds the controller's channel and hands that to the channel overload, which closes
        /// whatever entry is on top of that channel.
        /// </summary>
        public bool CloseScreen(ScreenController screenController, ScreenTransition transitionOverride = null, float transitionDurationOverride = 0.0f)
        {
            int channel = GetScreenChannel(screenController);

            if (channel == -1)
            {
                return false;
            }

            if (!CloseScreen(channel, transitionOverride, transitionDurationOverride)) 
            {
                return false;
            }

            return true;
        }

        public virtual bool CloseScreen(int channel, ScreenTransition transitionOverride = null, float transitionDurationOverride = 0.0f)
        {
            // Returns false when the channel is unknown, busy with a transition, or empty.
            // Otherwise the top entry is popped at once, and the rest of the close happens through
            // transitions.
            if (_channels.ContainsKey(channel))
            {
                if (_channels[channel].IsBusy)
                {
                    return false;
                }

                int count = _channels[channel].ScreenStack.Count;

                if (count > 0)
                {
                    ShowScreenEntry screenToClose = _channels[channel].ScreenStack[count - 1];
                    ShowScreenEntry screenToShow = count <= 1 ? null : _channels[channel].ScreenStack[count - 2];

                    // Popped before the transitions start, so that when the close transition ends
                    // CloseScreenInternal no longer finds the screen in a stack and can unload it.
                    _channels[channel].LastScreenClosed = screenToClose.Controller.GetType();
                    _channels[channel].ScreenStack.RemoveAt(count - 1);

                    ShowParameters parameters = screenToClose.Parameters;

                    if (transitionOverride == null)
                    {
                        // The closing screen replays the TransitionIn it was shown with, run in
                        // the out direction. isCloseTransition is set, so HandleTransitionOutEnd
                        // closes the screen instead of applying its ShowMode.
                        CreateTransition(screenToClose.Controller, parameters.TransitionIn, false, parameters.Channel, parameters.TransitionDuration, parameters.Mode, true);
                    }
                    else
                    {
                        CreateTransition(screenToClose.Controller, transitionOverride, false, parameters.Channel, transitionDurationOverride, parameters.Mode, true);
                    }

                    // The duration reported to listeners follows the same choice, e.g. an override
                    // transition with the default 0 duration reports 0.
                    float duration = transitionOverride == null ? parameters.TransitionDuration : transitionDurationOverride;

                    if (screenToShow != null)
                    {
                        ShowMode mode = screenToShow.Parameters.Mode;

                        if (OnScreenTransitionRequest != null)
                        {
                            OnScreenTransitionRequest(screenToShow == null ? null : screenToShow.Controller, screenToClose.Controller, duration, true);
                        }

                        // The uncovered screen returns using the closing screen's TransitionOut
                        // and the same duration, but with its own ShowMode from when it was shown.
                        CreateTransition(screenToShow.Controller, parameters.TransitionOut, true, parameters.Channel, duration, mode, false);
                    }
                    else
                    {
                        if (OnScreenTransitionRequest != null)
                        {
                            OnScreenTransitionRequest(null, screenToClose.Controller, duration, true);
                        }
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Closes the top screen of the most recent popup channel. If that channel is busy, nothing
        /// is popped, so the call can simply be repeated later.
        /// </summary>
        public bool CloseScreenPopup(ScreenTransition transitionOverride = null, float transitionDurationOverride = 0.0f)
        {
            if (_popupChannels.Count == 0)
            {
                return false;
            }

            int popupChannel = _popupChannels.Peek();

            if (!CloseScreen(popupChannel, transitionOverride, transitionDurationOverride))
            {
                return false;
            }

            _popupChannels.Pop();
            return true;
        }

        /// <summary>
        /// Drains the channel from the top without checking IsBusy. Always returns true, also for
        /// an unknown channel.
        /// </summary>
        public bool CloseAllScreens(int channel, bool useCloseTransitions = true, ScreenTransition transitionOverride = null, float transitionDurationOverride = 0.0f)
        {
            if (_channels.ContainsKey(channel))
            {
                while (_channels[channel].ScreenStack.Count > 0)
                {
                    int count = _channels[channel].ScreenStack.Count;
                    ShowScreenEntry screenToClose = _channels[channel].ScreenStack[count - 1];
                    _channels[channel].ScreenStack.RemoveAt(count - 1);

                    // Screens that are already hidden, or every screen when transitions are off,
                    // close through a null transition. That transition ends at once and runs
                    // CloseScreenInternal before the next loop pass.
                    if (screenToClose.Controller.gameObject.activeSelf && useCloseTransitions != false)
                    {
                        if (OnScreenTransitionRequest != null)
                        {
                            OnScreenTransitionRequest(null, screenToClose.Controller, transitionOverride == null ? screenToClose.Parameters.TransitionDuration : transitionDurationOverride, true);
                        }

                        if (transitionOverride == null)
                        {
                            // As in CloseScreen, the stored TransitionIn is reused for closing
                            // unless an override is given.
                            CreateTransition(screenToClose.Controller, screenToClose.Parameters.TransitionIn, false, channel, screenToClose.Parameters.TransitionDuration, screenToClose.Parameters.Mode, true);
                        }
                        else
                        {
                            CreateTransition(screenToClose.Controller, transitionOverride, false, channel, transitionDurationOverride, screenToClose.Parameters.Mode, true);
                        }
                    }
                    else
                    {
                        if (OnScreenTransitionRequest != null)
                        {
                            OnScreenTransitionRequest(null, screenToClose.Controller, 0.0f, true);
                        }

                        CreateTransition(screenToClose.Controller, null, false, channel, 0.0f, screenToClose.Parameters.Mode, true);
                    }
                }
            }

            return true;
        }

        public bool CloseAllScreens(bool useCloseTransitions = true, ScreenTransition transitionOverride = null, float transitionDurationOverride = 0.0f)
        {
            bool result = true;
            // Iterates a snapshot of the channel numbers. Afterwards all bookkeeping is cleared,
            // so screens kept loaded by persistence are no longer found by GetScreen, and
            // transitions started in the loop are not advanced further.
            List<int> channels = _channels.Keys.ToList();

            foreach (int channel in channels)
            {
                if (!CloseAllScreens(channel, useCloseTransitions, transitionOverride, transitionDurationOverride))
                {
                    result = false;
                }
            }

            _screens.Clear();
            _screensByType.Clear();
            _channels.Clear();
            _activeTransitions.Clear();            
            _showLoadingScreenCounter = 0;
            _transitionsToRemove.Clear();

            return result;
        }

        /// <summary>
        /// Null for an unknown channel or for one that has not closed a screen yet.
        /// </summary>
        public Type GetTypeOfLastScreenClosed(int channel)
        {
            if (_channels.ContainsKey(channel))
            {
                return _channels[channel].LastScreenClosed;
            }

            return null;
        }

        public bool IsBusyScreenChannel(int channel)
        {
            return _channels.ContainsKey(channel) && _channels[channel].IsBusy;
        }

        /// <summary>
        /// True while any channel is busy or has queued shows, or any screen is still loading or
        /// waiting to be shown. The null check covers calls made before Awake has created
        /// _channels.
        /// </summary>
        public bool IsInTransitionOrLoadingState()
        {
            // Check if there is a transition going on or any screen being loaded.
            if (_channels != null)
            {
                foreach (KeyValuePair<int, ChannelEntry> channelEntry in _channels)
                {
                    if (channelEntry.Value.IsBusy || channelEntry.Value.PendingShowScreens.Count > 0)
                    {
                        return true;
                    }
                }
            }

            foreach (KeyValuePair<ScreenController, ScreenEntry> screenEntry in _screens)
            {
                if (!screenEntry.Value.FinishedLoading || screenEntry.Value.HasPendingShowScreen)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Top of the channel's stack, i.e. the screen currently shown there; null for an unknown
        /// or empty channel.
        /// </summary>
        public ScreenController GetScreenController(int channel)
        {
            if (_channels.ContainsKey(channel))
            {
                int count = _channels[channel].ScreenStack.Count;
                if (count > 0)
                {
                    return _channels[channel].ScreenStack[count - 1].Controller;
                }
            }

            return null;
        }

        protected void OnScreenLoaded(ScreenController screenController)
        {
            // Need a way to have UI elements set as 2D, e.g. all sprites in ScreenObjects. Ideally this (all ScreenObjects)
            // would be done automatically, but there are many UI objects defined outside of screens that shouldn't get affected.
            // For now, adding a 2d "ScreenObjects" GameObject to be added at the start of a screen, which will be found here, 
            // cloned into the Screens root and have all of its contents parented to it. 

            GameObject screenObjects = GameObject.Find("ScreenObjects");
            // Reparents children one at a time from index 0, because each SetParent removes the
            // child from screenObjects and shifts the rest down.
            while (screenObjects.transform.childCount > 0)
            {
                screenObjects.transform.GetChild(0).transform.SetParent(screenController.transform);
            }
            GameObject.DestroyImmediate(screenObjects); // there is only one - any others are clones of it. 

            ScreenEntry entry = _screens[screenController];
            screenController.View = Utils.Scene.SearchForFirstComponentInHierarchy<ScreenView>(screenController.gameObject);
            // The loaded screen stays deactivated until a show request runs for it.
            screenController.gameObject.SetActive(false);
            // Marked finished before the AreScreenLoadsPending check below, so this screen no
            // longer counts as pending itself.
            entry.FinishedLoading = true;
            screenController.View.OnFinishedLoading(screenController);
            screenController.OnScreenLoaded();

            if (OnScreenLoadFinish != null)
            {
                OnScreenLoadFinish(screenController);
            }

            bool anyScreenLoadsPending = AreScreenLoadsPending();
            // If no show was parked, PendingShowScreenParameters is the zeroed default with
            // WaitForAllPendingLoads false, and HasPendingShowScreen is false, so nothing is
            // shown.
            bool mustWaitForPendingLoads = entry.PendingShowScreenParameters.WaitForAllPendingLoads && anyScreenLoadsPending;

            if (entry.HasPendingShowScreen && !mustWaitForPendingLoads)
            {
                ShowScreenInternal(screenController, entry.PendingShowScreenParameters);
                entry.HasPendingShowScreen = false;
            }

            // Iterates a copy because showing a screen can finish an out transition at once and
            // unload another screen, which removes it from _screens during the loop.
            Dictionary<ScreenController, ScreenEntry> screensCopy = new Dictionary<ScreenController, ScreenEntry>(_screens);

            // Once this was the last load, every finished screen whose show waited for all loads
            // is shown now, e.g. screen A asked to wait while B loads and is shown when B
            // finishes.
            if (!anyScreenLoadsPending)
            {
                foreach (KeyValuePair<ScreenController, ScreenEntry> screenEntry in screensCopy)
                {
                    if (screenEntry.Value.FinishedLoading && screenEntry.Value.HasPendingShowScreen)
                    {
                        ShowScreenInternal(screenEntry.Key, screenEntry.Value.PendingShowScreenParameters);
                        screenEntry.Value.HasPendingShowScreen = false;
                    }
                }
            }

            if (entry.ShowLoading)
            {
                // Undoes the increment from LoadScreenAsync, which lets Update hide the overlay
                // once the counter reaches 0.
                --_showLoadingScreenCounter;
            }
        }

        private void OnScreenUnload(ScreenController screenController)
        {
            // Tears a screen down completely. Listeners and the controller are notified first,
            // while it still exists. Then it leaves _screens and its type list, its GameObject is
            // destroyed, and its scene is unloaded if loaded.
            if (screenController == null)
            {
                return;
            }

            if (OnScreenUnloadRequest != null)
            {
                OnScreenUnloadRequest(screenController);
            }

            screenController.OnScreenDestroy();
            _screens.Remove(screenController);

            if (_screensByType.ContainsKey(screenController.GetType()))
            {
                _screensByType[screenController.GetType()].Remove(screenController);
            }

            Destroy(screenController.gameObject);

            // Unload unused scene if currently loaded
            int sceneIndex = 0;
            // Linear search of the loaded scenes by name. sceneIndex ends equal to sceneCount when
            // no scene matches, and then no unload is attempted.
            while (sceneIndex < SceneManager.sceneCount && SceneManager.GetSceneAt(sceneIndex).name != screenController.SceneName)
            {
                ++sceneIndex;
            }

            if (sceneIndex < SceneManager.sceneCount)
            {
                SceneManager.UnloadScene(screenController.SceneName);
            }

            // Remove all unused game objects that should've been removed automatically
            // when the scene was unloaded (Materials, textures...)
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Lets subclasses raise the event, since C# allows an event to be invoked directly only
        /// inside its declaring class.
        /// </summary>
        protected void NotifyScreenLoadRequest(ScreenController screenController)
        {
            if (OnScreenLoadRequest != null)
            {
                OnScreenLoadRequest(screenController);
            }
        }

        protected void NotifyScreenLoadFinish(ScreenController screenController)
        {
            if (OnScreenLoadFinish != null)
            {
                OnScreenLoadFinish(screenController);
            }
        }

        /// <summary>
        /// Finished operations are collected first and handled after the loop, because removing
        /// entries while enumerating the dictionary throws. The outer catch keeps the per-frame
        /// Update running if the enumeration itself fails.
        /// </summary>
        protected virtual void UpdateSceneAsyncLoads()
        {
            List<ScreenController> sceneLoadedList = null;

            try
            {
                foreach (KeyValuePair<ScreenController, AsyncOperation> pair in _asyncLoadingScenes)
                {
                    if (pair.Value.isDone)
                    {
                        if (sceneLoadedList == null)
                        {
                            sceneLoadedList = new List<ScreenController>();
                        }

                        sceneLoadedList.Add(pair.Key);
                    }
                }

                if (sceneLoadedList != null)
                {
                    for (int i = 0, count = sceneLoadedList.Count; i < count; ++i)
                    {
                        try
                        {
                            OnScreenLoaded(sceneLoadedList[i]);
                        }
                        catch (Exception e)
                        {
                            UnityEngine.Debug.LogException(e);
                        }
                        // If OnScreenLoaded throws, the exception is logged and the screen is
                        // still removed from _asyncLoadingScenes, so it is not retried next frame.
                        _asyncLoadingScenes.Remove(sceneLoadedList[i]);
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        /// <summary>
        /// True if the controller is in any channel's stack. CloseScreenInternal uses this so that
        /// a screen still stacked elsewhere is neither closed nor unloaded.
        /// </summary>
        private bool IsScreenPresentInStacks(ScreenController screenController)
        {
            foreach (KeyValuePair<int, ChannelEntry> channelEntry in _channels)
            {
                foreach (ShowScreenEntry showScreenEntry in channelEntry.Value.ScreenStack)
                {
                    if (showScreenEntry.Controller == screenController)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True while at least one registered screen has not finished loading; an empty _screens
        /// gives false.
        /// </summary>
        protected bool AreScreenLoadsPending()
        {
            foreach (KeyValuePair<ScreenController, ScreenEntry> screenEntry in _screens)
            {
                if (!screenEntry.Value.FinishedLoading)
                {
                    return true;
                }
            }

            return false;
        }

        protected bool ShowScreenInternal(ScreenController screenController, ShowParameters parameters)
        {
            // A channel is created on first use and starts idle. A busy channel gets the request
            // queued for Update instead, and the method still returns true.
            if (!_channels.ContainsKey(parameters.Channel))
            {
                _channels.Add(parameters.Channel, new ChannelEntry());
            }
            else if (_channels[parameters.Channel].IsBusy)
            {
                _channels[parameters.Channel].PendingShowScreens.Enqueue(new ShowScreenEntry(screenController, parameters));
                return true;
            }

            // Recorded when the show actually runs, so queued requests update these values only
            // once they are replayed.
            _screens[screenController].LastShowScreenParameters = parameters;
            // Offsets are world positions relative to the screen centre (see
            // GetDialogScreenPosition); z is set to 0.
            screenController.transform.position = new Vector3(parameters.OffsetX, parameters.OffsetY);

            // Check if the screen canvases have been assigned to a specific sortingOrder (manually set in the prefab).
            // If not, set it to the default channel to allow animation on top of other screens but below any popup that may be opened.
            foreach (Canvas canvas in screenController.View.GetCanvasList())
            {
                if (!canvas.overrideSorting)
                {
                    // Example: a screen on channel 0 gets sortingOrder 0 and a popup on channel
                    // 10001 gets 10001, so the popup draws above it.
                    canvas.sortingOrder = parameters.Channel;
                }
            }

            // Notify the start of the transition when the preparation phase has finished (active canvases)
            // to be able to attach behaviours to a prefab (e.g. sound) in the OnScreenTransitionRequest event.
            {
                ScreenController screenControllerToClose = null;
                int count = _channels[parameters.Channel].ScreenStack.Count;

                if (count > 0)
                {
                    screenControllerToClose = _channels[parameters.Channel].ScreenStack[count - 1].Controller;

                    if (OnScreenTransitionRequest != null)
                    {
                        OnScreenTransitionRequest(screenController, screenControllerToClose, parameters.TransitionDuration, false);
                    }

                    // The covered screen leaves using the new screen's TransitionOut and ShowMode.
                    // That mode decides in HandleTransitionOutEnd whether the covered screen stays
                    // in the stack.
                    CreateTransition(screenControllerToClose, parameters.TransitionOut, false, parameters.Channel, parameters.TransitionDuration, parameters.Mode);
                }
                else
                {
                    if (OnScreenTransitionRequest != null)
                    {
                        OnScreenTransitionRequest(screenController, null, parameters.TransitionDuration, false);
                    }
                }

                CreateTransition(screenController, parameters.TransitionIn, true, parameters.Channel, parameters.TransitionDuration, parameters.Mode);
                // Added after both transitions are created. When neither has a ScreenTransition
                // they end at once, and ReplaceAll has already emptied the stack, so the new entry
                // is not removed along with the old ones.
                _channels[parameters.Channel].ScreenStack.Add(new ShowScreenEntry(screenController, parameters));
            }

            return true;
        }

        private void CloseScreenInternal(int channel, ScreenController screenController)
        {
            // Closing is skipped while the screen is still in any stack, for instance when it was
            // also shown on another channel.
            if (IsScreenPresentInStacks(screenController))
            {
                return;
            }

            _channels[channel].LastScreenClosed = screenController.GetType();
            screenController.OnScreenClose();

            PersistenceHint persistence = screenController.Persistence;

            // Example: with Persistence Default and DefaultPersistence KeepAlways (the initial
            // value) the screen stays loaded; with DefaultPersistence UnloadAlways it is unloaded.
            if (persistence == PersistenceHint.Default)
            {
                persistence = _defaultScreenPersistence;
            }

            switch (persistence)
            {
                // Reached only when DefaultPersistence is itself Default, in which case the screen
                // is unloaded.
                case PersistenceHint.Default:
                    OnScreenUnload(screenController);
                    break;

                case PersistenceHint.UnloadAlways:
                    OnScreenUnload(screenController);
                    break;

                case PersistenceHint.KeepAlways:
                    break;
            }
        }

        /// <summary>
        /// Runs one direction of a transition for one screen; a null controller does nothing. With
        /// a ScreenTransition it registers a TransitionState and marks the channel busy. This
        /// requires the channel to exist and the controller to have no other active transition,
        /// since Dictionary.Add throws on a duplicate key. Without one, the transition ends within
        /// this call.
        /// </summary>
        private void CreateTransition(ScreenController screenController, ScreenTransition transition, bool isTransitionIn, int channel, float duration, ShowMode mode, bool isCloseTransition = false)
        {
            if (screenController != null)
            {
                screenController.OnTransitionBegin(isTransitionIn);

                if (OnScreenTransitionBegin != null)
                {
                    OnScreenTransitionBegin(screenController, isTransitionIn);
                }

                if (transition != null)
                {
                    transition.ConfigureTransition(screenController, isTransitionIn);
                    transition.BeginTransition();

                    TransitionState transitionState = new TransitionState(transition, channel, mode, duration, isCloseTransition);
                    transitionState.CurrentTime = 0.0f;
                    transitionState.FrameCount = 0;
                    _activeTransitions.Add(screenController, transitionState);
                    _channels[channel].IsBusy = true;
                }
                else
                {
                    screenController.OnTransitionEnd(isTransitionIn);

                    if (OnScreenTransitionEnd != null)
                    {
                        OnScreenTransitionEnd(screenController, isTransitionIn);
                    }

                    // With no timed transition, ActivateScreen is called with the direction at
                    // once. An out transition then goes through the same stack handling
                    // UpdateTransitions would apply when it ends.
                    screenController.ActivateScreen(isTransitionIn);

                    if (!isTransitionIn)
                    {
                        HandleTransitionOutEnd(channel, screenController, mode, isCloseTransition);
                    }
                }
            }
        }

        private void UpdateTransitions(float deltaTime)
        {
            foreach (KeyValuePair<ScreenController, TransitionState> transitionState in _activeTransitions)
            {
                TransitionState transition = transitionState.Value;
                ++transition.FrameCount; // to ensure the first deltaTime is zero

                // Time starts accumulating on the third update after creation, e.g. with a 0.5 s
                // duration at 60 frames per second the end is reached around the 32nd update.
                if (transition.FrameCount > 2)
                {
                    transition.CurrentTime += deltaTime;
                }

                // A zero duration ends on the first update, because CurrentTime starts at 0.
                if (transition.CurrentTime >= transition.Duration)
                {
                    bool isTransitionIn = transition.Transition.IsTransitionIn;
                    // The final value is 1 for an in transition and 0 for an out transition, the
                    // end points of the progress value computed below.
                    float lastTime = isTransitionIn ? 1.0f : 0.0f;

                    transition.Transition.DoTransition(lastTime, true);

                    if (OnScreenTransitionProgress != null)
                    {
                        OnScreenTransitionProgress(transitionState.Key, isTransitionIn, lastTime);
                    }

                    transitionState.Key.OnTransitionEnd(isTransitionIn);

                    if (OnScreenTransitionEnd != null)
                    {
                        OnScreenTransitionEnd(transitionState.Key, isTransitionIn);
                    }

                    // Removed after the loop; see _transitionsToRemove.
                    _transitionsToRemove.Add(transitionState.Key);

                    if (!isTransitionIn)
                    {
                        HandleTransitionOutEnd(transition.Channel, transition.Transition.Controller, transition.Mode, transition.IsCloseTransition);
                    }

                    // Clearing busy lets Update replay queued shows for this channel and lets
                    // CloseScreen act on it again.
                    if (_channels.ContainsKey(transition.Channel))
                    {
                        _channels[transition.Channel].IsBusy = false;
                    }
                }
                else
                {
                    // Example: a 0.5 s out transition at CurrentTime 0.1 gives 0.2, reversed to
                    // 0.8, so out transitions run from 1 down to 0.
                    float t = Mathf.Clamp01(transition.CurrentTime / transition.Duration);
                    t = !transition.Transition.IsTransitionIn ? (1.0f - t) : t;
                    transition.Transition.DoTransition(t, false);
                    if (OnScreenTransitionProgress != null)
                    {
                        OnScreenTransitionProgress(transitionState.Key, transition.Transition.IsTransitionIn, t);
                    }
                }
            }

            foreach (ScreenController screenController in _transitionsToRemove)
            {
                _activeTransitions.Remove(screenController);
            }

            _transitionsToRemove.Clear();
        }

        private void HandleTransitionOutEnd(int channel, ScreenController screenController, ScreenManager.ShowMode mode, bool isCloseTransition = false)
        {
            // Applies the stack consequences once a screen has finished leaving. Nothing happens
            // for an unknown channel or for Push, where the covered screen stays in the stack,
            // hidden.
            if (!_channels.ContainsKey(channel))
            {
                return;
            }

            ChannelEntry channelEntry = _channels[channel];

            if (isCloseTransition)
            {
                // The closing screen was already popped by CloseScreen or CloseAllScreens before
                // its transition began.
                CloseScreenInternal(channel, screenController);
            }
            else if (mode == ShowMode.Replace)
            {
                // Removes only the last occurrence of the covered screen, leaving any earlier
                // copies of it in the stack.
                int indexToClose = channelEntry.ScreenStack.FindLastIndex(entry => entry.Controller == screenController);

                if (indexToClose >= 0)
                {
                    channelEntry.ScreenStack.RemoveAt(indexToClose);
                    CloseScreenInternal(channel, screenController);
                }
            }
            else if (mode == ShowMode.ReplaceAll) // Remove all screens from the first one
            {
                // Takes entries from the bottom. Each CloseScreenInternal call sees its screen
                // gone from the stack unless that screen appears again higher up or on another
                // channel.
                while (channelEntry.ScreenStack.Count > 0)
                {
                    ScreenController screenControllerToClose = channelEntry.ScreenStack[0].Controller;
                    channelEntry.ScreenStack.RemoveAt(0);
                    CloseScreenInternal(channel, screenControllerToClose);
                }
            }
        }
    }
}
