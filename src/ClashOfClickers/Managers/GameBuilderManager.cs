using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using TaldeNor.Utils;
using TaldeNor.Audio;
using UnityEngine;
using System;
using UnityEngine.UI;
using ClashOfClickers.UI;
using ClashOfClickers.Pooling;
using ClashOfClickers.Event;
using ClashOfClickers.Documents;
using ClashOfClickers.Tutorial;
namespace ClashOfClickers.Managers
{
	public class GameBuilderManager : Singleton<GameBuilderManager> {
		public enum BuildingType
		{
			A = 0,
			B = 1,
			C = 2
		}
		public enum BuilderMode
		{
			Normal, // Normal mode.
			Ftue,   // FTUE tutorial is being played
		}
		public enum GameBuilderState
		{
			Playing,
			GoToPrefight,
			Prefight,
			PreTransition,
			PostTransition,
			Stopped
		}
		public enum UnitDifficulty
		{
			Advantage,
			Neutral,
			Disadvantage
		}
		private BuilderVillagersSpawnManager _villagersSpawnManager;
		private BuilderAlliesSpawnManager _builderAlliesSpawnManager;	
		private NotificationSpawnManager _notificationSpawnManager = null;
		private BuilderVillagersManager _builderVillagersManager = null;
		private FXBuilderSpawnManager _fxBuilderVillagersManager = null;	
		private BuilderCrowRewardSpawnManager _builderCrowRewardSpawnManager = null;	
		GameBuilderState _gameBuilderState = GameBuilderState.Stopped;
		private float _passiveResourceProductionTime;
		private UnitsBuilding _unitsBuilding;
		public UnitsBuilding UnitsBuilding {
			get { return _unitsBuilding; }
		}
		private Ship _ship;
		public Ship Ship {
			get { return _ship; }
		}
		private ComboManager _comboTotemManager;
		private float _balancePercentage;
		public float BalancePercentage {
			get { return _balancePercentage; }
		}
		public BuilderVillagersManager BuilderVillagersManager {
			get { return _builderVillagersManager; }
		}
		public ComboManager ComboTotemManager {
			get { return _comboTotemManager; }
		}
		BuilderMode _builderMode = BuilderMode.Normal;

        /// <summary>
        /// Indicates if the prefight is enabled
        /// </summary>
        bool _enablePrefight;

		public bool EnablePrefight 
        {
            get { return _enablePrefight; }
            set { _enablePrefight = value; }
        }
		private float _secondsLastUnitSound;
		private bool _freeUnitProduction;
		public NotificationSpawnManager NotificationSpawnManager {
			get { return _notificationSpawnManager; }
		}
		public BuilderCrowRewardSpawnManager BuilderCrowRewardSpawnManager {
			get { return _builderCrowRewardSpawnManager; }
		}
		public GameBuilderState State {
            get {
                return _gameBuilderState;
            }
        }
		public Camera Camera {
            get {
                return BuilderScreenController.ScreenController.Camera;
            }
        }
		public Transform TapZone {
            get {
                return BuilderScreenController.ScreenController.TapZone;
            }
        }
		public Transform Totem {
            get {
                return BuilderScreenController.ScreenController.Totem;
            }
        }
		public Transform TotemTransform {
            get {
                return BuilderScreenController.ScreenController.TotemTransform;
            }
        }
		public void SetMode(BuilderMode mode)
		{
			_builderMode = mode;
		}
		public bool IsModeNormal()
		{
			return _builderMode == BuilderMode.Normal;
		}
		public bool IsModeFtue()
		{
			return _builderMode == BuilderMode.Ftue;
		}
		private void Start()
		{}
		public void Init() 
        {
            _villagersSpawnManager = GetComponent<BuilderVillagersSpawnManager>();
			_builderAlliesSpawnManager = GetComponent<BuilderAlliesSpawnManager>();
			_notificationSpawnManager = GetComponent<NotificationSpawnManager>();
			_builderCrowRewardSpawnManager = GetComponent<BuilderCrowRewardSpawnManager>();
			_fxBuilderVillagersManager = GetComponent<FXBuilderSpawnManager>();
			_builderVillagersManager = GetComponent<BuilderVillagersManager>();
			_comboTotemManager = new ComboManager();
			_unitsBuilding = new UnitsBuilding();
			_ship = new Ship();
			_secondsLastUnitSound = 0;
			_balancePercentage = 0;
			_freeUnitProduction=false;
			// Unit data must exist before ProduceUnit, UnProduceUnit or SpawnUnitSound index into
			// it.
			InitUnitVariables();
        }
	    public void UpdatePlaying(float incSeconds) {
			_comboTotemManager.UpdateCombo();
	        UpdatePassiveResourceProduction();            
        }
        /// <summary>
        /// StartPlaying the game.
        /// </summary>
        public void StartPlaying() {
            UserManager.Instance.CalculateUnitsWeight();
            _gameBuilderState = GameBuilderState.Playing;
			// Spawners are initialised and subscribed before the villagers spawn.
			_builderAlliesSpawnManager.Init();
			_builderAlliesSpawnManager.AddListeners();
			_villagersSpawnManager.Init();
			_villagersSpawnManager.SpawnAll(ClashOfClickers.UI.BuilderScreenController.ScreenController.BuilderVillagersSpawnPositions);
			// This must come after SpawnAll, because it reads the spawns that were just created.
			_builderVillagersManager.Init(_villagersSpawnManager.GetCurrentBuilderVillagersSpawns(), ClashOfClickers.UI.BuilderScreenController.ScreenController.VillagersFacingInfo);
			_notificationSpawnManager.Init();
			_builderCrowRewardSpawnManager.Init();
			_fxBuilderVillagersManager.Init();
			_fxBuilderVillagersManager.AddListeners();
			_comboTotemManager.Init();
        }

