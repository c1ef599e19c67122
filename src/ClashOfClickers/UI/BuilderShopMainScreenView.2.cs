/*
 * Lays out a vertically scrolling shop. InitCoroutine orders four section titles by positions from
 * EconomyManager, then places each title and its grid of cells from top to bottom, spreading the
 * work over frames. InitCoroutine, PlaceCell and RefreshContentSize share a running y value,
 * _yPositionPointer: each placement is written at it and moves it down, and the content height is
 * derived from it plus any special offer height. The special offer cell sits above the sections,
 * which are pushed down when EventManager has a running offer. FocusOnSection animates the scroll
 * position to a section title.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public class BuilderShopMainScreenView : ScreenView
    {
        /// <summary>
        /// Raised at the end of each InitCoroutine run that is not stopped first, whether or not
        /// that run built the shop.
        /// </summary>
        public static event Action OnShopOpen;

        [Header("General")]
        [SerializeField] private ScrollRect _shopScroll;
        [SerializeField] private CocPanel _shopPanel;
        [SerializeField] private CocButton _closeButton;
        [SerializeField] private RectTransform _contentRectTransform;
        [SerializeField] private RectTransform _sectionsFatherRectTransform;
        /// <summary>
        /// Gap from the top of the content to the special offer cell; the cell is placed at minus
        /// this value.
        /// </summary>
        [SerializeField] private float _specialOfferTopMargin = 80;
        /// <summary>
        /// Gap above the first section title inside the sections parent. It is also added below the
        /// offer when the sections parent is pushed down.
        /// </summary>
        [SerializeField] private float _topMargin = 50;
        [SerializeField] private float _spaceAfterGroup = 50;
        /// <summary>
        /// Extra space added to the content height after the last group, at the end of the build.
        /// </summary>
        [SerializeField] private float _bottomMargin = 200;
        [SerializeField] private Vector2 _elementsAnchor = new Vector2(0.5f, 1);
        [SerializeField] private Vector2 _elementsPivot = new Vector2(0.5f, 1);
        [SerializeField] private float _sectionTitleHeight = 200;
        /// <summary>
        /// Cells per grid row in PlaceCell; the last row of a group holds the remainder and is
        /// centred on its own.
        /// </summary>
        [SerializeField] private int _cellsPerRow = 3;
        [SerializeField] private Vector2 _cellSpacing = new Vector2(15, 15);
        [SerializeField] float _focusAnimationSpeed;
        [SerializeField] AnimationCurve _focusAnimationCurve;
        float _focusAnimationInitialPosition;
        /// <summary>
        /// Running y of the next element in sections parent space. It starts at minus _topMargin
        /// and only decreases, so minus this value is the height used so far.
        /// </summary>
        float _yPositionPointer;
        /// <summary>
        /// Set when the build has placed every section and cell, so a build stopped midway by a
        /// new Init is started again.
        /// </summary>
        bool _shopBuilt;

        [Header("Special Offers")]
        [SerializeField] private ShopSpecialOfferCellControl _specialOfferShopCellPrefab;
        private ShopSpecialOfferCellControl _specialOfferCell;

        [Header("Gacha")]
        [SerializeField] private ShopSectionControl _gachaSection;
        [SerializeField] private ShopGachaCellControl _gachaShopCellPrefab;
        private List<ShopGachaCellControl> _shopGachaCells;

        [Header("Items")]
        [SerializeField] private ShopSectionControl _itemsSection;
        [SerializeField] private ShopItemsCellControl _shopItemsRowPrefab;
        private List<ShopItemsCellControl> _shopItemsCells;

        [Header("Gems")]
        [SerializeField] private ShopSectionControl _gemsSection;
        [SerializeField] private ShopGemsCellControl _shopGemsCellPrefab;
        private List<ShopGemsCellControl> _shopGemsCells;

        [Header("Gold")]
        [SerializeField] private ShopSectionControl _goldSection;
        [SerializeField] private ShopGoldCellControl _shopGoldCellPrefab;
        private List<ShopGoldCellControl> _shopGoldCells;

        /// <summary>
        /// Sections in ascending DocShopSection.Position, rebuilt by ConfigureSectionTitlesOrder
        /// and walked in this order by InitCoroutine.
        /// </summary>
        private List<ShopSectionControl> _sortedSections = new List<ShopSectionControl>();

        #region Properties
        public CocPanel ShopPanel { get { return _shopPanel; } }
        public CocButton CloseButton { get { return _closeButton; } }
        public ShopSpecialOfferCellControl SpecialOfferCell { get { return _specialOfferCell; } }
        #endregion Properties

        #region Public Methods
        public void Init(string sectionIdToFocus)
        {
            // Stopping every coroutine on this view cancels a build or focus animation still
            // running, so two builds never move _yPositionPointer at once.
            StopAllCoroutines();
            StartCoroutine(InitCoroutine(sectionIdToFocus));
        }

        /// <summary>
        /// Needs the lists created by InitCoroutine. Only the gacha, items and gold cells are
        /// refreshed.
        /// </summary>
        public void Refresh()
        {
            for (int i = 0; i < _shopGachaCells.Count; i++)
            {
                _shopGachaCells[i].Refresh();
            }
            for (int i = 0; i < _shopItemsCells.Count; i++)
            {
                _shopItemsCells[i].Refresh();
            }
            for (int i = 0; i < _shopGoldCells.Count; i++)
            {
                _shopGoldCells[i].Refresh();
            }
        }

        public void ShowSpecialOffer(bool show)
        {
            ActivateSpecialOffer(show);
        }

        /// <summary>
        /// gachaIndex counts shop gacha cells in the order InstantiateGachaPrefabs placed them, not
        /// the gacha index in EconomyManager; indices at or past the count are ignored.
        /// </summary>
        public void EnableGachaNotification(int gachaIndex, bool enabled)
        {
            if (gachaIndex < _shopGachaCells.Count && _shopGachaCells[gachaIndex] != null)
            {
                _shopGachaCells[gachaIndex].EnableNotification(enabled);
            }
        }

        /// <summary>
        /// Starts a separate coroutine on each call; a later Init stops it along with the build.
        /// </summary>
        public void FocusOnSection(string sectionId, float animationDelay)
        {
            StartCoroutine(FocusAnimation(sectionId, animationDelay));
        }

        public void EnableScroll()
        {
            _shopScroll.enabled = true;
        }

        public void DisableScroll()
        {
            _shopScroll.enabled = false;
        }

        public void EnableAllCanvas(bool enable)
        {
            Debug.LogWarning("Deep into BuilderShopMainScreenView.");
        }

        /// <summary>
        /// cellIndex is the position among placed shop gacha cells, as in EnableGachaNotification.
        /// </summary>
        public Transform GetGachaCellTransform(int cellIndex)
        {
            return _shopGachaCells[cellIndex].transform;
        }
        #endregion Public Methods

        #region Private Methods
        private void ActivateSpecialOfferIfNecessary()
        {
            ActivateSpecialOffer(EventManager.Instance.RunningOffer != null);   
        }

        /// <summary>
        /// The branch depends on EventManager.Instance.RunningOffer. With an offer, the cell is
        /// shown and configured, and the sections parent is pushed down by its height plus
        /// _topMargin. With none, the cell is hidden and the parent returns to zero. Example: an
        /// offer 300 tall with _topMargin 50 puts the parent at y -350.
        /// </summary>
        private void ActivateSpecialOffer(bool activate)
        {
            if (EventManager.Instance.RunningOffer != null)
            {
                if (_specialOfferCell == null)
                {
                    // Created only the first time; later calls reactivate and reconfigure the same
                    // instance.
                    _specialOfferCell = Instantiate(_specialOfferShopCellPrefab);
                    _specialOfferCell.Transform.SetParent(_contentRectTransform, false);
                    _specialOfferCell.Transform.anchorMin = _elementsAnchor;
                    _specialOfferCell.Transform.anchorMax = _elementsAnchor;
                    _specialOfferCell.Transform.pivot = _elementsPivot;
                    _specialOfferCell.Transform.anchoredPosition = new Vector2(0, -_specialOfferTopMargin);
                }
                else
                {
                    _specialOfferCell.gameObject.SetActive(true);
                }
                _specialOfferCell.Configure(EventManager.Instance.RunningOffer, _shopScroll);
                _sectionsFatherRectTransform.anchoredPosition = new Vector2(0, -_specialOfferCell.Transform.sizeDelta.y - _topMargin);
            }
            else
            {
                if (_specialOfferCell != null)
                {
                    _specialOfferCell.gameObject.SetActive(false);
                }
                _sectionsFatherRectTransform.anchoredPosition = Vector2.zero;
            }
            // Recomputes the content height, since the offer's visibility changes it.
            RefreshContentSize();
        }

        private IEnumerator InitCoroutine(string sectionIdToFocus)
        {
            // Later calls skip a finished build and only focus and raise OnShopOpen. A build that
            // an earlier Init left midway is started again, without the cells it had placed.
            if (!_shopBuilt) // Initialize shop only at first time
            {
                // Destroying first removes cells placed by a build that an earlier Init stopped.
                // The lists are null on the very first build, which DestroyCells allows.
                DestroyCells(_shopGachaCells);
                DestroyCells(_shopItemsCells);
                DestroyCells(_shopGemsCells);
                DestroyCells(_shopGoldCells);
                // Every title is hidden here; only those in the sorted order are reactivated
                // below.
                SetupSectionTitles();
                ConfigureSectionTitlesOrder();
                _shopGachaCells = new List<ShopGachaCellControl>();
                _shopItemsCells = new List<ShopItemsCellControl>();
                _shopGemsCells = new List<ShopGemsCellControl>();
                _shopGoldCells = new List<ShopGoldCellControl>();

                yield return null;
                _yPositionPointer = 0;
                _yPositionPointer -= _topMargin;
                // Runs before any section is placed, so RefreshContentSize counts the offer height
                // from the first section on.
                ActivateSpecialOfferIfNecessary();
                foreach (ShopSectionControl section in _sortedSections)
                {
                    section.gameObject.SetActive(true);
                    section.Transform.anchorMin = _elementsAnchor;
                    section.Transform.anchorMax = _elementsAnchor;
                    // The title sits at the pointer, and the pointer then drops by the title's
                    // height, so the section's cells start just below it.
                    section.Transform.anchoredPosition = new Vector2(0, _yPositionPointer);
                    section.transform.SetAsLastSibling();
                    _yPositionPointer -= section.Transform.sizeDelta.y;
                    yield return null;

                    // The section is matched by Id to one of the four serialized sections, and its
                    // cells use that section's CellSizeDelta. Yielding the nested enumerator runs
                    // it to completion before the next section starts.
                    if (section.Id == _gachaSection.Id)
                    {
                        yield return InstantiateGachaPrefabs(_gachaSection.CellSizeDelta);
                    }
                    else if (section.Id == _gemsSection.Id)
                    {
                        yield return InstantiateGemsPrefabs(_gemsSection.CellSizeDelta);
                    }
                    else if (section.Id == _goldSection.Id)
                    {
                        yield return InstantiateGoldPrefabs(_goldSection.CellSizeDelta);
                    }
                    else if (section.Id == _itemsSection.Id)
                    {
                        yield return InstantiateItemsPrefabs(_itemsSection.CellSizeDelta);
                    }
                    // The content height is updated after each section, so the scroll range grows
                    // while the build is still running.
                    _yPositionPointer -= _spaceAfterGroup;
                    RefreshContentSize();
                }
                _yPositionPointer -= _bottomMargin;
                RefreshContentSize();
                // Set only after the last section, so a build stopped midway leaves it false.
                _shopBuilt = true;
            }
            // Runs on every Init, whether or not the shop was just built, with no delay.
            if (!string.IsNullOrEmpty(sectionIdToFocus))
            {
                FocusOnSection(sectionIdToFocus, 0);
                // Clears the request stored on the controller so it is used only once.
                BuilderShopMainScreenController.SectionIdToFocusOnNextActivation = null;
            }
            if (OnShopOpen != null)
            {
                OnShopOpen();
            }
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame. The list itself is not emptied; the caller
        /// replaces it.
        /// </summary>
        private void DestroyCells<T>(List<T> cells) where T : Component
        {
            if (cells == null)
            {
                return;
            }
            foreach (T cell in cells)
            {
                Destroy(cell.gameObject);
            }
        }

        /// <summary>
        /// Content height is the offer height minus the pointer. Example: a visible offer 300 tall
        /// and a pointer at -1250 give 1550. The offer counts only while it is active in the
        /// hierarchy.
        /// </summary>
        private void RefreshContentSize()
        {
            float offerHeight = 0;
            if (_specialOfferCell != null && _specialOfferCell.gameObject.activeInHierarchy)
            {
                Vector2 rectSize = _specialOfferCell.Transform.sizeDelta;
                offerHeight = rectSize.y;
            }
            _contentRectTransform.sizeDelta = new Vector2(_contentRectTransform.sizeDelta.x, offerHeight - _yPositionPointer);
        }

        /// <summary>
        /// Gives all four titles the same height and hides them, so a section missing from the shop
        /// sections data stays hidden.
        /// </summary>
        private void SetupSectionTitles()
        {
            _gachaSection.SetHeight(_sectionTitleHeight);
            _goldSection.SetHeight(_sectionTitleHeight);
            _gemsSection.SetHeight(_sectionTitleHeight);
            _itemsSection.SetHeight(_sectionTitleHeight);

            _gachaSection.gameObject.SetActive(false);
            _goldSection.gameObject.SetActive(false);
            _gemsSection.gameObject.SetActive(false);
            _itemsSection.gameObject.SetActive(false);
        }

        IEnumerator InstantiateGachaPrefabs(Vector2 cellSizeDelta)
        {
            // Walks every gacha index and keeps those IsGachaShop accepts. The cell's position i
            // in that filtered list, not the gacha index, drives the grid layout.
            int numGachas = EconomyManager.Instance.GetGachasCount();
            var shopGachasIds = new List<int>();
            for (int i = 0; i < numGachas; i++)
            {
                if (GachaManager.Instance.IsGachaShop(i))
                {
                    shopGachasIds.Add(i);
                }
            }
            int numShopGachas = shopGachasIds.Count;
            for (int i = 0; i < numShopGachas; i++)
            {
                DocGacha docGacha = EconomyManager.Instance.GetGacha(shopGachasIds[i]);

                ShopGachaCellControl shopGachaCellControl = Instantiate(_gachaShopCellPrefab);
                shopGachaCellControl.Configure(docGacha.GachaId, _shopScroll);
                _shopGachaCells.Add(shopGachaCellControl);

                PlaceCell(shopGachaCellControl.transform as RectTransform, i, numShopGachas, cellSizeDelta);
                yield return null;
            }
        }

        IEnumerator InstantiateItemsPrefabs(Vector2 cellSizeDelta)
        {
            // Items, gems and gold follow the same pattern: one cell per EconomyManager entry,
            // placed in order, with one frame per cell.
            int numItems = EconomyManager.Instance.GetShopItemsCount();
            for (int i = 0; i < numItems; i++)
            {
                DocShopItems docShopItem = EconomyManager.Instance.GetShopItems(i);

                ShopItemsCellControl shopItemRowControl = Instantiate(_shopItemsRowPrefab);
                shopItemRowControl.ConfigShopItems(docShopItem, _shopScroll);
                _shopItemsCells.Add(shopItemRowControl);

                PlaceCell(shopItemRowControl.transform as RectTransform, i, numItems, cellSizeDelta);
                yield return null;
            }
        }

        IEnumerator InstantiateGemsPrefabs(Vector2 cellSizeDelta)
        {
            int numItems = EconomyManager.Instance.GetShopGemsCount();
            for (int i = 0; i < numItems; i++)
            {
                DocShopGems docShopGems = EconomyManager.Instance.GetShopGems(i);

                ShopGemsCellControl shopGemCellControl = Instantiate(_shopGemsCellPrefab);
                shopGemCellControl.Configure(docShopGems, _shopScroll);
                _shopGemsCells.Add(shopGemCellControl);

                PlaceCell(shopGemCellControl.transform as RectTransform, i, numItems, cellSizeDelta);
                yield return null;
            }
        }

        IEnumerator InstantiateGoldPrefabs(Vector2 cellSizeDelta)
        {
            int numItems = EconomyManager.Instance.GetShopGoldCount();
            for (int i = 0; i < numItems; i++)
            {
                DocShopGold docShopGold = EconomyManager.Instance.GetShopGold(i);

                ShopGoldCellControl shopGoldCellControl = Instantiate(_shopGoldCellPrefab);
                shopGoldCellControl.ConfigShopGold(docShopGold, _shopScroll);
                _shopGoldCells.Add(shopGoldCellControl);

                PlaceCell(shopGoldCellControl.transform as RectTransform, i, numItems, cellSizeDelta);
                yield return null;
            }
        }

        /// <summary>
        /// Centres each row in the sections parent. Indices below total minus total % _cellsPerRow
        /// lie in full rows, and the rest form a shorter last row. Example with 3 per row, 7 cells,
        /// width 200 and spacing 15: a full row is 630 wide, so x is -215, 0 and 215. Index 6 is
        /// alone in its row, so its x is 0.
        /// </summary>
        private void PlaceCell(RectTransform rectTransform, int indexInGroup, int totalCellsInGroup, Vector2 cellSizeDelta)
        {
            int itemsInRow = indexInGroup < totalCellsInGroup - totalCellsInGroup % _cellsPerRow ? _cellsPerRow : totalCellsInGroup % _cellsPerRow;
            float totalWidth = cellSizeDelta.x * itemsInRow + _cellSpacing.x * (itemsInRow - 1);
            float xOffsetFirstItem = -totalWidth / 2 + cellSizeDelta.x / 2;
            float xOffset = xOffsetFirstItem + (cellSizeDelta.x + _cellSpacing.x) * (indexInGroup % _cellsPerRow);

            rectTransform.SetParent(_sectionsFatherRectTransform, false);
            rectTransform.sizeDelta = cellSizeDelta;
            rectTransform.anchorMin = _elementsAnchor;
            rectTransform.anchorMax = _elementsAnchor;
            rectTransform.pivot = _elementsPivot;
            rectTransform.anchoredPosition = new Vector2(xOffset, _yPositionPointer);
            // The pointer drops by one cell height plus spacing after each row's last cell and
            // after the group's last cell, so spacing also follows the final row.
            if ((indexInGroup + 1) % _cellsPerRow == 0 || indexInGroup + 1 == totalCellsInGroup)
            { // Change row
                _yPositionPointer -= cellSizeDelta.y + _cellSpacing.y;
            }
        }

        private void ConfigureSectionTitlesOrder()
        {
            _sortedSections.Clear();
            // Keyed by Position, so two sections with the same position make Dictionary.Add throw.
            // An Id that matches no section stores null.
            Dictionary<int, ShopSectionControl> sortedSections = new Dictionary<int, ShopSectionControl>();
            List<DocShopSection> docSections = EconomyManager.Instance.GetShopSections();
            foreach (DocShopSection docSection in docSections)
            {
                sortedSections.Add(docSection.Position, GetSectionWithId(docSection.Id));
            }

            // Sort and ready to use
            List<int> positions = new List<int>(sortedSections.Keys);
            // Ascending position gives the top-to-bottom order.
            positions.Sort();
            foreach (int position in positions)
            {
                _sortedSections.Add(sortedSections[position]);
            }
        }

        /// <summary>
        /// Returns null when the Id matches none of the four sections.
        /// </summary>
        private ShopSectionControl GetSectionWithId(string sectionId)
        {
            if (sectionId == _gachaSection.Id)
            {
                return _gachaSection;
            }
            if (sectionId == _itemsSection.Id)
            {
                return _itemsSection;
            }
            if (sectionId == _goldSection.Id)
            {
                return _goldSection;
            }
            if (sectionId == _gemsSection.Id)
            {
                return _gemsSection;
            }
            return null;
        }

        /// <summary>
        /// sectionId must match one of the four sections. Converts the title's distance from the
        /// content top into a normalized scroll value, where 1 is the top.
        /// </summary>
        private IEnumerator FocusAnimation(string sectionId, float animationDelay)
        {
            yield return new WaitForSeconds(animationDelay);

            ShopSectionControl section = GetSectionWithId(sectionId);

            Vector2 contentSize = _shopScroll.content.sizeDelta;
            // Scrollable range: the content height minus the viewport height.
            float positionSize = contentSize.y - _shopScroll.viewport.rect.height;

            Vector2 coordinates = section.Transform.anchoredPosition;
            float sectionPosition = Mathf.Abs(coordinates.y);
            if (_specialOfferCell != null && _specialOfferCell.gameObject.activeSelf)
            {
                sectionPosition += (_specialOfferCell.transform as RectTransform).sizeDelta.y;
            }

            // Example: content 2000, viewport 800, title at y -450 and offer 300 give (450 + 300)
            // / 1200 = 0.625, so the target is 0.375. When the content is shorter than the
            // viewport, the range is negative and the clamp makes the target 1.
            sectionPosition /= positionSize;

            float focusPosition = 1 - Mathf.Clamp01(sectionPosition);
            float initialPosition = _shopScroll.verticalNormalizedPosition;
            float animationNormalizedTime = 0;
            // Time advances by deltaTime times _focusAnimationSpeed, so the animation lasts about
            // 1 / speed seconds. The curve's value sets the blend from the start position to the
            // target.
            while (animationNormalizedTime <= 1)
            {
                float lerpValue = _focusAnimationCurve.Evaluate(animationNormalizedTime);
                _shopScroll.verticalNormalizedPosition = Mathf.Lerp(initialPosition, focusPosition, lerpValue);
                yield return null;
                animationNormalizedTime += Time.deltaTime * _focusAnimationSpeed;
            }
            // The loop can stop just short of 1, so the target is set exactly at the end.
            _shopScroll.verticalNormalizedPosition = focusPosition;
        }
        #endregion Private Methods
    }
}
