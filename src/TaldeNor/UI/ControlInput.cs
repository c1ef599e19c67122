/*
 * Turns Unity UI pointer, drag, selection and submit callbacks into C# events whose sender is this
 * component, and raises them only while the component is enabled. Drag and scroll input is also
 * passed on to an assigned ScrollRect. A tap-and-hold timer starts on pointer down, is advanced
 * each frame in Update, and fires once when it passes the hold duration. Pointer up, a large
 * enough drag, or firing the hold clears the timer. Down, up and click are also raised through
 * static events that every instance shares.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TaldeNor;

namespace TaldeNor.UI
{
	public class ControlInput : EventTrigger, IControlInput
	{
		/// <summary>
		/// Static events are raised by every instance, so a single subscriber hears down, up and
		/// click from all controls.
		/// </summary>
		public static event OnInputDownDelegate OnGlobalInputDown;
		public static event OnInputUpDelegate OnGlobalInputUp;
		public static event OnInputClickDelegate OnGlobalInputClick;

		public event OnBeginDragDelegate OnBeginDragEvent;
		public event OnDragDelegate OnDragEvent;
		public event OnEndDragDelegate OnEndDragEvent;
		public event OnDropDelegate OnDropEvent;
		public event OnInputDownDelegate OnInputDownEvent;
		public event OnInputUpDelegate OnInputUpEvent;
		public event OnInputClickDelegate OnInputClickEvent;
		public event OnInputTapAndHoldDelegate OnInputTapAndHoldEvent;
		public event OnInputResetTapAndHoldDelegate OnInputResetTapAndHoldEvent;
		public event OnInputEnterDelegate OnInputEnterEvent;
		public event OnInputExitDelegate OnInputExitEvent;
		public event OnUpdateSelectedDelegate OnUpdateSelectedEvent;
		public event OnSubmitDelegate OnSubmitEvent;

		public bool Enabled
		{
			get { return enabled; }
			set
			{
				// A disabled MonoBehaviour gets no Update calls, so a pending tap-and-hold stops
				// advancing while this is false.
				enabled = value;
				if (_selectable != null) {
					_selectable.interactable = value;
				}
			}
		}

		public GameObject GameObject { get { return gameObject; } }
		
		public object Tag {
			get { return _tag; }
			set { _tag = value; }
		}

		public float TapAndHoldDuration {
			get { return _tapAndHoldDuration; }
			set { _tapAndHoldDuration = value; }
		}
		public bool IsDragging {
			get { return _isDragging; }
		}

		public ButtonActionId ActionOnDown {
			get { return _actionOnDown; }
			set { _actionOnDown = value; }
		}

		public ButtonActionId ActionOnUp {
			get { return _actionOnUp; }
			set { _actionOnUp = value; }
		}

		public ButtonActionId ActionOnClick {
			get { return _actionOnClick; }
			set { _actionOnClick = value; }
		}

		public ScrollRect ScrollRect {
			get { return _scrollRect; }
			set { _scrollRect = value; }
		}

		/// <summary>
		/// Seconds that a press must last before the hold event fires; compared against summed
		/// Time.deltaTime.
		/// </summary>
		[SerializeField] private float _tapAndHoldDuration = 1.0f;

		/// <summary>
		/// Shared by all instances: while true, no instance raises the global up event or any click
		/// events.
		/// </summary>
		private static bool _constrainIsDown = false;

		[SerializeField]
		private object _tag;

		[SerializeField] private ButtonActionId _actionOnDown;

		[SerializeField] private ButtonActionId _actionOnClick;

		[SerializeField] private ButtonActionId _actionOnUp;

		[SerializeField] private ScrollRect _scrollRect = null;

		private Selectable _selectable = null;

		/// <summary>
		/// Seconds accumulated since the pointer went down; only advances while _isTapAndHold is
		/// true.
		/// </summary>
		private float _stationaryTime;
		private bool _isTapAndHold = false;
		private PointerEventData _tapAndHoldEventData;

		private bool _isDragging = false;
		/// <summary>
		/// Screen position where the current drag began; both the hold cancel in OnDrag and the
		/// click filter in OnPointerClick measure against it.
		/// </summary>
		private Vector2 _startDragPos;

		private void Awake()
		{
			_selectable = GetComponent<Selectable> ();
		}

		private void Update()
		{
			CheckTapAndHoldEvent ();
		}

		#region Event Trigger override

		public override void OnBeginDrag(PointerEventData eventData)
		{
			base.OnBeginDrag (eventData);
			// Recorded even when disabled, so the distance checks always have a current origin.
			_startDragPos = eventData.position;
			if (_scrollRect != null)
			{
				// This component takes the drag events itself, so a ScrollRect behind it would not
				// scroll unless they are forwarded.
				_scrollRect.OnBeginDrag (eventData);
			}
			if (enabled) {
				_isDragging = true;
				if (OnBeginDragEvent != null) { OnBeginDragEvent(this, eventData); }
			}
		}

		public override void OnDrag( PointerEventData eventData )
		{
			base.OnDrag(eventData);
			if (_scrollRect != null)
			{
				_scrollRect.OnDrag (eventData);
			}
			if (enabled && OnDragEvent != null) { OnDragEvent(this, eventData); }
			Vector2 pos = eventData.position;
			float distSqr = Vector2.SqrMagnitude (pos - _startDragPos);
			// Dividing by the squared screen height makes the limit independent of resolution. At
			// a height of 1080, 0.003 × 1080² ≈ 3499, so moving more than about 59 px cancels the
			// hold.
			float normalizedDistSqr = distSqr / (Screen.height * Screen.height);
			const float maxDist = 0.003f;
			if (normalizedDistSqr > maxDist) {
				// Runs whether or not the component is enabled, and raises the reset event on
				// every drag frame past the limit.
				ResetTapAndHoldEventInfo ();
			}
		}

		public override void OnEndDrag( PointerEventData eventData )
		{
			base.OnEndDrag(eventData);
			if (_scrollRect != null)
			{
				_scrollRect.OnEndDrag (eventData);
			}
			if (enabled) {
				_isDragging = false;
				if (OnEndDragEvent != null) { OnEndDragEvent(this, eventData); }
			}
		}

		public override void OnDrop( PointerEventData eventData )
		{
			base.OnDrop(eventData);
			if (enabled && OnDropEvent != null) { OnDropEvent(this, eventData); }
		}

		public override void OnPointerDown( PointerEventData eventData )
		{
			base.OnPointerDown(eventData);
			if (enabled) {
				_isTapAndHold = true;
				// Kept so the hold event can be raised later from Update with the original press
				// data.
				_tapAndHoldEventData = eventData;
				_stationaryTime = 0;
				if (OnGlobalInputDown != null) { OnGlobalInputDown(this, eventData); }
				if (OnInputDownEvent != null) { OnInputDownEvent(this, eventData); }
			}
		}

		public override void OnPointerUp( PointerEventData eventData )
		{
			base.OnPointerUp(eventData);
			if (enabled) {
				if (_constrainIsDown == false && OnGlobalInputUp != null) { OnGlobalInputUp(this, eventData); }
				if (OnInputUpEvent != null) { OnInputUpEvent(this, eventData); }
			}
			// Runs even when disabled, so every pointer up clears the hold and raises the reset
			// event.
			ResetTapAndHoldEventInfo ();
		}

		/// <summary>
		/// This overrides the EventTrigger implementation, pointer click does not provide enough context to see if scrollRect is dragging, going to
		/// use onEndDrag for this hack. This is not ideal as now users can drag offscreen and still get click event. 
		/// </summary> 
		public override void OnPointerClick( PointerEventData eventData )
		{
			base.OnPointerClick(eventData);
            // Unity's input module sends the click before the end of the drag, so _isDragging is
            // still set when a press ends a drag.
            if (_scrollRect != null && _isDragging)
			{
				Vector2 pos = eventData.position;
				float distSqr = Vector2.SqrMagnitude (pos - _startDragPos);
				float normalizedDistSqr = distSqr / (Screen.height * Screen.height);
				// At a height of 1080 this is about 54 px (√0.0025 × 1080). Past that distance the
				// release counts as a scroll and no click is raised.
				const float maxDist = 0.0025f;
				if (normalizedDistSqr > maxDist) {
					return; // we were dragged quite a bit
				}
			}
			if (_constrainIsDown == false && enabled) {
				if (OnGlobalInputClick != null) { OnGlobalInputClick(this, eventData); }
				if (OnInputClickEvent != null) { OnInputClickEvent(this, eventData); }
			}
		}

		public override void OnPointerEnter( PointerEventData eventData )
		{
			base.OnPointerEnter(eventData);
			if (enabled && OnInputEnterEvent != null) { OnInputEnterEvent(this, eventData); }
		}

		public override void OnPointerExit( PointerEventData eventData )
		{
			base.OnPointerExit(eventData);
			if (enabled && OnInputExitEvent != null) { OnInputExitEvent(this, eventData); }
		}

		public override void OnUpdateSelected ( BaseEventData eventData )
		{
			base.OnUpdateSelected(eventData);
			if (enabled && OnUpdateSelectedEvent != null) { OnUpdateSelectedEvent(this, eventData); }
		}

		public override void OnSubmit( BaseEventData eventData )
		{
			base.OnSubmit(eventData);
			if (enabled && OnSubmitEvent != null) { OnSubmitEvent(this, eventData); }
		}

		public override void OnScroll( PointerEventData eventData )
		{
			base.OnScroll(eventData);
			if (_scrollRect != null)
			{
				_scrollRect.OnScroll (eventData);
			}
		}

		/// Empty overrides
		public override void OnSelect( BaseEventData eventData )
		{
			base.OnSelect (eventData);
		}

		public override void OnCancel( BaseEventData eventData )
		{
			base.OnCancel (eventData);
		}

		public override void OnDeselect( BaseEventData eventData )
		{
			base.OnDeselect (eventData);
		}

		public override void OnInitializePotentialDrag( PointerEventData eventData )
		{
			base.OnInitializePotentialDrag (eventData);
		}

		public override void OnMove( AxisEventData eventData )
		{
			base.OnMove (eventData);
		}
		#endregion

		private void CheckTapAndHoldEvent()
		{
			// The timer only runs while something listens to the hold event; without a listener a
			// press never times out.
			if (OnInputTapAndHoldEvent != null && _isTapAndHold == true)
			{
				_stationaryTime += Time.deltaTime;

				// The check is strictly greater, so with a 1.0 s duration at 60 fps the event
				// fires on the 61st frame.
				if (_stationaryTime > _tapAndHoldDuration)
				{
					OnInputTapAndHoldEvent (this, _tapAndHoldEventData);
					// Clearing the state after firing means a press raises the hold event only
					// once.
					ResetTapAndHoldEventInfo ();
				}
			}
		}

		private void ResetTapAndHoldEventInfo()
		{
			_isTapAndHold = false;
			_tapAndHoldEventData = null;
			_stationaryTime = 0.0f;

			if (OnInputResetTapAndHoldEvent != null)
			{
				// Listeners get null for the event data because a reset has no pointer event of
				// its own.
				OnInputResetTapAndHoldEvent (this, null);
			}
		}
	}
}
