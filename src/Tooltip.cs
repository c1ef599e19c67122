/*
 * Shows a tooltip when its control is pressed and hides it after _closeTime seconds or at the next
 * tap anywhere, whichever comes first. While the tooltip is shown the press listener is removed,
 * so further presses can't start a second timer; hiding adds the listener back.
 */
using System.Collections;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.UI;

public class Tooltip : MonoBehaviour 
{

	#region Attributes

	[SerializeField] private int _closeTime = 3;
	[SerializeField] private GameObject _tooltipRoot;
	[SerializeField] private Text _tooltipText;
	
	private ControlInput _controlInput;
	private float _currentTime;

	#endregion

	#region Methods

	private void OnEnable()
	{
		_controlInput = GetComponent<ControlInput>();
		_tooltipRoot.SetActive(false);

		_controlInput.OnInputDownEvent -= OnTooltipEnable;
		_controlInput.OnInputDownEvent += OnTooltipEnable;
	}

	public void SetTooltipText(string text)
	{
		_tooltipText.text = text;
	}
	
	private void OnTooltipEnable(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
	{
		_tooltipRoot.SetActive(true);
		_controlInput.OnInputDownEvent -= OnTooltipEnable;
		StartCoroutine(WaitToCloseTooltip());
	}
    
	private void DeactivateTooltip()
	{
		_tooltipRoot.gameObject.SetActive(false);
		
		_controlInput.OnInputDownEvent -= OnTooltipEnable;
		_controlInput.OnInputDownEvent += OnTooltipEnable;
	}

	private IEnumerator WaitToCloseTooltip()
	{
		// Skipping one frame keeps the press that opened the tooltip from counting as the closing
		// tap.
		yield return null;
		
		// The timer starts with this frame's deltaTime; with _closeTime 3 the tooltip hides after
		// roughly three seconds.
		_currentTime = Time.deltaTime;
		while (_currentTime < _closeTime && !DidPlayerTappedScreen())
		{
			yield return null;
			_currentTime += Time.deltaTime;
		}
		
		DeactivateTooltip();
	}

	private bool DidPlayerTappedScreen()
	{
		if (Input.GetMouseButtonDown(0))
		{
			return true;
		}
			
		if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
		{
			return true;
		}

		return false;
	}
	
	#endregion
}
