/*
 * Holds the scene references for the battle, including the camera, terrain, goal and spawn
 * markers, clouds, limits polygon and ship customizer. It exposes their world positions by fixed
 * array index. It also drives two sets of power-up mask sprites, and _currentPowerupMask records
 * which set the show, hide and fade steps act on. The controller must call Init before showing
 * masks or shaking the camera.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TaldeNor;
using TaldeNor.UI;

namespace ClashOfClickers.UI
{
	public class BattleScreenView : ScreenView
	{
		#region members

		Coroutine _showPowerupModeCoroutine = null;

		[SerializeField] Camera 			_camera;
		[SerializeField] BattleEnvironmentSetup _terrainSetup;
		[SerializeField] GameObject[]		_gloalAlly;
		[SerializeField] GameObject[]		_gloalEnemy;
		[SerializeField] GameObject[]		_gloalMid;
		/// <summary>
		/// Index 0, 1 and 2 are exposed as I, C and D. The whole array is also used for hero spawn
		/// points.
		/// </summary>
		[SerializeField] GameObject[]		_spawnAlly;
		[SerializeField] GameObject[]		_spawnEnemy;
		[SerializeField] EnvironmentBattleCloud[] _environmentBattleCloud;
		[SerializeField] PolygonCollider2D	_battleLimitsCollider2D;
		[SerializeField] SpriteRenderer[]	_powerupModeSprite;
		[SerializeField] SpriteRenderer[]	_resurrectionPowerupModeSprite;
		[SerializeField] float				_powerupModeSpriteMaxAlpha;
		[SerializeField] float				_powerupModeSpriteDuration;

		[Header("Ship customizer")]
		[SerializeField] ShipCustomizer		_shipCustomizer;

		ShakeEffect _cameraShakeEffect;
		SpriteRenderer[] _currentPowerupMask;

		#endregion

		#region accesors
		public BattleEnvironmentSetup TerrainSetup { get { return _terrainSetup; } }
		public Vector3 GoalAllyI { get { return _gloalAlly[0].transform.position; } }
		public Vector3 GoalAllyD { get { return _gloalAlly[1].transform.position; } }
		public Vector3 GoalEnemyI { get { return _gloalEnemy[0].transform.position; } }
		public Vector3 GoalEnemyD { get { return _gloalEnemy[1].transform.position; } }
		public Vector3 GoalMidI { get { return _gloalMid[0].transform.position; } }
		public Vector3 GoalMidD { get { return _gloalMid[1].transform.position; } }
		public Vector3 SpawnAllyI { get { return _spawnAlly[0].transform.position; } }
		public Vector3 SpawnAllyC { get { return _spawnAlly[1].transform.position; } }
		public Vector3 SpawnAllyD { get { return _spawnAlly[2].transform.position; } }
		public GameObject[] SpawnAlly {get { return _spawnAlly;}}
		public Vector3 SpawnEnemyI { get { return _spawnEnemy[0].transform.position; } }
		public Vector3 SpawnEnemyD { get { return _spawnEnemy[1].transform.position; } }

		public ShipCustomizer ShipCustomizer { get { return _shipCustomizer; } }
		public PolygonCollider2D BattleLimitsCollider2D { get { return _battleLimitsCollider2D; } }

		#endregion
		#region methods

		/// <summary>
		/// Each mask set is made current in turn and hidden, so both start hidden. The resurrection
		/// set is left as the current one.
		/// </summary>
		public void Init()
		{
			for(int i=0; i<_environmentBattleCloud.Length; i++)
			{
				_environmentBattleCloud[i].Init();
			}

			_cameraShakeEffect = _camera.GetComponent<ShakeEffect>();

			_currentPowerupMask = _powerupModeSprite;
			ShowPowerupModeSprite(false, false);

			_currentPowerupMask = _resurrectionPowerupModeSprite;
			ShowPowerupModeSprite(false, false);
		}

		public void PlayCameraShake(ShakeEffect.Parameters parameters)
		{
			_cameraShakeEffect.Play(parameters);
		}

		public void ShowPowerupModeSprite(bool show, bool animate, bool onlyDefensiveArea = false)
		{
			// Hiding keeps whichever set is current. A different set is only chosen when showing,
			// and the old set is deactivated first so the two are never active together.
			SpriteRenderer[] nextMask = onlyDefensiveArea ? _resurrectionPowerupModeSprite : _powerupModeSprite;
			if(show && _currentPowerupMask != nextMask) ShowMaskGameobject(false);
			if(show) _currentPowerupMask = nextMask;

			if (animate) 
			{
				// Stops any running fade so that two fades never change the alpha together.
				if(_showPowerupModeCoroutine != null) StopCoroutine(_showPowerupModeCoroutine);
				_showPowerupModeCoroutine = StartCoroutine(ShowPowerupModeCoroutine(show));
			} 
			else 
			{
				if(_showPowerupModeCoroutine != null) StopCoroutine(_showPowerupModeCoroutine);
				if(show)
				{
					// Keeps the first sprite's RGB and only sets alpha, so the set needs at least
					// one renderer.
					Color color = _currentPowerupMask[0].color;
					color.a = _powerupModeSpriteMaxAlpha;
					SetMaskColor(color);
				}
				ShowMaskGameobject(show);
			}
		}

		/// <summary>
		/// Fades alpha linearly over _powerupModeSpriteDuration. For example, with a duration of
		/// 0.5 and a maximum of 0.8, showing gives alpha 0.4 at time 0.25. When hiding, the objects
		/// are deactivated only after the loop ends.
		/// </summary>
		IEnumerator ShowPowerupModeCoroutine(bool show)
		{
			if (show) 
			{
				ShowMaskGameobject(true);
			}

			float init = show ? 0.0f : _powerupModeSpriteMaxAlpha;
			float end = show ? _powerupModeSpriteMaxAlpha : 0.0f;
			float time = 0.0f;
			float t = 0.0f;
			Color color = _currentPowerupMask[0].color;

			while (time <= _powerupModeSpriteDuration) 
			{
				t = time / _powerupModeSpriteDuration;
				color.a = Mathf.Lerp(init, end, t);
				SetMaskColor(color);

				time += Time.deltaTime;
				yield return null;
			}

			if (!show) {
				ShowMaskGameobject(false);
			}
		}

		/// <summary>
		/// Acts only on the current mask set.
		/// </summary>
		void ShowMaskGameobject(bool show)
		{
			for (int i = 0; i < _currentPowerupMask.Length; i++)
				_currentPowerupMask[i].gameObject.SetActive(show);
		}

		void SetMaskColor(Color color)
		{
			for (int i = 0; i < _currentPowerupMask.Length; i++)
				_currentPowerupMask [i].color = color;
		}
		#endregion
	}
}
