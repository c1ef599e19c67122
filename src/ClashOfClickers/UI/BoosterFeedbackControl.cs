/*
 * Shows or hides the feedback for one booster type. Animators loop, extra objects appear, and an
 * offering timer control shows the bonus and, optionally, the remaining time refreshed once a
 * second. Awake hides everything. Start, and any later enable, ask BoosterManager whether the type
 * is active. While enabled, the component follows the manager's static activation and deactivation
 * events for its own id.
 */
using System.Collections;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using UnityEngine;

namespace ClashOfClickers.UI
{
    // <summary>
    // Class that handles the booster feedback logic, showing and hidding UI elements
    // to display which booster is active along with it's remaining time.
    // The feedback is refreshed on Start and OnEnable and stopped on OnDisable. It also
    // follows the BoosterManager booster activation events while enabled.
    // It is possible to not autostart the feedback by changing _autoStartFeedback
    // to false. If so, we need to cache this object and manually call the StartFeedbackIfNecessary method
    // </summary>
    public class BoosterFeedbackControl : MonoBehaviour
    {   
        /// <summary>
        /// When false, neither Start nor OnEnable refreshes the feedback. The owner must call
        /// StartFeedbackIfNecessary.
        /// </summary>
        [SerializeField]
        private bool _autoStartFeedback = true;
        [SerializeField]
        private bool _showTimer = true;

        [SerializeField]
        private DocBooster.EnumType _boosterType;
        [SerializeField]
        private OfferingTimerControl _boosterControl;
        [SerializeField]
        private CocAnimator[] _feedbackAnimators;
        [SerializeField]
        private GameObject[] _objectsToEnable;
        
        /// <summary>
        /// Taken from the enum in Awake and compared with the ids carried by BoosterManager events.
        /// </summary>
        private int _boosterId;
        /// <summary>
        /// OnEnable runs before Start on the first enable, so this flag stops that first OnEnable
        /// from refreshing. Start does the first refresh instead.
        /// </summary>
        private bool _hasStartBeenCalled = false;

        public void StartFeedbackIfNecessary()
        {
            UpdateBoosterFeedback();
        }

        private void Awake()
        {
            _boosterId = (int)_boosterType;

            _boosterControl.Init();
            _boosterControl.Deactivate();

            for (int i = 0; i < _objectsToEnable.Length; i++)
            {
                _objectsToEnable[i].SetActive(false);
            }
        }

        private void Start()
        {
            _hasStartBeenCalled = true;

            if(_autoStartFeedback && _hasStartBeenCalled)
            {
                UpdateBoosterFeedback();
            }
        }

        private void OnEnable()
        {
            BoosterManager.OnBoosterActivated += OnBoosterActivatedHandler;
            BoosterManager.OnBoosterDeactivated += OnBoosterDeactivatedHandler;

            if (_autoStartFeedback && _hasStartBeenCalled)
            {
                UpdateBoosterFeedback();
            }
        }

        private void OnDisable()
        {
            BoosterManager.OnBoosterActivated -= OnBoosterActivatedHandler;
            BoosterManager.OnBoosterDeactivated -= OnBoosterDeactivatedHandler;

            // Stops the timer coroutine. With auto start on, the next enable restarts it through
            // UpdateBoosterFeedback.
            StopAllCoroutines();
        }

        private void OnBoosterActivatedHandler(int boosterId)
        {
            if (boosterId == _boosterId)
            {
                StartBoosterFeedback();
            }
        }

        private void OnBoosterDeactivatedHandler(int boosterId)
        {
            if (boosterId == _boosterId)
            {
                StopBoosterFeedback();
            }
        }

        /// <summary>
        /// Used for the initial and re-enable refresh, where no event says whether the booster
        /// changed in the meantime.
        /// </summary>
        private void UpdateBoosterFeedback()
        {
            if(BoosterManager.Instance.IsBoosterTypeActive(_boosterType))
            {
                StartBoosterFeedback();
            }
            else
            {
                StopBoosterFeedback();
            }
        }

        private void StartBoosterFeedback()
        {
            _boosterControl.Show();

            foreach(CocAnimator animator in _feedbackAnimators)
            {
                animator.PlayLooped();
            }

            foreach (GameObject go in _objectsToEnable)
            {
                go.SetActive(true);
            }

            // Called on every start, including repeated activation events, so the shown bonus
            // follows the manager's current value.
            _boosterControl.ConfigOffering(_boosterId, BoosterManager.Instance.GetBonusValue(_boosterType), null);

            if(_showTimer)
            {
                StartCoroutine(UpdateBoosterTimer());
            }
        }

        /// <summary>
        /// Polls once a second. When the manager no longer reports the booster active the loop ends
        /// and the feedback is hidden, even if no deactivation event arrives.
        /// </summary>
        private IEnumerator UpdateBoosterTimer() 
        {
            var waitOneSecond = new WaitForSeconds(1f);

            while (BoosterManager.Instance.IsBoosterActive(_boosterId))
            {
                _boosterControl.Update(BoosterManager.Instance.GetBoosterRemainingTime(_boosterId));
                yield return waitOneSecond;
            }
           
            StopBoosterFeedback();
        }

        /// <summary>
        /// Also runs for a booster that was never shown, so it is safe as the default state.
        /// </summary>
        private void StopBoosterFeedback()
        {
            foreach (CocAnimator animator in _feedbackAnimators)
            {
                animator.StopAndReset();
            }

            foreach (GameObject go in _objectsToEnable)
            {
                go.SetActive(false);
            }

            _boosterControl.Deactivate();
        }
    }
}
