/*
 * Drives a crow that flies along a randomly chosen crow path during builder play, carrying a bag
 * that drops when the player taps it or when the crow nears a screen edge. On enable it picks the
 * path, speed and facing, and each AI update moves it while Active. Once Fallen, it waits out
 * timers before reporting its end to GameBuilderManager. The three Set...State helpers switch the
 * crow state, collider, bag objects and "Explode" animator flag together so they stay consistent.
 */
using System;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using static ClashOfClickers.UI.BuilderScreenController;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.Utils;
using UnityEngine;

namespace ClashOfClickers
{
    public class Crow : BuilderUnits
    {
        #region Exposed Serialized Fields
        [SerializeField]
        private int _id;
        [SerializeField]
        private GameObject _parent;
        [SerializeField]
        private GameObject _bagHold;
        [SerializeField]
        private GameObject _bagFall;
        [SerializeField]
        private GameObject _tapParticles;

        /// <summary>
        /// Fraction of screen width that OnEnableInit turns into pixels, e.g. 0.1 on a 1080-wide
        /// screen gives a 108-pixel margin.
        /// </summary>
        [SerializeField]
        private float _normalizedDistanceFromScreenBorderToDropBag = 0.1f;
        #endregion

        public enum CrowState
        {
            Active,
            Inactive,
            Fallen
        }

        private Animator _parentAnimator;
        private BoxCollider _myCollider;
        private CrowState _state;
        /// <summary>
        /// Time.time when the bag fell; it starts the 5-second wait in UpdateIA.
        /// </summary>
        private float _dropT;
        /// <summary>
        /// Last time a blocking screen was seen while Fallen; the end is reported only once 1
        /// second has passed since then.
        /// </summary>
        private float _dropCloseMenuT;

        private Animator _selfAnimator;
        private bool _didUserTapCrow;
        private float _distanceFromScreenBorderToDropBag;

        private Crow()
        {
        }

        #region Properties
        public int Id
        {
            get { return _id; }
        }

        public bool DidUserTapCrow
        {
            get { return _didUserTapCrow; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Records whether the player caused the drop before switching to Fallen, so the later end
        /// notification carries that flag; only a tap also fires NotifyOnCrowTapped.
        /// </summary>
        public void DropChest(bool didUserTapCrow)
        {
            _didUserTapCrow = didUserTapCrow;
            SetFallenState();

            if (didUserTapCrow)
            {
                Singleton<GameBuilderManager>.Instance.NotifyOnCrowTapped();
            }
        }
        #endregion

        #region Private Methods

        protected override void OnEnableInit()
        {
            base.OnEnableInit();

            // Components are fetched once and reused when the crow is enabled again.
            if (_parentAnimator == null)
                _parentAnimator = _parent.GetComponent<Animator>();

            if (_myCollider == null)
                _myCollider = GetComponent<BoxCollider>();

            if (Singleton<GameBuilderManager>.Instance.State == GameBuilderManager.GameBuilderState.Playing)
            {
                SetActiveState();

                // Picks one of PathsCrow at random; the integer Random.Range excludes its upper
                // bound, so every index it returns is valid for a non-empty array.
                _path = ScreenController.PathsCrow[UnityEngine.Random.Range(0, ScreenController.PathsCrow.Length)];
                _pathProgress = 0.0f;
                _unitSpeed = Singleton<EconomyManager>.Instance.BuilderCrowReward(_id).MoveSpeed;

                Singleton<AudioManager>.Instance.PlayAudio(Sounds.CrowAppear,false,1.0f, 0.0f);

                CheckOrientation();
            }
            else
            {
                SetInactiveState();
            }

            _didUserTapCrow = false;
            // Recomputed on every enable so the margin follows the current screen width.
            _distanceFromScreenBorderToDropBag = Screen.width*_normalizedDistanceFromScreenBorderToDropBag;
        }

        protected override void UpdateIA()
        {
            if (Singleton<GameBuilderManager>.Instance.State == GameBuilderManager.GameBuilderState.Playing)
            {
                if (_state == CrowState.Active)
                {
                    if (!HasReachedScreenBorder())
                    {
                        MovePath(false);
                    }
                    else
                    {
                        DropChest(false);
                    }

                }
                else if (_state == CrowState.Fallen)
                {
                    // A fallen crow lingers at least 5 seconds, then needs 1 second with no
                    // blocking screen before it reports its end and goes Inactive, which stops
                    // further notifications from this branch.
                    if (Time.time - _dropT > 5.0f)
                    {
                        if (!CocScreenManager.Instance.IsScreenBlockingBuilderView())
                        {
                            if (Time.time - _dropCloseMenuT > 1.0f)
                            {
                                Singleton<GameBuilderManager>.Instance.NotifyOnCrowEnd(this, _didUserTapCrow);
                                _state = CrowState.Inactive;
                            }
                        }
                        else
                        {
                            _dropCloseMenuT = Time.time;
                        }
                    }
                }
                else
                {
                    // An Inactive crow stays Inactive here; leaving the Playing state instead
                    // calls End(false), which notifies GameBuilderManager.
                    _state = CrowState.Inactive;
                }
            }
            else
            {
                End(false);
            }
        }
        #endregion

        #region Aux Methods
        private void End(bool tapped)
        {
            SetInactiveState();

            Singleton<GameBuilderManager>.Instance.NotifyOnCrowEnd(this, tapped);
        }

        private void CheckOrientation()
        {
            // A path whose first point has positive x keeps the default rotation; otherwise the
            // crow is turned 180 degrees around Y to face the other way.
            if (_path.GetPoint(0).x > 0)
            {
                transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                _bagFall.transform.parent.localPosition = Vector3.zero;
            }
            else
            {
                transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
                _bagFall.transform.parent.localPosition = Vector3.zero;
            }
        }

        private void SetActiveState()
        {
            _bagHold.SetActive(true);
            _bagFall.SetActive(false);
            _myCollider.enabled = true;
            _state = CrowState.Active;

            _parentAnimator.SetBool("Explode", false);
            _tapParticles.SetActive(false);
        }

        private void SetFallenState()
        {
            _bagHold.SetActive(false);
            _bagFall.SetActive(true);
            _myCollider.enabled = false;
            _state = CrowState.Fallen;

            _parentAnimator.SetBool("Explode", true);
            _tapParticles.SetActive(true);
            _dropT = Time.time;
        }

        private void SetInactiveState()
        {
            _bagHold.SetActive(true);
            _bagFall.SetActive(false);
            _myCollider.enabled = false;
            _state = CrowState.Inactive;

            _parentAnimator.SetBool("Explode", false);
            _tapParticles.SetActive(false);
        }

        /// <summary>
        /// Simple check to see if the crow has
        /// reached the screen end
        /// </summary>
        private bool HasReachedScreenBorder()
        {
            // The edge test is skipped for the first 70% of the path, so a crow that starts near
            // an edge does not drop right away.
            if (_pathProgress < 0.7f)
                return false;

            Vector3 crowScreenPos = Camera.main.WorldToScreenPoint(transform.position);
            
            // True within the margin of either side, e.g. width 1080 and margin 108: x 100 gives
            // -8 (drop), x 980 gives 1088 (drop), and x 500 triggers neither.
            return (crowScreenPos.x - _distanceFromScreenBorderToDropBag <= 0 ||
                crowScreenPos.x + _distanceFromScreenBorderToDropBag >= Screen.width);
        }
        #endregion
    }
}
