using System;

namespace PluginsTemplate.Ads
{
	/// <summary>
	/// The listeners of one ad tag. AdsManager runs the matching Execute method when the mediator
	/// reports a state for that tag.
	/// </summary>
	public class AdsCallbacks
	{
		public event Action OnLoadComplete;
		public event Action OnLoadIncomplete;
		public event Action OnShow;
		public event Action OnClose;
		public event Action OnFailed;

		public void ExecuteLoadComplete()
		{
			if (OnLoadComplete != null) OnLoadComplete();
		}

		public void ExecuteLoadIncomplete()
		{
			if (OnLoadIncomplete != null) OnLoadIncomplete();
		}

		public void ExecuteShow()
		{
			if (OnShow != null) OnShow();
		}

		public void ExecuteClose()
		{
			if (OnClose != null) OnClose();
		}

		public void ExecuteFailed()
		{
			if (OnFailed != null) OnFailed();
		}
	}
}
