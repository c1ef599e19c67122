/*
 * A popup of test controls that change the player's saved state directly. These include resources,
 * stage, heroes and hero levels, tutorial flags, save data, achievements, a booster and crow
 * spawns. OnControlsActivate attaches the button handlers. Eight buttons act while held: the down
 * event starts a coroutine by name, and the up event stops it. Each such coroutine repeats one
 * action, waiting _waitPressed after the first pass and about one frame after each later pass. It
 * runs until the button is released or the popup's object stops being active in the hierarchy. The
 * other buttons act once per click.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TaldeNor.DesignPatterns;
using ClashOfClickers.Managers;
using TaldeNor.Audio;
using TaldeNor.UI;
using PluginsTemplate.Managers;

namespace ClashOfClickers.UI
{
    /// <summary>
    /// Popup with test controls. Every handler writes to shared singletons such as UserManager and
    /// GameBuilderManager, so changes show up at once in the rest of the game.
    /// </summary>
    public class PopupQATest : CocPopup
    {
        #region SERIALIZE_FIELDS
        #pragma warning disable 0108, 0109

        [SerializeField]
        ControlInput _CloseButton;
        [Header("QA TEST POPUP")]
        [SerializeField]
        ControlInput _OrbsButton;
        [SerializeField]
        ControlInput _GoldButton;
        [SerializeField]
        ControlInput _GemsButton;
        [SerializeField]
        ControlInput _SoulsButton;
        [SerializeField]
        ControlInput _CollectiblesButton;
        [SerializeField]
        ControlInput _StageButton;
        [SerializeField]
        ControlInput _HeroesButton;
        [SerializeField]
        ControlInput _HeroesLvButton;
        [SerializeField]
        ControlInput _AdsButton;
        [SerializeField]
        ControlInput _InfoButton;
        [SerializeField]
        ControlInput _SkillsButton;
        [SerializeField]
        ControlInput _TutorialButton;
        [SerializeField]
        ControlInput _FreeTutorialButton;
        [SerializeField]
        ControlInput _DeleteGameDataButton;
        [SerializeField]
        ControlInput _resetAchievementsButton;
        [SerializeField]
        ControlInput _spawnPremiunCrowButton;
        [SerializeField]
        ControlInput _spawnNormalCrowButton;
        [SerializeField]
        ControlInput _BoosterMoreHeroesButton;

        [SerializeField]
        GameObject TestingInfo;
        [SerializeField]
        UnityEngine.UI.Text TestingInfoText;
        [SerializeField]
        GameObject TestingSkills;
        [SerializeField]
        UnityEngine.UI.Text TestingSkillsText;

        #pragma warning restore 0108, 0109
        #endregion // SERIALIZE_FIELDS

        public PopupQATest() : base() { }
        public override void Init()
        {
            base.Init();
        }
        /// <summary>
        /// Every handler is detached first and attached again only when isEnable is true. Calling
        /// this with true more than once therefore never stacks duplicate subscriptions, and
        /// calling it with false leaves all buttons inert. A new button needs both its -= and +=
        /// lines, or it will either never fire or fire several times.
        /// </summary>
        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            _CloseButton.OnInputClickEvent -= OnCloseButtonClick;

            // Hold-to-repeat buttons use the down and up events rather than click, so the repeat
            // starts on press and ends on release.
            _OrbsButton.OnInputDownEvent -= OnOrbsButtonClick;
            _OrbsButton.OnInputUpEvent -= OnOrbsButtonUp;

            _GoldButton.OnInputDownEvent -= OnGoldButtonClick;
            _GoldButton.OnInputUpEvent -= OnGoldButtonUp;

            _GemsButton.OnInputDownEvent -= OnGemsButtonClick;
            _GemsButton.OnInputUpEvent -= OnGemsButtonUp;

            _SoulsButton.OnInputDownEvent -= OnSoulsButtonClick;
            _SoulsButton.OnInputUpEvent -= OnSoulsButtonUp;

            _CollectiblesButton.OnInputDownEvent -= OnCollectiblesButtonClick;
            _CollectiblesButton.OnInputUpEvent -= OnCollectiblesButtonUp;

            _StageButton.OnInputDownEvent -= OnStageButtonClick;
            _StageButton.OnInputUpEvent -= OnStageButtonUp;

            _HeroesButton.OnInputDownEvent -= OnHeroesButtonClick;
            _HeroesButton.OnInputUpEvent -= OnHeroesButtonUp;

            _HeroesLvButton.OnInputDownEvent -= OnHeroesLvButtonClick;
            _HeroesLvButton.OnInputUpEvent -= OnHeroesLvButtonUp;

            _AdsButton.OnInputClickEvent -= OnAdsButtonClick;

            _InfoButton.OnInputClickEvent -= OnInfoButtonClick;

            _SkillsButton.OnInputClickEvent -= OnSkillsButtonClick;

            _TutorialButton.OnInputClickEvent -= OnTutorialButtonClick;
            _FreeTutorialButton.OnInputClickEvent -= OnFreeTutorialButtonClick;

            _DeleteGameDataButton.OnInputClickEvent -= OnDeleteGameDataButtonClick;

            _resetAchievementsButton.OnInputClickEvent -= OnResetAchievementsButtonClick;

            _BoosterMoreHeroesButton.OnInputClickEvent -= OnBoosterMoreHeroesButtonClick;
            
            _spawnNormalCrowButton.OnInputClickEvent -= OnSpawnNormalCrowButtonClick;
            _spawnPremiunCrowButton.OnInputClickEvent -= OnSpawnPremiunCrowButtonClick;

            if (isEnable)
            {
                _CloseButton.OnInputClickEvent += OnCloseButtonClick;
                
                _OrbsButton.OnInputDownEvent += OnOrbsButtonClick;
                _OrbsButton.OnInputUpEvent += OnOrbsButtonUp;

                _GoldButton.OnInputDownEvent += OnGoldButtonClick;
                _GoldButton.OnInputUpEvent += OnGoldButtonUp;

                _GemsButton.OnInputDownEvent += OnGemsButtonClick;
                _GemsButton.OnInputUpEvent += OnGemsButtonUp;

                _SoulsButton.OnInputDownEvent += OnSoulsButtonClick;
                _SoulsButton.OnInputUpEvent += OnSoulsButtonUp;

                _CollectiblesButton.OnInputDownEvent += OnCollectiblesButtonClick;
                _CollectiblesButton.OnInputUpEvent += OnCollectiblesButtonUp;

                _StageButton.OnInputDownEvent += OnStageButtonClick;
                _StageButton.OnInputUpEvent += OnStageButtonUp;

                _HeroesButton.OnInputDownEvent += OnHeroesButtonClick;
                _HeroesButton.OnInputUpEvent += OnHeroesButtonUp;

                _HeroesLvButton.OnInputDownEvent += OnHeroesLvButtonClick;
                _HeroesLvButton.OnInputUpEvent += OnHeroesLvButtonUp;

                _AdsButton.OnInputClickEvent += OnAdsButtonClick;

                _InfoButton.OnInputClickEvent += OnInfoButtonClick;

                _SkillsButton.OnInputClickEvent += OnSkillsButtonClick;

                _TutorialButton.OnInputClickEvent += OnTutorialButtonClick;
                _FreeTutorialButton.OnInputClickEvent += OnFreeTutorialButtonClick;

                _DeleteGameDataButton.OnInputClickEvent += OnDeleteGameDataButtonClick;

                _resetAchievementsButton.OnInputClickEvent += OnResetAchievementsButtonClick;

                _BoosterMoreHeroesButton.OnInputClickEvent += OnBoosterMoreHeroesButtonClick;

                _spawnNormalCrowButton.OnInputClickEvent += OnSpawnNormalCrowButtonClick;
                _spawnPremiunCrowButton.OnInputClickEvent += OnSpawnPremiunCrowButtonClick;
            }
        }

        /// <summary>
        /// This override runs for hides too: closing through OnCloseButtonClick calls Show(false,
        /// true) here, so both the panel-close sound and this select sound play. Any customData
        /// passed by the caller is dropped, and null is given to the base instead.
        /// </summary>
        public override void Show(bool show, bool animate, object customData = null)
        {
            AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu);
            base.Show(show, animate, null);
        }

        #region CLICKS
        /// <summary>
        /// Hides the popup with animation. The held-button coroutines then end on their own once
        /// the object is inactive in the hierarchy.
        /// </summary>
        void OnCloseButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            AudioManager.Instance.PlayAudio(Sounds.AudioUIPanelClose);
            Show(false, true);
        }

        /// <summary>
        /// Delay in seconds between the first and second pass of a held button. For example,
        /// holding Gold for one second gives a pass at press time, a second pass at 0.2 s, and then
        /// one pass about every frame.
        /// </summary>
        float _waitPressed = 0.2f;
        /// <summary>
        /// The coroutine is stopped before it is started so that a repeated down event never leaves
        /// two loops running. The string overloads are used as a pair because StopCoroutine(string)
        /// only stops coroutines started with StartCoroutine(string). The name must match the
        /// method name exactly.
        /// </summary>
        void OnOrbsButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            StopCoroutine("OrbsButton");
            StartCoroutine("OrbsButton");
        }

        /// <summary>
        /// Each pass calls UpdateResource1 with the player's current Resource1. When that value
        /// equals CocDouble(0, 0), a call with CocDouble(1, 0) is made first. The same
        /// check-then-update shape is repeated for gold, gems and souls below.
        /// </summary>
        IEnumerator OrbsButton()
        {
            bool firstTime = true;
            while (gameObject.activeInHierarchy)
            {
                if (UserManager.Instance.Resource1 == new CocDouble(0, 0))
                {
                    GameBuilderManager.Instance.UpdateResource1(new CocDouble(1, 0), true);
                }
                GameBuilderManager.Instance.UpdateResource1(UserManager.Instance.Resource1, true);
                // On the first pass the wait is _waitPressed. On later passes it is
                // Time.deltaTime, the length of the last frame, which gives roughly one pass per
                // frame.
                yield return new WaitForSeconds(firstTime ? _waitPressed : Time.deltaTime);
                firstTime = false;
            }
        }

        /// <summary>
        /// Releasing the button ends the repeat. The loop condition also ends it if the popup is
        /// hidden while the button is still held.
        /// </summary>
        void OnOrbsButtonUp(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            StopCoroutine("OrbsButton");
        }

        void OnGoldButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            StopCoroutine("GoldButton");
            StartCoroutine("GoldButton");
        }

        /// <summary>
        /// Same loop as OrbsButton, for Resource2. The update call adds three more arguments,
        /// including the "QA" tag, to both the zero-seed call and the regular call.
        /// </summary>
        IEnumerator GoldButton()
        {
            bool firstTime = true;
            while (gameObject.activeInHierarchy)
            {
                if (UserManager.Instance.Resource2 == new CocDouble(0f, 0)) 
                {
                    GameBuilderManager.Instance.UpdateResource2(new CocDouble(1f, 0), true, true, "QA");
                }
                GameBuilderManager.Instance.UpdateResource2(UserManager.Instance.Resource2, true, true, "QA");
                yield return new WaitForSeconds(firstTime ? _waitPressed : Time.deltaTime);
                firstTime = false;
            }
        }

        void OnGoldButtonUp(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            StopCoroutine("GoldButton");
        }

        void OnGemsButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            StopCoroutine("GemsButton");
            StartCoroutine("GemsButton");
        }

        /// <summary>
        /// Same loop for Resource3Hard. This update takes only the amount and the "QA" tag.
        /// </summary>
        IEnumerator GemsButton()
        {
            bool firstTime = true;
            while (gameObject.activeInHierarchy)
            {
                if (UserManager.Instance.Resource3Hard == new CocDouble(0, 0))
                {
                    GameBuilderManager.Instance.UpdateResource3Hard(new CocDouble(1, 0), "QA");
                }
                GameBuilderManager.Instance.UpdateResource3Hard(UserManager.Instance.Resource3Hard, "QA");
                yield return new WaitForSeconds(firstTime ? _waitPressed : Time.deltaTime);
                firstTime = false;
            }
        }

        void OnGemsButtonUp(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            StopCoroutine("GemsButton");
        }

        void OnSoulsButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            StopCoroutine("SoulsButton");
            StartCoroutine("SoulsButton");
        }

        /// <summary>
        /// Same loop for PrestigePoints, seeding with CocDouble(1, 0) when the balance is zero.
        /// </summary>
        IEnumerator SoulsButton()
        {
            bool firstTime = true;
            while (gameObject.activeInHierarchy)
            {
                if (UserManager.Instance.PrestigePoints == new CocDouble(0, 0))
                {
                    GameBuilderManager.Instance.UpdatePrestigePoints(new CocDouble(1, 0), true);
                }
                GameBuilderManager.Instance.UpdatePrestigePoints(UserManager.Instance.PrestigePoints, true);
                yield return new WaitForSeconds(firstTime ? _waitPressed : Time.deltaTime);
                firstTime = false;
            }
        }

        void OnSoulsButtonUp(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            StopCoroutine("SoulsButton");
        }

        void OnCollectiblesButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            StopCoroutine("CollectButton");
            StartCoroutine("CollectButton");
        }

        /// <summary>
        /// Each pass raises the count of every inventory item by one: it sets the count to the
        /// current count plus 1. NotifyOnInventoryItemChanged is called before each item's change,
        /// not after it.
        /// </summary>
        IEnumerator CollectButton()
        {
            bool firstTime = true;
            while (gameObject.activeInHierarchy)
            {
                // The loop casts the index 0 to count-1 straight to Items, so it relies on the
                // enum values being exactly 0 through count-1. The enum's names are fetched again
                // on every iteration.
                for (int i = 0; i < System.Enum.GetNames(typeof(Documents.User.UserInventory.Items)).Length; i++)
                {
                    EconomyManager.Instance.NotifyOnInventoryItemChanged();
                    UserManager.Instance.ModifyUserInventoryItem((Documents.User.UserInventory.Items)i, 1 + UserManager.Instance.GetInventoryItemCount((Documents.User.UserInventory.Items)i), "QA");
                }
                yield return new WaitForSeconds(firstTime ? _waitPressed : Time.deltaTime);
                firstTime = false;
            }
        }

        void OnCollectiblesButtonUp(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            StopCoroutine("CollectButton");
        }

        void OnStageButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            StopCoroutine("StageButton");
            StartCoroutine("StageButton");
        }

        /// <summary>
        /// Each pass moves the player up one stage and calls ChooseNewHeroes for the new stage. For
        /// example, holding from stage 10 for three passes reaches stage 13.
        /// </summary>
        IEnumerator StageButton()
        {
            bool firstTime = true;
            while (gameObject.activeInHierarchy)
            {
                UserManager.Instance.SetStage(UserManager.Instance.Stage + 1);
                HeroesManager.Instance.ChooseNewHeroes();

                // The freemium progress bar is refreshed only while the builder HUD screen is
                // visible. Otherwise the stage changes without that bar update.
                if (CocScreenManager.Instance.IsScreenVisible<BuilderHUDScreenController>())
                {
                    BuilderHUDFreemiumBarScreenController.ScreenController.UpdateProgress(true);
                }
                yield return new WaitForSeconds(firstTime ? _waitPressed : Time.deltaTime);
                firstTime = false;
            }
        }

        void OnStageButtonUp(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            StopCoroutine("StageButton");
        }

        void OnHeroesButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            StopCoroutine("HeroesButton");
            StartCoroutine("HeroesButton");
        }

        /// <summary>
        /// Each pass adds one hero of every value in HeroType. Each hero gets a random rarity from
        /// 0 up to the maximum rarity allowed at the player's RecordStage.
        /// </summary>
        IEnumerator HeroesButton()
        {
            bool firstTime = true;
            while (gameObject.activeInHierarchy)
            {
                System.Array heroTypes = System.Enum.GetValues(typeof(PoolManager.HeroType));
                for (int i = 0; i < heroTypes.Length; i++)
                {
                    // Random.Range with int arguments excludes the upper bound, hence the + 1. For
                    // example, a maximum rarity of 3 draws from 0, 1, 2 or 3.
                    HeroesManager.Instance.AddHero((int)heroTypes.GetValue(i), Random.Range(0, EconomyManager.Instance.GetMaxRarityAtStage(UserManager.Instance.RecordStage) + 1), 1);
                }
                yield return new WaitForSeconds(firstTime ? _waitPressed : Time.deltaTime);
                firstTime = false;
            }
        }

        void OnHeroesButtonUp(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            StopCoroutine("HeroesButton");
        }

        void OnHeroesLvButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            StopCoroutine("HeroesLvButton");
            StartCoroutine("HeroesLvButton");
        }

        /// <summary>
        /// Each pass raises the level of every deck hero by one, up to the level cap for that
        /// hero's rank. Deck entries with a negative HeroId are skipped.
        /// </summary>
        IEnumerator HeroesLvButton()
        {
            bool firstTime = true;
            while (gameObject.activeInHierarchy)
            {
                foreach (HeroDeckPlayer heroDeck in HeroesManager.Instance.DeckPlayerHeroes)
                {
                    if (heroDeck.HeroId >= 0)
                    {
                        // The level is raised first and clamped afterwards. For example, with a
                        // cap of 10, a hero at level 10 goes to 11 and is set back to 10, so
                        // holding the button stops changing a hero once it reaches its cap.
                        UserManager.Instance.GetAllyHeroDataById(heroDeck.HeroId).Level += 1;
                        if (UserManager.Instance.GetAllyHeroDataById(heroDeck.HeroId).Level > GlobalConstants.NumLevelsInRarity[heroDeck.Rank])
                            UserManager.Instance.GetAllyHeroDataById(heroDeck.HeroId).Level = GlobalConstants.NumLevelsInRarity[heroDeck.Rank];
                    }
                }

                yield return new WaitForSeconds(firstTime ? _waitPressed : Time.deltaTime);
                firstTime = false;
            }
        }

        void OnHeroesLvButtonUp(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            StopCoroutine("HeroesLvButton");
        }

        void OnAdsButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            AdsManager.Instance.ShowMediationSuite();
        }

        void OnInfoButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
        }

        void OnSkillsButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
        }

        /// <summary>
        /// Marks the tutorial as DONE, sets the stage to 5 and flags every entry in
        /// CompletedFreeTutorials as completed. It then saves, so the change outlasts a restart.
        /// </summary>
        void OnTutorialButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            UserManager.Instance.CurrentTutorial = Documents.User.TutorialState.DONE;
            UserManager.Instance.SetStage(5);
            
            for (int i = 0; i < UserManager.Instance.TutorialProgress.CompletedFreeTutorials.Count; i++)
            {
                UserManager.Instance.TutorialProgress.CompletedFreeTutorials[i] = true;
            }
            
            UserManager.Instance.SavePlayerData(true);
        }

        /// <summary>
        /// Sets the tutorial state to FREE_TIME and the stage to 5 and saves. Unlike the tutorial
        /// button, it leaves the CompletedFreeTutorials flags unchanged.
        /// </summary>
        void OnFreeTutorialButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            UserManager.Instance.CurrentTutorial = Documents.User.TutorialState.FREE_TIME;
            UserManager.Instance.SetStage(5);
            UserManager.Instance.SavePlayerData(true);
        }

        /// <summary>
        /// The order matters: the data is reset, then saved, so the wiped state is written before
        /// the application quits. Application.Quit has no effect inside the Unity editor, so there
        /// the game keeps running on reset data.
        /// </summary>
        void OnDeleteGameDataButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            UserManager.Instance.ResetUserData();
            UserManager.Instance.SavePlayerData(true);
            Application.Quit();
        }

        void OnResetAchievementsButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            LeaderboardAchievementsManager.Instance.ResetAllAchievements();
        }

        void OnBoosterMoreHeroesButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Activates the ExtraHeroCards booster, passing the enum value as an int.
            BoosterManager.Instance.ActivateBooster((int)Documents.DocBooster.EnumType.ExtraHeroCards);
        }

        void OnSpawnPremiunCrowButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Crow ids follow the pooled crow prefabs: the normal crow first, the premium one next.
            BuilderCrowRewardManager.Instance.SpawnCrow(1);
        }

        /// <summary>
        /// Spawns crow id 0, the normal crow.
        /// </summary>
        void OnSpawnNormalCrowButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            BuilderCrowRewardManager.Instance.SpawnCrow(0);
        }
        #endregion
    }
}
