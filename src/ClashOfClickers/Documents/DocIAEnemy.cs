/*
 * Serializable settings for the enemy IA: an enable flag, timing values and five boolean
 * conditions, each held in a private field behind a simple get and set pass-through. Defaults come
 * from the field initializers, so a new instance is enabled, has its timing values filled and has
 * every condition false.
 */
namespace ClashOfClickers.Documents
{
	using System;

	[Serializable]
	public class DocIAEnemy
	{
		public bool Enable
		{
			get { return _enable; }
			set { _enable = value; }
		}
		
		public float MinTimeToEnable
		{
			get { return _minTimeToEnable; }
			set { _minTimeToEnable = value; }
		}
		
		public float CoolDownToEnable
		{
			get { return _coolDownToEnable; }
			set { _coolDownToEnable = value; }
		}

		public float TimeSinceBattleStartCondition
		{
			get { return _timeSinceBattleStartCondition; }
			set { _timeSinceBattleStartCondition = value; }
		}
		
		public float TimeSinceCondition
		{
			get { return _timeSinceCondition; }
			set { _timeSinceCondition = value; }
		}
		
		public bool AllyHeroSpawnedCondition
		{
			get { return _allyHeroSpawnedCondition; }
			set { _allyHeroSpawnedCondition = value; }
		}
			
		public bool AllyPWSpawnedCondition
		{
			get { return _allyPWSpawnedCondition; }
			set { _allyPWSpawnedCondition = value; }
		}	
		
		public bool AllyReachedOffensiveAreaCondition
		{
			get { return _allyReachedOffensiveAreaCondition; }
			set { _allyReachedOffensiveAreaCondition = value; }
		}

		public bool EnemyReachedOffensiveAreaCondition
		{
			get { return _enemyReachedOffensiveAreaCondition; }
			set { _enemyReachedOffensiveAreaCondition = value; }
		}
		
		public bool EnemyHeroDiedCondition
		{
			get { return _enemyHeroDiedCondition; }
			set { _enemyHeroDiedCondition = value; }
		}
		
		/// <summary>
		/// No initializers, so all five conditions start false.
		/// </summary>
		private bool _allyHeroSpawnedCondition;
		private bool _allyPWSpawnedCondition;
		private bool _allyReachedOffensiveAreaCondition;
		private bool _enemyReachedOffensiveAreaCondition;
		private bool _enemyHeroDiedCondition;
		
		/// <summary>
		/// Enabled by default, with 10 for MinTimeToEnable and 5 for CoolDownToEnable.
		/// </summary>
		private bool _enable = true;
		private float _minTimeToEnable = 10.0f;
		private float _coolDownToEnable = 5.0f;

		/// <summary>
		/// Defaults of 10 for the battle-start condition time and 5 for the general condition time.
		/// </summary>
		private float _timeSinceBattleStartCondition = 10.0f;
		private float _timeSinceCondition = 5.0f;
	}
}
