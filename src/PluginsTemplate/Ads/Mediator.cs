using System;
using PluginsTemplate.Managers;

namespace PluginsTemplate.Ads
{
	/// <summary>
	/// One ad network (or chain of networks) behind AdsManager. It fetches and shows ads by tag and
	/// reports each state change of a tag through the event of its ad type.
	/// </summary>
	public abstract class Mediator
	{
		public enum State
		{
			LOAD_COMPLETE,
			LOAD_INCOMPLETE,
			SHOW,
			CLOSE,
			FAILED
		}

		public event Action<string, State> OnStaticStateChanged;
		public event Action<string, State> OnVideoStateChanged;
		public event Action<string, State> OnRewardedStateChanged;

		protected Mode _mode;
		protected string _staticID;
		protected string _videoID;
		protected string _rewardedID;

		public void SetData(Mode mode, string staticID, string videoID, string rewardedID)
		{
			_mode = mode;
			_staticID = staticID;
			_videoID = videoID;
			_rewardedID = rewardedID;
		}

		public abstract void Init();
		public abstract void ShowSuite();
		public abstract void Fetch(string tag, AdType adType);
		public abstract void Show(string tag, AdType adType);

		/// <summary>
		/// Raises the state of a tag on its ad type's event.
		/// </summary>
		protected void ChangeState(AdType adType, string tag, State state)
		{
			Action<string, State> handler = adType == AdType.Static ? OnStaticStateChanged
				: adType == AdType.Video ? OnVideoStateChanged : OnRewardedStateChanged;

			if (handler != null)
			{
				handler(tag, state);
			}
		}
	}
}
