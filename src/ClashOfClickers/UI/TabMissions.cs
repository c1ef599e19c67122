/*
 * Drives the missions tab. It builds one row per concurrent mission slot plus a hidden spare row,
 * and fills each row with a waiting completed tutorial mission before falling back to the regular
 * mission for that slot. It also draws the chest mission's bar, text, chest sprites and completion
 * effects. Claiming a mission plays reward FX, flies chest points from the row to the chest icon
 * and slides the replacement in by swapping the spare row into the slot. When the points land, a
 * coroutine counts the bar and text up to the new progress and then redraws the chest panel. Awake
 * runs Init, which creates the rows every later refresh uses.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TaldeNor.UI;
using TaldeNor.DesignPatterns;
using ClashOfClickers.Managers;
using TaldeNor.CustomExtensions;
using ClashOfClickers.MissionSystem;
using TaldeNor.Audio;
using ClashOfClickers.Tutorial;
using ClashOfClickers.Documents;

namespace ClashOfClickers.UI
{
    /// <summary>
    /// Handles the missions tab content.
    /// </summary>
    public class TabMissions : CocTabContent
    {
        #region Subclasses

        /// <summary>
        /// Pairs a reward type with its sprite; GetIconsForMission takes the first entry whose
        /// RewardType matches.
        /// </summary>
        [System.Serializable]
        public class RewardIconInfo
        {
            public Reward.RewardType RewardType;
            public Sprite Icon;
        }

        /// <summary>
        /// Lets several mission ids share one icon; GetIconsForMission takes the first entry whose
        /// MissionIds contains the mission's id.
        /// </summary>
        [System.Serializable]
        public class MissionIconInfo
        {
            public string[] MissionIds;
            public Sprite Icon;
        }

        #endregion

        #region Private data

        /// <summary>
        /// Cloned once per concurrent mission slot and once more for the spare animation row; its
        /// RectTransform height, plus _spacing, is the vertical step between rows in DoInit.
        /// </summary>
        [SerializeField] private MissionRowControl _missionRowPrefab;
        [SerializeField] private RectTransform _missionRowsContentParent;
        /// <summary>
        /// Together with _spacing these set the content parent's height in DoInit; see the worked
        /// layout there.
        /// </summary>
        [SerializeField] private float _paddingTop;
        [SerializeField] private float _paddingBottom;
        [SerializeField] private float _spacing;
        [SerializeField] private float _rowHeight;

        /// <summary>
        /// AnimatedRownEntry uses these as the start offset for the incoming row and the end offset
        /// for the outgoing row.
        /// </summary>
        [SerializeField] private float _missionRowEntryPosition;
        [SerializeField] private float _missionRowExitPosition;

        [SerializeField] private RewardIconInfo[] _rewardIcons;
        [SerializeField] private MissionIconInfo[] _missionIcons;

        [Header("Chest Mission")]
        [SerializeField] private ControlInput _claimChestButton;
        [SerializeField] private Image _chestMissionProgressBackground;
        [SerializeField] private Color _chestMissionProgressCompletedBackgroundColor;
        [SerializeField] private Color _chestMissionProgressNotCompletedBackgroundColor;
        [SerializeField] private Image _chestMissionProgressBar;
        /// <summary>
        /// The bar's right offset is the negative of a lerp between these two values by the chest's
        /// normalized progress, both in RefreshChestMission and in UpdateChestMissionProgressBar.
        /// </summary>
        [SerializeField] private float _chestMissionEmptyProgressAnchorValue;
        [SerializeField] private float _chestMissionFullProgressAnchorValue;
        [SerializeField] private Sprite _chestMissionCompleteProgressBarSprite;
        [SerializeField] private Sprite _chestMissionNotCompleteProgressBarSprite;
        [SerializeField] private Text _chestMissionProgressText;
        [SerializeField] private Text _chestMissionName;
        [SerializeField] private GameObject _chestMissionRewardIconFather;
        [SerializeField] private Image _chestMissionRewardIconTop;
        [SerializeField] private Image _chestMissionRewardIconBottom;
        /// <summary>
        /// Shown instead of the static chest icon group while the chest mission is complete; both
        /// groups receive the same chest sprites.
        /// </summary>
        [SerializeField] private GameObject _chestMissionRewardIconFatherAnimated;
        [SerializeField] private Image _chestMissionRewardIconTopAnimated;
        [SerializeField] private Image _chestMissionRewardIconBottomAnimated;
        /// <summary>
        /// Played looped while the chest mission is complete; otherwise each is stopped, reset and
        /// deactivated.
        /// </summary>
        [SerializeField] private CocAnimator[] _chestMissionCompleteAnimations;
        [SerializeField] private RectTransform _chestMissionPointsIconRectTransform;
        [SerializeField] private RectTransform _chestBarParticlesAnchor;
        [SerializeField] private RectTransform _chestBarParticlesPrefab;
        [SerializeField] private Vector3 _chestBarParticlesScale = Vector3.one;
        [SerializeField] private Vector3 _chestPointsParticlesScale = Vector3.one;

        [Header("Chest Mission Animations")]
        [SerializeField] private float _chestMissionProgressBarAnimationDuration;
        [SerializeField] private AnimationCurve _chestMissionProgressBarAnimation;
        [SerializeField] private CocAnimator _chesMissionPointsAnimator;
        /// <summary>
        /// Its PosStart is rewritten on each claim so the points fly from the claimed row's chest
        /// points icon.
        /// </summary>
        [SerializeField] private CocAnimation _chestMissionPointsMoveAnimation;

        [Header("Focus On Objects")]
        [SerializeField] private Graphic _focusOnPanel;

        [Header("Debug")]
        [SerializeField] private GameObject _debugPanel;
        [SerializeField] private Dropdown _missionIndexToReplace;
        [SerializeField] private Dropdown _replacingMissionId;
        [SerializeField] private ControlInput _replaceMissionButton;

        /// <summary>
        /// Stored by DoInit and invoked on each click of _claimChestButton.
        /// </summary>
        private System.Action _chestMissionButtonClickCallback;
        /// <summary>
        /// Created by EnableChestBarParticles on first use and reused afterwards.
        /// </summary>
        private RectTransform _chestBarParticles;


        #region Delegates

        public delegate void DebugReplaceMissionEventHandler(int currentMissionIndex, string missionId);
        #endregion

        #region Events
        /// <summary>
        /// Raised when a tutorial mission is claimed, no other completed tutorial mission is
        /// waiting, and only one is still showing. The empty default delegate lets it be invoked
        /// without a null check.
        /// </summary>
        public static System.Action OnAllTutorialMissionsClaim = delegate
        {

        };

        /// <summary>
        /// The empty default delegate lets this be raised without a null check.
        /// </summary>
        public event DebugReplaceMissionEventHandler OnDebugReplaceMission = delegate (int currentMissionIndex, string missionId)
        {

        };
        #endregion
        /// <summary>
        /// One row per concurrent mission slot, top to bottom. AnimatedRownEntry swaps entries with
        /// _animationRowHelper, so the row object behind a slot changes over time.
        /// </summary>
        private MissionRowControl[] _missionRows;
        private MissionRowControl _animationRowHelper;

        /// <summary>
        /// Chest progress at the last RefreshChestMission; the counting text animation starts from
        /// this value.
        /// </summary>
        private int _progressBarCurrentText;
        #endregion

        #region Properties

        /// <summary>
        /// Reads row 0, so DoInit must have run (Awake does this) and there must be at least one
        /// mission slot.
        /// </summary>
        public ControlInput FirstMissionClaimButton
        {
            get
            {
                return _missionRows [0].ClaimRewardButton.ControlInput;
            }
        }

        public Graphic FirstMissionPanel
        {
            get
            {
                return _missionRows [0].gameObject.GetComponent<Graphic>();
            }
        }

        public Graphic FocusOnPanel
        {
            get
            {
                return _focusOnPanel;
            }
        }

        /// <summary>
        /// Gates OnChestMissionButtonClickHandler; Awake sets it to true.
        /// </summary>
        public bool ClickChestProgressAllowed { get; set; }

        #endregion

        #region Private fields

        private const string ChestProgressTextFormat = "{0}/{1}";

        #endregion

        #region MonoBehaviour

        private void Awake()
        {
            ClickChestProgressAllowed = true;

            // Removing before adding keeps a single subscription even if this code runs again.
            OnDebugReplaceMission -= OnDebugReplaceMissionHandler;
            OnDebugReplaceMission += OnDebugReplaceMissionHandler;

            MissionSystemManager.Instance.OnMissionSkipped -= OnMissionSkippedHandler;
            MissionSystemManager.Instance.OnMissionSkipped += OnMissionSkippedHandler;

            // Rows are created here, before OnEnable and Start refresh them.
            Init();
        }

        /// <summary>
        /// Unity calls OnEnable before Start. This flag makes the first enable skip the refresh and
        /// leave it to Start, so later enables refresh each time.
        /// </summary>
        private bool _start;
        private void OnEnable()
        {
            // Runs every time the tab is enabled, before any refresh.
            MissionSystemManager.Instance.ClearPendingNotifications();


            if (_start)
            {
                Refresh();
            }
        }

        private void Start()
        {
            Refresh();
            _start = true;
        }

        private void OnDestroy()
        {
            OnDebugReplaceMission -= OnDebugReplaceMissionHandler;

            // Instance is checked here before unsubscribing, since teardown order is not fixed.
            if (MissionSystemManager.Instance != null)
            {
                MissionSystemManager.Instance.OnMissionSkipped -= OnMissionSkippedHandler;
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Required do Refresh and Init actions.
        /// </summary>
        public override void Init()
        {
            // Wires rows and the chest button to this tab's own handlers; DoInit itself accepts
            // any callbacks.
            DoInit(OnMissionRewardClaimedHandler, OnTutorialMissionRewardClaimedHandler,
                OnSkipMissionHandler, OnChestMissionButtonClickHandler);
        }
        /// <summary>
        /// Required do Refresh action.
        /// </summary>
        public override void Refresh()
        {
            RefreshPanel();
        }

        /// <summary>
        /// Builds the layout. The content height is set first because row positions are measured
        /// from its center. Each call adds another chest button subscription.
        /// </summary>
        public void DoInit(
            System.Action<Mission> claimRewardCallback,
            System.Action<TutorialData.Mission> claimTutorialRewardCallback,
            System.Action<Mission> skipMissionCallback,
            System.Action chestMissionButtonClickCallback)
        {
            _chestMissionButtonClickCallback = chestMissionButtonClickCallback;
            _claimChestButton.OnInputClickEvent += OnChestMissionButtonClickedHandler;

            _chesMissionPointsAnimator.gameObject.SetActive(false);

            _missionRows = new MissionRowControl[MissionSystemManager.Instance.ConcurrentMissionsCount];

            // Example: paddingTop 10, paddingBottom 10, spacing 5, row height 100 and 3 slots give
            // a step of 105 and a content height of 10 + 10 - 5 + 315 = 330.
            float desiredHeight = _spacing +
                (_missionRowPrefab.transform as RectTransform).sizeDelta.y;

            _missionRowsContentParent.sizeDelta = new Vector2(
                _missionRowsContentParent.sizeDelta.x,
                _paddingTop + _paddingBottom - _spacing +
                desiredHeight * _missionRows.Length);


            // With the numbers above, the first y is 330 / 2 - 10 = 155. Rows then step down by
            // 105 to 50 and -55.
            float y = _missionRowsContentParent.sizeDelta.y / 2.0f - _paddingTop;
            for (int i = 0; i < _missionRows.Length; i++)
            {
                _missionRows [i] =
                    Instantiate(_missionRowPrefab, _missionRowsContentParent);
                _missionRows [i].Init(claimRewardCallback, claimTutorialRewardCallback, skipMissionCallback);

                RectTransform rt = _missionRows [i] .GetComponent<RectTransform>();
                rt.anchoredPosition = new Vector2(0.0f, y - desiredHeight * i);
                // The row receives its own y position.
                _missionRows [i] .SetHeight(rt.anchoredPosition.y);
            }

            // Spare row, kept inactive until AnimatedRownEntry configures it as the incoming
            // mission.
            _animationRowHelper = Instantiate(_missionRowPrefab, _missionRowsContentParent);
            _animationRowHelper.Init(claimRewardCallback, claimTutorialRewardCallback, skipMissionCallback);
            _animationRowHelper.gameObject.SetActive(false);
            ConfigureDebugPanel();
        }

        /// <summary>
        /// Updates all the missions contained in this tab logic.
        /// </summary>
        public void RefreshPanel()
        {
            // Button states depend only on the chest mission, so their order relative to the row
            // refresh does not matter.
            RefreshCurrentMissions();
            RefreshChestMission();
            UpdateClaimRewardButtons();
        }

        /// <summary>
        /// Uses the AnimatedMissionRow to swap a CurrentMissions' position with a new mission.
        /// </summary>
        /// <param name="newMission">The new mission to entry on the screen.</param>
        /// <param name="replacedMission">The replaced mission that will be on the exit part of the animation.</param>
        public void AnimatedRownEntry(IMission newMission, IMission replacedMission)
        {
            // replacedMission must be shown on a row; rows are matched by reference to the mission
            // they currently hold.
            _animationRowHelper.ConfigMissionRow(newMission, GetIconsForMission(newMission));
            _animationRowHelper.gameObject.SetActive(true);

            int index = _missionRows.FindIndex(r => r.GenericMission == replacedMission);

            float rowPosY = _missionRows[index].RectTransform.anchoredPosition.y;
            // Both rows animate at the slot's y. The outgoing row ends at _missionRowExitPosition
            // and is deactivated by OnMissionRowAnimationFinished; the incoming one starts at
            // _missionRowEntryPosition.
            _missionRows[index].PlayAnimations(CocAnimation.AnimationTypes.ANIMATOR_CUSTOM, rowPosY,
                0.0f, _missionRowExitPosition, OnMissionRowAnimationFinished);
            _animationRowHelper.PlayAnimations(CocAnimation.AnimationTypes.ANIMATOR_CUSTOM, rowPosY,
                _missionRowEntryPosition, 0.0f);

            // After the swap, the incoming row owns the slot and the outgoing row becomes the
            // spare. Later lookups by mission therefore find the new row.
            MissionRowControl tmp = _animationRowHelper;
            _animationRowHelper = _missionRows [index];
            _missionRows [index] = tmp;
        }

        /// <summary>
        /// Returns the position of the rewards displayed on a mission row.
        /// </summary>
        /// <param name="mission">The mission to find the row and find the rewards icon position of.</param>
        /// <returns>The RectTransform with the positions of the reward icon.</returns>
        public RectTransform GetMissionRowRewardPosition(IMission mission)
        {
            // Matches rows by reference against the mission each row currently shows.
            return _missionRows.Find(r => r.GenericMission == mission).RewardIconTransform;
        }

        /// <summary>
        /// Plays the flying feedback to the points icon on the chest, for the mission that is diappearing from the screen.
        /// </summary>
        /// <param name="mission">The mission.</param>
        public void PlayChestMissionPointsFeedbackFor(IMission mission)
        {
            MissionRowControl row = _missionRows.Find(r => r.GenericMission == mission);
            RectTransform chestPointsTransform = row.ChestPointsTransform;

            Vector2 newStartPos;
            // Converts the row icon's world position to a screen point, then into local space of
            // the flyer's parent. Passing null cameras matches a screen-space overlay canvas.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                _chesMissionPointsAnimator.transform.parent as RectTransform,
                RectTransformUtility.WorldToScreenPoint(null, chestPointsTransform.position),
                null, out newStartPos);

            _chestMissionPointsMoveAnimation.PosStart = newStartPos;

            // When the flyer lands, OnChestPoinstFlyerFinishedAnimationHandler starts the bar
            // animation.
            _chesMissionPointsAnimator.Play(null, OnChestPoinstFlyerFinishedAnimationHandler);


            UpdateClaimRewardButtons();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Shows the reward feedback and replaces the claimed mission.
        /// </summary>
        /// <param name="mission">The mission claimed.</param>
        private void OnMissionRewardClaimedHandler(Mission mission)
        {
            // The replacement is generated before the feedback so it can slide into the claimed
            // mission's slot.
            Mission newMission = MissionSystemManager.Instance.GenerateNewMissionToReplace(mission);

            ShowMissionRewardFeedback(mission, newMission);
        }

        private void OnTutorialMissionRewardClaimedHandler(TutorialData.Mission mission)
        {
            // Looks for another completed tutorial mission that is not yet on screen to take over
            // this slot.
            IMission newMission = TutorialData.Instance.Missions.Find(m => mission != m &&
            !m.Showing && m.CurrentState == Mission.State.Complete);

            if (newMission == null)
            {
                // Counts tutorial missions still showing. The claimed one is included because Hide
                // runs later, so a count of 1 means it was the last.
                int missionsShowing = 0;

                foreach (TutorialData.Mission m in TutorialData.Instance.Missions)
                {
                    if (m.Showing)
                        missionsShowing++;
                }

                // With no tutorial mission waiting, the slot falls back to the regular mission at
                // the same index.
                newMission = MissionSystemManager.Instance.CurrentMissions[mission.Position];

                if (missionsShowing == 1)
                {
                    OnAllTutorialMissionsClaim();
                }
            }
            else
            {
                (newMission as TutorialData.Mission).Showing = true;
                (newMission as TutorialData.Mission).Position = mission.Position;
            }

            // Runs after the showing count above, so that count still includes this mission.
            mission.Hide();

            MissionSystemManager.Instance.TutorialMissionClaimed(mission);

            ShowMissionRewardFeedback(mission, newMission);
        }

        private void ShowMissionRewardFeedback(IMission mission, IMission newMission)
        {
            // Both lookups by mission below need the claimed row still in _missionRows. They must
            // therefore run before AnimatedRownEntry swaps that row out.
            mission.ClaimReward();

            // GlobalConstants.OfferIdByRewardType must have an entry for this reward type.
            FXScreenController.ScreenController.ConfigureFeedbackInformation(GlobalConstants.OfferIdByRewardType[mission.Reward.Type]);
            FXScreenController.ScreenController.StartFeedbackAnimation(GetMissionRowRewardPosition(mission), null);

            PlayChestMissionPointsFeedbackFor(mission);

            AnimatedRownEntry(newMission, mission);

            Singleton<AudioManager>.Instance.PlayAudio(Sounds.CrowReward);
        }

        /// <summary>
        /// Shows the skip mission popup.
        /// </summary>
        /// <param name="mission">The mission to be skipped.</param>
        private void OnSkipMissionHandler(Mission mission)
        {
            // During a forced tutorial the skip request is ignored, and no popup or sound plays.
            if (!CocTutorialManager.Instance.IsRunningForcedTutorial)
            {
                PopupsScreenController.GetAndShowPopup(PopupsScreenController.ConfirmSkipMissionPopup,
                    true, true, mission);

                Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelEnter);
            }
        }

        /// <summary>
        /// Animates the screen when a mission is skipped.
        /// </summary>
        /// <param name="skippedMission">The skipped mission.</param>
        /// <param name="newMission">The new mission.</param>
        private void OnMissionSkippedHandler(Mission skippedMission, Mission newMission)
        {
            // Raised by the manager; skippedMission must be on a row for the swap lookup.
            AnimatedRownEntry(newMission, skippedMission);
        }

        /// <summary>
        /// Shows the chest opening.
        /// </summary>
        private void OnChestMissionButtonClickHandler()
        {
            if (!ClickChestProgressAllowed)
                return;

            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
            ChestMission checkChest = MissionSystemManager.Instance.ChestMission;

            // A complete chest is claimed and the panel redrawn after 2 seconds. Otherwise the buy
            // popup opens for the chest's gacha.
            if (checkChest.MissionComplete)
            {
                checkChest.ClaimChest();

                // This pending refresh runs as a coroutine on this component, so StopAllCoroutines
                // in the flyer handler would cancel it.
                StartCoroutine(DelayAction(2.0f, ()=>
                {
                    RefreshPanel();
                }));

            }
            else
            {
                DocGacha gacha = EconomyManager.Instance.GetGacha(checkChest.ChestId);
                PopupsScreenController.GetAndShowPopup(PopupsScreenController.BuyGachaPopup, true, true,
                    new PopupBuyGacha.ShowParameters(checkChest.ChestId, gacha, false));
            }
        }

        private void OnDebugReplaceMissionHandler(int currentMissionIndex, string newMissionId)
        {
        }

        /// <summary>
        /// Delays the callback action.
        /// </summary>
        /// <returns>The action.</returns>
        /// <param name="delay">Delay.</param>
        /// <param name="callback">Callback.</param>
        private IEnumerator DelayAction(float delay, System.Action callback)
        {
            // WaitForSeconds uses scaled time, so the delay stretches when Time.timeScale is below
            // 1.
            yield return new WaitForSeconds(delay);
            callback();
        }

        /// <summary>
        /// Deactivates the row used on the animation.
        /// </summary>
        /// <param name="missionRow">Mission row.</param>
        private void OnMissionRowAnimationFinished(MissionRowControl missionRow)
        {
            // Receives the row that slid out, which after the swap in AnimatedRownEntry is the
            // spare row.
            missionRow.gameObject.SetActive(false);
        }

        private void OnDebugReplaceButtonClickedHandler(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {

            // The selected index option's text must parse as an int, or int.Parse throws
            // FormatException.
            OnDebugReplaceMission(int.Parse(_missionIndexToReplace.options[_missionIndexToReplace.value].text), _replacingMissionId.options[_replacingMissionId.value].text);
        }

        private void OnChestMissionButtonClickedHandler(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Invokes whatever DoInit stored; Init stores OnChestMissionButtonClickHandler.
            _chestMissionButtonClickCallback();
        }

        /// <summary>
        /// Deactives the flying feedback after the animation is finished.
        /// </summary>
        private void OnChestPoinstFlyerFinishedAnimationHandler()
        {
            _chesMissionPointsAnimator.gameObject.SetActive(false);

            // Ends any bar animation still running, but also the background pulse and any pending
            // DelayAction refresh on this component. The bar animation's final RefreshChestMission
            // restarts the pulse when the chest is complete.
            StopAllCoroutines();
            StartCoroutine(UpdateChestMissionProgressBar());

            FXScreenController.ScreenController.PlayParticles(
                UIParticleSystemSpawner.ParticleType.ParticlesUI_01,
                _chestMissionPointsIconRectTransform, _chestPointsParticlesScale);
        }

        /// <summary>
        /// From a mission finds an icon for the mission and for its reward.
        /// </summary>
        /// <returns>The icons of the mission and of its reward.</returns>
        /// <param name="mission">The mission.</param>
        private MissionRowControl.IconsInfo GetIconsForMission(IMission mission)
        {
            MissionRowControl.IconsInfo icon = new MissionRowControl.IconsInfo();

            // The first match wins; each reward type and mission id shown on a row needs an entry.
            icon.RewardIcon = _rewardIcons.Find(r => r.RewardType == mission.Reward.Type).Icon;
            icon.MissionIcon = _missionIcons.Find(m => m.MissionIds.Contains(mission.Id)).Icon;

            return icon;
        }

        /// <summary>
        /// Refreshes the content on the missions that are running.
        /// </summary>
        private void RefreshCurrentMissions()
        {
            for (int i = 0; i < _missionRows.Length; i++)
            {
                // A row keeps the unclaimed tutorial mission already showing at it. Otherwise the
                // same search runs for every row: each match is marked as showing and so drops out
                // of the next search, which hands waiting tutorial missions to the top rows in
                // order. A row falls back to a regular mission only when none is left waiting.
                TutorialData.Mission mission = TutorialData.Instance.Missions.Find(m =>
                    m.Showing && m.Position == i && m.CurrentState == Mission.State.Complete) ?? TutorialData.Instance.Missions.Find(m =>
                {
                    return !m.Showing && m.CurrentState == Mission.State.Complete;
                });

                // No tutorial mission for this slot, so the row shows the regular mission at the
                // same index.
                if (mission == null)
                {
                    Mission regularMission = MissionSystemManager.Instance.CurrentMissions[i];
                    _missionRows[i].ConfigMissionRow(regularMission, GetIconsForMission(regularMission));
                }
                else
                {
                    mission.Showing = true;
                    mission.Position = i;
                    _missionRows[i].ConfigMissionRow(mission, GetIconsForMission(mission));
                }
            }
        }

        /// <summary>
        /// Updates the claim reward buttons state.
        /// </summary>
        private void UpdateClaimRewardButtons()
        {
            ChestMission currentChestMission = MissionSystemManager.Instance.ChestMission;

            for (int i = 0; i < _missionRows.Length; i++)
            {
                // Every claim button follows the chest mission: disabled while the chest is
                // complete and waits to be claimed, active otherwise (the two were swapped, which
                // left an empty chest unable ever to fill).
                _missionRows[i].ClaimRewardButton.SetState(
                    currentChestMission.MissionComplete ?
                    CocButton.State.OFF : CocButton.State.ON);
            }
        }

        private void RefreshChestMission()
        {
            ChestMission chestMission = MissionSystemManager.Instance.ChestMission;
            bool chestMissionComplete = chestMission.MissionComplete;

            // Example: empty value 200, full value 0 and normalized progress 0.25 give -Lerp(200,
            // 0, 0.25) = -150.
            Vector2 offsetMax = _chestMissionProgressBar.rectTransform.offsetMax;
            offsetMax.x = -Mathf.Lerp(
                _chestMissionEmptyProgressAnchorValue,
                _chestMissionFullProgressAnchorValue,
                chestMission.NormalizedProgress);
            _chestMissionProgressBar.rectTransform.offsetMax = offsetMax;
            _chestMissionName.text = TextsInGameData.Instance.GetShopGachaName(chestMission.ChestId);
            // Saved as the starting value for the next counting animation in
            // UpdateChestMissionProgressBar.
            _progressBarCurrentText = chestMission.Progress;
            _chestMissionProgressText.text =
                string.Format(ChestProgressTextFormat,
                chestMission.Progress, chestMission.MissionPointsRequired);

            _chestMissionProgressBar.sprite = chestMissionComplete ?
                _chestMissionCompleteProgressBarSprite : _chestMissionNotCompleteProgressBarSprite;

            _chestMissionProgressBackground.color = chestMissionComplete ?
                _chestMissionProgressCompletedBackgroundColor : _chestMissionProgressNotCompletedBackgroundColor;

            GachaManager.ChestSprite chestPieces =
                GachaManager.Instance.ChestPieces[chestMission.ChestId];

            _chestMissionRewardIconTop.sprite = chestPieces.TopChestPiece;
            _chestMissionRewardIconBottom.sprite = chestPieces.BottomChestPiece;

            _chestMissionRewardIconTopAnimated.sprite = chestPieces.TopChestPiece;
            _chestMissionRewardIconBottomAnimated.sprite = chestPieces.BottomChestPiece;

            _chestMissionRewardIconFatherAnimated.SetActive(chestMissionComplete);
            _chestMissionRewardIconFather.SetActive(!chestMissionComplete);

            foreach (CocAnimator anim in _chestMissionCompleteAnimations)
            {
                if (chestMissionComplete)
                {
                    anim.PlayLooped();
                }
                else
                {
                    anim.StopAndReset();
                    anim.gameObject.SetActive(false);
                }
            }

            // The previous pulse is stopped first so that at most one runs, and none runs while
            // the chest is incomplete.
            if (AnimateChestProgressBackgroundCoroutine != null)
            {
                StopCoroutine(AnimateChestProgressBackgroundCoroutine);
            }

            if (chestMissionComplete)
            {
                AnimateChestProgressBackgroundCoroutine =
                    StartCoroutine(AnimateChestProgressBackground());
            }
        }

        private Coroutine AnimateChestProgressBackgroundCoroutine;
        /// <summary>
        /// Every 2 seconds, restarts a 0.6-second elastic scale from 1.1 back to 1. It loops until
        /// RefreshChestMission or StopAllCoroutines stops it.
        /// </summary>
        private IEnumerator AnimateChestProgressBackground()
        {
            while (true)
            {
                // Stops a scale tween still running on the same graphic before starting a new one.
                Singleton<TweenManager>.Instance.TryStopScaleCurve(_chestMissionProgressBackground);
                Singleton<TweenManager>.Instance.NewScaleCurve(
                    _chestMissionProgressBackground,
                    Vector3.one * 1.1f,
                    Vector3.one,
                    0.6f,
                    TweenManager.Easing.EaseOutElastic);
                yield return new WaitForSeconds(2.0f);
            }
        }

        /// <summary>
        /// Animates the progress bar of the chest, until it reach its next value.
        /// </summary>
        /// <returns>The chest mission progress bar.</returns>
        private IEnumerator UpdateChestMissionProgressBar()
        {
            ChestMission chestMission = MissionSystemManager.Instance.ChestMission;
            // Starts from the bar's current offset rather than the empty value, so the bar grows
            // from where it was drawn.
            float progressBarOrigin = _chestMissionProgressBar.rectTransform.offsetMax.x;
            float progressBarTarget = -Mathf.Lerp(
                _chestMissionEmptyProgressAnchorValue,
                _chestMissionFullProgressAnchorValue,
                chestMission.NormalizedProgress);

            float time = 0.0f;

            EnableChestBarParticles(true);

            // The do-while runs at least one frame, and the last frame evaluates the curve at or
            // past its end.
            do
            {
                yield return null;
                time += Time.deltaTime;
                float animationLerpValue = _chestMissionProgressBarAnimation.Evaluate(
                    time / _chestMissionProgressBarAnimationDuration);


                // The cast truncates. From 3 to 8 at a curve value of 0.5, Lerp gives 5.5 and the
                // text shows 5.
                int progress = (int)Mathf.Lerp(_progressBarCurrentText,
                    chestMission.Progress, animationLerpValue);
                _chestMissionProgressText.text = string.Format(
                    ChestProgressTextFormat, progress, chestMission.MissionPointsRequired);


                Vector2 offset = _chestMissionProgressBar.rectTransform.offsetMax;
                offset.x = Mathf.Lerp(progressBarOrigin, progressBarTarget, animationLerpValue);
                _chestMissionProgressBar.rectTransform.offsetMax = offset;

            } while (time < _chestMissionProgressBarAnimationDuration);

            if(chestMission.MissionComplete)
            {
                Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioChestMissionCompleted);
            }

            // Snaps the bar and text to exact final values, updates _progressBarCurrentText and
            // restarts the pulse if the chest is complete.
            RefreshChestMission();

            EnableChestBarParticles(false);
        }

        /// <summary>
        /// Toggles emission instead of deactivating the object, so particles already emitted live
        /// out their lifetime.
        /// </summary>
        private void EnableChestBarParticles(bool enable)
        {
            if (_chestBarParticles == null)
            {
                _chestBarParticles = Instantiate<RectTransform>(_chestBarParticlesPrefab, _chestBarParticlesAnchor);
                _chestBarParticles.localPosition = Vector3.zero;
                _chestBarParticles.localScale = _chestBarParticlesScale;
            }

            ParticleSystem[] particleSystems = _chestBarParticles.GetComponentsInChildren<ParticleSystem>();

            foreach (ParticleSystem ps in particleSystems)
            {
                ParticleSystem.EmissionModule emission = ps.emission;
                emission.enabled = enable;
            }
        }

        #region Debug

        private void ConfigureDebugPanel()
        {
            // The debug panel is only hidden here; nothing in this class activates it.
            _debugPanel.SetActive(false);
        }
        #endregion
        #endregion
    }
}