        /// <summary>
        /// Resets the builder villagers
        /// </summary>
        public void ResetBuilderVillagers()
        {
            _builderVillagersManager.InitActivateVillagers(0);
        }
        /// <summary>
        /// Update the game, during the screen transition to/from fight.
        /// </summary>
        public void UpdatePreTransition(float incSeconds) {
        }
        /// <summary>
        /// Update the game, during the screen transition to/from fight.
        /// </summary>
        public void UpdatePostTransition(float incSeconds) {
        }
        /// <summary>
        /// StartPreTransition the game.
        /// </summary>
        public void StartPreTransition() {
            _gameBuilderState = GameBuilderState.PreTransition;
        }
        /// <summary>
        /// StartPostTransition the game.
        /// </summary>
        public void StartPostTransition() {
            // Time-away earnings are granted before the state becomes PostTransition.
            ResumePassiveResourceProduction(); 
            _gameBuilderState = GameBuilderState.PostTransition;            
        }
        /// <summary>
        /// StartPrefight the game.
        /// </summary>
        public void StartGoToPrefight() {
			_gameBuilderState = GameBuilderState.GoToPrefight;
        }
        /// <summary>
        /// StartPrefight.
        /// </summary>
        public void StartPrefight() {
            _gameBuilderState = GameBuilderState.Prefight;
        }
        /// <summary>
        /// Resume the builder games
        /// </summary>
        public void ResumePlaying() {
            _gameBuilderState = GameBuilderState.Playing;
        }
        /// <summary>
        /// Ends the game.
        /// </summary>
        public void EndGame() {
	        // Listeners are removed before the pools are released and the state becomes Stopped.
	        _builderAlliesSpawnManager.RemoveListeners();
	        _fxBuilderVillagersManager.RemoveListeners();
            _gameBuilderState = GameBuilderState.Stopped;
            _builderAlliesSpawnManager.ReleaseAll();
            _villagersSpawnManager.ReleaseAll();
            _fxBuilderVillagersManager.ReleaseAll();
            _builderCrowRewardSpawnManager.ReleaseAll();
        }
        /// <summary>
        /// Calculates the affinity or antagonism percentage.
        /// </summary>
        public float GetAffinityPercentage(GameBuilderManager.BuildingType arq1, GameBuilderManager.BuildingType arq2){
            // Affinity is checked first, so a pair with affinity gets 1.5 even when both types are
            // the same. Otherwise the same type gives 1 and any other pair gives 0.5.
            return (UserManager.Instance.ArquetypeAffinity(arq1,arq2))? 1.5f: 
			(
				((arq1 == GameBuilderManager.BuildingType.A && arq2 == GameBuilderManager.BuildingType.A) || 
				 ( arq1 == GameBuilderManager.BuildingType.B && arq2 == GameBuilderManager.BuildingType.B) || 
				 ( arq1 == GameBuilderManager.BuildingType.C && arq2 == GameBuilderManager.BuildingType.C)) ? 
				 1f : 
				 0.5f
			)
			;
        }
        /// <summary>
        /// Sets the balance signal in the balance bar.
        /// </summary>
        public void SetBalanceSignal(GameObject balanceBar, RectTransform balanceSignal){
            UpdateBalancePercentage();
            float barWidth;
            Vector2 newPosition;
            barWidth = balanceBar.GetComponent<RectTransform>().rect.width;
            newPosition = Vector3.zero;
            // The marker sits at the percentage of the bar's width, shifted left by its own width.
            // For example, at 50% of a 400 bar with a 20 wide signal, x is 180.
            newPosition.x = ((_balancePercentage*barWidth)/100f) - balanceSignal.GetComponent<RectTransform>().rect.width;
            balanceSignal.anchoredPosition = newPosition;
        }
		public void SetBalanceSignal(RectTransform[] signalBalanceanchors,RectTransform balanceSignal){
			UpdateBalancePercentage();
			Vector2 newPosition =  signalBalanceanchors[0].rect.position;
			// 0% places the signal on the first anchor and 100% on the second. At least two
			// anchors are required.
			newPosition = Vector3.Lerp(signalBalanceanchors[0].anchoredPosition,signalBalanceanchors[1].anchoredPosition,_balancePercentage/100f);
			balanceSignal.anchoredPosition = newPosition;
		}
		public void SetBalanceText(Text difficultyText, bool changeColor)
		{
			// The bands are 0 to Hard, then above Hard up to Medium, then above Medium up to 100.
			// A value outside these bands leaves the text and color unchanged.
			if(_balancePercentage >= 0 && _balancePercentage <= EconomyManager.GlobalParameters.BalanceBar_HardLimit)
			{
				difficultyText.text = TextsInGameData.Instance.DIFFICULTY_3;
				if(changeColor)
				difficultyText.color = Color.red;
			}
			else if(_balancePercentage > EconomyManager.GlobalParameters.BalanceBar_HardLimit && _balancePercentage <= EconomyManager.GlobalParameters.BalanceBar_MediumLimit)
			{
				difficultyText.text = TextsInGameData.Instance.DIFFICULTY_2;
				if(changeColor)
				difficultyText.color = Color.yellow;
			}
			else if(_balancePercentage > EconomyManager.GlobalParameters.BalanceBar_MediumLimit && _balancePercentage <= 100)
			{
				difficultyText.text = TextsInGameData.Instance.DIFFICULTY_1;
				if(changeColor)
				difficultyText.color = Color.green;
			}
		}
		/// <summary>
        /// Update the balance percentage.
        /// </summary>
        public void UpdateBalancePercentage(){
                CocDouble powerUser = 0.0;
                // Enemy power starts at 1 rather than 0, so the division still has a nonzero
                // divisor if GetPowerInBattle leaves it unchanged.
                CocDouble powerEnemy = 1.0;
                EconomyManager.Instance.GetPowerInBattle(ref powerUser, ref powerEnemy);
                // A zero enemy power would divide by zero, so it counts as full advantage.
                if (powerEnemy.Equals((CocDouble)0d))
                {
                    _balancePercentage = 100;
                }
                else
                {
                    try {
                       // 50 * user / enemy puts equal powers at the middle of the bar. For
                       // example, user 300 and enemy 300 give 50, user 600 gives 100, and user 150
                       // gives 25. The CocDouble result is parsed as a float, which can overflow
                       // for huge ratios.
                       _balancePercentage = float.Parse(((50f * powerUser)/ powerEnemy).ToStringDouble());
                    }
                    catch (System.OverflowException)
                    {
                        // If parsing overflowed, the number with more digits in its string form is
                        // taken as the larger one, and the bar is pinned to 100 or 0.
                        if (powerUser.ToStringDouble().Length > powerEnemy.ToStringDouble().Length)
                            _balancePercentage = 100;
                        else
                            _balancePercentage = 0;
                    }
                    // The value stays within 0 to 100 so the balance signal never leaves the bar.
                    _balancePercentage = Mathf.Clamp(_balancePercentage, 0f, 100f);
                }
        }
        /// <summary>
        /// Can I got to fight?
        /// </summary>
        public bool CanGoToFight() 
        {
            //Mirar si hay Unidades Activas
            return UserManager.Instance.HasUnits();
        }
        /// <summary>
        /// Can I mark ship as ready to fight?
        /// </summary>
        public bool CanMarkShipAsReady() 
        {
            // we can do this when our power is high enough
            CocDouble powerUser = 0.0;
            CocDouble powerEnemy = 0.0;
            EconomyManager.Instance.GetPowerInBattle(ref powerUser, ref powerEnemy);
            // Powers that are exactly equal do not count as ready.
            return powerUser > powerEnemy;
        }
        /// <summary>
        /// Can I produce more units?
        /// </summary>
        public bool CanProduceUnit(int buildingLevel, int unitAmount) 
        {
            // Free production skips the cost check but not the strength cap. For example, strength
            // 8, amount 3 and a cap of 10 is refused. The cost is priced at the ship's current
            // level and multiplied by amount.
            return ((UserManager.Instance.Resource1 >= EconomyManager.Instance.GetFinalBuildingCostAtLevel(UserManager.Instance.Ship.CurrentLevel, true) * unitAmount) || _freeUnitProduction)  && (UserManager.Instance.Strength + unitAmount <= EconomyManager.Instance.GetShipStrengthCurrentLevel());
        }

