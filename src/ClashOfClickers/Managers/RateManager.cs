/*
 * Decides when to show the rating popup and records what the player answers. Update polls
 * CheckState every half second and drives a state machine. INIT picks COMPLETED, POSTPONED,
 * FIRSTDAY or RESTDAYS from saved user data. Each waiting state moves to PREPARESHOWING once its
 * timing rule holds, and PREPARESHOWING then needs calm conditions held for a set delay plus a
 * builder screen event. SHOWING opens the popup until an answer method sets _userAnswer, and
 * SHOWINGCOMPLETED then either finishes or postpones with a timestamp. Init sets the first-day end
 * used by RESTDAYS and subscribes to screen transitions.
 */
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Tutorial;
using ClashOfClickers.UI;
using TaldeNor;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using PluginsTemplate.Managers;
using UnityEngine;


namespace ClashOfClickers.Managers
{
	public class RateManager : TaldeNor.DesignPatterns.Singleton<RateManager>
	{
		private enum RateMeState
		{
			INIT,
			FIRSTDAY,
			RESTDAYS,
			POSTPONED,
			PREPARESHOWING,
			SHOWING,
			SHOWINGCOMPLETED,
			COMPLETED
		}

		/// <summary>
		/// Seconds between CheckState polls.
		/// </summary>
		private float _updateDelta = 0.5f;
		private float _lastUpdateT = 0;
		private RateMeState _currentState = RateMeState.INIT;
		private RateMeState _auxState = RateMeState.INIT;

		private System.DateTime _calmConditionsStartedTime;
		private System.DateTime _firstPlayDateEnd;

		/// <summary>
		/// True while a calm period is being timed. It is cleared whenever calm conditions fail, so
		/// the delay starts again from zero.
		/// </summary>
		private bool _calmConditionsStart = false;
		/// <summary>
		/// Set by builder screen transitions. CheckState clears it in every waiting state, so only
		/// events during PREPARESHOWING and SHOWING can trigger the popup.
		/// </summary>
		private bool _eventHappened = false;
		private bool _userAnswer = false;
		/// <summary>
		/// Stops the popup from reopening while it is up. Cleared only in SHOWINGCOMPLETED.
		/// </summary>
		private bool _isOpen = false;
		private string _detonator = string.Empty;		

		private void Update()
		{
			if (Time.time - _lastUpdateT > _updateDelta)
			{
				CheckState();
				_lastUpdateT = Time.time;
			}
		}

		public void Init()
		{
			_firstPlayDateEnd = Singleton<UserManager>.Instance.FirstPlayDate.AddHours(24); //if first play day is 1/1/2017 17:38, first day end is 2/1/2017 17:38

			// Counts this session toward the first-day total only within 24 h of first play. The
			// result is saved right away.
			if (CheckFirstDay())
			{
				Singleton<UserManager>.Instance.CurrentNumSessionsFirstDay++;
			}

			Singleton<UserManager>.Instance.SavePlayerData(false);

			// Removing before adding leaves exactly one subscription even if Init runs more than
			// once.
			Singleton<ScreenManager>.Instance.OnScreenTransitionEnd -= OnScreenTransitionEnd;
			Singleton<ScreenManager>.Instance.OnScreenTransitionEnd += OnScreenTransitionEnd;
		}

		public void Rate()
		{
			// Marking RateCompleted and saving sends INIT straight to COMPLETED on later launches.
			Singleton<SocialManager>.Instance.ShowRateUs(false);

			Singleton<UserManager>.Instance.RateCompleted = true;
			Singleton<UserManager>.Instance.SavePlayerData(false);

			// Each answer method does a read, increment and write on the per-combination counter
			// kept in UserManager.
			int rateComboSolutionTimes = Singleton<UserManager>.Instance.GetRateComboSolutionTimes(RateComboSolution.Yes_Yes);
			rateComboSolutionTimes++;
			Singleton<UserManager>.Instance.SetRateComboSolutionTimes(RateComboSolution.Yes_Yes, rateComboSolutionTimes);

			Singleton<AnalyticsManager>.Instance.SendEventPopupRating("YesYes");
		}

		public void Feedback()
		{
			// Makes SHOWING move to SHOWINGCOMPLETED on the next poll. RateCompleted stays false,
			// so that path ends in POSTPONED.
			_userAnswer = true;

			Singleton<SocialManager>.Instance.ShowMail();

			int rateComboSolutionTimes = Singleton<UserManager>.Instance.GetRateComboSolutionTimes(RateComboSolution.No_Yes);
			rateComboSolutionTimes++;
			Singleton<UserManager>.Instance.SetRateComboSolutionTimes(RateComboSolution.No_Yes, rateComboSolutionTimes);

			Singleton<AnalyticsManager>.Instance.SendEventPopupRating("NoYes");
		}

