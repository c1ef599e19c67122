using UnityEngine;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using TaldeNor;
using ClashOfClickers.UI;
using ClashOfClickers.Documents;

namespace ClashOfClickers
{
    namespace PowerUps
    {
		/// <summary>
		/// This class contains all state data for a powerup while in use in a combat
		/// </summary>
		public class CombatPowerup{

			/// <summary>
			/// Only this constructor can set PowerUp and HasDuration. A new powerup always starts
			/// inactive and not cooling down, with both timers at zero.
			/// </summary>
			public CombatPowerup(PowerupManager.PowerupList powerUp, bool isPlayer, bool hasDuration)
			{
				this.PowerUp = powerUp;
				this.IsPlayer = isPlayer;
				this.HasDuration = hasDuration;
				this.IsActive = false;
				this.CurrentActiveTime = 0;
				this.CurrentCooldDownTime = 0;
				this.IsCoolingDown = false;
			}

			public PowerupManager.PowerupList PowerUp{ get; private set; }
			public bool HasDuration{ get; private set; }
			public bool IsActive { get; set; }
			public float CurrentActiveTime {get; set;}
			public bool IsPlayer{get; set;}
			public bool IsCoolingDown{ get; set; }
			public float CurrentCooldDownTime {get; set;}

		}

		/// <summary>
		/// This class contains all info for a FighterEffectOverTime power up
		/// </summary>
		public class FighterEffectOverTimePowerUpInfo : FighterEffectPowerUpInfo
		{

			public FighterEffectOverTimePowerUpInfo()
			{
				
			}

			public float Duration {get;set;}
		}

		/// <summary>
		/// This class contains all info for a FighterEffect power up
		/// </summary>
		public class FighterEffectPowerUpInfo : PowerUpInfo
		{

			public FighterEffectPowerUpInfo()
			{
				
			}

			public float ValueOnUnits { get; set; }
			public float ValueOnHeroes { get; set; }
		}


		/// <summary>
		/// This class represents the power up information model
		/// </summary>
		public class PowerUpInfo{

			/// <summary>
			/// Every info type starts with Initialized false, because the subclass constructors
			/// here do nothing and run after this one.
			/// </summary>
			public PowerUpInfo()
			{
				this.Initialized = false;
			}

			public bool Initialized {get;set;}
			public float Area {get;set;}
			public Vector2 Position {get;set;}
			public float Cooldown{get;set;}
		}

		/// <summary>
		/// This class contains all info for a resurrection power up
		/// </summary>
		public class ResurrectionPowerUpInfo : PowerUpInfo
		{

			public ResurrectionPowerUpInfo()
			{
				
			}

			/// <summary>
			/// Two fields that a resurrection powerup adds to the shared area, position and
			/// cooldown.
			/// </summary>
			public float TotalUnitsResurrectedRate {get;set;}
			public float SecondsBetweenSpawns {get;set;}
		}

	}
}