        /// <summary>
        /// Can produce soul
        /// </summary>
        /// <param name="buildingLevel"></param>
        /// <returns></returns>
        public bool HaveResourcesToProduceUnit(int buildingLevel)
        {
            return UserManager.Instance.Resource1 >= EconomyManager.Instance.GetFinalBuildingCostAtLevel(UserManager.Instance.Ship.CurrentLevel, true);
        }

        /// <summary>
        /// Produce an army unit
        /// </summary>
        public void ProduceUnit(GameBuilderManager.BuildingType type,int amount, CocDouble prodResource1, int strengthUnit, float unitWeight)
        {
			
	        // When production is not free, or the player still has some resource, the charge is
	        // capped at what the player holds. Free production with an empty balance charges
	        // nothing. Strength always grows by strengthUnit * amount. Produce charges the cost
	        // per unit times amount, so the cap compares the whole batch and splits the balance.
	        if (!_freeUnitProduction || UserManager.Instance.Resource1>0.0)
		        if (UserManager.Instance.Resource1 > prodResource1 * amount)
			        _unitsBuilding.Produce(type, amount, prodResource1, strengthUnit*amount);
		        else
				{
					// This branch also covers a balance exactly equal to the cost, where it
					// charges the same amount.
					_unitsBuilding.Produce(type, amount, UserManager.Instance.Resource1 / amount, strengthUnit*amount);
				}
	        else
		        _unitsBuilding.Produce(type, amount, 0.0, strengthUnit*amount);
	        
	        
	        UserManager.Instance.ModifyTotalUnitsWeight(amount, unitWeight);
			// The cast to an index relies on A, B and C being 0, 1 and 2, in the same order as the
			// entries built in InitUnitVariables.
			_builderAlliesSpawnManager.SpawnTowardsShip(unitVariables[(int)type].UnitPoolObjType);			
            NotifyOnProduceUnits();
            // Update the balance bar, if any.
            ClashOfClickers.UI.BuilderHUDScreenController.ScreenController.UpdateBalanceSignal();
            BuilderScreenController.ScreenController.ResetBalanceTime();
            BuilderScreenController.ScreenController.ActivateBalanceCountDown();
            SpawnUnitSound (type);
         }

        /// <summary>
        /// Deletes all the recruited units
        /// </summary>
        public CocDouble UnProduceAllUnits(bool returnUnitCost)
        {
            CocDouble resourcesRecovered = new CocDouble();
			// Each type is removed in full, using the amounts and weights held at this moment. The
			// refunds are summed.
			resourcesRecovered += UnProduceUnit(GameBuilderManager.BuildingType.A, UserManager.Instance.UnitAWeight, (int)UserManager.Instance.UnitAAmount, returnUnitCost);
			resourcesRecovered += UnProduceUnit(GameBuilderManager.BuildingType.B, UserManager.Instance.UnitBWeight, (int)UserManager.Instance.UnitBAmount, returnUnitCost);
			resourcesRecovered += UnProduceUnit(GameBuilderManager.BuildingType.C, UserManager.Instance.UnitCWeight, (int)UserManager.Instance.UnitCAmount, returnUnitCost);

			// This is raised even when nothing was removed, in which case it carries zero.
			if (OnAllUnitsUnProduced != null)
				OnAllUnitsUnProduced(resourcesRecovered);
            
	        return resourcesRecovered;
        }
        /// <summary>
        /// Unproduce an army unit
        /// </summary>
        public CocDouble UnProduceUnit(GameBuilderManager.BuildingType type, float unitWeight, int amount = 1, bool shouldRecoverResources = true) {

            // The refund per unit is the ship-level cost, or zero when the caller asks for no
            // refund.
            CocDouble recoveredSoul = shouldRecoverResources ? EconomyManager.Instance.GetFinalBuildingCostAtLevel(UserManager.Instance.Ship.CurrentLevel, true) : (CocDouble)0d;
            CocDouble resouceRecovered = recoveredSoul * amount;
            // Removal runs only in Playing or Prefight, and only when the player holds at least
            // amount units of that type.
            if (CanUnProduceUnit(type, amount))
            {
                _unitsBuilding.UnProduce(type, amount, recoveredSoul, amount);
                _builderAlliesSpawnManager.SpawnTowardsBuilding(unitVariables[(int)type].UnitPoolObjType);
                UserManager.Instance.ModifyTotalUnitsWeight(-amount, unitWeight);
                NotifyOnUnproduceUnits();
            }

            // The refund is computed before the state and amount check, so the caller receives it
            // whether or not units were removed.
            return resouceRecovered;
        }

        /// <summary>
        /// Generate resources from tapping the character
        /// </summary>
        public CocDouble GenerateResourceTap() {
          
            // Tap income uses the current combo level's multiplier, including the combo booster.
            float finalMultiplier = ComboTotemResource1Multiplier( _comboTotemManager.ComboLv);
            CocDouble resource = EconomyManager.Instance.GetActiveResourceGeneration(finalMultiplier);
            // Tap income counts toward the back-prestige total and runs the economy check
            // immediately.
            UpdateResource1(resource, true);
            if(OnActiveResourceProduced != null)
            {
                OnActiveResourceProduced(resource);
            }
            return resource;
        }

        /// <summary>
        /// Update all the physical and displayed resources, plus updating economy.
        /// </summary>
        public void ModifyResource1(CocDouble amount, bool updateBackPrestige = false, bool updateEconomyNotify = true) {
            // Modify* methods only record which economy check to run later. The Update* variants
            // pass false here and run the check immediately.
            UserManager.Instance.ModifyResource1(amount);
            if (updateBackPrestige)
                UserManager.Instance.ModifyBackPrestigeResource1(amount);

            // Notify to economic system that there has been an alteration.
            if (updateEconomyNotify)
            {
                EconomyManager.Instance.SetLastEconomyNotify(EconomyManager.Instance.CheckIfC1EconomyChanged);
            }
        }

        /// <summary>
        /// Update all the physical and displayed resources, plus directly updating the parameter economy.
        /// </summary>
        public void UpdateResource1(CocDouble amount, bool updateBackPrestige = false) {
            ModifyResource1(amount, updateBackPrestige, false);
            EconomyManager.Instance.CheckIfC1EconomyChanged();
        }

        /// <summary>
        /// Update all the physical and displayed resources.
        /// </summary>
        public void ResetResource1()
        {
            UserManager.Instance.ResetResource1();
            EconomyManager.Instance.CheckIfC1EconomyChanged();
        }

        /// <summary>
        /// Update all the physical and displayed resources, plus updating economy.
        /// </summary>
        public void ModifyResource2(CocDouble amount, bool updateTotal, bool updateBackPrestige, string source, bool updateEconomyNotify = true) {
            UserManager.Instance.ModifyResource2(amount, source);
            if (updateTotal)
                UserManager.Instance.ModifyResource2Total(amount);
            if (updateBackPrestige)
                UserManager.Instance.ModifyBackPrestigeResource2(amount);

            // Notify to economic system that there has been an alteration.
            if (updateEconomyNotify)
            {
                EconomyManager.Instance.SetLastEconomyNotify(EconomyManager.Instance.CheckIfC2EconomyChanged);
            }
            if (OnResource2Changed != null)
                OnResource2Changed(amount);
        }

