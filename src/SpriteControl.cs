/*
 * Base sprite behaviour for battle characters. It faces the sprite left/right and front/back from
 * its movement or from a goal point, and freezes the Animator while the battle is paused. Init
 * runs on both Awake and OnEnable: it subscribes the pause/unpause handlers on GameBattleManager
 * and records the Animator speed that unpause restores. The glow, death-particle, resurrection and
 * pond methods do nothing here, and subclasses override them.
 */
using System;
using ClashOfClickers.Managers;
using ClashOfClickers.UI;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;

public class SpriteControl : MonoBehaviour
{
	protected SpriteRenderer _spriteRenderer;

	protected Vector3 _prevPos;

	protected Animator _selfAnimator;

	protected float _animSpeed;

	/// <summary>
	/// Finds and caches the Animator on first access. ChangeAnimationDirection reads the field
	/// directly, so it does nothing until this getter or Init has run.
	/// </summary>
	public virtual Animator SelfAnimator
	{
		get
		{
			if (_selfAnimator == null)
			{
				_selfAnimator = GetComponent<Animator>();
			}
			return _selfAnimator;
		}
	}

	protected virtual void Awake()
	{
		Init();
	}

	private void OnEnable()
	{
		Init();
	}

	protected virtual void OnDestroy()
	{
		if (Singleton<GameBattleManager>.Instance != null)
		{
			Singleton<GameBattleManager>.Instance.OnPause -= OnPauseEventHandler;
			Singleton<GameBattleManager>.Instance.OnUnpause -= OnUnpauseEventHandler;
		}
	}

	private void Init()
	{
		_spriteRenderer = GetComponent<SpriteRenderer>();
		// Removing each handler before adding it keeps exactly one subscription, even though Init
		// runs in both Awake and OnEnable.
		Singleton<GameBattleManager>.Instance.OnPause -= OnPauseEventHandler;
		Singleton<GameBattleManager>.Instance.OnPause += OnPauseEventHandler;
		Singleton<GameBattleManager>.Instance.OnUnpause -= OnUnpauseEventHandler;
		Singleton<GameBattleManager>.Instance.OnUnpause += OnUnpauseEventHandler;
		// Recorded on every Init, so unpause restores whatever speed the Animator had at the
		// latest Awake or enable.
		_animSpeed = SelfAnimator.speed;
	}

	protected void OnPauseEventHandler(object sender, EventArgs e)
	{
		SelfAnimator.speed = 0f;
	}

	protected void OnUnpauseEventHandler(object sender, EventArgs e)
	{
		SelfAnimator.speed = _animSpeed;
	}

	public virtual void FlipX(bool flip)
	{
		if (_spriteRenderer != null)
		{
			_spriteRenderer.flipX = flip;
		}
	}

	public void UpdateLookAt()
	{
		// Back-facing is chosen only when the sprite moved up by more than the threshold and the
		// angle between world up and the position's direction from the world origin lies between
		// 40 and 115 degrees. Any other significant vertical move, up or down, selects
		// front-facing.
		if (base.transform.position.y > _prevPos.y && IsSignificantDifference(base.transform.position.y, _prevPos.y) && Vector3.Angle(Vector3.up, base.transform.position.normalized) > 40f && Vector3.Angle(Vector3.up, base.transform.position.normalized) < 115f)
		{
			ChangeAnimationDirection(isBack: true);
		}
		else if (IsSignificantDifference(base.transform.position.y, _prevPos.y))
		{
			ChangeAnimationDirection(isBack: false);
		}
		if (base.transform.position.x < _prevPos.x)
		{
			if (IsSignificantDifference(base.transform.position.x, _prevPos.x))
			{
				FlipX(flip: false);
			}
		}
		else if (IsSignificantDifference(base.transform.position.x, _prevPos.x))
		{
			FlipX(flip: true);
		}
		_prevPos = base.transform.position;
	}

	/// <summary>
	/// Differences within ±0.01 are ignored; for example, 2.005 against 2.0 returns false. While
	/// the BuilderScreenController screen is visible, every difference counts, including zero.
	/// </summary>
	private bool IsSignificantDifference(float x1, float x2)
	{
		if (!Singleton<ScreenManager>.Instance.IsScreenVisible<BuilderScreenController>())
		{
			return x1 - x2 > 0.01f || x1 - x2 < -0.01f;
		}
		return true;
	}

	public void LookAtGoal(Vector3 goal)
	{
		Vector3 vector = goal - base.transform.position;
		if (vector.x > 0f)
		{
			FlipX(flip: true);
		}
		else if (vector.x < 0f)
		{
			FlipX(flip: false);
		}
		if (vector.y > 0f)
		{
			ChangeAnimationDirection(isBack: true);
		}
		else if (vector.y <= 0f)
		{
			ChangeAnimationDirection(isBack: false);
		}
	}

	/// <summary>
	/// Returns the text before the first hyphen, e.g. "Attack-Back" gives "Attack". A name with no
	/// hyphen comes back whole.
	/// </summary>
	public string GetRootNameAnimation(string nameAnimation)
	{
		return nameAnimation.Split('-')[0];
	}

	public virtual void EnableDeathGlow(Action<Fighter> callback, Fighter fighter)
	{
	}

	public virtual void EnableDamageGlow(Color color, float duration)
	{
	}

	public virtual void ResetSpriteGlow()
	{
	}

	public virtual Transform GetDeadParticlePosition()
	{
		return null;
	}

	public virtual void EnableResurrectAnim(float duration = 1f)
	{
	}

	public virtual void EnablePondAnim(string poolObjType, BattleData.MaskGlowColor[] maskGlowColorData)
	{
	}

	public virtual void DisablePondAnim(string poolObjectType)
	{
	}

	protected virtual void ChangeAnimationDirection(bool isBack)
	{
		if (_selfAnimator != null)
		{
			_selfAnimator.SetBool("Back", isBack);
		}
	}
}