		public void OpenMainPanel()
		{
			// Shows nothing while it is already open or while a tutorial runs.
			if (!_isOpen && !Singleton<CocTutorialManager>.Instance.IsRunningAnyTutorial)
			{
				PopupsScreenController.GetAndShowPopup(PopupsScreenController.EnjoyingPopup, true, true);
				_isOpen = true;
			}
		}

		public void CloseFeedbackPanel()
		{
			_userAnswer = true;

			int rateComboSolutionTimes = Singleton<UserManager>.Instance.GetRateComboSolutionTimes(RateComboSolution.No_No);
			rateComboSolutionTimes++;
			Singleton<UserManager>.Instance.SetRateComboSolutionTimes(RateComboSolution.No_No, rateComboSolutionTimes);

			Singleton<AnalyticsManager>.Instance.SendEventPopupRating("NoNo");
		}

		public void CloseRatingPanel()
		{
			_userAnswer = true;

			int rateComboSolutionTimes = Singleton<UserManager>.Instance.GetRateComboSolutionTimes(RateComboSolution.Yes_No);
			rateComboSolutionTimes++;
			Singleton<UserManager>.Instance.SetRateComboSolutionTimes(RateComboSolution.Yes_No, rateComboSolutionTimes);

			Singleton<AnalyticsManager>.Instance.SendEventPopupRating("YesNo");
		}

		private void OnScreenTransitionEnd(ScreenController screenController, bool isTransitionIn)
		{
			// Entering the builder HUD counts as an event only when no reward is pending. Leaving
			// the builder reward screen counts in any case.
			if (isTransitionIn)
			{
				if (!Singleton<UserManager>.Instance.IsRewardPending)
				{
					if (screenController == BuilderHUDScreenController.ScreenController)
					{
						_detonator = "Builder";
						_eventHappened = true;
					}
				}
			}
			else
			{
				if (screenController == BuilderRewardScreenController.ScreenController)
				{
					_detonator = "Builder";
					_eventHappened = true;
				}
			}

		}

		private void CheckState()
		{
			_auxState = _currentState;

			switch (_currentState)
			{
				case RateMeState.INIT:
					// A completed rating wins first, then a saved postponement, then the first-day
					// check.
					if (!Singleton<UserManager>.Instance.RateCompleted)
					{
						if (Singleton<UserManager>.Instance.RatePostponed)
						{
							_currentState = RateMeState.POSTPONED;
						}
						else if (CheckFirstDay())
						{
							_currentState = RateMeState.FIRSTDAY;
						}
						else
						{
							_currentState = RateMeState.RESTDAYS;
						}
					}
					else
					{
						_currentState= RateMeState.COMPLETED;
					}
					break;
				case RateMeState.FIRSTDAY:

					// The first day can run out into RESTDAYS even if the first-day show
					// conditions were never met.
					if (!CheckFirstDay())
					{
						_currentState = RateMeState.RESTDAYS;
					}
					else if (CheckFirstDayShowConditions())
					{
						_currentState = RateMeState.PREPARESHOWING;
					}

					break;
				case RateMeState.RESTDAYS:

					if (CheckRestDaysShowConditions())
					{
						_currentState = RateMeState.PREPARESHOWING;
					}

					break;
				case RateMeState.POSTPONED:

					if (CheckPostponedShowConditions())
					{
						_currentState = RateMeState.PREPARESHOWING;
					}


					break;
				case RateMeState.PREPARESHOWING:

					// The event flag is not cleared in this state, so an event seen before the
					// calm delay ends still counts once the delay passes.
					if (CheckCalmConditionsTime() && _eventHappened)
					{
						_currentState = RateMeState.SHOWING;
					}

					break;
				case RateMeState.SHOWING:

					if (_userAnswer)
					{
						_userAnswer = false;
						_currentState = RateMeState.SHOWINGCOMPLETED;
					}
					else
					{
						// _isOpen blocks a re-show on every poll while the popup is up; while a
						// tutorial runs OpenMainPanel shows nothing, so nothing is counted.
						if(!_isOpen && !Singleton<CocTutorialManager>.Instance.IsRunningAnyTutorial)
						{
							// The shown count is incremented and saved before the popup opens.
							Singleton<UserManager>.Instance.NumberTimesPopUpRateShown = Singleton<UserManager>.Instance.NumberTimesPopUpRateShown + 1;
							Singleton<UserManager>.Instance.SavePlayerData(false);
							OpenMainPanel();
						}
					}

					break;
				case RateMeState.SHOWINGCOMPLETED:

					// Resets the calm timer so the next PREPARESHOWING waits the full delay again.
					_calmConditionsStart = false;
					_calmConditionsStartedTime = TimeUtil.Instance.Now();

					if (Singleton<UserManager>.Instance.RateCompleted)
					{
						_currentState = RateMeState.COMPLETED;
					}
					else
					{
						Singleton<UserManager>.Instance.RatePostponed = true;
						// CheckPostponedShowConditions measures from this timestamp.
						Singleton<UserManager>.Instance.PopUpRateLastShown = TimeUtil.Instance.Now();
						Singleton<UserManager>.Instance.SavePlayerData(false);
						_currentState = RateMeState.POSTPONED;
					}

					_isOpen = false;
					_eventHappened = false;

					break;

			}

			// Runs after the transitions. A poll that ends in a waiting state drops any event,
			// while one that has just entered PREPARESHOWING keeps it.
			switch (_currentState)
			{
				case RateMeState.INIT:
				case RateMeState.FIRSTDAY:
				case RateMeState.RESTDAYS:
				case RateMeState.POSTPONED:
					_eventHappened = false;
					break;
			}
		}