        /// <summary>
        /// Update all the physical and displayed resources, plus directly updating the parameter economy.
        /// </summary>
        public void UpdateResource2(CocDouble amount, bool updateTotal, bool updateBackPrestige, string source) {
            ModifyResource2(amount, updateTotal, updateBackPrestige, source, false);
            EconomyManager.Instance.CheckIfC2EconomyChanged();
        }

        /// <summary>
        /// Update all the physical and displayed resources
        /// </summary>
        public void ResetResource2()
        {
            UserManager.Instance.ResetResource2();
            EconomyManager.Instance.CheckIfC2EconomyChanged();
        }

        /// <summary>
        /// Update all the physical and displayed resources 3 hard, plus updating economy.
        /// </summary>
        public void ModifyResource3Hard(CocDouble amount, string source, bool updateEconomyNotify = true) {
            UserManager.Instance.ModifyResource3Hard(amount, source);

            // Notify to economic system that there has been an alteration.
            if (updateEconomyNotify)
            {
                EconomyManager.Instance.SetLastEconomyNotify(EconomyManager.Instance.CheckIfHCEconomyChanged);
            }
        }

        /// <summary>
        /// Update all the physical and displayed resources, plus directly updating the parameter economy.
        /// </summary>
        public void UpdateResource3Hard(CocDouble amount,string source) {
            ModifyResource3Hard(amount, source, false);
            EconomyManager.Instance.CheckIfHCEconomyChanged();
        }

        /// <summary>
        /// Update all the physical and displayed resources and the total profit (when prestiging) if specified.
        /// </summary>
        public void ModifyPrestigePoints(CocDouble amount, bool updateTotal, bool updateEconomyNotify = true) {
            UserManager.Instance.ModifyPrestigePoints(amount);
            if (updateTotal)
                UserManager.Instance.ModifyLifetimePrestigePoints(amount);
            // Only decreases raise the spent event, and they pass the positive amount. For
            // example, -30 reports 30.
            if (amount < 0){
                if (OnPrestigePointsSpent != null)
                    OnPrestigePointsSpent(-amount);
            }
            // Notify to economic system that there has been an alteration
            if (updateEconomyNotify)
            {
                EconomyManager.Instance.SetLastEconomyNotify(EconomyManager.Instance.CheckIfPPEconomyChanged);
            }
        }

