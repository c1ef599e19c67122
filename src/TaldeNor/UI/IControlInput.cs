using UnityEngine;
using UnityEngine.EventSystems;

namespace TaldeNor.UI
{
	#region Input delegates

	public delegate void OnInputDownDelegate(IControlInput controlInput, PointerEventData eventData);
	public delegate void OnInputUpDelegate(IControlInput controlInput, PointerEventData eventData);
	public delegate void OnInputClickDelegate(IControlInput controlInput, PointerEventData eventData);
	public delegate void OnBeginDragDelegate(IControlInput controlInput, PointerEventData eventData);
	public delegate void OnDragDelegate(IControlInput controlInput, PointerEventData eventData);
	public delegate void OnEndDragDelegate(IControlInput controlInput, PointerEventData eventData);
	public delegate void OnDropDelegate(IControlInput controlInput, PointerEventData eventData);
	public delegate void OnInputTapAndHoldDelegate(IControlInput controlInput, PointerEventData eventData);
	public delegate void OnInputResetTapAndHoldDelegate(IControlInput controlInput, PointerEventData eventData);
	public delegate void OnInputEnterDelegate(IControlInput controlInput, PointerEventData eventData);
	public delegate void OnInputExitDelegate(IControlInput controlInput, PointerEventData eventData);
	public delegate void OnUpdateSelectedDelegate(IControlInput controlInput, BaseEventData eventData);
	public delegate void OnSubmitDelegate(IControlInput controlInput, BaseEventData eventData);

	#endregion

	/// <summary>
	/// The input contract of a UI control: whether it takes input, the object it sits on, and a
	/// free tag its owner can use to tell controls apart in a shared handler.
	/// </summary>
	public interface IControlInput
	{
		bool Enabled { get; set; }
		GameObject GameObject { get; }
		object Tag { get; set; }
	}
}
