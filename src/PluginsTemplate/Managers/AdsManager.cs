/*
 * Routes ad requests from game code to a mediator picked in the inspector and relays its load,
 * show, close and failure reports back to per-tag callback sets. Fetch, Show and GetCallbacks each
 * make sure a tag has an AdsCallbacks entry, and the three state handlers drop any report whose
 * tag has no entry. While an ad is on screen, the manager pauses audio, freezes Time.timeScale and
 * marks itself SHOWING, which blocks further Show calls until a close or failure arrives. Init
 * must run first: it builds the mediator, subscribes the handlers and prefetches the fixed
 * rewarded tags.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using PluginsTemplate.Ads;
using TaldeNor.DesignPatterns;

namespace PluginsTemplate.Managers
{
	public class AdsManager : Manager<AdsManager>
	{	
		/// <summary>
		/// Optional vetoes checked by Show: when one is set and returns true, the ad of that type
		/// is not shown.
		/// </summary>
		public static Func<bool> StaticShowConditions;
		public static Func<bool> VideoShowConditions;
		public static Func<bool> RewardedShowConditions;
		
		[SerializeField] private MediatorType _mediatorSelected;
		[SerializeField] private Mode _mode = Mode.NON_AUTOMATIC;
		
		[SerializeField] private string _staticID = string.Empty;
		[SerializeField] private string _videoID = string.Empty;
		[SerializeField] private string _rewardedID = string.Empty;
		
		/// <summary>
		/// Raised by Show just before the mediator is asked to display an ad, after every guard has
		/// passed.
		/// </summary>
		public event Action OnPreShowAd
		{
			add
			{
				_onPreShowAd += value;
			}

			remove
			{
				_onPreShowAd -= value;
			}
		}
		/// <summary>
		/// Starts as a no-op so Show can invoke it without a null check; subscribers cannot remove
		/// that no-op because they never hold it.
		/// </summary>
		private Action _onPreShowAd = () => { };

		/// <summary>
		/// One flag shared by all three ad types, so an open static ad also blocks rewarded and
		/// video requests.
		/// </summary>
		private State _currentAdState;
		
		private Mediator _mediator;

		/// <summary>
		/// Keyed by caller tag; a tag missing here makes the matching state handler ignore the
		/// mediator's reports for it.
		/// </summary>
		private Dictionary<string, AdsCallbacks> _tagStaticCallbacks;
		private Dictionary<string, AdsCallbacks> _tagVideoCallbacks;
		private Dictionary<string, AdsCallbacks> _tagRewardedCallbacks;

		/// <summary>
		/// Tag under which FetchShow loads, whatever tag it later shows with.
		/// </summary>
		private const string _fetchShowTag = "Ad";

		private const string _crowRwId = "Ad-Reward-Crow";
		public string CrowRwId { get { return _crowRwId; } }

		private const string _merchantRwId = "Ad-Reward-Merchant";
		public string MerchantRwId { get { return _merchantRwId; } }

		private const string _merchantRwX2Id = "Ad-Reward-Merchant-2x";
		public string MerchantRwX2Id { get { return _merchantRwX2Id; } }

		private const string _freeGachaId = "Ad-Free-Gacha";
		public string FreeGachaId { get { return _freeGachaId; } }

		private const string _offlineOrbsId = "Ad-Double-Offline";
		public string OfflineOrbsId { get { return _offlineOrbsId; } }
		
		/// <summary>
		/// Rewarded entry whose callbacks fire for every rewarded tag, letting listeners observe
		/// all rewarded ads through one subscription.
		/// </summary>
		private const string _anyAdId = "Ad-Any";
		public string AnyAdId { get { return _anyAdId; } }
		
		private enum State
		{
			IDLE,
			SHOWING
		}

		public AdsManager()
		{	
			_tagStaticCallbacks = new Dictionary<string, AdsCallbacks>();
			_tagVideoCallbacks = new Dictionary<string, AdsCallbacks>();
			_tagRewardedCallbacks = new Dictionary<string, AdsCallbacks>();
		}

		public override void Init()
		{
			base.Init();
			
			switch(_mediatorSelected)
			{
				case MediatorType.HEYZAP:
					_mediator = new HeyzapMediator();
					break;
				case MediatorType.ADMOBPREMIUM_HEYZAP:
					_mediator = new AdMobPremiumHeyzapMediator();
					break;
			}
		
			// The mediator gets its mode and placement IDs before its own Init, and the handlers
			// are attached before FetchAll so the first load results are not lost.
			_mediator.SetData(_mode, _staticID, _videoID, _rewardedID);
			_mediator.Init();
			
			_mediator.OnStaticStateChanged += onStaticStateChanged;
			_mediator.OnVideoStateChanged += onVideoStateChanged;
			_mediator.OnRewardedStateChanged += onRewardedStateChanged;

			// Must precede any rewarded report, because onRewardedStateChanged indexes the Ad-Any
			// entry directly and would throw without it.
			InitDefaultRewardedCallbacks();

			FetchAll();
		}

		public void ShowMediationSuite()
		{
			if (!IsInitialized())
			{
				return;
			}
			
			_mediator.ShowSuite();
		}

		/// <summary>
		/// Registering the tag before fetching is what lets the later load report reach its
		/// callbacks.
		/// </summary>
		public void Fetch(string tag, AdType adType = AdType.Rewarded)
		{
			if (!IsInitialized())
			{
				return;
			}
			
			switch(adType)
			{
				case AdType.Static:
					if (!_tagStaticCallbacks.ContainsKey(tag))
					{
						_tagStaticCallbacks.Add(tag, new AdsCallbacks());
					}
					break;
				case AdType.Video:
					if (!_tagVideoCallbacks.ContainsKey(tag))
					{
						_tagVideoCallbacks.Add(tag, new AdsCallbacks());
					}
					break;
				case AdType.Rewarded:
					if (!_tagRewardedCallbacks.ContainsKey(tag))
					{
						_tagRewardedCallbacks.Add(tag, new AdsCallbacks());
					}
					break;
			}
			
			_mediator.Fetch(tag, adType);
		}

		public void Show(string tag, AdType adType = AdType.Rewarded)
		{
			if (!IsInitialized())
			{
				return;
			}
			
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				return;
			}
			
			// Refuses a second ad while one is on screen; the flag is cleared only by a later
			// state report.
			if (_currentAdState == State.SHOWING)
			{
				return;
			}
			
			switch(adType)
			{
				case AdType.Static:
					if (!_tagStaticCallbacks.ContainsKey(tag))
					{
						_tagStaticCallbacks.Add(tag, new AdsCallbacks());
					}
					// Note the polarity: a condition returning true means skip the ad.
					if (StaticShowConditions != null)
					{
						if (StaticShowConditions())
						{
							return;
						}
					}
					break;
				case AdType.Video:
					if (!_tagVideoCallbacks.ContainsKey(tag))
					{
						_tagVideoCallbacks.Add(tag, new AdsCallbacks());
					}
					if (VideoShowConditions != null)
					{
						if (VideoShowConditions())
						{
							return;
						}
					}
					break;
				case AdType.Rewarded:
					if (!_tagRewardedCallbacks.ContainsKey(tag))
					{
						_tagRewardedCallbacks.Add(tag, new AdsCallbacks());
					}
					if (RewardedShowConditions != null)
					{
						if (RewardedShowConditions())
						{
							return;
						}
					}
					break;
			}
			
			_onPreShowAd();

			_mediator.Show(tag, adType);
		}
		
		/// <summary>
		/// Loads under the shared "Ad" tag and shows under the caller's tag once that load
		/// completes. The handler removes itself on first run, so one load triggers only one Show.
		/// </summary>
		public void FetchShow(string tag, AdType adType)
		{
			Action action = null;
			action = () => {
				GetCallbacks(_fetchShowTag, adType).OnLoadComplete -= action;
				Show(tag, adType);
			};

			GetCallbacks(_fetchShowTag, adType).OnLoadComplete += action;

			Fetch(_fetchShowTag, adType);
		}

		/// <summary>
		/// Creates the entry on demand, so callers can subscribe before any fetch; returns null
		/// before initialization or for an unhandled ad type.
		/// </summary>
		public AdsCallbacks GetCallbacks(string tag, AdType adType = AdType.Rewarded)
		{
			if (!IsInitialized())
			{
				return null;
			}
			
			switch(adType)
			{
				case AdType.Static:
					if (!_tagStaticCallbacks.ContainsKey(tag))
					{
						_tagStaticCallbacks.Add(tag, new AdsCallbacks());
					}
					return _tagStaticCallbacks[tag];
				case AdType.Video:
					if (!_tagVideoCallbacks.ContainsKey(tag))
					{
						_tagVideoCallbacks.Add(tag, new AdsCallbacks());
					}
					return _tagVideoCallbacks[tag];
				case AdType.Rewarded:
					if (!_tagRewardedCallbacks.ContainsKey(tag))
					{
						_tagRewardedCallbacks.Add(tag, new AdsCallbacks());
					}
					return _tagRewardedCallbacks[tag];
			}
			
			return null;
		}

		private void InitDefaultRewardedCallbacks()
		{
			if (!_tagRewardedCallbacks.ContainsKey(_anyAdId))
			{
				_tagRewardedCallbacks.Add(_anyAdId, new AdsCallbacks());
			}
		}

		/// <summary>
		/// Prefetches every named rewarded tag so their entries exist and loads start at startup.
		/// </summary>
		private void FetchAll()
		{
			Instance.Fetch(_crowRwId, AdType.Rewarded);
			Instance.Fetch(_merchantRwId, AdType.Rewarded);
			Instance.Fetch(_merchantRwX2Id, AdType.Rewarded);
			Instance.Fetch(_freeGachaId, AdType.Rewarded);
			Instance.Fetch(_offlineOrbsId, AdType.Rewarded);
		}
		
		private void PauseAudio()
		{
			AudioListener.pause = true;
		}
		
		private void UnPauseAudio()
		{
			AudioListener.pause = false;
		}
		
		/// <summary>
		/// Maps each mediator state to the tag's callbacks; show pauses audio and sets timeScale to
		/// 0, while close and failure restore audio and set timeScale to 1, not to any earlier
		/// value.
		/// </summary>
		private void onStaticStateChanged(string tag, Mediator.State state)
		{
			if (!_tagStaticCallbacks.ContainsKey(tag))
			{
				return;
			}

			if (state == Mediator.State.LOAD_COMPLETE)
			{
				_tagStaticCallbacks[tag].ExecuteLoadComplete();
				_currentAdState = State.IDLE;
			}
			else if (state == Mediator.State.LOAD_INCOMPLETE)
			{
				_tagStaticCallbacks[tag].ExecuteLoadIncomplete();
				_currentAdState = State.IDLE;
			}
			else if (state == Mediator.State.SHOW)
			{
				PauseAudio();
				Time.timeScale = 0f;
				_tagStaticCallbacks[tag].ExecuteShow();
				_currentAdState = State.SHOWING;
			}
			else if (state == Mediator.State.CLOSE)
			{
				UnPauseAudio();
				Time.timeScale = 1f;
				_tagStaticCallbacks[tag].ExecuteClose();
				_currentAdState = State.IDLE;
			}
			else if (state == Mediator.State.FAILED)
			{
				UnPauseAudio();
				AlleTro.Bridge.showMessage("Video not available", "Oops, sorry but we are out of videos. Please try again later.");
				Time.timeScale = 1f;
				_tagStaticCallbacks[tag].ExecuteFailed();
				_currentAdState = State.IDLE;
			}
		}

		private void onVideoStateChanged(string tag, Mediator.State state)
		{
			if (!_tagVideoCallbacks.ContainsKey(tag))
			{
				return;
			}

			if (state == Mediator.State.LOAD_COMPLETE)
			{
				_tagVideoCallbacks[tag].ExecuteLoadComplete();
				_currentAdState = State.IDLE;
			}
			else if (state == Mediator.State.LOAD_INCOMPLETE)
			{
				_tagVideoCallbacks[tag].ExecuteLoadIncomplete();
				_currentAdState = State.IDLE;
			}
			else if (state == Mediator.State.SHOW)
			{
				PauseAudio();
				Time.timeScale = 0f;
				_tagVideoCallbacks[tag].ExecuteShow();
				_currentAdState = State.SHOWING;
			}
			else if (state == Mediator.State.CLOSE)
			{
				UnPauseAudio();
				Time.timeScale = 1f;
				_tagVideoCallbacks[tag].ExecuteClose();
				_currentAdState = State.IDLE;
			}
			else if (state == Mediator.State.FAILED)
			{
				UnPauseAudio();
				AlleTro.Bridge.showMessage("Video not available", "Oops, sorry but we are out of videos. Please try again later.");
				Time.timeScale = 1f;
				_tagVideoCallbacks[tag].ExecuteFailed();
				_currentAdState = State.IDLE;
			}
		}

		/// <summary>
		/// Same mapping as the static handler, except that every report also reaches the Ad-Any
		/// callbacks.
		/// </summary>
		private void onRewardedStateChanged(string tag, Mediator.State state)
		{
			if (!_tagRewardedCallbacks.ContainsKey(tag))
			{
				return;
			}

			if (state == Mediator.State.LOAD_COMPLETE)
			{
				// Ad-Any listeners run before the tag's own listeners for each state.
				_tagRewardedCallbacks[_anyAdId].ExecuteLoadComplete();
				_tagRewardedCallbacks[tag].ExecuteLoadComplete();
				_currentAdState = State.IDLE;
			}
			else if (state == Mediator.State.LOAD_INCOMPLETE)
			{
				_tagRewardedCallbacks[_anyAdId].ExecuteLoadIncomplete();
				_tagRewardedCallbacks[tag].ExecuteLoadIncomplete();
				_currentAdState = State.IDLE;
			}
			else if (state == Mediator.State.SHOW)
			{
				PauseAudio();
				Time.timeScale = 0f;
				_tagRewardedCallbacks[_anyAdId].ExecuteShow();
				_tagRewardedCallbacks[tag].ExecuteShow();
				_currentAdState = State.SHOWING;
			}
			else if (state == Mediator.State.CLOSE)
			{
				UnPauseAudio();
				Time.timeScale = 1f;
				_tagRewardedCallbacks[_anyAdId].ExecuteClose();
				_tagRewardedCallbacks[tag].ExecuteClose();
				_currentAdState = State.IDLE;
			}
			else if (state == Mediator.State.FAILED)
			{
				UnPauseAudio();
				AlleTro.Bridge.showMessage("Video not available", "Oops, sorry but we are out of videos. Please try again later.");
				Time.timeScale = 1f;
				_tagRewardedCallbacks[_anyAdId].ExecuteFailed();
				_tagRewardedCallbacks[tag].ExecuteFailed();
				_currentAdState = State.IDLE;
			}
		}
	}
}
