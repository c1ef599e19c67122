/*
 * Adds a sprite-mask overlay to warriors that copies the current sprite and its horizontal flip
 * each frame. The pond effect keeps refreshing the mask while its SpriteMask is enabled, until
 * DisablePondAnim stops all coroutines and hides the mask. Resurrection shows the mask, fades its
 * alpha from 1 to 0 over the duration, then hides it. OnDisable ends the pond effect and
 * unsubscribes from pause events.
 */
using System.Collections;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using UnityEngine;

public class WarriorSpriteControl : SpriteControl
{
	[SerializeField]
	protected GameObject _mask;

	protected SpriteMask _maskComp;

	protected SpriteRenderer _maskSpriteRenderer;

	private Vector3 cachedScale;

	public override void EnableResurrectAnim(float duration = 1f)
	{
		StartCoroutine(ResurrectAnim(duration));
	}

	public override void EnablePondAnim(string poolObjType, BattleData.MaskGlowColor[] maskGlowColorData)
	{
		if (_mask != null && !_mask.activeSelf)
		{
			// StopAllCoroutines also ends a running resurrection fade, since both coroutines run
			// on this component. The inactive-mask check prevents a second pond loop from
			// starting.
			StopAllCoroutines();
			_mask.SetActive(value: true);
			StartCoroutine(PondMaskAnim());
		}
	}

	public override void DisablePondAnim(string poolObjectType)
	{
		if (_mask != null)
		{
			StopAllCoroutines();
			_mask.SetActive(value: false);
		}
	}

	private IEnumerator PondMaskAnim()
	{
		while (_maskComp.enabled)
		{
			SetMaskSprite();
			yield return null;
		}
	}

	private IEnumerator ResurrectAnim(float duration)
	{
		_mask.SetActive(value: true);
		Color color = _maskSpriteRenderer.color;
		Color alphaColor = new Color(color.r, _maskSpriteRenderer.color.g, _maskSpriteRenderer.color.b, 1f);
		_maskSpriteRenderer.color = alphaColor;
		float time = 0f;
		while (time < duration)
		{
			SetMaskSprite();
			// Alpha falls linearly; with a duration of 1 s, alpha is 0.75 at 0.25 s.
			alphaColor.a = Mathf.Lerp(1f, 0f, time / duration);
			_maskSpriteRenderer.color = alphaColor;
			time += Time.deltaTime;
			yield return null;
		}
		_mask.SetActive(value: false);
	}

	private void SetMaskSprite()
	{
		_maskComp.sprite = _spriteRenderer.sprite;
		cachedScale = _maskComp.transform.localScale;
		// Mirrors the mask with an x scale of -1 when the renderer is flipped, so the mask shape
		// matches the sprite; the y and z scales are kept.
		cachedScale.x = ((!_spriteRenderer.flipX) ? 1 : (-1));
		_maskComp.transform.localScale = cachedScale;
	}

	protected override void Awake()
	{
		base.Awake();
		if (_mask == null)
		{
			return;
		}
		_mask.SetActive(value: false);
		_maskComp = _mask.GetComponent<SpriteMask>();
		_maskSpriteRenderer = _mask.GetComponent<SpriteRenderer>();
	}

	/// <summary>
	/// Unsubscribes on disable so a hidden warrior ignores pause events. The base OnEnable
	/// subscribes again when it reappears.
	/// </summary>
	private void OnDisable()
	{
		DisablePondAnim(null);
		if (Singleton<GameBattleManager>.Instance != null)
		{
			Singleton<GameBattleManager>.Instance.OnPause -= OnPauseEventHandler;
			Singleton<GameBattleManager>.Instance.OnUnpause -= OnUnpauseEventHandler;
		}
	}
}