        /// <summary>
        /// Update all the physical and displayed resources and the total profit (when prestiging) if specified.
        /// </summary>
        public void UpdatePrestigePoints(CocDouble amount, bool updateTotal) {
            ModifyPrestigePoints(amount,updateTotal, false);
            EconomyManager.Instance.CheckIfPPEconomyChanged();
        }
        /// <summary>
        /// Allow or not generation on buildings.
        /// </summary>
        public void AllowGenerationOnBuildings(bool[] allowGenerationOnBuilding, bool updateUI = true) {
            UserManager.Instance.AllowBuildings = allowGenerationOnBuilding;
            if (updateUI == true)
                NotifyOnAllowGenerationOnBuildings(this, EventArgs.Empty);
        }
        /// <summary>
        /// Allow or not builder menu lock.
        /// </summary>
        public void AllowBuilderMenu(bool[] allowBuilderMenu, bool updateLockSprites = true) {
            UserManager.Instance.AllowBuilderMenu = allowBuilderMenu;
            if (updateLockSprites == true)
            NotifyOnAllowBuilderMenu(this, EventArgs.Empty);
        }
        /// <summary>
        /// Allow or not fremium bar.
        /// </summary>
        public void AllowFremiumBar(bool[] allowFremiumBar) {
            UserManager.Instance.AllowFremiumBar = allowFremiumBar;
            NotifyOnAllowFremiumBar(this, EventArgs.Empty);
        }
        /// <summary>
        /// Allow or not builder menu notification.
        /// </summary>
        public void NotificationBuilderMenu(bool[] notificationBuilderMenu) {
            UserManager.Instance.NotificationBuilderMenu = notificationBuilderMenu;
            NotifyOnNotificationBuilderMenu(this, EventArgs.Empty);
        }
        /// <summary>
        /// Allow or not builder menu notification.
        /// </summary>
        public void NotificationBuilderMenu(UserManager.BuilderButtonType mainMenuButtonType, bool hasNotification) {
            
        	// Listeners are notified only when the flag actually changes.
        	if(UserManager.Instance.NotificationBuilderMenu[(int)mainMenuButtonType] != hasNotification)
            {
                UserManager.Instance.NotificationBuilderMenu[(int)mainMenuButtonType] = hasNotification;
                NotifyOnNotificationBuilderMenu(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// This function is executed from the BuilderAlliesSpawnManager.
        /// </summary>
        public void NotifyBoardBuilderAlly(BuilderUnits sender) {
            if (OnBoardBuilderAlly != null)
                OnBoardBuilderAlly(sender, EventArgs.Empty);
        }

        /// <summary>
        /// This function is executed from the PassiveResourceManager.
        /// </summary>
        public void NotifyVisualGenerationOrb(CocDouble numberOrbs) {
            if (OnPassiveResourceProduced != null)
                OnPassiveResourceProduced(numberOrbs);
        }

        /// <summary>
        /// This function is executed from the BigOrbController when the orb has been caught by the animation.
        /// </summary>
        public void NotifyBigOrbGeneration(CocDouble numberOrbs) {
            if (OnBigOrbGeneration != null)
                OnBigOrbGeneration(numberOrbs);
        }

        /// <summary>
        /// This function is executed from the BigOrbController when the orb has been caught by the animation.
        /// </summary>
        public void NotifyBigC2Generation(CocDouble numberOrbs) {
            if (OnBigC2Generation != null)
                OnBigC2Generation(numberOrbs);
        }

        /// <summary>
        /// This function notifies when the user has resources to buil left to recruit the next unit, but cannot recruit due to blocks on the upper limit of soul and unit count
        /// </summary>
        public void NotifyCanProduceUnitNextTime(bool canProduceUnitNextTime) {
            if (OnCanProduceUnitNextTime != null)
                OnCanProduceUnitNextTime(canProduceUnitNextTime);
        }
		/// <summary>
        /// This function listens the CloseReward event
        /// </summary>
        public void NotifyCloseReward(object sender, EventArgs e)
        {
            if (OnCloseReward != null)
                OnCloseReward(sender, e);
        }
        /// <summary>
        /// This function is executed from the lock from building.
        /// </summary>
        public void NotifyOnAllowGenerationOnBuildings(object sender, EventArgs e) {
            if (OnAllowGenerationOnBuildings != null)
                OnAllowGenerationOnBuildings(sender, e);
        }
        /// <summary>
        /// This function is executed from the lock from building.
        /// </summary>
        public void NotifyOnAllowBuilderMenu(object sender, EventArgs e) {
            if (OnAllowBuilderMenu != null)
                OnAllowBuilderMenu(sender, e);
        }
        /// <summary>
        /// This function is executed from the lock from fremium bars.
        /// </summary>
        public void NotifyOnAllowFremiumBar(object sender, EventArgs e) {
            if (OnAllowFremiumBar != null)
                OnAllowFremiumBar(sender, e);
        }
        /// <summary>
        /// This function is executed from the notification from building.
        /// </summary>
        public void NotifyOnNotificationBuilderMenu(object sender, EventArgs e) {
            if (OnNotificationBuilderMenu != null)
                OnNotificationBuilderMenu(sender, e);
        }
        /// <summary>
        /// This function is executed when the units are produced.
        /// </summary>
        private void NotifyOnProduceUnits() {
            if (OnProduceUnits != null)
                OnProduceUnits();
        }

        /// <summary>
        /// This function is executed when a set of units are unproduced.
        /// </summary>
        private void NotifyOnUnproduceUnits()
        {
            if (OnUnproduceUnits != null)
                OnUnproduceUnits();
        }
        
        /// <summary>
        /// This function is executed from the presige button.
        /// </summary>
        public void NotifyOnPrestige(object sender, EventArgs e) {
            if (OnPrestige != null)
                OnPrestige(sender,e);
        }
        /// <summary>
        /// This function is executed from the crow manager when you tap on the crow.
        /// </summary>
        public void NotifyOnCrowTapped() {
            if (OnCrowTapped != null)
                OnCrowTapped();
        }
       /// <summary>
        /// This function is executed from the Crow class.
        /// </summary>
        public void NotifyOnCrowEnd(Crow sender, bool tapped) {
            if (OnCrowEnd != null)
                OnCrowEnd(sender, new CrowEndEventArgs(sender.Id, tapped));
        }
        /// <summary>
        /// This function is executed from the prefight button.
        /// </summary>
        public void NotifyOnPrefightActive() {
            if (OnPrefightActive != null)
                OnPrefightActive(this, EventArgs.Empty);
        }
        /// <summary>
        /// This function is executed from the prestige button.
        /// </summary>
        public void NotifyPrestigeStartAnim() {
            if (OnPrestigeStartAnim != null)
                OnPrestigeStartAnim(this, EventArgs.Empty);
        }
        /// <summary>
        /// This function is executed from the prestige button.
        /// </summary>
        public void NotifyChangeHorgrAnimationBegin() {
            if (OnChangeHorgrAnimationBegin != null)
                OnChangeHorgrAnimationBegin(this, EventArgs.Empty);
        }
        /// <summary>
        /// This function is executed from the prestige button.
        /// </summary>
        public void NotifyPrestigeEndAnim() {
            if (OnPrestigeEndAnim != null)
                OnPrestigeEndAnim(this, EventArgs.Empty);
        }
		/// <summary>
        /// This function is executed when a page is closed when a section in the shop is requested
        /// </summary>
        public void NotifyOnCloseShopPage() {
            if (OnCloseShopPage != null)
                OnCloseShopPage();
        }
		
        /// <summary>
        /// This function is executed when the units upgrades menu is closed
        /// </summary>
        public void NotifyOnCloseUpgrades() {
			if (OnCloseUpgradesMenu != null)
                OnCloseUpgradesMenu();
        }
        /// <summary>
        /// This function is executed when the units upgrades menu is opened
        /// </summary>
        public void NotifyOnOpenUpgrades() {
			if (OnOpenUpgradesMenu != null)
                OnOpenUpgradesMenu();
        }
        /// <summary>
        /// Informs about the offline earnings generated while the player was away
        /// </summary>
        public void CheckForOfflineEarnings(bool showPopup)
        {
            if (IsModeNormal() && !CocTutorialManager.Instance.IsRunningFreeTutorial)
            {
                // Offline minutes are added to the stored total rather than replacing it, so
                // minutes not yet claimed carry over until a grant resets them to zero.
                UserManager.Instance.MinutesOffline += UserManager.Instance.GetOfflineMinutes();
                // Nothing is granted unless the time away exceeds the configured minimum and the
                // earnings are positive.
                if (UserManager.Instance.MinutesOffline > EconomyManager.GlobalParameters.MinMinutesOffline && GetOfflineC1Earnings() > (CocDouble)0d)
                {
                    if (showPopup && !CocTutorialManager.Instance.IsRunningFreeTutorial)
                    {
                        if (UserManager.Instance.IsRewardPending)
                        {
                            // Unsubscribing before subscribing keeps a single handler even if this
                            // runs more than once while a reward is pending.
                            BuilderGachaScreenController.OnGachaScreenDeactivate -= OnGachaScreenDeactivateHandler;
                            BuilderGachaScreenController.OnGachaScreenDeactivate += OnGachaScreenDeactivateHandler;
                        }
                        else
                        {
                            ClashOfClickers.UI.PopupsScreenController.GetAndShowPopup(ClashOfClickers.UI.PopupsScreenController.OfflineEarningsPopup, true, true, null);
                        }
                    }
                    else
                    {
                        // Without the popup, the earnings are granted at once and the offline
                        // minutes are cleared.
                        GiveRemainingPassiveEarnings();
                    }
                }
            }
        }

        /// <summary>
        /// Show offline earnings popup after gacha close
        /// </summary>
        private void OnGachaScreenDeactivateHandler(object o, EventArgs e)
        {
            // The handler removes itself, so the popup opens only once per gacha close.
            BuilderGachaScreenController.OnGachaScreenDeactivate -= OnGachaScreenDeactivateHandler;
            ClashOfClickers.UI.PopupsScreenController.GetAndShowPopup(ClashOfClickers.UI.PopupsScreenController.OfflineEarningsPopup, true, true, null);
        }
        /// <summary>
        /// Get the offline C1 earnings.
        /// </summary>
        public CocDouble GetOfflineC1Earnings() 
        {
            // A booster bonus of 0.2 turns 1800 into 2160. The booster-only share below would then
            // be 360, so the two parts add up to this total.
            return (1 + BoosterManager.Instance.GetBonusValue(DocBooster.EnumType.ExtraOfflineEarnings)) * GetOfflineC1EarningsWithoutBoosters();
		}
        /// <summary>
        /// Get the offline C1 earnings.
        /// </summary>
        public CocDouble GetOfflineC1EarningsWithoutBoosters() 
        {
            // Per-second passive output at multiplier 1 is multiplied by the offline seconds and
            // the offline modifier. For example, 2 per second over 10 minutes with a 0.5 modifier
            // gives 2 * 600 * 1.5 = 1800.
            return GetPassiveResourceGeneration(1f) * ((float)UserManager.Instance.MinutesOffline * 60f) * (1 + BehaviourModifiersManager.Instance.OfflineProductionModifierValue);
		}
        /// <summary>
        /// Get the offline C1 earnings produced by boosters
        /// </summary>
        public CocDouble GetBoosterOfflineC1Earnings()
        {
            return BoosterManager.Instance.GetBonusValue(DocBooster.EnumType.ExtraOfflineEarnings) * GetOfflineC1EarningsWithoutBoosters();
        }

        /// <summary>
        /// Generates the offline earnings
        /// </summary>
        public void GenerateOfflineEarnings(bool doubleEarnings = false)
        {
            CocDouble offlineC1Earnings = GetOfflineC1Earnings();
            // The doubled amount is what is granted, announced and reported to listeners.
            offlineC1Earnings = doubleEarnings ? offlineC1Earnings * 2 : offlineC1Earnings;
            if (offlineC1Earnings > (CocDouble)0d)
            {
                GenerateResource1(offlineC1Earnings, UserManager.Instance.Resource1);
                NotifyBigOrbGeneration(offlineC1Earnings);
                AudioManager.Instance.PlayAudio(Sounds.AudioUIOfflineOrbs);
                // Offline minutes are cleared only when something was actually granted.
                UserManager.Instance.MinutesOffline = 0;
                
				if (OnOfflineEarningsGiven != null)
					OnOfflineEarningsGiven(offlineC1Earnings);
            }
        }

        /// <summary>
        /// Generates the offline earnings
        /// </summary>
        public void GiveRemainingPassiveEarnings()
        {
            CocDouble offlineC1Earnings = GetOfflineC1Earnings();
			// Unlike GenerateOfflineEarnings, this path is never doubled.
			UpdateResource1(offlineC1Earnings, true);
            UserManager.Instance.MinutesOffline = 0;
            NotifyVisualGenerationOrb(offlineC1Earnings);
        }

        /// <summary>
        /// Set double attack state into the user
        /// </summary>
        public void SetFreeUnitProduction(bool freeUnitProduction)
        {
            _freeUnitProduction = freeUnitProduction;

        }
        /// <summary>
        /// Get the total multiplier (the combo level and the booster value)
        /// </summary>
        /// <returns>Final multiplier speed</returns>
        public float ComboTotemResource1Multiplier(int comboLv) 
        {
            // A combo level of 0 or less ignores the combo booster.
            float extraComboMultiplier = comboLv <= 0 ? 1f: 1.0f + BoosterManager.Instance.GetBonusValue(DocBooster.EnumType.ExtraComboGeneration);
            // A bonus of -1 would zero the multiplier, so it falls back to 1, the same as having
            // no booster.
            if (Mathf.Approximately(extraComboMultiplier, 0.0f))
            {
                extraComboMultiplier = 1.0f; // Equivalent to NO BOOSTER
            }

            return extraComboMultiplier * EconomyManager.Instance.ComboTotem.Resource1Multiplier(comboLv);
		}

        /// <summary>
        /// Gets the unit difficulty.
        /// </summary>
        public GameBuilderManager.UnitDifficulty GetUnitDifficulty(GameBuilderManager.BuildingType unitType) {
            float estimatedEnemyPower;
            float power = 0;

            // Estimated diff for all enemies
            estimatedEnemyPower = 1f;

            // Calculating power percentage for different unitTypes
            if (unitType == BuildingType.A)
            {
                // The unit weight is read as that unit type's power. An unknown type keeps power
                // 0, which gives Disadvantage.
                power = UserManager.Instance.UnitAWeight;
            }
            else if (unitType == BuildingType.B)
            {
                power = UserManager.Instance.UnitBWeight;
            }
            else if (unitType == BuildingType.C)
            {
                power = UserManager.Instance.UnitCWeight;
            }

            // With the enemy estimate fixed at 1, the neutral zone is 1/3. Below 0.833 gives
            // Disadvantage, from 0.833 up to but not including 1.167 gives Neutral, and 1.167 or
            // more gives Advantage.
            float neutralZone = estimatedEnemyPower / 3f;

            if (power < 0.5f +neutralZone)
                return GameBuilderManager.UnitDifficulty.Disadvantage;

            if (power >= 0.5f +neutralZone  && power < 1.5f -neutralZone)
                return GameBuilderManager.UnitDifficulty.Neutral;

            if (power >= 1.5f -neutralZone)
                return GameBuilderManager.UnitDifficulty.Advantage;


            // This return is reached only when power is NaN, because every comparison above is
            // then false.
            return GameBuilderManager.UnitDifficulty.Neutral;
        }

        /// <summary>
        /// Gets the best unit.
        /// </summary>
        public GameBuilderManager.BuildingType GetBestUnit() {
            // A wins over B when both have the advantage. C is returned whenever neither A nor B
            // has it, even if C itself is at a disadvantage.
            if (GetUnitDifficulty(GameBuilderManager.BuildingType.A) == GameBuilderManager.UnitDifficulty.Advantage)
                return GameBuilderManager.BuildingType.A;
            
            if (GetUnitDifficulty(GameBuilderManager.BuildingType.B) == GameBuilderManager.UnitDifficulty.Advantage)
                return GameBuilderManager.BuildingType.B;
            
            // By default, we return C
            return GameBuilderManager.BuildingType.C;
        }
        /// <summary>
        /// Can I unproduce a unit from a building type?
        /// </summary>
        public bool CanUnProduceUnit(GameBuilderManager.BuildingType buildingType, int amount) {
            // Units can be removed only while playing or in prefight. Every other state refuses.
            if (_gameBuilderState == GameBuilderState.Playing || _gameBuilderState == GameBuilderState.Prefight)
            {
                if (buildingType == BuildingType.A)
                    return UserManager.Instance.UnitAAmount >= amount;
                else if (buildingType == BuildingType.B)
                    return UserManager.Instance.UnitBAmount >= amount;
                else if (buildingType == BuildingType.C)
                    return UserManager.Instance.UnitCAmount >= amount;
            }
            return false;
        }

        public void GoToShop(string sectionIdToFocus = null)
        {
            // Close the open popups.
            ClashOfClickers.UI.PopupsScreenController.CloseAllPopUps();
            // If the collection is opened, Close it.
            if (CocScreenManager.Instance.IsScreenVisible<ClashOfClickers.UI.BuilderSkillTreeScreenController>())
            {
                CocScreenManager.Instance.CloseScreen(ClashOfClickers.UI.BuilderSkillTreeScreenController.ScreenController);
            }
            // If the merchant screen is opened, Close it.
            if (CocScreenManager.Instance.IsScreenVisible<ClashOfClickers.UI.BuilderMerchantScreenController>())
            {
                CocScreenManager.Instance.CloseScreen(BuilderMerchantScreenController.ScreenController);
            }
            if (CocScreenManager.Instance.IsScreenVisible<ClashOfClickers.UI.BuilderPanelMissionsScreenController>())
            {
                CocScreenManager.Instance.CloseScreen(BuilderPanelMissionsScreenController.ScreenController);
            }
            if (CocScreenManager.Instance.IsScreenVisible<ClashOfClickers.UI.BuilderPrefightScreenController>())
            {
                // The prefight popup is closed only when the hero info screen is showing, and
                // before the prefight screen itself is closed.
                if (CocScreenManager.Instance.IsScreenVisible<ClashOfClickers.UI.BuilderHeroInfoScreenController>())
                {
                    CocScreenManager.Instance.CloseScreen((int)CocScreenManager.ScreenOrder.BUILDER_HERO_INFO);
                }
                BuilderHUDScreenController.ScreenController.GoBackFromPrefight();
                // If the prefight screen is opened, Close it.
                CocScreenManager.Instance.CloseScreen((int)CocScreenManager.ScreenOrder.PREFIGHT_SCREEN);
            }

            // The shop can be open:
            // check if we need to focus on a section
            if (sectionIdToFocus != null && CocScreenManager.Instance.IsScreenVisible<BuilderShopMainScreenController>())
            {
                BuilderShopMainScreenController.ScreenController.FocusOn(sectionIdToFocus);
            }
            else
            {
                // A null section clears any focus left from an earlier request.
                BuilderShopMainScreenController.SectionIdToFocusOnNextActivation = sectionIdToFocus;
                BuilderHUDMenuScreenController.ScreenController.OpenOrCloseShopMenu(false);
            }
        }

        public bool IsGameInTransition()
        {
            // This reads the singleton instance rather than this object. GoToPrefight counts as a
            // transition, while Prefight does not.
            return (GameBuilderManager.Instance.State == GameBuilderState.GoToPrefight)
                || (GameBuilderManager.Instance.State == GameBuilderState.PreTransition)
                || (GameBuilderManager.Instance.State == GameBuilderState.PostTransition);
        }

        /// <summary>
        /// Calculate the passive resource generation.
        /// </summary>
        public CocDouble GetPassiveResourceGeneration(float combo = 0.0f) 
        {
            return EconomyManager.Instance.GetPassiveResourceGeneration(combo);
		}

        /// <summary>
        /// Generated resources
        /// </summary>
        private void GenerateResource1(CocDouble amount,CocDouble previousAmount) {

            UpdateResource1(amount, true);
        }
		
        /// <summary>
        /// Update the passive resource production
        /// </summary>
        private void UpdatePassiveResourceProduction() {
			
            // The timer grows by PassiveFrequencyProduction per second and fires when it reaches
            // 1, so the setting is the number of batches a second. For example, with a value of 2
            // and 0.016 s frames it adds 0.032 per frame and reaches 1 after about 31 frames.
            _passiveResourceProductionTime += EconomyManager.GlobalParameters.PassiveFrequencyProduction * Time.deltaTime;
            // When a tick fires, only one batch is generated, even if a long frame pushed the
            // timer well past the threshold.
            if (_passiveResourceProductionTime >= 1f) {
                CocDouble resource1 = GetPassiveResourceGeneration(ComboTotemResource1Multiplier(_comboTotemManager.ComboLv));
                if(resource1 > (CocDouble)0d)
                {
                    GenerateResource1(resource1, UserManager.Instance.Resource1);
                    NotifyVisualGenerationOrb(resource1);
                }
                // The timer resets to zero rather than subtracting the threshold, so any overshoot
                // from the last frame is dropped.
                _passiveResourceProductionTime = 0f;
            }
        }
        /// <summary>
        /// Resumes the production of passive resource
        /// </summary>
        private void ResumePassiveResourceProduction()
        {
            TimeSpan ts = TimeUtil.Instance.Now().Subtract(UserManager.Instance.LastBuilderSessionDate);
            float totalSeconds = (float)ts.TotalSeconds; 
            // The time since the last builder session is passed where the combo level's multiplier
            // normally goes. The base generation is computed at combo 0 scaled by the elapsed
            // seconds, and the result is then multiplied by the current combo multiplier.
            CocDouble resource1 = GetPassiveResourceGeneration(ComboTotemResource1Multiplier( 0 ) * totalSeconds);
			
            
            GenerateResource1(resource1 * ComboTotemResource1Multiplier( _comboTotemManager.ComboLv)  , UserManager.Instance.Resource1);
        }

        /// <summary>
        /// Spawns the sound of unit creation
        /// </summary>
        private void SpawnUnitSound(GameBuilderManager.BuildingType type)
        {
            // The sound is throttled to at most one every 0.6 s of unscaled time, so it still
            // plays when the game is paused or slowed.
            if (Time.unscaledTime - _secondsLastUnitSound > 0.6f)
            {
                // The upper bound is exclusive, so the variation is 0 to 2, and each unit's
                // creation sound array needs at least three entries.
                int variation = UnityEngine.Random.Range(0, 3);
                AudioManager.Instance.PlayAudioNewInstance(unitVariables[(int)type].AudioUnitCreation[variation], 1f);
                _secondsLastUnitSound = Time.unscaledTime;
            }
        }


        private class UnitVariable
        {
            public UnitVariable(PoolObjType unitPoolObjType, AudioController[] audioUnitCreation)
            {
                UnitPoolObjType = unitPoolObjType;
                AudioUnitCreation = audioUnitCreation;
            }

            public PoolObjType UnitPoolObjType
            {
                get;
                private set;
            }

            public AudioController[] AudioUnitCreation
            {
                get;
                private set;
            }
        }
        /// <summary>
        /// Initializes the data of each type of unit, so it's easier to manage by indices
        /// </summary>
        private void InitUnitVariables()
        {
            // The order must follow the BuildingType values, because entries are looked up by
            // (int)type.
            unitVariables = new UnitVariable[]
            {
                new UnitVariable(PoolObjType.BuilderAllyA, Sounds.AudioUnitACreation),
                new UnitVariable(PoolObjType.BuilderAllyB, Sounds.AudioUnitBCreation),
                new UnitVariable(PoolObjType.BuilderAllyC, Sounds.AudioUnitCCreation)
            };
        }

        // Logic for each type of unit
        private UnitVariable[] unitVariables;

        #region Events

        /// <summary>
        /// This handler responds to the OnActiveResourceProduced method 
        /// </summary>
        public delegate void ActiveOnlineResourceProducedEventHandler(CocDouble amount);

        /// <summary>
        /// This handler responds to the OnOfflineEarningsGiven method 
        /// </summary>
        public delegate void OfflineEarningsGivenEventHandler(CocDouble amount);
        
        /// <summary>
        /// This method is executed when resource 1 is produced by tapping.
        /// </summary>
        public event ActiveOnlineResourceProducedEventHandler OnActiveResourceProduced = delegate { };

        /// <summary>
        /// This method is executed after we get offline earnings 
        /// </summary>
        public event OfflineEarningsGivenEventHandler OnOfflineEarningsGiven = delegate { };

        /// <summary>
        /// This handler responds to the BoardBuilderAlly method 
        /// </summary>
        public delegate void BoardBuilderAllyEventHandler(BuilderUnits sender, EventArgs e);
        /// <summary>
        /// This method is executed from the BuilderAllies.
        /// </summary>
        public event BoardBuilderAllyEventHandler OnBoardBuilderAlly;
        
        /// <summary>
        /// This handler responds to the OnPassiveResourceProduced method 
        /// </summary>
        public delegate void PassiveGenerationOrbEventHandler(CocDouble numberOrbs);
        /// <summary>
        /// This method is executed from the PassiveGenerationOrbEventHandler.
        /// </summary>
        public event PassiveGenerationOrbEventHandler OnPassiveResourceProduced;

        /// <summary>
        /// This handler responds to the OnBigOrbGeneration method 
        /// </summary>
        public delegate void BigOrbGenerationEventHandler(CocDouble numberOrbs);
        /// <summary>
        /// This method is executed when a big orb has been generated.
        /// </summary>
        public event BigOrbGenerationEventHandler OnBigOrbGeneration;

        /// <summary>
        /// This handler responds to the OnBigC2Generation method 
        /// </summary>
        public delegate void BigC2GenerationEventHandler(CocDouble numberOrbs);
         /// <summary>
        /// This method is executed when a big resource 2 orb has been generated.
        /// </summary>
        public event BigC2GenerationEventHandler OnBigC2Generation;

        /// <summary>
        /// This handler responds to the OnCanProduceUnitNextTime method 
        /// </summary>
        public delegate void CanProduceUnitNextTimeEventHandler(bool canProduceUnitNextTime);
        /// <summary>
        /// This method is executed when it is known whether the next unit can be recruited.
        /// </summary>
        public event CanProduceUnitNextTimeEventHandler OnCanProduceUnitNextTime;

        /// <summary>
        /// This handler responds to the OnCloseReward method 
        /// </summary>
        public delegate void CloseRewardEventHandler(object sender, EventArgs e);
		/// <summary>
        /// This method is executed from the CloseReward.
        /// </summary>
        public event CloseRewardEventHandler OnCloseReward;

        /// <summary>
        /// This handler responds to the OnUserUpdated method 
        /// </summary>
        public delegate void AllowGenerationBuildingsEventHandler(object sender, EventArgs e);
        /// <summary>
        /// This method is executed when the UserInstance is updated.
        /// </summary>
        public event AllowGenerationBuildingsEventHandler OnAllowGenerationOnBuildings;

        /// <summary>
        /// This handler responds to the OnUserUpdated method 
        /// </summary>
        public delegate void AllowGenerationBuilderMenuHandler(object sender, EventArgs e);
        /// <summary>
        /// This method is executed when the UserInstance is updated.
        /// </summary>
        public event AllowGenerationBuilderMenuHandler OnAllowBuilderMenu;

        /// <summary>
        /// This handler responds to the OnAllowFremiumBar method 
        /// </summary>
        public delegate void AllowFremiumBarHandler(object sender, EventArgs e);
        /// <summary>
        /// This method is executed when the UserInstance is updated.
        /// </summary>
        public event AllowFremiumBarHandler OnAllowFremiumBar;

        /// <summary>
        /// This handler responds to the OnNotificationBuilderMenu method 
        /// </summary>
        public delegate void NotificationBuilderMenuHandler(object sender, EventArgs e);
        /// <summary>
        /// This method is executed when the UserInstance is updated.
        /// </summary>
        public event NotificationBuilderMenuHandler OnNotificationBuilderMenu;

        /// <summary>
        /// This handler responds to the OnProduceUnits method 
        /// </summary>
        public delegate void ProduceUnitsEventHandler();
        /// <summary>
        /// This method is executed when the the user produce units.
        /// </summary>
        public event ProduceUnitsEventHandler OnProduceUnits;

        /// <summary>
        /// This handler responds to the OnUnproduceUnits. It is executed when a set of units are unproduced.
        /// </summary>
        public delegate void UnitsUnProducedEventHandler();
        /// <summary>
        /// This event is executed when a set of units are unproduced.
        /// </summary>
        public event UnitsUnProducedEventHandler OnUnproduceUnits;

        /// <summary>
        /// This handler responds to the AllUnitsUnProduced. It is executed when all the units are unproduced.
        /// </summary>
        public delegate void AllUnitsUnProducedEventHandler(CocDouble resource1Recovered);

        /// <summary>
        /// This event is executed when all the units are unproduced.
        /// </summary>
        public event AllUnitsUnProducedEventHandler OnAllUnitsUnProduced;

        /// <summary>
        /// This handler responds to the OnPrestige method
        /// </summary>
        public delegate void PrestigeEventHandler(object sender, EventArgs e);
        /// <summary>
        /// This method is executed when the the user prestige.
        /// </summary>
        public event PrestigeEventHandler OnPrestige;

        /// <summary>
        /// This handler responds to the OnCrowTapped method 
        /// </summary>
        public delegate void CrowTappedHandler();
        /// <summary>
        /// Run when the user tapped the crow.
        /// </summary>
        public event CrowTappedHandler OnCrowTapped;

        /// <summary>
        /// This handler responds to the OnCrowEnd method 
        /// </summary>
        public delegate void CrowEndedHandler(Crow sender, CrowEndEventArgs e);
        /// <summary>
        /// Run when the crow ends.
        /// </summary>
        public event CrowEndedHandler OnCrowEnd;

        /// <summary>
        /// This handler responds to the OnPrefightActive method 
        /// </summary>
        public delegate void PrefightActiveEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Run when the prefight is active.
        /// </summary>
        public event PrefightActiveEventHandler OnPrefightActive;

        /// <summary>
        /// This handler responds to the OnPrestigeStartAnim method 
        /// </summary>
        public delegate void PrestigeStartAnimEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Run when the prestige animation starts.
        /// </summary>
        public event PrestigeStartAnimEventHandler OnPrestigeStartAnim;

        public delegate void PrestigeChangeHorgrAnimationBeginEventHandler(object sender, EventArgs e);
        public event PrestigeChangeHorgrAnimationBeginEventHandler OnChangeHorgrAnimationBegin;

        /// <summary>
        /// This handler responds to the OnPrestigeEndAnim method 
        /// </summary>
        public delegate void PrestigeEndAnimEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Run when the prestige animation ends.
        /// </summary>
        public event PrestigeEndAnimEventHandler OnPrestigeEndAnim;

        /// <summary>
        /// This handler responds to the OnCloseShopPage method 
        /// </summary>
        public delegate void OnCloseShopPageEventHandler();
        /// <summary>
        /// Run when a shop page is closed
        /// </summary>
        public event OnCloseShopPageEventHandler OnCloseShopPage;

        /// <summary>
        /// This handler responds to the OnCloseUpgradesMenu method 
        /// </summary>
        public delegate void OnCloseUpgradesMenuEventHandler();
        /// <summary>
        /// Run when the Units Upgrades Menu is closed
        /// </summary>
        public event OnCloseUpgradesMenuEventHandler OnCloseUpgradesMenu;

        /// <summary>
        /// This handler responds to the opening of the upgrades menu 
        /// </summary>
        public delegate void OnOpenUpgradesMenuEventHandler();
        /// <summary>
        /// Run when the Units Upgrades Menu is opened
        /// </summary>
        public event OnCloseUpgradesMenuEventHandler OnOpenUpgradesMenu;
        
        /// <summary>
        /// This handler responds to the OnPrestigePointsSpent method 
        /// </summary>
        public delegate void PrestigePointsSpentEventHandler(CocDouble amount);
        
        /// <summary>
        /// Triggered when the amount of Prestige Points has decreased
        /// </summary>
        public event PrestigePointsSpentEventHandler OnPrestigePointsSpent = delegate { };

        /// <summary>
        /// This handler responds to the OnResource2Changed method 
        /// </summary>
        public delegate void Resource2ChangedEventHandler(CocDouble amount);
        
        /// <summary>
        /// This method is executed when the resource 2 units are changed
        /// </summary>
        public event Resource2ChangedEventHandler OnResource2Changed = delegate { };
        #endregion
    }
}
