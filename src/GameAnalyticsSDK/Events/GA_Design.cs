using GameAnalyticsSDK.Wrapper;

namespace GameAnalyticsSDK.Events
{
	/// <summary>
	/// Handle custom design events.
	/// </summary>
	public static class GA_Design
	{
		/// <summary>
		/// Creates a new design event.
		/// </summary>
		/// <param name="eventName">The name of the event. You can enter multiple names as [name]:[more_infor_to_name].</param>
		/// <param name="eventValue">(Optional) A named float value which is to be tracked. Must be 0 or above.</param>
		public static void NewEvent(string eventName, float eventValue)
		{
			// A value of 0 is sent as 0. It is not treated as missing.
			CreateNewEvent(eventName, eventValue);
		}

		/// <summary>
		/// Creates a new design event.
		/// </summary>
		/// <param name="eventName">The name of the event. You can enter multiple names as [name]:[more_infor_to_name].</param>
		public static void NewEvent(string eventName)
		{
			// Goes through CreateNewEvent with a null value, so no value field is sent at all.
			CreateNewEvent(eventName);
		}


		#region private methods

		/// <summary>
		/// new float?() is null, which makes the one-argument overload reach the valueless
		/// AddDesignEvent.
		/// </summary>
		private static void CreateNewEvent(string eventName, float? eventValue = new float?())
		{
			if (eventValue.HasValue)
			{
				GA_Wrapper.AddDesignEvent(eventName, eventValue.Value);
			}
			else
			{
				GA_Wrapper.AddDesignEvent(eventName);
			}
		}

		#endregion
	}
}
