/*
 * Runs an enemy AI that spends a fixed set of usable elements during a battle. Battle and powerup
 * events, plus two timers polled by UpdateIA, each queue one random free element. UpdateIA then
 * passes the first queued element in list order to the callback, but only once the document's
 * enable flag, minimum battle time and cooldown all pass. Init must run before UpdateIA or any
 * subscribed event fires, because both read the document. Within one Init, each element moves
 * Free, Queued, Used and never goes back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ClashOfClickers;
using ClashOfClickers.Managers;
using ClashOfClickers.Documents;
using ClashOfClickers.Event;

public class IAUseInBattle {
	public delegate void UseCallback (int chosenInd);
	public class UsableElement
	{
		public enum UsableElementState
		{
			Free,
			Queued,
			Used
		}
		private int _elementInd;
		private UsableElementState _elementState;

		public UsableElement (int ind)
		{
			_elementInd = ind;
			_elementState = UsableElementState.Free;
		}

		public int ElementInd {
			get 
			{
				return _elementInd;
			}
		}

		public UsableElementState ElementState {
			get 
			{
				return _elementState;
			}
			set
			{
				_elementState = value;
			}
		}
	}

	private UseCallback _useCallback;
	private List<UsableElement> _elements;
	private DocIAEnemy _doc;
	private int _queueCount;
	private float _lastUsedT;
	private bool _timeSinceConditionDone;
	private bool _timeSinceStartConditionDone;
	private bool _firstAllyReachedOffensiveArea;
	private bool _firstEnemyReachedOffensiveArea;

	public IAUseInBattle()
	{
		_elements = new List<UsableElement> ();
		_useCallback = null;
		_doc = null;
		GameBattleManager.Instance.OnDeadEnemy -= OnDeadEnemyHandler;
		GameBattleManager.Instance.OnDeadEnemy += OnDeadEnemyHandler;
		GameBattleManager.Instance.ReachedOffensiveArea -= OnReachedOffensiveAreaHandler;
		GameBattleManager.Instance.ReachedOffensiveArea += OnReachedOffensiveAreaHandler;
		GameBattleManager.Instance.SpawnHeroAlly -= SpawnHeroAllyHandler;
		GameBattleManager.Instance.SpawnHeroAlly += SpawnHeroAllyHandler;
		PowerupManager.Instance.OnPowerupSpawn -= OnPowerupSpawnHandler;
		PowerupManager.Instance.OnPowerupSpawn += OnPowerupSpawnHandler;
	}

	/// <summary>
	/// _timeSinceConditionDone starts true, so the time-since-last-use trigger stays idle until the
	/// first element has been used.
	/// </summary>
	public void Init(int[] elementInds, UseCallback useCallback, DocIAEnemy doc)
	{
		_useCallback = useCallback;
		_doc = doc;
		_elements.Clear ();
		for (int i = 0; i < elementInds.Length; i++) {
			_elements.Add (new UsableElement(elementInds[i]));
		}
		_queueCount = 0;
		_lastUsedT = 0.0f;
		_timeSinceConditionDone = true;
		_timeSinceStartConditionDone = false;
		_firstAllyReachedOffensiveArea = false;
		_firstEnemyReachedOffensiveArea = false;
	}
	
	public void UpdateIA()
	{
		CheckTimeSinceCondition ();
		CheckTimeSinceBeginCondition ();
		if (UseEnabled () && HasQueueElements ()) {
			UseElement ();
		}
	}

	private bool HasQueueElements()
	{
		return _queueCount > 0;
	}

	/// <summary>
	/// Starts at a random index, scans forward, then wraps to the start. With states Used, Free,
	/// Used, Used and start 2, the forward scan finds nothing and the wrap queues index 1. If no
	/// element is free, the trigger is simply dropped.
	/// </summary>
	private void QueueElement()
	{
		int ind = UnityEngine.Random.Range (0, _elements.Count);
		for (int i = ind; i < _elements.Count; i++) {
			if (_elements [i].ElementState == UsableElement.UsableElementState.Free) {
				_elements [i].ElementState = UsableElement.UsableElementState.Queued;
				_queueCount++;
				return;
			}
		}
		for (int i = 0; i < ind; i++) {
			if (_elements [i].ElementState == UsableElement.UsableElementState.Free) {
				_elements [i].ElementState = UsableElement.UsableElementState.Queued;
				_queueCount++;
				return;
			}
		}
	}

	/// <summary>
	/// Uses at most one element per call, the lowest-index queued one, which is not necessarily the
	/// one the latest trigger queued. It restarts the cooldown and re-arms the time-since-last-use
	/// trigger.
	/// </summary>
	private void UseElement()
	{
		for (int i = 0; i < _elements.Count; i++) {
			if (_elements [i].ElementState == UsableElement.UsableElementState.Queued) {
				_lastUsedT = Time.time;
				_timeSinceConditionDone = false;
				_elements [i].ElementState = UsableElement.UsableElementState.Used;
				_queueCount--;
				_useCallback.Invoke(_elements[i].ElementInd);
				return;
			}
		}
	}

	/// <summary>
	/// _lastUsedT starts at 0, so before the first use the cooldown is measured from game start.
	/// </summary>
	private bool UseEnabled()
	{
		return _doc.Enable 
			&& GameBattleManager.Instance.TimeWasted > _doc.MinTimeToEnable 
			&& Time.time - _lastUsedT > _doc.CoolDownToEnable;
	}

	#region Conditions Events

	/// <summary>
	/// The exact type comparison means subclasses of HeroEnemy do not count.
	/// </summary>
	void OnDeadEnemyHandler (Fighter sender, EventArgs e)
	{
		if (sender.GetType() == typeof(HeroEnemy) && _doc.EnemyHeroDiedCondition) 
		{
			QueueElement ();
		}
	}

	/// <summary>
	/// Each side's first arrival queues at most once per Init. Senders of other types are ignored.
	/// </summary>
	void OnReachedOffensiveAreaHandler (Fighter sender, EventArgs e)
	{
		if ((sender.GetType() == typeof(HeroEnemy) || sender.GetType() == typeof(WarriorEnemy)) 
			&& _doc.EnemyReachedOffensiveAreaCondition && !_firstEnemyReachedOffensiveArea) 
		{
			_firstEnemyReachedOffensiveArea = true;
			QueueElement ();
		} 
		else if ((sender.GetType() == typeof(HeroAlly) || sender.GetType() == typeof(WarriorAlly)) 
			&& _doc.AllyReachedOffensiveAreaCondition && !_firstAllyReachedOffensiveArea)  
		{
			_firstAllyReachedOffensiveArea = true;
			QueueElement ();
		}
	}

	void SpawnHeroAllyHandler (GameBattleManager sender, SpawnHeroEventArgs e)
	{
		if (_doc.AllyHeroSpawnedCondition) 
		{
			QueueElement ();
		}
	}

	void OnPowerupSpawnHandler (PowerupManager sender, PowerupManagerEventArgs e)
	{
		if(e.IsPlayer && _doc.AllyPWSpawnedCondition)
		{
			QueueElement();
		}
	}

	#endregion

	#region Callbacks

	/// <summary>
	/// Fires once per use. If the last use was at 10 and TimeSinceCondition is 5, it queues an
	/// element on the first update after 15.
	/// </summary>
	private void CheckTimeSinceCondition()
	{
		if (Time.time - _lastUsedT > _doc.TimeSinceCondition && _timeSinceConditionDone == false) 
		{
			_timeSinceConditionDone = true;
			QueueElement ();
		}
	}

	/// <summary>
	/// Fires once per Init, once battle time exceeds the threshold.
	/// </summary>
	private void CheckTimeSinceBeginCondition()
	{
		if (GameBattleManager.Instance.TimeWasted > _doc.TimeSinceBattleStartCondition && _timeSinceStartConditionDone == false) 
		{
			_timeSinceStartConditionDone = true;
			QueueElement ();
		}
	}

	#endregion
}
