/*
 * A singleton that runs any number of tutorial timelines at once and stores the current step index
 * of each. StartTutorial registers a timeline and prepares its first step. Each Update executes
 * every timeline's current step and moves on through consecutive steps that report themselves
 * finished within the same frame. Steps can also move the position themselves through NextStep and
 * GoToLabel, which call BeforeNextStep on the step being left and BeforeStep on the step being
 * entered. A timeline whose index has passed its last step is reported through OnTutorialFinished
 * and removed on the next Update.
 */
using System.Collections.Generic;
using TaldeNor.DesignPatterns;

namespace TaldeNor.UI
{
	public class TutorialManager : Singleton<TutorialManager>
	{
        public delegate void TutorialEventHandler(TutorialTimeline timeline);

        public const string ChnTutorial = "Tutorial";

		private class TutorialState
		{
			public TutorialState()
			{
				CurrentStep = 0;
			}

			public int CurrentStep { get; set; }
	    }

        #region events

        public event TutorialEventHandler OnTutorialStart;
        public event TutorialEventHandler OnTutorialFinished;

        #endregion

        #region UnityExtended methods

        protected override void Awake()
        {
			base.Awake();

			_tutorials = new Dictionary<TutorialTimeline, TutorialState> ();
        }
        
        void Update()
        {
            List<TutorialTimeline> finishedTutorials = null;

            // Keys are copied first so a step callback can start a new tutorial without breaking
            // the loop; a timeline added this way is first run on the next frame.
            _keys = new List<TutorialTimeline>(_tutorials.Keys);
            
            for (int i = 0; i < _keys.Count; ++i)
            {
                _key = _keys[i];
                _val = _tutorials[_key];

				if(_val.CurrentStep >= _key.Steps.Count)
                {
                    finishedTutorials = finishedTutorials ?? new List<TutorialTimeline>();
                    finishedTutorials.Add(_key);
                }
                else
                {
					bool shouldNextStep = false;

	                // Example with three steps that all finish at once: one frame runs steps 0, 1
	                // and 2, the last NextStep moves the index to 3 and returns false, and the
	                // following Update reports the timeline finished.
	                do
                    {
						_key.Steps[_val.CurrentStep].Execute(out shouldNextStep);
						
                        if(shouldNextStep)
                        {
                            if (!NextStep(_key))
                            {
                                // NextStep returns false once the index has passed the end, and
                                // the timeline is then left for the next frame's finished check.
                                break;
                            }
                        }
                    }
					while(shouldNextStep);
                }
            }

            // Remove finished timelines
            if(finishedTutorials != null)
            {
                for (int i = 0; i < finishedTutorials.Count; ++i )
                {
                    // Listeners run before the timeline is removed, so IsTutorialRunning still
                    // returns true for it inside the handler.
                    if(OnTutorialFinished != null)
                    {
                        OnTutorialFinished(finishedTutorials[i]);
                    }

                    _tutorials.Remove(finishedTutorials[i]);
                }
            }
        }

        #endregion

        #region Public/Internal methods

        /// <summary>
        /// Dictionary.Add throws if the timeline is already running, and the timeline needs at
        /// least one step for the first BeforeStep call.
        /// </summary>
        public void StartTutorial(TutorialTimeline timeline)
		{
			_tutorials.Add(timeline, new TutorialState());

			if(OnTutorialStart != null)
			{
				OnTutorialStart(timeline);
			}

			timeline.Steps [0].BeforeStep ();
		}

		public bool IsTutorialRunning(TutorialTimeline timeline)
		{
            if(_tutorials == null || timeline == null)
            {
                return false;
            }

			return _tutorials.ContainsKey(timeline);
		}

		/// <summary>
		/// Returns true only when the timeline is running and a next step exists. On reaching the
		/// end, the index stays one past the last step until Update removes the timeline.
		/// </summary>
		public bool NextStep(TutorialTimeline timeline)
		{
            if (_tutorials.ContainsKey(timeline))
            {
                timeline.Steps[_tutorials[timeline].CurrentStep].BeforeNextStep();
                _tutorials[timeline].CurrentStep++;

                if (_tutorials[timeline].CurrentStep < timeline.Steps.Count)
				{
                    timeline.Steps[_tutorials[timeline].CurrentStep].BeforeStep();
					return true;
				}

				return false;
			}
            else
			{
				return false;
			}
		}

		/// <summary>
		/// Jumps to an index inside the timeline; an index out of range, such as a negative value,
		/// returns false and leaves the position unchanged. Jumping to the current step leaves it
		/// and enters it again, calling BeforeNextStep and then BeforeStep on that same step.
		/// </summary>
		public bool GoToLabel(TutorialTimeline timeline, int step)
		{
            if (_tutorials.ContainsKey(timeline))
            {
                if (step < 0 || step >= timeline.Steps.Count)
                {
                    return false;
                }

                timeline.Steps[_tutorials[timeline].CurrentStep].BeforeNextStep();
                _tutorials[timeline].CurrentStep = step;
                timeline.Steps[step].BeforeStep();
                return true;
            }
            else
			{
				return false;
			}
		}

		/// <summary>
		/// Returns -1 for a timeline that was never started or has already been removed.
		/// </summary>
		public int GetCurrentStep(TutorialTimeline timeline)
		{
            if (_tutorials.ContainsKey(timeline))
            {
                return _tutorials[timeline].CurrentStep;
            }

			return -1;
		}

		#endregion

		#region Private attributes

		Dictionary <TutorialTimeline, TutorialState> _tutorials;
        /// <summary>
        /// Scratch fields used only inside Update.
        /// </summary>
        List<TutorialTimeline> _keys;
        TutorialTimeline _key;
        TutorialState _val;

		#endregion
    }
}