		private bool CheckFirstDay()
		{

			// 24 * 3600 is 86400 seconds after the first play date.
			return (TimeUtil.Instance.Now() - Singleton<UserManager>.Instance.FirstPlayDate).TotalSeconds < 24 * 3600;
		}

		private bool CheckFirstDayShowConditions()
		{
			// Time.realtimeSinceStartup counts only the current launch, so the seconds must build
			// up within a single session.
			return (Singleton<UserManager>.Instance.CurrentNumSessionsFirstDay >= EconomyManager.GlobalParameters.RateNumSessionsFirstDay) && (Time.realtimeSinceStartup >= EconomyManager.GlobalParameters.RateNumSecondsFirstDay);
		}

		private bool CheckRestDaysShowConditions()
		{
			// Measured from the end of the first day. For example, a value of 3600 makes the popup
			// eligible one hour after the first 24 hours end.
			return EconomyManager.GlobalParameters.RateSecondsAfterFirstDay <= (TimeUtil.Instance.Now() - _firstPlayDateEnd).TotalSeconds;
		}

		private bool CheckPostponedShowConditions()
		{
			return EconomyManager.GlobalParameters.RateSecondsAfterFirstDayPopUpShown <= (TimeUtil.Instance.Now() - Singleton<UserManager>.Instance.PopUpRateLastShown).TotalSeconds;
		}

		private bool CheckPlayerStage()
		{
			return Singleton<UserManager>.Instance.Stage >= EconomyManager.GlobalParameters.RateMinimumStage;
		}

		private bool CheckCalmConditions()
		{
			// All four must hold: no pending reward, no running tutorial, a stage at least the
			// minimum, and the builder HUD visible.
			return !Singleton<UserManager>.Instance.IsRewardPending && !Singleton<CocTutorialManager>.Instance.IsRunningAnyTutorial && CheckPlayerStage() && CocScreenManager.Instance.IsScreenVisible<BuilderHUDScreenController>();
		}

		private bool CheckCalmConditionsTime()
		{
			// With a delay of 5, if conditions first hold at 12:00:00, this returns true on the
			// first poll after 12:00:05 (strictly greater). A single failing poll starts the wait
			// over.
			if (!CheckCalmConditions())
			{
				_calmConditionsStart = false;
			}
			else
			{
				if (!_calmConditionsStart)
				{
					_calmConditionsStart = true;
					_calmConditionsStartedTime = TimeUtil.Instance.Now();
				}
				if (_calmConditionsStart)
				{
					if ((TimeUtil.Instance.Now() - _calmConditionsStartedTime).TotalSeconds > (double) EconomyManager.GlobalParameters.RateCalmConditionsDelay)
					{
						return true;
					}
				}
			}

			return false;
		}

		private int GetHoursSinceInstall()
		{
			// The cast truncates, so 47.9 hours gives 47.
			return (int)(TimeUtil.Instance.Now() - Singleton<UserManager>.Instance.FirstPlayDate).TotalHours;
		}

		public bool CanShowNativeRateUs()
		{
			return false;
		}

	}
}
