/*
 * Drives the battle HUD on top of a BattleHUDScreenView, turning battle, hero and powerup manager
 * state into labels, fill bars, card states and animations. Screen lifecycle callbacks reset the
 * view, and OnControlsActivate subscribes the event handlers that keep hero cards, enemy skill
 * slots and powerup bars in step with the managers. Before the fight, UpdateStartFight waits for
 * the first tap, then sets up the hero cards and starts play; after that, UpdateHUD refreshes the
 * unit counts and clock. A powerup card click starts a coroutine that tracks press, drag and
 * release to pick a target point, and it shares powerupWaitState with the click guards, EndGame
 * and the ally death handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using Parse;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;

using ClashOfClickers.Documents;
using ClashOfClickers.Event;
using ClashOfClickers.Managers;
using ClashOfClickers.PowerUps;
using ClashOfClickers.Tutorial;

namespace ClashOfClickers.UI
{
    public class BattleHUDScreenController : ScreenController
    {
        #region Internal Members

        /// <summary>
        /// Phases of powerup targeting: NONE means no targeting, WAITING_TAP means the card was
        /// chosen but the screen is not pressed yet, and HOLDING_TAP means a press is being dragged
        /// toward its release point.
        /// </summary>
        private enum PowerupWaitState { NONE, WAITING_TAP, HOLDING_TAP };

        /// <summary>
        /// This state is shared by the targeting coroutine, the three powerup click guards, EndGame
        /// and DeadAllyHandler; setting it to NONE from outside makes the coroutine leave its loop
        /// on its next frame and run its cleanup.
        /// </summary>
        private PowerupWaitState powerupWaitState = PowerupWaitState.NONE;
        /// <summary>
        /// Set by the cancel area's enter and exit events, and read when choosing the range
        /// control's look outside the battlefield.
        /// </summary>
        private bool _onPowerupCancelArea;
        private Coroutine _powerupWaitInputCoroutine;

        private BattleHUDScreenView _battleHUDScreenView;
        private bool _warningScreenShowingState = false;
        /// <summary>
        /// Gates the first tap in UpdateStartFight. It is set on activation and cleared once that
        /// tap is accepted, so the start-of-fight steps run once per activation.
        /// </summary>
        private bool _showAttackTextAnimationFinished = false;
        /// <summary>
        /// Scratch holder reused by UpdatePowerupState for each slot's powerup values; nothing else
        /// reads it.
        /// </summary>
        private PowerUpInfo _pwInfoAux;
        /// <summary>
        /// Last unit counts written to the labels, so the text is only rewritten when the count
        /// changes.
        /// </summary>
        private int _lastAllyUnitsUpdate = 0;
        private int _lastEnemyUnitsUpdate = 0;
        /// <summary>
        /// Deck slot whose powerup is being targeted. It stays -1 until the first targeting starts,
        /// and DeadAllyHandler compares it with a dead hero's slot.
        /// </summary>
        private int _heroDeckIndexPowerupWaiting = -1;
        
        // BEGINING - UI FAKE COOLDOWN HELPERS
        private bool _fakeCoolDown = false;
        /// <summary>
        /// Only one slot can show the UI-only cooldown at a time; a new FakeCooldownPowerUpState
        /// call replaces the slot, start time and duration.
        /// </summary>
        private int _fakeCoolDownDeckInd;
        private DateTime _fakeCoolDownTime;
        private float _fakeCoolDownDuration;
        // END - UI FAKE COOLDOWN HELPERS

        public static event System.Action OnTapToFightClicked;

        #endregion

        #region public members

        public override string SceneName
        {
            get
            {
                return "SCR_BattleHUD";
            }
        }

        public override ScreenManager.PersistenceHint Persistence
        {
            get
            {
                return ScreenManager.PersistenceHint.UnloadAlways;
            }
        }

        public static BattleHUDScreenController ScreenController
        {
            get
            {
                return ScreenManager.Instance.GetScreen<BattleHUDScreenController>();
            }
        }
        #endregion

        #region ScreenController Callbacks

        public override void OnScreenLoaded()
        {
            base.OnScreenLoaded();
            // The 'as' cast leaves the field null if the loaded view is of another type.
            _battleHUDScreenView = _screenView as BattleHUDScreenView;
        }

        public override void OnScreenClose()
        {
        }

        public override void OnScreenDestroy()
        {
        }

        public override void OnScreenActivate()
        {
            // Resets the cached warning flag so the next ShowWarningScreen(true) is treated as a
            // change and actually shows the warning.
            _warningScreenShowingState = false;

            _battleHUDScreenView.Init();

            // All three cancel areas start hidden; the targeting coroutine shows only the one for
            // the card in use.
            _battleHUDScreenView.PowerupCancelControlInput1.gameObject.SetActive(false);
            _battleHUDScreenView.PowerupCancelControlInput2.gameObject.SetActive(false);
            _battleHUDScreenView.PowerupCancelControlInput3.gameObject.SetActive(false);

            if (GameBattleManager.Instance.ShowAttackTextAnimation)
            {
                _battleHUDScreenView.AnimateAttackText(true, null);
            }
            // Set right after the attack text animation starts, so UpdateStartFight can accept a
            // tap without waiting for the animation to end.
            _showAttackTextAnimationFinished = true;

            if (GameBattleManager.Instance.ShowHudAnimation)
            {
                UpdatePlayerPower();
                UpdateEnemyPower();
                _battleHUDScreenView.AnimateTopBar(false, null);

                // The starting values stand if GetPowerInBattle leaves the ref arguments
                // unchanged.
                CocDouble playerPower = 0.0;
                CocDouble enemyPower = 1.0;
                EconomyManager.Instance.GetPowerInBattle(ref playerPower, ref enemyPower);
                _battleHUDScreenView.PlayerPower.text = playerPower.ToPrettyString(2);
                _battleHUDScreenView.EnemyPower.text = enemyPower.ToPrettyString(2);
            }
            AudioManager.Instance.PlayAudio(Sounds.AudioBattleMusic, true, 1.0f);

        }

        public override void OnScreenDeactivate()
        {
            // Rewinds the unit animations that OnRessurectionBuddyEndedHandler may have played, so
            // the next activation starts from their first frame.
            _battleHUDScreenView.UnitsBackgroundCocAnimation.ResetToBeginning();
            _battleHUDScreenView.UnitsIconCocAnimation.ResetToBeginning();
            _battleHUDScreenView.UnitsTextCocAnimation.ResetToBeginning();

            GameBuilderManager.Instance.NotificationSpawnManager.ReleaseAll();
        }

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            // Each handler is removed before it is added. Removing a handler that is not
            // registered does nothing, so enabling controls repeatedly still leaves exactly one
            // registration per event.
            if (isEnable)
            {
                GameBattleManager.Instance.SpawnHeroAlly -= SpawnHeroAllyHandler;
                GameBattleManager.Instance.SpawnHeroAlly += SpawnHeroAllyHandler;

                GameBattleManager.Instance.SpawnHeroEnemy -= SpawnHeroEnemyHandler;
                GameBattleManager.Instance.SpawnHeroEnemy += SpawnHeroEnemyHandler;

                GameBattleManager.Instance.OnDeadAlly -= DeadAllyHandler;
                GameBattleManager.Instance.OnDeadAlly += DeadAllyHandler;

                GameBattleManager.Instance.OnDeadEnemy -= DeadEnemyHandler;
                GameBattleManager.Instance.OnDeadEnemy += DeadEnemyHandler;

                HeroesManager.Instance.OnHeroRevive -= HeroReviveHandler;
                HeroesManager.Instance.OnHeroRevive += HeroReviveHandler;

                PowerupManager.Instance.OnUpdatePowerupStates -= OnUpdatePowerupStatesHandler;
                PowerupManager.Instance.OnUpdatePowerupStates += OnUpdatePowerupStatesHandler;

                PowerupManager.Instance.OnPowerupSpawn -= OnPowerupSpawnHandler;
                PowerupManager.Instance.OnPowerupSpawn += OnPowerupSpawnHandler;

                PowerupManager.Instance.OnPowerupCancel -= OnPowerupCancelHandler;
                PowerupManager.Instance.OnPowerupCancel += OnPowerupCancelHandler;

                PowerupManager.Instance.OnResurrectionBuddyEnded -= OnRessurectionBuddyEndedHandler;
                PowerupManager.Instance.OnResurrectionBuddyEnded += OnRessurectionBuddyEndedHandler;
            }
            else
            {
                GameBattleManager.Instance.SpawnHeroAlly -= SpawnHeroAllyHandler;
                GameBattleManager.Instance.SpawnHeroEnemy -= SpawnHeroEnemyHandler;

                GameBattleManager.Instance.OnDeadAlly -= DeadAllyHandler;
                GameBattleManager.Instance.OnDeadEnemy -= DeadEnemyHandler;

                HeroesManager.Instance.OnHeroRevive -= HeroReviveHandler;

                PowerupManager.Instance.OnUpdatePowerupStates -= OnUpdatePowerupStatesHandler;
                PowerupManager.Instance.OnPowerupSpawn -= OnPowerupSpawnHandler;
                PowerupManager.Instance.OnPowerupCancel -= OnPowerupCancelHandler;
                PowerupManager.Instance.OnResurrectionBuddyEnded -= OnRessurectionBuddyEndedHandler;
            }
        }

        #endregion
        
        #region public methods

        /// <summary>
        /// Makes UpdatePowerupState draw a countdown bar for deckInd that runs from the current
        /// time for the given number of seconds. During that time it takes precedence over the real
        /// powerup's cooldown or active display for that slot.
        /// </summary>
        public void FakeCooldownPowerUpState(int deckInd, float duration)
        {
            _fakeCoolDown = true;
            _fakeCoolDownDeckInd = deckInd;
            _fakeCoolDownTime = TimeUtil.Instance.Now();
            _fakeCoolDownDuration = duration;
        }

        /// <summary>
        /// Tears down the battle HUD at the end of the fight: it hides the warning, the top bar and
        /// the heroes bar, and, if a powerup is being targeted, the range control, the mode sprite
        /// and all three cancel areas.
        /// </summary>
        public void EndGame()
        {
            ShowWarningScreen(false);

            if (GameBattleManager.Instance.ShowHudAnimation)
            {
                _battleHUDScreenView.AnimateTopBar(false, null);
            }

            if (HeroesManager.Instance.HasHeroesInDeckPlayer())
            {
                _battleHUDScreenView.ShowHeroesBar(false, true);
            }

            if (powerupWaitState != PowerupWaitState.NONE)
            {
                _battleHUDScreenView.PowerupRangeControl.gameObject.SetActive(false);
                BattleScreenController.ScreenController.ShowPowerupModeSprite(false, true, false);
                _battleHUDScreenView.PowerupCancelControlInput1.gameObject.SetActive(false);
                _battleHUDScreenView.PowerupCancelControlInput2.gameObject.SetActive(false);
                _battleHUDScreenView.PowerupCancelControlInput3.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Each call refreshes the counts, the clock and the top bar. Only the first call with a
        /// tap this frame, while interaction is not blocked, hides the attack text, configures the
        /// hero cards, raises OnTapToFightClicked and starts the battle.
        /// </summary>
        public void UpdateStartFight()
        {
            UpdatePlayerPower();
            UpdateEnemyPower();
            UpdateClock();

            _battleHUDScreenView.AnimateTopBar(true, null);

            if (_showAttackTextAnimationFinished &&
                InputManager.Instance.GetLastFrameTaps(true) > 0 &&
                !GameBattleManager.Instance.BlockInteraction)
            {
                if (GameBattleManager.Instance.ShowAttackTextAnimation)
                {
                    _battleHUDScreenView.AnimateAttackText(false, null);
                }
                if (HeroesManager.Instance.HasHeroesInDeckPlayer())
                {
                    _battleHUDScreenView.ShowHeroesBar(true, true);
                    InitHeroButtons();
                }

                if (OnTapToFightClicked != null)
                {
                    OnTapToFightClicked();
                }

                StartPlaying();
                // Clearing the flag stops later taps from repeating the start sequence.
                _showAttackTextAnimationFinished = false;
            }
        }

        public void UpdateHUD()
        {
            UpdatePlayerPower();
            UpdateEnemyPower();
            UpdateClock();
        }

        /// <summary>
        /// Acts only when the requested state differs from the cached one. For example, show=true
        /// while the warning is already shown does nothing, so the warning sound is not restarted.
        /// </summary>
        public void ShowWarningScreen(bool show)
        {
            if ((show && !_warningScreenShowingState)
                || (!show && _warningScreenShowingState))
            {
                _battleHUDScreenView.ShowWarningScreen(show);
                _warningScreenShowingState = show;

                // After the assignment this is true whenever show is true: showing starts the
                // warning sound, and hiding stops it only if its source is still playing.
                if (show && _warningScreenShowingState)
                {
                    AudioManager.Instance.PlayAudio(Sounds.AudioUIBattleWarning, true);
                }
                else
                {                    
                    if (Sounds.AudioUIBattleWarning.AudioSource.isPlaying)
                    {                        
                        AudioManager.Instance.StopAudio(Sounds.AudioUIBattleWarning);
                    }
                }
            }
        }

        #endregion

        #region internal methods
        private void StartPlaying()
        {
            GameBattleManager.Instance.StartPlaying();
        }

        /// <summary>
        /// Writes the ally unit count, not a power value. Running out of units forces "0";
        /// otherwise the label changes only when GetAlliesRemaining differs from the cached count.
        /// </summary>
        private void UpdatePlayerPower()
        {
            if (GameBattleManager.Instance.AllyOutOfUnits)
            {
                _battleHUDScreenView.PlayerUnits.text = "0";
            }
            else if (_lastAllyUnitsUpdate != GameBattleManager.Instance.GetAlliesRemaining())
            {
                _lastAllyUnitsUpdate = GameBattleManager.Instance.GetAlliesRemaining();
                _battleHUDScreenView.PlayerUnits.text = _lastAllyUnitsUpdate.ToString();
            }
        }

        /// <summary>
        /// Works like UpdatePlayerPower, but for the enemy count and its own cache.
        /// </summary>
        private void UpdateEnemyPower()
        {
            if (GameBattleManager.Instance.EnemyOutOfUnits)
            {
                _battleHUDScreenView.EnemyUnits.text = "0";
            }
            else if (_lastEnemyUnitsUpdate != GameBattleManager.Instance.GetEnemiesRemaining())
            {
                _lastEnemyUnitsUpdate = GameBattleManager.Instance.GetEnemiesRemaining();
                _battleHUDScreenView.EnemyUnits.text = _lastEnemyUnitsUpdate.ToString();
            }
        }

        private void InitClock()
        {
            _battleHUDScreenView.ClockImageProgress.fillAmount = 1.0f;
        }

        private void UpdateClock()
        {
            // Fills the clock with the share of the countdown still remaining, so the bar empties
            // as TimeRemaining falls toward zero.
            _battleHUDScreenView.ClockImageProgress.fillAmount = GameBattleManager.Instance.TimeRemaining / EconomyManager.GlobalParameters.BattleCountDown;
        }

        // Callback from Powerup0 button click
        private void OnButtonPowerup0Click()
        {
            // Ignores clicks while targeting is already in progress, so a second card cannot start
            // another targeting.
            if (powerupWaitState != PowerupWaitState.NONE)
                return;

            // Enters targeting for slot 0 only if the manager allows the powerup to be used.
            if (PowerupManager.Instance.CanUsePowerup(0, true))
            {
                StartPowerupUseMode(0, _battleHUDScreenView.BattleHeroDeckButton1, _battleHUDScreenView.PowerupCancelControlInput1);

                // Gray out the other hero cards
                _battleHUDScreenView.BattleHeroDeckButton2.EnableBlackMask();
                _battleHUDScreenView.BattleHeroDeckButton3.EnableBlackMask();
            }
        }

        // Callback from Powerup1 button click
        private void OnButtonPowerup1Click()
        {
            // Same flow as OnButtonPowerup0Click, for deck slot 1 and card 2.
            if (powerupWaitState != PowerupWaitState.NONE)
                return;

            if (PowerupManager.Instance.CanUsePowerup(1, true))
            {
                StartPowerupUseMode(1, _battleHUDScreenView.BattleHeroDeckButton2, _battleHUDScreenView.PowerupCancelControlInput2);

                // Gray out the other hero cards
                _battleHUDScreenView.BattleHeroDeckButton1.EnableBlackMask();
                _battleHUDScreenView.BattleHeroDeckButton3.EnableBlackMask();
            }
        }

        // Callback from Powerup2 button click
        private void OnButtonPowerup2Click()
        {
            // Same flow as OnButtonPowerup0Click, for deck slot 2 and card 3.
            if (powerupWaitState != PowerupWaitState.NONE)
                return;

            if (PowerupManager.Instance.CanUsePowerup(2, true))
            {
                StartPowerupUseMode(2, _battleHUDScreenView.BattleHeroDeckButton3, _battleHUDScreenView.PowerupCancelControlInput3);

                // Gray out the other hero cards
                _battleHUDScreenView.BattleHeroDeckButton1.EnableBlackMask();
                _battleHUDScreenView.BattleHeroDeckButton2.EnableBlackMask();
            }
        }

        /// <summary>
        /// Puts the chosen card into cancel mode, shows the tap hint, arms the one-shot spawn sound
        /// and starts the targeting coroutine for deckInd with its matching cancel area.
        /// </summary>
        private void StartPowerupUseMode(int deckInd, BattleHeroDeckButton battleHeroDeckButton, ControlInput cancelPowerup)
        {
            // Changes the button so the user can cancel the powerup
            battleHeroDeckButton.EnableCancel();

            _battleHUDScreenView.PowerUpTapLabel.gameObject.SetActive(true);

            // Removing before adding keeps a single registration; SpawnSound also removes itself
            // after its first call.
            PowerupManager.Instance.OnPowerupSpawn -= SpawnSound;
            PowerupManager.Instance.OnPowerupSpawn += SpawnSound;

            // Stops a previous targeting coroutine so that two loops never drive powerupWaitState
            // at once.
            if (_powerupWaitInputCoroutine != null)
                StopCoroutine(_powerupWaitInputCoroutine);

            _powerupWaitInputCoroutine = StartCoroutine(PowerupWaitInputCoroutine(deckInd, cancelPowerup));
        }

        private void OnPowerupCancelAreaEnter(IControlInput controlInput, PointerEventData eventData)
        {
            _onPowerupCancelArea = true;
        }

        private void OnPowerupCancelAreaExit(IControlInput controlInput, PointerEventData eventData)
        {
            // An exit reported while the input is being released is ignored, so
            // _onPowerupCancelArea stays true for a release made over the cancel area.
            if (!InputManager.Instance.GetInputUp())
            {
                _onPowerupCancelArea = false;
            }
        }

        /// <summary>
        /// Runs once per frame until powerupWaitState returns to NONE. Only one instance runs at a
        /// time, because StartPowerupUseMode stops the previous coroutine before it starts a new
        /// one. Some exits happen outside this loop: EndGame hides the cursor and cancel areas
        /// without resetting the state, so the loop keeps polling until something else sets it
        /// back to NONE.
        /// </summary>
        private IEnumerator PowerupWaitInputCoroutine(int deckInd, ControlInput cancelPowerup)
        {
            var battleScreenController = BattleScreenController.ScreenController;
            powerupWaitState = PowerupWaitState.WAITING_TAP;
            _heroDeckIndexPowerupWaiting = deckInd;

            // Only the resurrection powerup is limited to the defensive area; for it, releases
            // over the offensive area are rejected below.
            var onlyDefensiveArea = PowerupManager.Instance.GetAllyPowerupKey(deckInd) == PowerupManager.PowerupList.RESURRECTION_POWERUP;
            battleScreenController.ShowPowerupModeSprite(true, true, onlyDefensiveArea);

            // Clears any cancel-area flag left by an earlier targeting before the new cancel area
            // starts sending enter and exit events.
            _onPowerupCancelArea = false;
            cancelPowerup.OnInputEnterEvent -= OnPowerupCancelAreaEnter;
            cancelPowerup.OnInputEnterEvent += OnPowerupCancelAreaEnter;
            cancelPowerup.OnInputExitEvent -= OnPowerupCancelAreaExit;
            cancelPowerup.OnInputExitEvent += OnPowerupCancelAreaExit;
            cancelPowerup.gameObject.SetActive(true);

            while (powerupWaitState != PowerupWaitState.NONE)
            {
                if (powerupWaitState == PowerupWaitState.WAITING_TAP)
                {
                    // A press moves to HOLDING_TAP and shows the range control at the pointer. The
                    // HOLDING_TAP block below runs in the same frame because the state is checked
                    // again.
                    if (InputManager.Instance.GetInputDown())
                    {
                        powerupWaitState = PowerupWaitState.HOLDING_TAP;
                        _battleHUDScreenView.PowerupRangeControl.gameObject.SetActive(true);
                        SetPowerupRangeCorrectState(onlyDefensiveArea);
                    }
                }

                if (powerupWaitState == PowerupWaitState.HOLDING_TAP)
                {
                    // The range control follows the pointer every frame of the hold, so it shows
                    // the valid, invalid or cancel look for the point where the press would be
                    // released.
                    SetPowerupRangeCorrectState(onlyDefensiveArea);

                    if (InputManager.Instance.GetInputUp())
                    {
                        var inputPosition = InputManager.Instance.GetInputPosition();
                        // During a forced tutorial, a release outside the battlefield does not use
                        // the powerup; targeting goes back to waiting for a new press.
                        if (CocTutorialManager.Instance.IsRunningForcedTutorial && !battleScreenController.IsScreenPointInsideBattleField(inputPosition))
                        {
                            _battleHUDScreenView.PowerupRangeControl.AnimateDeactivation();
                            powerupWaitState = PowerupWaitState.WAITING_TAP;
                        }
                        else if (onlyDefensiveArea && battleScreenController.IsPointInsideOffensive(
                            inputPosition))
                        {
                            _battleHUDScreenView.PowerupRangeControl.AnimateDeactivation();
                            powerupWaitState = PowerupWaitState.WAITING_TAP;
                        }
                        else
                        {
                            // Any other release, including one outside the battlefield outside the
                            // tutorial, is passed to TryUsePowerup with its screen position, and
                            // targeting ends.
                            PowerupManager.Instance.TryUsePowerup(deckInd, true, inputPosition);
                            powerupWaitState = PowerupWaitState.NONE;
                        }
                    }
                }

                // Waits one frame between input polls.
                yield return null;
            }

            // Cleanup runs however the loop ended, whether by use here or by another method
            // setting the state to NONE.
            cancelPowerup.OnInputEnterEvent -= OnPowerupCancelAreaEnter;
            cancelPowerup.OnInputExitEvent -= OnPowerupCancelAreaExit;
            cancelPowerup.gameObject.SetActive(false);

            _battleHUDScreenView.PowerupRangeControl.AnimateDeactivation();
            battleScreenController.ShowPowerupModeSprite(false, true);
        }

        /// <summary>
        /// Moves the range control to the pointer and picks its look. Inside the battlefield it is
        /// OK, unless the powerup is defensive-only and the point is offensive, which makes it
        /// invalid. Outside the battlefield it is invalid during a forced tutorial; otherwise it
        /// shows cancel over the cancel area and invalid elsewhere.
        /// </summary>
        private void SetPowerupRangeCorrectState(bool onlyDefensiveArea = false)
        {
            var battleScreenController = BattleScreenController.ScreenController;
            Vector2 inputPosition = InputManager.Instance.GetInputPosition();
            _battleHUDScreenView.PowerupRangeControl.MoveTo(inputPosition);

            var isValidPoint = battleScreenController.IsScreenPointInsideBattleField(inputPosition);
            if (isValidPoint)
            {
                if (onlyDefensiveArea && battleScreenController.IsPointInsideOffensive(inputPosition))
                {
                    _battleHUDScreenView.PowerupRangeControl.GoToStateInvalid();
                }
                else
                {
                    _battleHUDScreenView.PowerupRangeControl.GoToStateOk();
                }
            }
            else
            {
                // Check if is in tutorial
                if (CocTutorialManager.Instance.IsRunningForcedTutorial)
                {
                    _battleHUDScreenView.PowerupRangeControl.GoToStateInvalid();
                }
                else
                {
                    if (_onPowerupCancelArea)
                    {
                        _battleHUDScreenView.PowerupRangeControl.GoToStateCancel();
                    }
                    else
                    {
                        _battleHUDScreenView.PowerupRangeControl.GoToStateInvalid();
                    }
                }
            }
        }

        /// <summary>
        /// Plays the sound for the spawned powerup type; other types play nothing. It unregisters
        /// in every case, so it fires once per StartPowerupUseMode.
        /// </summary>
        private void SpawnSound(PowerupManager sender, PowerupManagerEventArgs e)
        {

            if (e.PowerUp == PowerupManager.PowerupList.METEOR_POWERUP)
            {
                AudioManager.Instance.PlayAudio(Sounds.AudioPowerUpMeteor);
            }
            else if (e.PowerUp == PowerupManager.PowerupList.POND_POISON_POWERUP)
            {
                AudioManager.Instance.PlayAudio(Sounds.AudioPowerUpPond);
            }
            else if (e.PowerUp == PowerupManager.PowerupList.DIVINE_HEALING_POWERUP)
            {
                AudioManager.Instance.PlayAudio(Sounds.AudioPowerUpHealing);
            }
            else if (e.PowerUp == PowerupManager.PowerupList.RESURRECTION_POWERUP)
            {
                AudioManager.Instance.PlayAudio(Sounds.AudioPowerUpResurrection);
            }

            // Unregister this handler
            PowerupManager.Instance.OnPowerupSpawn -= SpawnSound;
        }

        /// <summary>
        /// Refreshes the fill bar of each of the three deck cards, slots 0 to 2.
        /// </summary>
        private void OnUpdatePowerupStatesHandler(PowerupManager sender, EventArgs e)
        {
            UpdatePowerupState(sender, 0);
            UpdatePowerupState(sender, 1);
            UpdatePowerupState(sender, 2);
        }

        /// <summary>
        /// Branches are checked in order: the fake cooldown for its slot, then a real cooldown,
        /// then an active powerup, then the ready or empty case.
        /// </summary>
        private void UpdatePowerupState(PowerupManager pwManager, int deckInd)
        {
            var card = GetHeroCard(deckInd);

            // BEGINIG - FAKE COOLDOWN IN UI
            if (_fakeCoolDown && (deckInd == _fakeCoolDownDeckInd))
            {
                // Update ui
                TimeSpan diff = TimeUtil.Instance.Now() - _fakeCoolDownTime;
                // Fill drains linearly with elapsed time; for example, a 10 s duration after 4 s
                // gives 1 - 4/10 = 0.6.
                card.SetPowerupFillAmount(1f - (float)diff.TotalSeconds / _fakeCoolDownDuration);

                // The flag clears only after the duration has passed, so from the next update this
                // slot uses the real powerup state.
                if (diff.TotalSeconds > _fakeCoolDownDuration)
                {
                    _fakeCoolDown = false;
                }
            }
            
            // END - FAKE COOLDOWN IN UI
            else if (pwManager.CombatPowerupsPlayer[deckInd] != null
                     && pwManager.CombatPowerupsPlayer[deckInd].IsCoolingDown )
            {
                _pwInfoAux = PowerupManager.Instance.GetAllyPowerupValues( deckInd );
                if (_pwInfoAux != null)
                {
                    // Fill is the remaining share of the cooldown; for example, Cooldown 20 and
                    // CurrentCooldDownTime 5 give (20 - 5) / 20 = 0.75.
                    var cooldown = _pwInfoAux.Cooldown - pwManager.CombatPowerupsPlayer[deckInd].CurrentCooldDownTime;
                    card.SetPowerupFillAmount(cooldown / _pwInfoAux.Cooldown);
                }

                // The card's powerup animation is turned off while the cooldown runs.
                card.EnablePowerupAnimation(false);
            }
            else if (pwManager.CombatPowerupsPlayer[deckInd] != null
                     && pwManager.CombatPowerupsPlayer[deckInd].IsActive)
            {
                // An active powerup shows a full bar, but only when its values can be looked up.
                _pwInfoAux = PowerupManager.Instance.GetAllyPowerupValues( deckInd );
                if (_pwInfoAux != null)
                {
                    card.SetPowerupFillAmount(1f);
                }
            }
            else
            {
                // Power up is ready, it can be canceled from now on. If is not ready and the card is in battle, then it's dead
                card.SetPowerupFillAmount(card.HeroCurrentState != BattleHeroDeckButton.HeroState.IN_BATTLE ? 1.0f : 0.0f);
            }
        }
        
        // At this point, the button is activated and its callback will trigger the game action                               
        private void ButtonHero0Click()
        {
            // Each hero click maps its card to its deck slot: card 1 is slot 0, card 2 is slot 1
            // and card 3 is slot 2.
            ButtonHeroCallback(0, _battleHUDScreenView.BattleHeroDeckButton1);
        }

        private void ButtonHero1Click()
        {
            ButtonHeroCallback(1, _battleHUDScreenView.BattleHeroDeckButton2);
        }

        private void ButtonHero2Click()
        {
            ButtonHeroCallback(2, _battleHUDScreenView.BattleHeroDeckButton3);
        }

        /// <summary>
        /// Spawns the slot's hero if the slot has a hero (not -1) and the manager allows it, plays
        /// that hero type's fight sound and disables the card's hero button. The card changes to
        /// IN_BATTLE later, when SpawnHeroAllyHandler receives the spawn event.
        /// </summary>
        private void ButtonHeroCallback(int deckInd, BattleHeroDeckButton deckButton)
        {
            int heroId = HeroesManager.Instance.DeckPlayerHeroes[deckInd].HeroId;
          
            if (heroId != -1 && HeroesManager.Instance.CanSpawnAllyHero(deckInd))
            {
                GameBattleManager.Instance.NotifySpawnHeroAlly(heroId);

                AudioManager.Instance.PlayAudio(HeroAssetsManager.Instance.GetHeroFightSound((int)UserManager.Instance.GetAllyHeroDataById(heroId).Type));

                // disable hero button.
                deckButton.HeroButton.Enabled = false;
            }

        }

        /// <summary>
        /// Maps deck slots 0, 1 and 2 to the three cards; any other index returns null.
        /// </summary>
        private BattleHeroDeckButton GetHeroCard(int deckInd)
        {
            switch (deckInd)
            {
                case 0: return _battleHUDScreenView.BattleHeroDeckButton1;
                case 1: return _battleHUDScreenView.BattleHeroDeckButton2;
                case 2: return _battleHUDScreenView.BattleHeroDeckButton3;
            }

            return null;
        }

        /// <summary>
        /// Reads hero ids from the first three DeckPlayerHeroes entries and binds each card to its
        /// slot, its spawn click and its powerup click. UpdateStartFight calls it only when the
        /// player has heroes in the deck.
        /// </summary>
        private void InitHeroButtons()
        {            
            _battleHUDScreenView.BattleHeroDeckButton1.Configure(HeroesManager.Instance.DeckPlayerHeroes[0].HeroId, 0, ButtonHero0Click, OnButtonPowerup0Click);
            _battleHUDScreenView.BattleHeroDeckButton2.Configure(HeroesManager.Instance.DeckPlayerHeroes[1].HeroId, 1, ButtonHero1Click, OnButtonPowerup1Click);
            _battleHUDScreenView.BattleHeroDeckButton3.Configure(HeroesManager.Instance.DeckPlayerHeroes[2].HeroId, 2, ButtonHero2Click, OnButtonPowerup2Click);
        }


        /// <summary>
        /// Finds the spawned hero's slot in the player deck and marks that card IN_BATTLE.
        /// </summary>
        private void SpawnHeroAllyHandler(GameBattleManager sender, SpawnHeroEventArgs e)
        {
            int deckInd = HeroesManager.Instance.GetIndInDeck(HeroesManager.Instance.DeckPlayerHeroes, e.HeroId);
            var card = GetHeroCard(deckInd);
            card.SetState(BattleHeroDeckButton.HeroState.IN_BATTLE);
        }

        /// <summary>
        /// Fills the enemy skill slots for the spawned enemy hero. Each enemy deck index owns two
        /// slots per row, starting at index * 2, so hero 1 uses slots 2 and 3.
        /// </summary>
        private void SpawnHeroEnemyHandler(GameBattleManager sender, SpawnHeroEventArgs e)
        {
            int enemyDeckInd = HeroesManager.Instance.GetIndInDeck(HeroesManager.Instance.DeckEnemyHeroes, e.HeroId);

            DocHero heroDocument = EconomyManager.Instance.GetHeroes(HeroesManager.Instance.DeckEnemyHeroes[enemyDeckInd].HeroType);

            int passiveCount = enemyDeckInd * 2;
            int activeCount = enemyDeckInd * 2;

            // Only skills of the Passive type are placed. Their modifier type string is parsed
            // into a HeroSkill value to ask whether it affects the hero itself.
            for (int i = 0; i < heroDocument.SkillsCount; i++)
            {
                if (heroDocument.GetSkillType(i) == (int)HeroesManager.SkillType.Passive)
                {
                    string modifierType = EconomyManager.Instance.GetBehaviourModifiers(heroDocument.GetSkillId(i)).Type;
                    BehaviourModifiersManager.HeroSkill skillIndex = (BehaviourModifiersManager.HeroSkill)Enum.Parse(typeof(BehaviourModifiersManager.HeroSkill), modifierType);

                    var isPassive = !BehaviourModifiersManager.Instance.IsSkillAffectingSelf(skillIndex);
                    // When the skill does not affect self, it goes into the row chosen by true at
                    // the activeCount position; otherwise it goes into the other row at
                    // passiveCount. The matching counter then moves to the next slot.
                    _battleHUDScreenView.ModifyEnemySkills(isPassive, isPassive ? activeCount : passiveCount, true, (HeroesManager.SkillType)heroDocument.GetSkillType(i), heroDocument.GetSkillId(i));

                    passiveCount += isPassive ? 0 : 1;
                    activeCount += isPassive ? 1 : 0;
                }
            }
        }

        /// <summary>
        /// Only hero allies matter. The dead hero's card is marked DEAD, and if that hero's powerup
        /// is being targeted, the targeting is cancelled.
        /// </summary>
        private void DeadAllyHandler(Fighter sender, EventArgs e)
        {
            if (sender is HeroAlly)
            {
                var deadHero = (HeroAlly)sender;
                int deckInd = HeroesManager.Instance.GetIndInDeck(HeroesManager.Instance.DeckPlayerHeroes, deadHero.HeroId);

                var card = GetHeroCard(deckInd);
                card.SetState(BattleHeroDeckButton.HeroState.DEAD);

                // if is waiting input for the hero that died let to can't use it anymore
                if (powerupWaitState != PowerupWaitState.NONE && deckInd == _heroDeckIndexPowerupWaiting)
                {
                    _battleHUDScreenView.PowerupRangeControl.gameObject.SetActive(false);
                    BattleScreenController.ScreenController.ShowPowerupModeSprite(false, true, false);
                    _battleHUDScreenView.PowerupCancelControlInput1.gameObject.SetActive(false);
                    _battleHUDScreenView.PowerupCancelControlInput2.gameObject.SetActive(false);
                    _battleHUDScreenView.PowerupCancelControlInput3.gameObject.SetActive(false);
                    // Setting NONE makes the targeting coroutine leave its loop next frame and run
                    // its own cleanup.
                    powerupWaitState = PowerupWaitState.NONE;
                }
            }
        }

        /// <summary>
        /// Clears both slots in both skill rows for the dead enemy hero; for example, deck index 2
        /// clears slots 4 and 5 in each row.
        /// </summary>
        private void DeadEnemyHandler(Fighter sender, EventArgs e)
        {
            if (sender is HeroEnemy)
            {
                int deckIndexDead = HeroesManager.Instance.GetIndInDeck(HeroesManager.Instance.DeckEnemyHeroes, ((HeroEnemy)sender).GetHeroId());

                _battleHUDScreenView.ModifyEnemySkills(true, deckIndexDead * 2, false, HeroesManager.SkillType.Passive);
                _battleHUDScreenView.ModifyEnemySkills(true, deckIndexDead * 2 + 1, false, HeroesManager.SkillType.Passive);

                _battleHUDScreenView.ModifyEnemySkills(false, deckIndexDead * 2, false, HeroesManager.SkillType.Passive);
                _battleHUDScreenView.ModifyEnemySkills(false, deckIndexDead * 2 + 1, false, HeroesManager.SkillType.Passive);
            }
        }

        /// <summary>
        /// A revived hero's card returns to IN_BATTLE.
        /// </summary>
        private void HeroReviveHandler(HeroesManager sender, EventArgs e, int heroId)
        {
            int deckInd = HeroesManager.Instance.GetIndInDeck(HeroesManager.Instance.DeckPlayerHeroes, heroId);
            var card = GetHeroCard(deckInd);
            card.SetState(BattleHeroDeckButton.HeroState.IN_BATTLE);
        }
        

        /// <summary>
        /// Either a spawn or a cancel ends the need for the tap hint shown by StartPowerupUseMode.
        /// </summary>
        private void OnPowerupSpawnHandler(PowerupManager sender, PowerupManagerEventArgs e)
        {
            _battleHUDScreenView.PowerUpTapLabel.gameObject.SetActive(false);
        }

        private void OnPowerupCancelHandler(PowerupManager sender, int deckIndex)
        {
            _battleHUDScreenView.PowerUpTapLabel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Plays the three unit-counter animations. When the text animation ends, it is rewound
        /// after a delay, and when the icon animation ends, its scale is restored.
        /// </summary>
        private void OnRessurectionBuddyEndedHandler(PowerupManager sender, EventArgs e)
        {
            _battleHUDScreenView.UnitsBackgroundCocAnimation.Play(null, true);
            _battleHUDScreenView.UnitsTextCocAnimation.Play(() => StartCoroutine(StopUnitsTextTweens()), true);
            _battleHUDScreenView.UnitsIconCocAnimation.Play(OnIconAnimationFinished, true);
        }


        private IEnumerator StopUnitsTextTweens()
        {
            // The text animation is held for 1.7 s after it ends, then rewound to its first frame.
            yield return new WaitForSeconds(1.7f);

            _battleHUDScreenView.UnitsTextCocAnimation.ResetToBeginning();
        }

     

        private void OnIconAnimationFinished()
        {
            // Restores the icon to its normal scale after its animation ends.
            _battleHUDScreenView.UnitsIconCocAnimation.transform.localScale = Vector3.one;
        }

        #endregion
    }
}
