/*
 * Runs scripted tutorials. A subclass's Configure fills a TutorialTimeline using the protected
 * AddSteps_ helpers, and Run then hands that timeline to the TutorialManager singleton. Most
 * helpers do nothing at once: they queue a step whose delegate acts on the screen controller when
 * the timeline reaches it, so getter delegates are evaluated at that moment and not while
 * Configure runs. Manual steps hold the timeline until something calls TutorialManager.NextStep.
 * The constructor subscribes to the manager's finish event, and the handler reacts only to this
 * instance's own timeline.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TaldeNor.UI;
using TaldeNor.DesignPatterns;

using static ClashOfClickers.Documents.User;
using ClashOfClickers.Managers;
using ClashOfClickers.UI;

namespace ClashOfClickers.Tutorial
{
	/// <summary>
	/// Each instance drives one timeline, and subclasses must supply Configure to fill it.
	/// </summary>
	public abstract class CocTutorial
	{
		/// <summary>
		/// Also names the timeline, through State.ToString(), in the constructor.
		/// </summary>
		public TutorialState State { get; private set; }

		protected CocTutorialData		_tutorialData		 = null;
		protected TutorialTimeline		_timeline			 = null;
		protected TutorialScreenController _screenController = null;

		/// <summary>
		/// Invoked once with this instance, when the manager reports that this instance's own
		/// timeline has finished.
		/// </summary>
		private Action<CocTutorial>		_onFinished			 = null;

		/// <summary>
		/// Static, so every tutorial instance shares it and the last ConfigAllowHudMenuButtons call
		/// wins. Index order follows that method: 0 prestige, 1 upgrades, 2 ship, 3 heroes, 4 shop.
		/// </summary>
		private static bool[]			_allowBuilderMenuSettings = new bool[5] { false, false, false, false, false };
		/// <summary>
		/// Shared static state like the menu array. Indices 0, 1 and 2 hold buildings A, B and C as
		/// written by ConfigAllowGenerateOnBuildings.
		/// </summary>
		private static bool[]			_allowBuildingGenerationSettings = new bool[3] { false, false, false };

		//-------------------------------------------------

		public delegate ControlInput GetControlInputDelegate();
		/// <summary>
		/// Steps take these getters instead of objects, so the target is looked up when the step
		/// executes rather than when Configure queues it.
		/// </summary>
		public delegate Graphic GetGraphicDelegate();
		public delegate Transform GetTransformDelegate();

		/// <summary>
		/// Bundles the constructor's inputs; State also supplies the timeline's name.
		/// </summary>
		public class CocTutorialParams
		{
			public TutorialState			State;
			public TutorialScreenController	ScreenController;
			public CocTutorialData			TutorialData;
			public Action<CocTutorial>		OnFinished;
		}

		//-------------------------------------------------

		public CocTutorial( CocTutorialParams cocTutorialParams ) // Constructor
		{
			State				= cocTutorialParams.State;
			_timeline			= new TutorialTimeline( State.ToString() );
			_screenController	= cocTutorialParams.ScreenController;
			_tutorialData		= cocTutorialParams.TutorialData;
			_onFinished			= cocTutorialParams.OnFinished;
			// The subscription starts at construction, even if Run is never called, and is removed
			// only in OnTutorialFinishedHandler.
			Singleton<TutorialManager>.Instance.OnTutorialFinished += OnTutorialFinishedHandler;
		}

		protected abstract void				Configure			();

		public void							Run					() // Builds the timeline and starts it
		{
			// Configure must fill the timeline before StartTutorial, or the manager would start an
			// empty timeline.
			Configure ();														// Call child class method to build timeline
			Singleton<TutorialManager>.Instance.StartTutorial( _timeline );		// Start the tutorial
		}

		private void						OnTutorialFinishedHandler( TutorialTimeline timeline ) // Triggered every time a tutorial timeline is finished
		{
			// The manager raises this event for every timeline, so a reference comparison filters
			// out other tutorials. Unsubscribing before the callback keeps this handler from
			// running again for later timelines.
			if ( _timeline == timeline )
			{
				Singleton<TutorialManager>.Instance.OnTutorialFinished -= OnTutorialFinishedHandler;
				_onFinished ( this );
			}
		}

		//-------------------------------------------------

		protected void						ConfigAllowHudMenuButtons				( bool allowPrestige, bool allowUpgrades, bool allowShip, bool allowHeroes, bool allowShop)
		{
			// Unlike the AddSteps_ helpers, this applies at once, when called, not when the
			// timeline reaches a step.
			_allowBuilderMenuSettings[0] = allowPrestige;
			_allowBuilderMenuSettings[1] = allowUpgrades;
			_allowBuilderMenuSettings[2] = allowShip;
			_allowBuilderMenuSettings[3] = allowHeroes;
			_allowBuilderMenuSettings[4] = allowShop;

			Singleton<GameBuilderManager>.Instance.AllowBuilderMenu (_allowBuilderMenuSettings, true);
		}

		/// <summary>
		/// Also applies at once. updateUI is forwarded unchanged to GameBuilderManager.
		/// </summary>
		protected void						ConfigAllowGenerateOnBuildings			( bool allowBuildingA, bool allowBuildingB, bool allowBuildingC, bool updateUI = true)
		{
			_allowBuildingGenerationSettings[0] = allowBuildingA;
			_allowBuildingGenerationSettings[1] = allowBuildingB;
			_allowBuildingGenerationSettings[2] = allowBuildingC;

			Singleton<GameBuilderManager>.Instance.AllowGenerationOnBuildings (_allowBuildingGenerationSettings, updateUI);
		}

		/// <summary>
		/// animate selects the call pair: true uses ShowFightButton(show, true) and animated menu
		/// buttons; false uses ActivateFightButton and ShowButtons with false.
		/// </summary>
		protected void						ShowHUDButtons							( bool show, bool animate)
		{
			var hud = BuilderHUDScreenController.ScreenController;
			var menu = BuilderHUDMenuScreenController.ScreenController;

			if (animate)
			{
				hud.ShowFightButton (show, true);
				menu.ShowButtons (show, true);
			}
			else
			{
				hud.ActivateFightButton (show);
				menu.ShowButtons (show, false);
			}
		}

		//-------------------------------------------------

		protected void						StartTapFeedback						( TutorialScreenController.ConditionCallback condition, float tapWait, Graphic graphic, int pointerSetingsIndex, TutorialScreenView.PointerAnimationType animationType = TutorialScreenView.PointerAnimationType.Tap)
		{
			// Runs at once; AddSteps_StartTapFeedback queues the same call as a step. The pointer
			// comes from _tutorialData by list index, so an index outside _pointerData throws.
			_screenController.StartTapFeedback (_timeline, condition, tapWait, graphic, _tutorialData.GetPointer (pointerSetingsIndex), animationType);
		}

		/// <summary>
		/// Queued: input is locked when the timeline reaches this step, not when Configure calls
		/// the method.
		/// </summary>
		protected void						AddSteps_LockInput						()
		{
			_timeline.AddTutorialStep (	new TutorialStepExecute (
										delegate(object a) 
				                            {
					                            _screenController.LockInput ();		
											},
										null
			                        ));
		}

		protected void						AddSteps_UnlockInput					()
		{
			_timeline.AddTutorialStep (	new TutorialStepExecute (
										delegate(object a) 
				                            {
					                            _screenController.UnlockInput ();		
											},
										null
								   	));
		}

		protected void						AddSteps_EnableBlackBackground			()
		{
			_timeline.AddTutorialStep (	new TutorialStepExecute (
				delegate(object a) 
				{
					_screenController.EnableBlackBackground ();		
				},
				null
			));
		}

		protected void						AddSteps_DisableBlackBackground			()
		{
			_timeline.AddTutorialStep (	new TutorialStepExecute (
				delegate(object a) 
				{
					_screenController.DisableBlackBackground ();		
				},
				null
			));
		}


		protected void						AddSteps_WaitSeconds					( float seconds)
		{
			// Real time: UseHeroTutorial hides its masks (a 0.3 s wait) while it holds the time
			// scale at 0, so a scaled wait would never end.
			_timeline.AddTutorialStep( new TutorialStepWaitSeconds( seconds, true
			));
		}

		protected void						AddSteps_ShowMessage					( string text, float offset)
		{
			_timeline.AddTutorialStep ( new TutorialStepExecute (
											delegate (object a)
												{
													_screenController.ShowMessage( text, offset); 													
												}, 
											null
									));


		}
		protected void						AddSteps_HideMessage					()
		{
			_timeline.AddTutorialStep ( new TutorialStepExecute (
											delegate (object a)
												{
													_screenController.HideMessage();
												}, 
											null
									));


		}

		protected void						AddSteps_ShowMission					()
		{
			_timeline.AddTutorialStep ( new TutorialStepExecute (
											delegate(object a) 
				                            {
					                            // The mission is shown with a null argument.
					                            _screenController.ShowTutorialMission( null);		
											},
											null
									));
		}

		/// <summary>
		/// callback is passed straight to the hide animation call.
		/// </summary>
		protected void						AddSteps_HideMission        			( Action callback = null)
		{
			_timeline.AddTutorialStep ( new TutorialStepExecute (
				delegate(object a) 
				{
					_screenController.PlayHideMissionAnimaiton ( callback);		
				},
				null
			));
		}

		protected void						AddSteps_SetMissionProgress				( string progress)
		{
			_timeline.AddTutorialStep ( new TutorialStepExecute (
											delegate(object a) 
				                            {
					                            _screenController.SetMissionProgress( progress);		
											},
											null
									));
		}

		/// <summary>
		/// Queues three steps: lock input, wait for the completion animation, then unlock. Input
		/// therefore stays blocked until SetMissionComplete invokes its delegate.
		/// </summary>
		protected void						AddSteps_CompleteMission				( string progress)
		{
			AddSteps_LockInput ();

			// A manual step, so the timeline stays here until the completion delegate calls
			// NextStep for this timeline.
			_timeline.AddTutorialStep ( new TutorialStepManualExecute (
				delegate (object a)
				{
					_screenController.SetMissionComplete ( progress,
						delegate
						{
							Singleton<TutorialManager>.Instance.NextStep(_timeline);
						});
				},
				null
			));

			AddSteps_UnlockInput ();
		}

		/// <summary>
		/// Takes the pointer object directly rather than an index into _tutorialData. If the getter
		/// returns null when the step runs, no pointer is shown.
		/// </summary>
		protected void						AddSteps_PointControlInput				( GetControlInputDelegate getControlInput, CocTutorialData.Pointer pointer, TutorialScreenView.PointerAnimationType pointerAnimation = TutorialScreenView.PointerAnimationType.Tap)
		{
			_timeline.AddTutorialStep ( new TutorialStepExecute(
											delegate(object a) 
												{
													ControlInput controlInput = getControlInput();
													if (controlInput != null)
													{
														_screenController.PointControlInput(controlInput, pointer, pointerAnimation);
													}
												}, 
											null
									));
		}

		/// <summary>
		/// Always passes a mask offset of 0; AddSteps_MaskAndPointControlInput exposes that offset.
		/// </summary>
		protected void						AddSteps_MaskControlInput				( GetControlInputDelegate getControlInput, GetGraphicDelegate getGraphic = null, GetGraphicDelegate getSecondGraphic = null, bool maskOnlyHalfScreen = false, bool useRoundMask = false, bool useVisualMask = true)
		{
			_timeline.AddTutorialStep ( new TutorialStepExecute ( 
											delegate(object a) 
				                            {
					                            ControlInput controlInput = getControlInput();
					                            if( controlInput != null)
					                            {
					                            	// Optional graphic getters are called only when
					                            	// supplied; otherwise null is passed on.
					                            	Graphic g = getGraphic == null? null : getGraphic ();
					                            	Graphic g2 = getSecondGraphic == null? null : getSecondGraphic ();
					                            	_screenController.MaskControlInput( controlInput, g, g2, maskOnlyHalfScreen, useRoundMask, useVisualMask, 0.0f);
												}
											},
											null	));
		}

		protected void						AddSteps_MaskGraphic				    ( GetGraphicDelegate getGraphic, GetGraphicDelegate getVisualGraphic = null, GetGraphicDelegate getSecondVisualGraphic = null, bool maskOnlyHalfScreen = false, bool useRoundMask = false, bool useVisualMask = true, float maskOffset = 0.0f)
		{
			_timeline.AddTutorialStep ( new TutorialStepExecute ( 
				delegate(object a) 
				{
					Graphic graph = getGraphic ();
					// If the main graphic is null when the step runs, neither visual getter is
					// called and no mask is applied.
					if( graph != null)
					{
						Graphic g = getVisualGraphic == null? null : getVisualGraphic ();
						Graphic g2 = getSecondVisualGraphic == null? null : getSecondVisualGraphic ();
						_screenController.MaskGraphic( graph, g, g2, maskOnlyHalfScreen, useRoundMask, useVisualMask, maskOffset);
					}
				},
				null	));
		}

		/// <summary>
		/// Masks and points at the same control input inside one step, so both appear together or
		/// neither does when the getter returns null.
		/// </summary>
		protected void						AddSteps_MaskAndPointControlInput		( GetControlInputDelegate getControlInput, CocTutorialData.Pointer pointer, GetGraphicDelegate getGraphic = null, GetGraphicDelegate getSecondGraphic = null, bool maskOnlyHalfScreen = false, TutorialScreenView.PointerAnimationType pointerAnimation = TutorialScreenView.PointerAnimationType.Tap, bool useRoundMask = false, bool useVisualMask = true, float maskOffset = 0.0f)
		{
			_timeline.AddTutorialStep ( new TutorialStepExecute ( 
												delegate(object a) 
					                            {
					                            ControlInput controlInput = getControlInput();
					                            if( controlInput != null)
					                            {
					                            	Graphic g = getGraphic == null? null : getGraphic ();
					                            	Graphic g2 = getSecondGraphic == null? null : getSecondGraphic ();
					                            	_screenController.MaskControlInput( controlInput, g, g2, maskOnlyHalfScreen, useRoundMask, useVisualMask, maskOffset);
															// The pointer is placed after the mask, using the
															// same resolved controlInput.
															_screenController.PointControlInput(controlInput, pointer, pointerAnimation);
												    	}
												    },
											      null	));
		}

		protected void						AddSteps_MaskAndPointGraphic			( GetGraphicDelegate getGraphic, CocTutorialData.Pointer pointer, GetGraphicDelegate getVisualGraphic = null, GetGraphicDelegate getSecondVisualGraphic = null, bool maskOnlyHalfScreen = false, TutorialScreenView.PointerAnimationType pointerAnimation = TutorialScreenView.PointerAnimationType.Tap, bool useRoundMask = false, bool useVisualMask = true)
		{
			_timeline.AddTutorialStep ( new TutorialStepExecute ( 
				delegate(object a) 
				{
					Graphic graph = getGraphic ();
					if( graph != null)
					{
						Graphic g = getVisualGraphic == null? null : getVisualGraphic ();
						Graphic g2 = getSecondVisualGraphic == null? null : getSecondVisualGraphic ();
						// The mask offset is fixed at 0 here, unlike AddSteps_MaskGraphic.
						_screenController.MaskGraphic( graph, g, g2, maskOnlyHalfScreen, useRoundMask, useVisualMask, 0.0f);

						_screenController.PointGraphic( graph, pointer, pointerAnimation);
					}
				},
				null	));
		}

		/// <summary>
		/// Both getters are called on every run, but the screen call happens only when the control
		/// input and the first transform are non-null. The second transform may be null.
		/// </summary>
		protected void						AddSteps_PerfectMaskAndPointControlInput( GetControlInputDelegate getControlInput, CocTutorialData.Pointer p, GetTransformDelegate getTransform, GetTransformDelegate getTransform2 = null)
		{
			_timeline.AddTutorialStep ( new TutorialStepExecute ( 
				delegate(object a) 
				{
					ControlInput controlInput = getControlInput();
					Transform trans = getTransform ();
					Transform trans2 = getTransform2 == null ? null : getTransform2 ();

					if ( ( controlInput != null) && (trans != null))
					{
						_screenController.PerfectMaskAndPointControlInput( controlInput, p, trans, trans2);
					}
				},
				null	));
		}

		/// <summary>
		/// The analytics step is queued only when both strings are given. It comes before the wait
		/// step, so the event is sent when the tutorial reaches this point, not after the input
		/// arrives.
		/// </summary>
		protected void						AddSteps_WaitInput						( TutorialStepWaitControlInputDelegate.GetControlInputDelegate getControlInputDelegate, string analyticsIndex = null, string analyticsLabel = null)
		{
			if ( ( analyticsIndex != null) && ( analyticsLabel != null))
			{
				_timeline.AddTutorialStep (	new TutorialStepExecute (
					delegate(object a) 
					{
						Singleton<PluginsTemplate.Managers.AnalyticsManager>.Instance.SendEventTutorial( analyticsIndex, analyticsLabel);		
					},
					null
				));
			}

			_timeline.AddTutorialStep ( new TutorialStepWaitControlInputDelegate ( getControlInputDelegate, null));
		}

		/// <summary>
		/// Queues four steps: lock input, remove mask and pointer, wait 0.3 s in real time, then
		/// unlock. This keeps taps out while the mask hides.
		/// </summary>
		protected void						AddSteps_DisableMaskAndPointer			()
		{
			AddSteps_LockInput();

			_timeline.AddTutorialStep ( new TutorialStepExecute ( 
				delegate(object a) 
				{
					_screenController.DisableMaskAndPointer();
				},
				null	));

			AddSteps_WaitSeconds( 0.3f);

			AddSteps_UnlockInput();
		}

		/// <summary>
		/// Counterpart of AddSteps_PerfectMaskAndPointControlInput: after the same lock, hide and
		/// wait steps, it returns the transforms to their origin before unlocking.
		/// </summary>
		protected void						AddSteps_PerfectDisableMaskAndPointer	( GetTransformDelegate getTransform, GetTransformDelegate getTransform2 = null)
		{
			AddSteps_LockInput();

			_timeline.AddTutorialStep ( new TutorialStepExecute ( 
				delegate(object a) 
				{
					_screenController.DisableMaskAndPointer();
				},
				null	));

			// The wait comes before the return step, so objects move back only after the 0.3 s
			// hide period.
			AddSteps_WaitSeconds( 0.3f);

			_timeline.AddTutorialStep ( new TutorialStepExecute ( 
				delegate(object a) 
				{
					Transform trans = getTransform ();
					Transform trans2 = getTransform2 == null ? null : getTransform2 ();
					// A null first transform skips the return; the second is passed as null when
					// no getter is given.
					if ( trans != null)
					{
						_screenController.PerfectReturnObjectToOrigin( trans, trans2);
					}
				},
				null	));


			AddSteps_UnlockInput();
		}

		protected void						AddSteps_PerfectReturnTransform	( GetTransformDelegate getTransform, GetTransformDelegate getTransform2 = null)
		{
			_timeline.AddTutorialStep ( new TutorialStepExecute ( 
				delegate(object a) 
				{
					Transform trans = getTransform ();
					Transform trans2 = getTransform2 == null ? null : getTransform2 ();
					if ( trans != null)
					{
						_screenController.PerfectReturnObjectToOrigin( trans, trans2);
					}
				},
				null	));
		}

		/// <summary>
		/// Each event is checked on its own: the Analytics event needs both gaStep and gaLabel,
		/// while the AppsFlyer event needs only afLabel. With every argument null the step does
		/// nothing.
		/// </summary>
		protected void						AddSteps_AnalyticsEvents				( string gaStep = null, string gaLabel = null, string afLabel = null, bool restartFPSCalculation = false)
		{
			_timeline.AddTutorialStep ( new TutorialStepExecute (
				delegate(object a) 
				{
					if ( ( gaStep != null) && ( gaLabel != null))
					{
						Singleton<PluginsTemplate.Managers.AnalyticsManager>.Instance.SendEventTutorial( gaStep, gaLabel, restartFPSCalculation);		
					}

					if ( afLabel != null)
					{
						Singleton<AppsFlyerManager>.Instance.SendCustomRichEvent( afLabel);
					}
				},
				null
			));
		}

		/// <summary>
		/// A manual step. If screen T is already loaded it advances at once; otherwise it waits for
		/// the load event.
		/// </summary>
		protected void						AddSteps_WaitScreenLoaded				<T>() where T : ScreenController, new()
		{
			_timeline.AddTutorialStep ( new TutorialStepManualExecute (
				delegate (object a)
				{
					if ( CocScreenManager.Instance.IsScreenLoaded<T>())
					{
						Singleton<TutorialManager>.Instance.NextStep(_timeline);
					}
					else
					{
						// Declared as null first so the anonymous method can refer to itself and
						// unsubscribe on the first matching load.
						ScreenManager.ScreenLoadFinishEventHandler screenLoadDelegate = null;
						screenLoadDelegate = delegate ( ScreenController screenController)
						{
							// Exact type match: a screen of a subclass of T does not count.
							if ( screenController.GetType() == typeof(T))
							{
								CocScreenManager.Instance.OnScreenLoadFinish -= screenLoadDelegate;

								Singleton<TutorialManager>.Instance.NextStep(_timeline);
							}
						};

						CocScreenManager.Instance.OnScreenLoadFinish += screenLoadDelegate;
					}
				},
				null	));
		}

		/// <summary>
		/// Same pattern as AddSteps_WaitScreenLoaded, but it checks visibility and waits for a
		/// transition begin. isTransitionIn is ignored, so an outgoing transition of T also
		/// advances the timeline.
		/// </summary>
		protected void						AddSteps_WaitTransitionBegin			<T>() where T : ScreenController, new()
		{
			_timeline.AddTutorialStep ( new TutorialStepManualExecute (
				delegate (object a)
				{
					if ( CocScreenManager.Instance.IsScreenVisible<T>())
					{
						Singleton<TutorialManager>.Instance.NextStep(_timeline);
					}
					else
					{
						ScreenManager.ScreenTransitionBeginEventHandler screenTransitionDelegate = null;
						screenTransitionDelegate = delegate ( ScreenController screenController, bool isTransitionIn)
						{
							if ( screenController.GetType() == typeof(T))
							{
								CocScreenManager.Instance.OnScreenTransitionBegin -= screenTransitionDelegate;

								Singleton<TutorialManager>.Instance.NextStep(_timeline);
							}
						};

						CocScreenManager.Instance.OnScreenTransitionBegin += screenTransitionDelegate;
					}
				},
				null	));
		}

		/// <summary>
		/// The callback runs as an ordinary execute step when the timeline reaches it.
		/// </summary>
		protected void						AddSteps_Custom							( TutorialStepExecute.ExecutionCallback executionCallback)
		{
			_timeline.AddTutorialStep ( new TutorialStepExecute (
				executionCallback, null												   
			));
		}

		protected void						AddSteps_WaitCustomEvent				( TutorialStepCustomEvent.CustomEventSubscribeCallback subscribeCallback)
		{
			_timeline.AddTutorialStep ( new TutorialStepCustomEvent (
				subscribeCallback, null												   
			));
		}

		/// <summary>
		/// The timeline jumps to conditionTrueLabel or conditionFalseLabel according to the
		/// callback, so both labels need a matching AddSteps_DefineLabel.
		/// </summary>
		protected void						AddSteps_BranchConditional				( TutorialStepGoToLabelConditional.ComparisonCallback condition, string conditionTrueLabel, string conditionFalseLabel)
		{
			_timeline.AddTutorialStep ( new TutorialStepGoToLabelConditional (
				condition, conditionTrueLabel, conditionFalseLabel, null														   
			));
		}

		/// <summary>
		/// Queues no step: it marks a label on the timeline during Configure, at the current point
		/// in the step sequence.
		/// </summary>
		protected void						AddSteps_DefineLabel					( string label)
		{
			_timeline.DefineLabel ( label);
		}

		/// <summary>
		/// Queued form of StartTapFeedback; note the different parameter order, with graphic last
		/// and defaulting to null.
		/// </summary>
		protected void						AddSteps_StartTapFeedback				(TutorialScreenController.ConditionCallback condition, float tapWait, int pointerSetingsIndex, TutorialScreenView.PointerAnimationType animationType = TutorialScreenView.PointerAnimationType.Tap, Graphic graphic = null)
		{
			_timeline.AddTutorialStep ( new TutorialStepExecute(
				delegate(object a) 
				{
					_screenController.StartTapFeedback (_timeline, condition, tapWait, graphic, _tutorialData.GetPointer (pointerSetingsIndex), animationType);
				}, 
				null															   
			));
		}

		protected void						AddSteps_EndTapFeedback					()
		{
			_timeline.AddTutorialStep ( new TutorialStepExecute(
				delegate(object a) 
				{
					_screenController.EndTapFeedback ();
				}, 
				null															   
			));
		}

		//-------------------------------------------------

		protected void						OnTutorialEventFinished					( System.Object sender, EventArgs e) 
		{ 
			// Has the standard EventHandler shape, so it can be subscribed directly to .NET
			// events. Both overloads advance this instance's timeline, which is how manual or
			// custom event steps can be released.
			OnTutorialEventFinished ();
		}

		protected void						OnTutorialEventFinished					() 
		{ 
			Singleton<TutorialManager>.Instance.NextStep(_timeline);
		}

	}
}
