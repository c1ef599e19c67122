/*
 * Applies ship upgrades to the ship data held on the UserManager singleton. LevelUp charges the
 * cost through GameBuilderManager, raises the level and the record level, reports to analytics,
 * then raises OnShipUpgraded. Evolve reuses LevelUp before counting the evolution. The eligibility
 * checks defer to EconomyManager.
 */
using TaldeNor.DesignPatterns;
using ClashOfClickers.Managers;
using PluginsTemplate.Managers;

namespace ClashOfClickers
{
	public class Ship
	{	
        public delegate void ShipUpgradedEventHandler();
        /// <summary>
        /// The empty default delegate lets OnShipUpgraded be invoked without a null check when
        /// nothing has subscribed.
        /// </summary>
        public event ShipUpgradedEventHandler OnShipUpgraded = delegate { };

		public Ship()
		{
			AddListeners();
		}

		~Ship()
		{

		}

        public void Reset()
        {
            Singleton<UserManager>.Instance.ResetShip();
        }

        public void LevelUp(CocDouble reqResource)
		{
            // A null cost is treated as zero, so the level-up is free.
            if (reqResource == null)
            {
                reqResource = new CocDouble(0);
            }
            
            // The cost is negated so that it is subtracted from the resource.
            Singleton<GameBuilderManager>.Instance.UpdateResource1(-reqResource);

            Singleton<UserManager>.Instance.Ship.CurrentLevel++;

            // The record only ever rises.
            if (Singleton<UserManager>.Instance.RecordShip < Singleton<UserManager>.Instance.Ship.CurrentLevel)
            {
                Singleton<UserManager>.Instance.RecordShip = Singleton<UserManager>.Instance.Ship.CurrentLevel;
            }

            Singleton<AnalyticsManager>.Instance.SendEventShipLevelUp(Singleton<UserManager>.Instance.Ship.CurrentLevel);
            OnShipUpgraded();
		}

        public void Evolve(CocDouble reqResource)
        {
            this.LevelUp(reqResource);
            Singleton<UserManager>.Instance.Ship.CurrentEvolve++;
            // Runs after LevelUp has incremented the level, so evolving at level 9 stores 10.
            Singleton<UserManager>.Instance.Ship.LastEvolveLevel = Singleton<UserManager>.Instance.Ship.CurrentLevel;
        }

        public bool CheckIfCanEvolveWithCurrentResources()
        {
            return Singleton<EconomyManager>.Instance.CanShipLevelUp();
        }

        public bool CheckIfCanEvolveInCurrentStage()
        {
            // Checks against the highest recorded stage, not the current one.
            return Singleton<EconomyManager>.Instance.CanUpgradeShipAtStage(Singleton<UserManager>.Instance.RecordStage);
        }

        protected void AddListeners()
        {

        }
    }
}
