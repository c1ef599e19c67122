/*
 * Runs a tutorial overlay on one canvas: it darkens everything except one or two target graphics,
 * blocks input around a target, moves a pointer hand to tap, swipe or drag between graphics,
 * slides a mission panel in and out, and shows a message box. MaskGraphicAndFollow,
 * PointGraphicAndFollow and DragBetweenGraphics store their targets in the _current* fields.
 * Update lays the masks and pointer out again from those fields every frame, so they follow
 * targets that move, until the matching Disable method clears them. BringObject lifts objects out
 * of their layout to sit above the overlay while a dummy holds their place, and ReturnObject with
 * the same transforms puts them back. A reference count lets nested callers share the full-screen
 * input mask.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TaldeNor.UI;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;

namespace ClashOfClickers.UI
{
    public class TutorialScreenView : ScreenView
    {
        /// <summary>
        /// Update loops Tap and Swipe with tweens and stops both tweens for every other value, so
        /// the EquipHero values are driven only by the Animation clips started in
        /// PointGraphicAndFollow; DragBetweenGraphics sets None.
        /// </summary>
        public enum PointerAnimationType
        {
            None = -1,
            Tap,
            Swipe,
            EquipHeroTapHoldSwipe,
            EquipHeroTapHold,
            EquipHeroTapSwipe
        }

        /// <summary>
        /// Reference count for the full-screen input mask: ActivateScreenInputMask adds one,
        /// DisableScreenInputMask removes one without going below zero, and the mask is hidden only
        /// when the count returns to zero.
        /// </summary>
        private int _screenInputMaskCounter = 0;

        [Header("Canvas")]
        [SerializeField] Canvas _canvasGlobal;
        /// <summary>
        /// The mission panel slides between _startPoint and _endPoint, and its CanvasGroup is faded
        /// out when a mission completes.
        /// </summary>
        [SerializeField] Graphic _missionPanelContainer;
        [SerializeField] Text _missionPanelName;
        [SerializeField] Text _missionPanelProgress;
        [SerializeField] Image _missionPanelCheck;

        [Header("Mask sprites")]
        [SerializeField] Sprite _rectangularMaskSprite;
        [SerializeField] Sprite _roundMaskSprite;

        [Header("Mask animation")]
        [SerializeField] TweenManager.Easing _maskScaleEasing;
        /// <summary>
        /// Duration in seconds of MaskOffsetCoroutine, which animates the round-mask offset from
        /// the initial value to the final value.
        /// </summary>
        [SerializeField] float _maskScaleDuration;
        [SerializeField] float _maskScaleInitialOffset;
        [SerializeField] float _maskScaleFinalOffset;
        /// <summary>
        /// _maskOffset is written by MaskOffsetCoroutine or by MaskGraphicAndFollow, and it is read
        /// every frame when the visual hole is laid out, so the running coroutine has to be stopped
        /// before another one starts.
        /// </summary>
        Coroutine _maskOffsetCoroutine;
        float _maskOffset;

        [Header("Mask objects")]
        [SerializeField] GameObject _screenBackground;
        [SerializeField] GameObject _colliderMaskRoot;
        [SerializeField] GameObject _visualMaskRoot;
        [SerializeField] CanvasGroup _visualMaskRootCanvasGroup;
        /// <summary>
        /// Four strips, indexed 0 to 3 as below, left of, right of and above the target; they
        /// surround the masked graphic and leave only its own rectangle open.
        /// </summary>
        [SerializeField] Image[] _colliderMasks;
        [SerializeField] Image _visualMaskCenter1;
        [SerializeField] Image _visualMaskCenter2;
        /// <summary>
        /// UpdateMaskGraphic uses indices 0 to 3 for a single hole and indices 0 to 6 when there
        /// are two holes, so the array needs at least seven entries.
        /// </summary>
        [SerializeField] Image[] _visualMasks;

        [Header("Pointer")]
        [SerializeField] GameObject _pointerRoot;
        /// <summary>
        /// _pointerCenter is placed at the target's centre and rotated, and _pointerRadius is
        /// stretched outward from it so the hand ends at the target's edge plus _pointerOffset.
        /// </summary>
        [SerializeField] RectTransform _pointerCenter;
        [SerializeField] RectTransform _pointerRadius;
        [SerializeField] Graphic _pointerGraphic;
        /// <summary>
        /// One Animation component plays the three EquipHero clips by name, and the same component
        /// is stopped and reset whenever a tap, drag or disable replaces them.
        /// </summary>
        [SerializeField] Animation _pointerEquipHeroTapHoldSwipeAnim;
        [SerializeField] GameObject _pointerLookAt;
        [SerializeField] Vector3 _pointerPosAnimationIni;
        /// <summary>
        /// The Swipe loop ping-pongs the pointer graphic between _pointerPosAnimationIni and
        /// _pointerPosAnimationEnd.
        /// </summary>
        [SerializeField] Vector3 _pointerPosAnimationEnd;
        [SerializeField] float _pointerPosAnimDuration;
        [SerializeField] TweenManager.Easing _pointerPosAnimationEasing;

        [SerializeField] Animation _pointerTimerAnimation;

        /// <summary>
        /// Mask targets that Update follows; when _currentMaskedGraphic is null, Update skips mask
        /// layout completely.
        /// </summary>
        Graphic _currentMaskedGraphic;
        Graphic _currentVisualMaskedGraphic;
        Graphic _currentSecondVisualMaskedGraphic;
        bool _maskOnlyHalfScreen = false;
        bool _forceSquare = false;

        /// <summary>
        /// Pointer targets that Update follows; a drag needs both the from and the to graphic set,
        /// and a drag is laid out after a pointed graphic so it decides the final pointer position.
        /// </summary>
        Graphic _currentPointedGraphic;
        Graphic _currentDraggingFromGraphic;
        Graphic _currentDraggingToGraphic;
        float _pointerOffset = 0f;
        float _pointerAngle = 0f;
        PointerAnimationType _pointerAnimationType;

        [Header("TweenPointStep")]
        [SerializeField] RectTransform _startPoint;
        [SerializeField] RectTransform _endPoint;

        [Header("Tap all screen region")]
        [SerializeField] ControlInput _tapHandPointTo;

        [Header("Screen Mask")]
        [SerializeField] ControlInput _screenMask;
        [SerializeField] GameObject _screenMaskBlack;

        [Header("Mensaje para los tutoriales")]
        [SerializeField] GameObject _messageTutorial;
        [SerializeField] CocAnimator _messageTutorialCocAnimator;
        [SerializeField] RectTransform _messageTutorialRectTransform;
        [SerializeField] Text _messageTutorialText;

        public ControlInput TapHandPointTo
        {
            get { return _tapHandPointTo; }
        }

        public ControlInput ScreenMask
        {
            get { return _screenMask; }
        }

        public GameObject ScreenMaskBlack
        {
            get { return _screenMaskBlack; }
        }

        /// <summary>
        /// Dummy graphic that callers can pass as a mask target while an object has been brought
        /// forward.
        /// </summary>
        public Graphic BringObjectDummyGraphicToMask
        {
            get { return _BringObjectDummyGraphicToMask; }
        }

        [Header("Bring Object")]
        [SerializeField] Transform _BringObjectParentTransform;

        /// <summary>
        /// Placeholders that take a brought object's place in its layout, one for each of the two
        /// slots of BringObject.
        /// </summary>
        [SerializeField] Transform _BringObjectDummyTransform;
        [SerializeField] Transform _BringObjectDummyTransform2;

        [SerializeField] Graphic _BringObjectDummyGraphicToMask;

        /// <summary>
        /// Every overlay piece starts hidden. DisableScreenInputMask leaves the count at zero here
        /// and hides the mask.
        /// </summary>
        void Awake()
        {
            _pointerTimerAnimation.gameObject.SetActive(false);

            DesactiveMessageTutorial(false);
            _colliderMaskRoot.SetActive(false);
            _visualMaskRoot.SetActive(false);
            _visualMaskRootCanvasGroup.alpha = 0f;
            DisablePointer();
            DisableScreenInputMask();
        }

        void Start()
        {
        }

        /// <summary>
        /// Runs the layouts again every frame so the masks and the pointer keep up with targets
        /// that move, for example inside scrolling lists.
        /// </summary>
        void Update()
        {
            // The visual hole is laid out only while a collider target exists, even if a visual
            // target is still set.
            if (_currentMaskedGraphic != null)
            {
                UpdateMaskGraphic(_currentMaskedGraphic, _currentVisualMaskedGraphic, _currentSecondVisualMaskedGraphic, _maskOnlyHalfScreen, _forceSquare);
            }

            if (_currentPointedGraphic != null)
            {
                UpdatePointGraphic(_currentPointedGraphic);

                // Tap: the position loop is stopped and a scale ping-pong from 1.2 to 1 over 0.3 s
                // is started only when none is running, so calling this every frame does not
                // restart it.
                if (_pointerAnimationType == PointerAnimationType.Tap)
                {
                    TweenManager.Instance.TryStopPositionCurve(_pointerGraphic);

                    if (!TweenManager.Instance.HasScaleCurve(_pointerGraphic))
                    {
                        TweenManager.Instance.NewScaleCurve(_pointerGraphic, new Vector3(1.2f, 1.2f, 1.2f), new Vector3(1f, 1f, 1f), 0.3f, TweenManager.Easing.EaseInQuad, 0f, TweenManager.LoopMode.PingPong, 100000f);
                    }
                }
                else if (_pointerAnimationType == PointerAnimationType.Swipe)
                {
                    // Swipe: the scale loop is stopped and a position ping-pong between the
                    // configured points is started once.
                    TweenManager.Instance.TryStopScaleCurve(_pointerGraphic);

                    if (!TweenManager.Instance.HasPositionCurve(_pointerGraphic))
                    {
                        TweenManager.Instance.NewPositionCurve(_pointerGraphic, _pointerPosAnimationIni, _pointerPosAnimationEnd, _pointerPosAnimDuration, _pointerPosAnimationEasing, 0f, TweenManager.LoopMode.PingPong, 100000f);
                    }
                }
                else
                {
                    // Other types leave the pointer to the Animation clip or to the drag, so both
                    // tween loops are stopped.
                    TweenManager.Instance.TryStopScaleCurve(_pointerGraphic);
                    TweenManager.Instance.TryStopPositionCurve(_pointerGraphic);
                }
            }

            // Runs after the pointer update, so when a pointed graphic and a drag are both set,
            // the drag position overrides the pointed one.
            if (_currentDraggingFromGraphic != null && _currentDraggingToGraphic != null)
            {
                UpdateDraggingGraphics(_currentDraggingFromGraphic, _currentDraggingToGraphic);
            }
        }

        /// <summary>
        /// When no progress text is assigned, the call does nothing.
        /// </summary>
        public void SetMissionProgress(string progress)
        {
            if (_missionPanelProgress != null)
            {
                _missionPanelProgress.text = progress;
            }
        }

        /// <summary>
        /// The panel's CanvasGroup is faded out when the check animation ends; AnimationShowStep
        /// sets it back to 1 the next time the panel is shown.
        /// </summary>
        public void PlayMissionCompleteAnimation(Action callback)
        {
            AnimationCompleteStep(_missionPanelContainer.GetComponent<CanvasGroup>(), _missionPanelCheck, callback);
        }

        public void PlayHideMissionAnimation(Action callback)
        {
            AnimationHideStep(_missionPanelContainer, callback);
        }

        /// <summary>
        /// Name and progress are set before ShowTutorialMission slides the panel in.
        /// </summary>
        public void InitTutorialMissionGraphic(string name, string progress)
        {
            _missionPanelName.text = name;

            if (_missionPanelProgress != null)
            {
                _missionPanelProgress.text = progress;
            }
        }

        public void ShowTutorialMission(Action callback)
        {
            AnimationShowStep(_missionPanelContainer, callback, _missionPanelCheck);
        }
        
        /// <summary>
        /// Two stages chained through callbacks: the check fades from 0 to 1 over 0.5 s, then the
        /// container fades from 1 to 0 over 0.3 s, and only then is callback invoked. The sound
        /// plays at once, when the first stage starts.
        /// </summary>
        public void AnimationCompleteStep(CanvasGroup container, Graphic check, Action callback)
        {
            Action callbackCheckImg = () =>
            {
                SafeTweenCanvasGroupAlpha(container, 1f, 0f, TweenManager.Easing.EaseOutQuad, 0.3f, 0f, TweenManager.LoopMode.None, 0f, false, false, callback);
            };

            SafeTweenAlpha(check, 0f, 1f, TweenManager.Easing.EaseOutQuad, 0.5f, 0f, TweenManager.LoopMode.None, 0f, false, false, callbackCheckImg);

            AudioManager.Instance.PlayAudio(Sounds.AudioTutorialMissionCheck);
        }

        /// <summary>
        /// Resets whatever a previous AnimationCompleteStep left: the container's CanvasGroup alpha
        /// goes back to 1 and the check is hidden. Then the panel slides from start to end over 0.7
        /// s and callback runs when the slide ends.
        /// </summary>
        public void AnimationShowStep(Graphic g, Action callback, Graphic check = null)
        {
            if (g.GetComponent<CanvasGroup>() != null)
            {
                g.GetComponent<CanvasGroup>().alpha = 1;
            }

            if (check != null)
            {
                Color color = check.color;
                color.a = 0;
                check.color = color;
            }

            SafeTweenPosition(g, _startPoint.anchoredPosition, _endPoint.anchoredPosition, TweenManager.Easing.EaseInOutBack, 0.7f, 0.0f, TweenManager.LoopMode.None, 0, false, false, callback);
            AudioManager.Instance.PlayAudio(Sounds.AudioTutorialMission);
        }

        /// <summary>
        /// Reverse of AnimationShowStep: slides from the end point back to the start point over 0.7
        /// s and leaves the alpha values as they are.
        /// </summary>
        public void AnimationHideStep(Graphic g, Action callback)
        {
            SafeTweenPosition(g, _endPoint.anchoredPosition, _startPoint.anchoredPosition, TweenManager.Easing.EaseInOutBack, 0.7f, 0.0f, TweenManager.LoopMode.None, 0, false, false, callback);
        }

        /// <summary>
        /// Cuts the hole and keeps it on the target. Collider strips around graphic block input,
        /// and the visual mask darkens around visualMaskedGraphic, or around graphic when none is
        /// given, with a second hole if secondVisualMaskedGraphic is set. useRoundMask switches to
        /// the round sprite, makes the hole square and animates its offset; otherwise maskOffset is
        /// used as it is.
        /// </summary>
        public void MaskGraphicAndFollow(Graphic graphic, Graphic visualMaskedGraphic = null, Graphic secondVisualMaskedGraphic = null, bool maskOnlyHalfScreen = false, bool useRoundMask = false, bool useVisualMask = true, float maskOffset = 0f)
        {
            // Repeated calls with the same three targets do nothing, so the method can be called
            // every frame without restarting the fade or the offset animation; any changed flags
            // or offset in such a call are ignored.
            if (graphic == _currentMaskedGraphic && visualMaskedGraphic == _currentVisualMaskedGraphic && secondVisualMaskedGraphic == _currentSecondVisualMaskedGraphic)
            {
                return;
            }

            _currentMaskedGraphic = graphic;
            // When no visual target is given, the visual hole is the same as the input hole.
            _currentVisualMaskedGraphic = visualMaskedGraphic != null ? visualMaskedGraphic : graphic;
            _currentSecondVisualMaskedGraphic = secondVisualMaskedGraphic;
            _maskOnlyHalfScreen = maskOnlyHalfScreen;
            _forceSquare = useRoundMask;

            // The previous offset coroutine is stopped before a new one starts or a fixed offset
            // is set, so only one writer updates _maskOffset.
            if (_maskOffsetCoroutine != null)
            {
                StopCoroutine(_maskOffsetCoroutine);
            }

            if (useRoundMask)
            {
                _maskOffsetCoroutine = StartCoroutine(MaskOffsetCoroutine());
            }
            else
            {
                _maskOffset = maskOffset;
            }

            _colliderMaskRoot.SetActive(true);
            // Collider masks are always enabled, but the darkening layer can be turned off with
            // useVisualMask so the target is only blocked for input.
            _visualMaskRoot.SetActive(useVisualMask);

            TweenManager.Instance.TryStopCanvasGroupAlphaCurve(_visualMaskRootCanvasGroup);
            // Fades in from the current alpha instead of from 0, so a mask that is still visible
            // or fading out does not flash; this also stops a fade-out started by
            // DisableGraphicMask.
            TweenManager.Instance.NewCanvasGroupAlphaCurve(_visualMaskRootCanvasGroup, _visualMaskRootCanvasGroup.alpha, 1f, 1.5f, TweenManager.Easing.Linear);

            // Collider strips are shown only when there is a collider target.
            _colliderMasks[0].gameObject.SetActive(_currentMaskedGraphic != null);
            _colliderMasks[1].gameObject.SetActive(_currentMaskedGraphic != null);
            _colliderMasks[2].gameObject.SetActive(_currentMaskedGraphic != null);
            _colliderMasks[3].gameObject.SetActive(_currentMaskedGraphic != null);

            _visualMaskCenter1.sprite = useRoundMask ? _roundMaskSprite : _rectangularMaskSprite;

            _visualMaskCenter1.gameObject.SetActive(_currentVisualMaskedGraphic != null);
            _visualMasks[0].gameObject.SetActive(_currentVisualMaskedGraphic != null);
            _visualMasks[1].gameObject.SetActive(_currentVisualMaskedGraphic != null);
            _visualMasks[2].gameObject.SetActive(_currentVisualMaskedGraphic != null);
            _visualMasks[3].gameObject.SetActive(_currentVisualMaskedGraphic != null);

            // The second centre and strips 4 to 6 are used only for two holes.
            _visualMaskCenter2.gameObject.SetActive(_currentVisualMaskedGraphic != null && _currentSecondVisualMaskedGraphic != null);
            _visualMasks[4].gameObject.SetActive(_currentVisualMaskedGraphic != null && _currentSecondVisualMaskedGraphic != null);
            _visualMasks[5].gameObject.SetActive(_currentVisualMaskedGraphic != null && _currentSecondVisualMaskedGraphic != null);
            _visualMasks[6].gameObject.SetActive(_currentVisualMaskedGraphic != null && _currentSecondVisualMaskedGraphic != null);

            // Lays the new targets out at once instead of waiting for the next Update.
            UpdateMaskGraphic(_currentMaskedGraphic, _currentVisualMaskedGraphic, _currentSecondVisualMaskedGraphic, _maskOnlyHalfScreen, _forceSquare);
        }

        /// <summary>
        /// Eases _maskOffset from the initial to the final offset. It uses unscaled time, so the
        /// hole still grows while Time.timeScale is 0. Only the x component of the curve is used.
        /// </summary>
        private IEnumerator MaskOffsetCoroutine()
        {
            Vector4 init = new Vector4(_maskScaleInitialOffset, 0f);
            Vector4 end = new Vector4(_maskScaleFinalOffset, 0f);
            float timer = 0f;

            while (timer <= _maskScaleDuration)
            {
                float t = timer / _maskScaleDuration;
                Vector4 res = TweenManager.GetPositionCurve(init, end, t, _maskScaleEasing);
                _maskOffset = res.x;

                timer += Time.unscaledDeltaTime;
                yield return null;
            }
        }

        public void EnableBlackBackground()
        {
            _screenBackground.SetActive(true);
        }

        /// <summary>
        /// Masks the Graphic on the same GameObject as controlInput.
        /// </summary>
        public void MaskControlInputAndFollow(ControlInput controlInput, Graphic visualMaskedGraphic = null, Graphic secondVisualMaskedGraphic = null, bool maskOnlyHalfScreen = false, bool useRoundMask = false, bool useVisualMask = true, float maskOffset = 0f)
        {
            Graphic g = controlInput.GetComponent<Graphic>();
            MaskGraphicAndFollow(g, visualMaskedGraphic, secondVisualMaskedGraphic, maskOnlyHalfScreen, useRoundMask, useVisualMask, maskOffset);
        }

        /// <summary>
        /// Points the hand at graphic. offset is added to the distance from the centre, angle 0
        /// means the hand aims at _pointerLookAt, and pointerAnimation chooses a tween loop or a
        /// clip. A null graphic is ignored and the previous target stays. There is no same-target
        /// check, so each call fades the pointer in again and plays the sound again.
        /// </summary>
        public void PointGraphicAndFollow(Graphic graphic, float offset = 20f, float angle = 0f, PointerAnimationType pointerAnimation = PointerAnimationType.Tap)
        {
            if (graphic == null)
            {
                return;
            }

            _currentPointedGraphic = graphic;
            _pointerOffset = offset;
            _pointerAngle = angle;
            _pointerAnimationType = pointerAnimation;

            _pointerRoot.SetActive(true);

            // EquipHero types play their named clip from the start; Tap and Swipe loops are
            // started by Update.
            if (_pointerAnimationType == PointerAnimationType.EquipHeroTapHoldSwipe)
            {
                AnimateEquipHeroTapHoldSwipe(true);
            }
            else if (_pointerAnimationType == PointerAnimationType.EquipHeroTapHold)
            {
                AnimateEquipHeroTapHold(true);
            }
            else if (_pointerAnimationType == PointerAnimationType.EquipHeroTapSwipe)
            {
                AnimateEquipHeroSwipe(true);
            }

            // The pointer always fades in from alpha 0 over 0.5 s.
            TweenManager.Instance.TryStopColorCurve(_pointerGraphic);
            TweenManager.Instance.NewColorCurveAlpha(_pointerGraphic, 0f, 1f, 0.5f, TweenManager.Easing.Linear);

            AudioManager.Instance.PlayAudio(Sounds.AudioTutorialHand);

            // Positions the pointer right away so it does not appear for one frame at its old
            // target.
            UpdatePointGraphic(_currentPointedGraphic);
        }

        public void PointControlInputAndFollow(ControlInput controlInput, float offset = 20f, float angle = 0f, PointerAnimationType pointerAnimation = PointerAnimationType.Tap)
        {
            Graphic g = controlInput.GetComponent<Graphic>();
            PointGraphicAndFollow(g, offset, angle, pointerAnimation);
        }

        /// <summary>
        /// Starts a drag loop in which the pointer moves from g1's centre to g2's centre. The call
        /// is ignored if either graphic is null, or if g1 is already the drag start or g2 is
        /// already the drag end, so a new drag is accepted only when both endpoints differ from the
        /// current ones.
        /// </summary>
        public void DragBetweenGraphics(Graphic g1, Graphic g2, float offset = 20f, float angle = 0f)
        {
            if (g1 == null || g1 == _currentDraggingFromGraphic || g2 == null || g2 == _currentDraggingToGraphic)
            {
                return;
            }

            // None keeps Update from restarting the tap or swipe loops, and the EquipHero clip is
            // stopped with its offset reset.
            _pointerAnimationType = PointerAnimationType.None;
            AnimateEquipHeroTapHoldSwipeAnimation(string.Empty, false);

            _currentDraggingFromGraphic = g1;
            _currentDraggingToGraphic = g2;
            _pointerOffset = offset;
            _pointerAngle = angle;

            _pointerRoot.SetActive(true);

            TweenManager.Instance.TryStopColorCurve(_pointerGraphic);
            TweenManager.Instance.NewColorCurveAlpha(_pointerGraphic, 0f, 1f, 0.5f, TweenManager.Easing.Linear);

            AudioManager.Instance.PlayAudio(Sounds.AudioTutorialHand);

            TweenManager.Instance.TryStopScaleCurve(_pointerGraphic);
            // A single press from 1.2 to 1 over 0.5 s when the drag starts; LoopMode.None means it
            // does not repeat.
            TweenManager.Instance.NewScaleCurve(_pointerGraphic, new Vector3(1.2f, 1.2f, 1.2f), new Vector3(1f, 1f, 1f), 0.5f, TweenManager.Easing.EaseInQuad, 0f, TweenManager.LoopMode.None, 100000f);

            UpdateDraggingGraphics(_currentDraggingFromGraphic, _currentDraggingToGraphic);
        }

        /// <summary>
        /// Resolves the Graphic on each ControlInput and hands them to DragBetweenGraphics.
        /// </summary>
        public void DragBetweenControlInputs(ControlInput c1, ControlInput c2, float offset = 20f, float angle = 0f)
        {
            Graphic g1 = c1.GetComponent<Graphic>();
            Graphic g2 = c2.GetComponent<Graphic>();

            DragBetweenGraphics(g1, g2, offset, angle);
        }

        /// <summary>
        /// Fades the darkening out over 0.2 s and only deactivates both mask roots in the fade's
        /// callback. The targets are cleared at once so Update stops laying out the masks and the
        /// next MaskGraphicAndFollow with the same target is not skipped.
        /// </summary>
        public void DisableGraphicMask()
        {
            TweenManager.Instance.TryStopCanvasGroupAlphaCurve(_visualMaskRootCanvasGroup);
            TweenManager.Instance.NewCanvasGroupAlphaCurve(_visualMaskRootCanvasGroup, _visualMaskRootCanvasGroup.alpha, 0f, 0.2f, TweenManager.Easing.Linear, 0f, TweenManager.LoopMode.None, 100000f, false, false, () =>
            {
                _colliderMaskRoot.SetActive(false);
                _visualMaskRoot.SetActive(false);
            });

            _currentMaskedGraphic = null;
            _currentVisualMaskedGraphic = null;
            _currentSecondVisualMaskedGraphic = null;
        }

        public void DisableScreenBackground()
        {
            _screenBackground.SetActive(false);
        }

        /// <summary>
        /// Stops both tween loops and the clip, resets the clip offset, hides the pointer root and
        /// stops following the pointed graphic. Any drag endpoints are kept.
        /// </summary>
        public void DisablePointer()
        {
            TweenManager.Instance.TryStopScaleCurve(_pointerGraphic);
            TweenManager.Instance.TryStopPositionCurve(_pointerGraphic);
            AnimateEquipHeroTapHoldSwipeAnimation(string.Empty, false);

            _pointerRoot.SetActive(false);
            _currentPointedGraphic = null;
        }

        /// <summary>
        /// Hides the same pointer root as DisablePointer, so ending a drag also hides a pointed
        /// hand, but _currentPointedGraphic is kept.
        /// </summary>
        public void DisableDragging()
        {
            _pointerRoot.SetActive(false);
            _currentDraggingFromGraphic = null;
            _currentDraggingToGraphic = null;
        }

        /// <summary>
        /// Every call must be matched by one DisableScreenInputMask; after two activations, one
        /// disable leaves the mask shown.
        /// </summary>
        public void ActivateScreenInputMask()
        {
            _screenInputMaskCounter++;
            _screenMask.gameObject.SetActive(true);
        }

        public void DisableScreenInputMask()
        {
            // Clamped at zero, so calling it more times than ActivateScreenInputMask, as Awake
            // does, cannot leave the count negative.
            _screenInputMaskCounter = Mathf.Max(0, _screenInputMaskCounter - 1);
            if (_screenInputMaskCounter == 0)
            {
                _screenMask.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Reads the GameObject's own active flag, not the count.
        /// </summary>
        public bool IsScreenMaskActive()
        {
            return _screenMask.gameObject.activeSelf;
        }

        /// <summary>
        /// x is set to 0 and offset is used as the vertical anchored position.
        /// </summary>
        public void ActivateMessageTutorial(string text, float offset = 0f)
        {
            _messageTutorial.SetActive(true);
            _messageTutorialText.text = text;
            _messageTutorialRectTransform.anchoredPosition = new Vector2(0, offset);
        }

        /// <summary>
        /// Shows the box again with its previous text and vertical position and resets only x to 0.
        /// </summary>
        public void ActivateMessageTutorial()
        {
            float offset = _messageTutorialRectTransform.anchoredPosition.y;
            _messageTutorial.SetActive(true);
            _messageTutorialRectTransform.anchoredPosition = new Vector2(0, offset);
        }

        public void DesactiveMessageTutorial(bool animate)
        {
            if(animate)
            {
                // With animate, the box is hidden only when the CocAnimator calls the completion
                // callback, so IsMessageTutorialActive stays true until then.
                _messageTutorialCocAnimator.Play((List<CocAnimation>)null, () => 
                {
                    _messageTutorial.SetActive(false);
                }, true);
            }
          else
          {
            _messageTutorial.SetActive(false);
          }
        }

        public bool IsMessageTutorialActive()
        {
            return _messageTutorial.activeSelf;
        }

        /// <summary>
        /// Shows and plays, or hides and stops, the timer animation next to the pointer.
        /// </summary>
        public void AnimatePointerTimer(bool enable)
        {
            if(enable)
            {
              _pointerTimerAnimation.gameObject.SetActive(true);
              _pointerTimerAnimation.Play();
            }
            else
            {
              _pointerTimerAnimation.gameObject.SetActive(false);
              _pointerTimerAnimation.Stop();
            }
        }

        /// <summary>
        /// Lifts t1, and t2 if given, out of their layouts and under _BringObjectParentTransform,
        /// while a dummy keeps each one's slot. A running coroutine for the same slot is stopped
        /// first, so only one object follows each dummy, and an object brought earlier is not put
        /// back.
        /// </summary>
        public void BringObject(Transform t1, Transform t2 = null)
        {
            if(_substituteObjectCoroutine != null)
            {
                StopCoroutine(_substituteObjectCoroutine);
            }

            _substituteObjectCoroutine = StartCoroutine(SubstituteObject(_BringObjectDummyTransform, t1));

            if(t2 != null)
            {
                if (_substituteObjectCoroutine2 != null)
                {
                    StopCoroutine(_substituteObjectCoroutine2);
                }

                _substituteObjectCoroutine2 = StartCoroutine(SubstituteObject(_BringObjectDummyTransform2, t2));
            }
        }

        /// <summary>
        /// Must get the same transforms that BringObject got. Each one goes back into its dummy's
        /// place, and each dummy returns to the bring parent.
        /// </summary>
        public void ReturnObject(Transform t1, Transform t2 = null)
        {
            DoReturnObject(t1, _BringObjectDummyTransform, _substituteObjectCoroutine);

            if (t2 != null)
            {
                DoReturnObject(t2, _BringObjectDummyTransform2, _substituteObjectCoroutine2);
            }
        }

        /// <summary>
        /// Stops the follow loop first so it cannot move t again after t is placed. t then takes
        /// the dummy's parent, sibling index, scale and layout, and the dummy is parked again.
        /// </summary>
        private void DoReturnObject(Transform t, Transform dummy, Coroutine c)
        {
            if(c != null)
            {
                StopCoroutine(c);
            }

            t.SetParent(dummy.parent, false);
            t.SetSiblingIndex(dummy.GetSiblingIndex());
            t.localScale = dummy.localScale;
            MimicTransform(dummy, t);

            // Destroy runs at the end of the frame, so the layout can still see the dummy's
            // LayoutElement during this frame.
            dummy.SetParent(_BringObjectParentTransform, false);

            if(dummy.GetComponent<LayoutElement>() != null)
            {
                LayoutElement le = dummy.GetComponent<LayoutElement>();
                Destroy(le);
            }
        }

        /// <summary>
        /// Running follow loops, one for each dummy slot; a returned slot's coroutine is stopped
        /// but the field keeps it.
        /// </summary>
        Coroutine _substituteObjectCoroutine;
        Coroutine _substituteObjectCoroutine2;
        /// <summary>
        /// Puts the dummy into t's layout slot with the same sizes, moves t under the bring parent,
        /// and then copies the dummy's layout and world pose onto t every frame, so t tracks its
        /// slot while the layout moves. It never ends on its own; StopCoroutine in BringObject or
        /// DoReturnObject ends it.
        /// </summary>
        IEnumerator SubstituteObject(Transform dummy, Transform t)
        {
            // The sizes are copied only when the original has a LayoutElement, so a layout group
            // keeps the same space for the dummy.
            if (t.GetComponent<LayoutElement>() != null)
            {
                LayoutElement originalLE = t.GetComponent<LayoutElement>();
                LayoutElement dummyLE = dummy.gameObject.AddComponent<LayoutElement>();

                dummyLE.preferredHeight = originalLE.preferredHeight;
                dummyLE.preferredWidth = originalLE.preferredWidth;
                dummyLE.minHeight = originalLE.minHeight;
                dummyLE.minWidth = originalLE.minWidth;
            }

            // The dummy copies t's values while t is still in its original parent, before t is
            // moved.
            dummy.SetParent(t.parent, false);
            dummy.SetSiblingIndex(t.GetSiblingIndex());
            dummy.localScale = t.localScale;
            MimicTransform(t, dummy);
            // With worldPositionStays false, t's local values stay the same under the new parent;
            // the loop below then sets its world position and rotation to match the dummy.
            t.SetParent(_BringObjectParentTransform, false);

            while (true)
            {
                MimicTransform(dummy, t);
                yield return null;
            }
        }

        /// <summary>
        /// Copies mimic's RectTransform layout values from original when both are RectTransforms,
        /// then always copies world position and rotation. Scale is not copied here, so callers set
        /// localScale separately.
        /// </summary>
        private void MimicTransform(Transform original, Transform mimic)
        {
            if (original is RectTransform && mimic is RectTransform)
            {
                var mimicrt = mimic as RectTransform;
                var originalrt = original as RectTransform;

                mimicrt.anchoredPosition = originalrt.anchoredPosition;
                mimicrt.anchoredPosition3D = originalrt.anchoredPosition3D;
                mimicrt.anchorMax = originalrt.anchorMax;
                mimicrt.anchorMin = originalrt.anchorMin;
                mimicrt.offsetMax = originalrt.offsetMax;
                mimicrt.offsetMin = originalrt.offsetMin;
                mimicrt.pivot = originalrt.pivot;
                mimicrt.sizeDelta = originalrt.sizeDelta;
            }

            // World position is set last, so it decides where mimic ends up even when the two
            // parents have different spaces.
            mimic.position = original.position;
            mimic.rotation = original.rotation;
        }

        /// <summary>
        /// Lays out the collider strips and the visual centres and strips from the targets' corners
        /// in canvas units, with y measured from the bottom. With two visual holes it picks columns
        /// or bands depending on whether the holes overlap on x.
        /// </summary>
        private void UpdateMaskGraphic(Graphic graphic, Graphic visualMaskedGraphic, Graphic secondVisualMaskedGraphic, bool maskOnlyHalfScreen, bool forceSquare)
        {
            // Nothing to lay out when both targets are missing; MaskGraphicAndFollow can reach
            // this with a null graphic.
            if (graphic == null && visualMaskedGraphic == null)
            {
                return;
            }

            // Canvas size in canvas units: a 3840×2160 pixel rect at scaleFactor 2 gives
            // 1920×1080.
            Vector2 sizeCanvas = new Vector2(_canvasGlobal.pixelRect.width / _canvasGlobal.scaleFactor, _canvasGlobal.pixelRect.height / _canvasGlobal.scaleFactor);
            // For half-screen masks the bottom strip starts at 63.6% of the canvas height instead
            // of 0, so the area below it stays uncovered; with a height of 1920 it starts at
            // 1221.12.
            float bottomMaskOffset = maskOnlyHalfScreen ? sizeCanvas.y * 0.636f : 0f;

            // Using the corners bottom-left [0] and top-right [2]: strip 0 below the target,
            // strips 1 and 2 to its left and right at its height, strip 3 above it.
            if (graphic != null)
            {
                // Calculate the rectangular position of the masker
                Vector2[] colliderMaskEdges = RectTransformToCanvasCorners(_canvasGlobal, graphic.rectTransform);

                // Update collider mask images
                SetGraphicPosByCorners(_colliderMasks[0], 0f, bottomMaskOffset, sizeCanvas.x, colliderMaskEdges[0].y);
                SetGraphicPosByCorners(_colliderMasks[1], 0f, colliderMaskEdges[0].y, colliderMaskEdges[0].x, colliderMaskEdges[2].y);
                SetGraphicPosByCorners(_colliderMasks[2], colliderMaskEdges[2].x, colliderMaskEdges[0].y, sizeCanvas.x, colliderMaskEdges[2].y);
                SetGraphicPosByCorners(_colliderMasks[3], 0f, colliderMaskEdges[2].y, sizeCanvas.x, sizeCanvas.y);
            }

            // One visual hole: the centre image sits on the expanded, possibly squared, rectangle
            // and four strips surround it the same way the collider strips do.
            if (visualMaskedGraphic != null && secondVisualMaskedGraphic == null)
            {
                // Calculate the rectangular position of the masker
                Vector2[] visualMaskEdges = RectTransformToCanvasCorners(_canvasGlobal, visualMaskedGraphic.rectTransform, _maskOffset, forceSquare);

                // Update visual mask images
                SetGraphicPosByCorners(_visualMaskCenter1, visualMaskEdges[0].x, visualMaskEdges[0].y, visualMaskEdges[2].x, visualMaskEdges[2].y);
                SetGraphicPosByCorners(_visualMasks[0], 0f, bottomMaskOffset, sizeCanvas.x, visualMaskEdges[0].y);
                SetGraphicPosByCorners(_visualMasks[1], 0f, visualMaskEdges[0].y, visualMaskEdges[0].x, visualMaskEdges[2].y);
                SetGraphicPosByCorners(_visualMasks[2], visualMaskEdges[2].x, visualMaskEdges[0].y, sizeCanvas.x, visualMaskEdges[2].y);
                SetGraphicPosByCorners(_visualMasks[3], 0f, visualMaskEdges[2].y, sizeCanvas.x, sizeCanvas.y);
            }
            else
            {
                // Calculate the rectangular position of the masker
                Vector2[] visualMaskEdges1 = RectTransformToCanvasCorners(_canvasGlobal, visualMaskedGraphic.rectTransform, _maskOffset, false);
                Vector2[] visualMaskEdges2 = RectTransformToCanvasCorners(_canvasGlobal, secondVisualMaskedGraphic.rectTransform, _maskOffset, false);

                // Update visual mask images
                SetGraphicPosByCorners(_visualMaskCenter1, visualMaskEdges1[0].x, visualMaskEdges1[0].y, visualMaskEdges1[2].x, visualMaskEdges1[2].y);
                // Two visual holes use both centres and seven strips. Through MaskGraphicAndFollow
                // this branch is reached only with both visual targets set, and the square option
                // is ignored here.
                SetGraphicPosByCorners(_visualMaskCenter2, visualMaskEdges2[0].x, visualMaskEdges2[0].y, visualMaskEdges2[2].x, visualMaskEdges2[2].y);

                // True when the holes do not overlap on x, meaning one box's right edge is left of
                // the other's left edge. Example: hole 1 spans x 100–200 and hole 2 spans x
                // 400–500.
                if (visualMaskEdges1[3].x < visualMaskEdges2[0].x || visualMaskEdges2[3].x < visualMaskEdges1[0].x)
                {
                    // In order: leftmost left edge, leftmost right edge, rightmost left edge,
                    // rightmost right edge. In the example this gives 100, 200, 400, 500.
                    float[] edgeValues = new float[]
                    {
                        Mathf.Min(visualMaskEdges1[0].x, visualMaskEdges2[0].x),
                        Mathf.Min(visualMaskEdges1[2].x, visualMaskEdges2[2].x),
                        Mathf.Max(visualMaskEdges1[0].x, visualMaskEdges2[0].x),
                        Mathf.Max(visualMaskEdges1[2].x, visualMaskEdges2[2].x),
                    };

                    // Full-height columns: 0 up to 100, the gap 200 to 400, and 500 to the right
                    // edge, each starting at bottomMaskOffset.
                    SetGraphicPosByCorners(_visualMasks[0], 0f, bottomMaskOffset, edgeValues[0], sizeCanvas.y);
                    SetGraphicPosByCorners(_visualMasks[1], edgeValues[1], bottomMaskOffset, edgeValues[2], sizeCanvas.y);
                    SetGraphicPosByCorners(_visualMasks[2], edgeValues[3], bottomMaskOffset, sizeCanvas.x, sizeCanvas.y);
                    // Inside each hole's column, strips 3 and 4 cover below and above hole 1, and
                    // strips 5 and 6 cover below and above hole 2.
                    SetGraphicPosByCorners(_visualMasks[3], visualMaskEdges1[0].x, bottomMaskOffset, visualMaskEdges1[2].x, visualMaskEdges1[0].y);

                    SetGraphicPosByCorners(_visualMasks[4], visualMaskEdges1[0].x, visualMaskEdges1[2].y, visualMaskEdges1[2].x, sizeCanvas.y);
                    SetGraphicPosByCorners(_visualMasks[5], visualMaskEdges2[0].x, bottomMaskOffset, visualMaskEdges2[2].x, visualMaskEdges2[0].y);
                    SetGraphicPosByCorners(_visualMasks[6], visualMaskEdges2[0].x, visualMaskEdges2[2].y, visualMaskEdges2[2].x, sizeCanvas.y);
                }
                else
                {
                    // The holes overlap on x, so full-width bands are stacked using the same
                    // min/max ordering on the y edges.
                    float[] edgeValues = new float[]
                    {
                        Mathf.Min(visualMaskEdges1[0].y, visualMaskEdges2[0].y),
                        Mathf.Min(visualMaskEdges1[2].y, visualMaskEdges2[2].y),
                        Mathf.Max(visualMaskEdges1[0].y, visualMaskEdges2[0].y),
                        Mathf.Max(visualMaskEdges1[2].y, visualMaskEdges2[2].y)
                    };

                    // Bands below both holes, between them and above both. The bottom band starts
                    // at 0 here, not at bottomMaskOffset.
                    SetGraphicPosByCorners(_visualMasks[0], 0f, 0f, sizeCanvas.x, edgeValues[0]);
                    SetGraphicPosByCorners(_visualMasks[1], 0f, edgeValues[1], sizeCanvas.x, edgeValues[2]);
                    SetGraphicPosByCorners(_visualMasks[2], 0f, edgeValues[3], sizeCanvas.x, sizeCanvas.y);
                    // Within each hole's height, strips 3 and 4 cover left and right of hole 1,
                    // and strips 5 and 6 cover left and right of hole 2.
                    SetGraphicPosByCorners(_visualMasks[3], 0f, visualMaskEdges1[0].y, visualMaskEdges1[0].x, visualMaskEdges1[2].y);

                    SetGraphicPosByCorners(_visualMasks[4], visualMaskEdges1[2].x, visualMaskEdges1[0].y, sizeCanvas.x, visualMaskEdges1[2].y);
                    SetGraphicPosByCorners(_visualMasks[5], 0f, visualMaskEdges2[0].y, visualMaskEdges2[0].x, visualMaskEdges2[2].y);
                    SetGraphicPosByCorners(_visualMasks[6], visualMaskEdges2[2].x, visualMaskEdges2[0].y, sizeCanvas.x, visualMaskEdges2[2].y);
                }
            }
        }

        /// <summary>
        /// Sets the position to the first point and the size to the difference, so with a
        /// bottom-left anchor and pivot the image covers the box from (p1x,p1y) to (p2x,p2y).
        /// </summary>
        private void SetGraphicPosByCorners(Graphic g, float p1x, float p1y, float p2x, float p2y)
        {
            g.rectTransform.anchoredPosition = new Vector2(p1x, p1y);
            g.rectTransform.sizeDelta = new Vector2(p2x - p1x, p2y - p1y);
        }

        /// <summary>
        /// Puts the pointer centre on the middle of graphic and stretches the radius so the hand
        /// sits past its top edge by _pointerOffset.
        /// </summary>
        private void UpdatePointGraphic(Graphic graphic)
        {
            // Calculate the rectangular position of the elements to point
            Vector2[] pointedEdges = RectTransformToCanvasCorners(_canvasGlobal, graphic.rectTransform);

            Vector2 sizeCanvas = new Vector2(_canvasGlobal.pixelRect.width / _canvasGlobal.scaleFactor, _canvasGlobal.pixelRect.height / _canvasGlobal.scaleFactor);
            // y is measured down from the top of the canvas. With a height of 1920 and a target
            // spanning y 400–500, y = -1920 + 450 = -1470.
            Vector2 pos = new Vector2((pointedEdges[0].x + pointedEdges[3].x) / 2, -sizeCanvas.y + (pointedEdges[0].y + pointedEdges[1].y) / 2);

            // Reposition pointer in the center of the element
            _pointerCenter.anchoredPosition = pos;

            // An angle of 0 makes the pointer aim at _pointerLookAt and uses a fixed radius
            // rotation; any other angle rotates the centre about z and resets the radius rotation.
            if (Mathf.Approximately(_pointerAngle, 0f))
            {
                _pointerCenter.LookAt(_pointerLookAt.transform, new Vector3(0f, 0f, 1f));
                _pointerRadius.transform.localRotation = Quaternion.Euler(270f, 270f, 0f);
            }
            else
            {
                _pointerCenter.transform.localRotation = Quaternion.Euler(0f, 0f, _pointerAngle);
                _pointerRadius.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            }

            // Works out to half the target's height plus the offset: in the example, 1470 - 1920 +
            // 500 + 20 = 50.
            _pointerRadius.sizeDelta = new Vector2(-pos.y - sizeCanvas.y + pointedEdges[1].y + _pointerOffset, 0f);
        }

        /// <summary>
        /// UpdatePointGraphic on g1 sets the rotation and radius, then the centre is moved along an
        /// eased path between the centres of g1 and g2, overwriting the position it set.
        /// </summary>
        private void UpdateDraggingGraphics(Graphic g1, Graphic g2)
        {
            UpdatePointGraphic(g1);

            // Calculate the rectangular position of the elements to point
            Vector2[] draggingFromEdges = RectTransformToCanvasCorners(_canvasGlobal, g1.rectTransform);
            Vector2[] draggingToEdges = RectTransformToCanvasCorners(_canvasGlobal, g2.rectTransform);

            Vector2 sizeCanvas = new Vector2(_canvasGlobal.pixelRect.width / _canvasGlobal.scaleFactor, _canvasGlobal.pixelRect.height / _canvasGlobal.scaleFactor);
            Vector2 posFrom = new Vector2((draggingFromEdges[0].x + draggingFromEdges[3].x) / 2, -sizeCanvas.y + (draggingFromEdges[0].y + draggingFromEdges[1].y) / 2);
            Vector2 posTo = new Vector2((draggingToEdges[0].x + draggingToEdges[3].x) / 2, -sizeCanvas.y + (draggingToEdges[0].y + draggingToEdges[1].y) / 2);

            // Cycles from 0 to 1 every 1.5 s of scaled time, so at Time.time = 2.25 the cycle is
            // at 0.5, and at the end of each cycle the hand jumps back to g1.
            float t = (Time.time % 1.5f) / 1.5f;
            Vector2 pos = (Vector2)TweenManager.GetPositionCurve(posFrom, posTo, t, TweenManager.Easing.EaseInOutCubic);

            // Reposition pointer in the center of the element
            _pointerCenter.anchoredPosition = pos;
        }

        /// <summary>
        /// Turns r's world corners into canvas units, in the order bottom-left, top-left,
        /// top-right, bottom-right. Each corner is pushed outward by offset, and with forceSquare
        /// the shorter side is widened around the centre to match the longer one.
        /// </summary>
        private Vector2[] RectTransformToCanvasCorners(Canvas c, RectTransform r, float offset = 0f, bool forceSquare = false)
        {
            Vector3[] corners = new Vector3[] { new Vector3(), new Vector3(), new Vector3(), new Vector3() };
            r.GetWorldCorners(corners);

            // Calculate the rectangular position of the masker
            Vector2 bottomLeftCorner = new Vector2(corners[0].x / c.scaleFactor - offset, corners[0].y / c.scaleFactor - offset);
            // Example: world corners (100,200) to (300,260) at scaleFactor 2 with offset 5 give
            // bottom-left (45,95) and top-right (155,135).
            Vector2 topLeftCorner = new Vector2(corners[1].x / c.scaleFactor - offset, corners[1].y / c.scaleFactor + offset);
            Vector2 topRightCorner = new Vector2(corners[2].x / c.scaleFactor + offset, corners[2].y / c.scaleFactor + offset);
            Vector2 bottomRightCorner = new Vector2(corners[3].x / c.scaleFactor + offset, corners[3].y / c.scaleFactor - offset);

            // In the example the box is 110 wide and 40 tall, so diff = 35 and y becomes 60–170,
            // making a 110×110 square with the same centre.
            if (forceSquare)
            {
                float sizeX = Mathf.Abs(topRightCorner.x - topLeftCorner.x);
                float sizeY = Mathf.Abs(topLeftCorner.y - bottomLeftCorner.y);

                if (sizeX > sizeY)
                {
                    float diff = (sizeX - sizeY) / 2;

                    bottomLeftCorner.y -= diff;
                    topLeftCorner.y += diff;
                    topRightCorner.y += diff;
                    bottomRightCorner.y -= diff;
                }
                else if (sizeX < sizeY)
                {
                    float diff = (sizeY - sizeX) / 2;

                    bottomLeftCorner.x -= diff;
                    topLeftCorner.x -= diff;
                    topRightCorner.x += diff;
                    bottomRightCorner.x += diff;
                }
            }

            Vector2[] edges = new Vector2[] { bottomLeftCorner, topLeftCorner, topRightCorner, bottomRightCorner };

            return edges;
        }

        /// <summary>
        /// Each SafeTween helper calls the matching TryStop on the target before the New call, so
        /// the new curve starts from its given start value.
        /// </summary>
        private void SafeTweenPosition(Graphic g, Vector3 inipos, Vector3 endpos, TweenManager.Easing easing, float duration = 0f, float delay = 0f, TweenManager.LoopMode loopMode = TweenManager.LoopMode.None, float loopedDuration = 0f, bool restoreOriginal = false, bool disableWhenFinished = false, Action callback = null)
        {
            TweenManager.Instance.TryStopPositionCurve(g);
            TweenManager.Instance.NewPositionCurve(g, inipos, endpos, duration, easing, delay, loopMode, loopedDuration, restoreOriginal, disableWhenFinished, callback);
        }

        private void SafeTweenScale(Graphic g, Vector3 iniscale, Vector3 endscale, TweenManager.Easing easing, float duration = 0f, float delay = 0f, TweenManager.LoopMode loopMode = TweenManager.LoopMode.None, float loopedDuration = 0f, bool restoreOriginal = false, bool disableWhenFinished = false, Action callback = null)
        {
            TweenManager.Instance.TryStopScaleCurve(g);
            TweenManager.Instance.NewScaleCurve(g, iniscale, endscale, duration, easing, delay, loopMode, loopedDuration, restoreOriginal, disableWhenFinished, callback);
        }

        private void SafeTweenAlpha(Graphic g, float inialpha, float endalpha, TweenManager.Easing easing, float duration = 0f, float delay = 0f, TweenManager.LoopMode loopMode = TweenManager.LoopMode.None, float loopedDuration = 0f, bool restoreOriginal = false, bool disableWhenFinished = false, Action callback = null)
        {
            TweenManager.Instance.TryStopColorCurve(g);
            TweenManager.Instance.NewColorCurveAlpha(g, inialpha, endalpha, duration, easing, delay, loopMode, loopedDuration, restoreOriginal, disableWhenFinished, callback);
        }

        private void SafeTweenCanvasGroupAlpha(CanvasGroup c, float inialpha, float endalpha, TweenManager.Easing easing, float duration = 0f, float delay = 0f, TweenManager.LoopMode loopMode = TweenManager.LoopMode.None, float loopedDuration = 0f, bool restoreOriginal = false, bool disableWhenFinished = false, Action callback = null)
        {
            TweenManager.Instance.TryStopCanvasGroupAlphaCurve(c);
            TweenManager.Instance.NewCanvasGroupAlphaCurve(c, inialpha, endalpha, duration, easing, delay, loopMode, loopedDuration, restoreOriginal, disableWhenFinished, callback);
        }

        private void AnimateEquipHeroTapHoldSwipe(bool enable)
        {
            AnimateEquipHeroTapHoldSwipeAnimation("PointerTapHoldSwipe", enable);
        }

        private void AnimateEquipHeroTapHold(bool enable)
        {
            AnimateEquipHeroTapHoldSwipeAnimation("PointerTapHold", enable);
        }

        private void AnimateEquipHeroSwipe(bool enable)
        {
            AnimateEquipHeroTapHoldSwipeAnimation("PointerSwipe", enable);
        }

        /// <summary>
        /// Enabling stops the current clip and plays animName from the beginning. Disabling ignores
        /// the name, stops the clip and sets the pointer graphic's anchored position back to zero,
        /// so no offset from the clip is left on it.
        /// </summary>
        private void AnimateEquipHeroTapHoldSwipeAnimation(string animName, bool enable)
        {
            if (enable)
            {
                _pointerEquipHeroTapHoldSwipeAnim.Stop();
                _pointerEquipHeroTapHoldSwipeAnim.Play(animName);
            }
            else
            {
                _pointerEquipHeroTapHoldSwipeAnim.Stop();
                _pointerGraphic.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            }
        }
    }
}
