/*
 * Lays out the builder shop: Init prepares the Shop, hides the section switcher, switches to the
 * requested section and scrolls to it. Scrolling waits until the end of the frame and forces a
 * canvas update. It then moves the Shop's RectTransform vertically so the chosen section lines up
 * with where the Shop sits. The other members pass notification, scroll, refresh and special offer
 * toggles through to the switcher, the scroll rect and the Shop.
 */
using System.Collections;
using ClashOfClickers.Managers;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.UI;
using ClashOfClickers.Documents;
using ClashOfClickers.Core;
using TaldeNor.Debugger;
using TaldeNor.Utils;
using ClashOfClickers.Utils.Helpers;

namespace ClashOfClickers.UI
{
    public class BuilderShopMainScreenView : ScreenView
    {
        #region Inspector Fields

        [SerializeField] CocPanel _shopPanel = null;
        [SerializeField] CocButtonWithIcon _specialOfferButton = null;
        [SerializeField] SpecialOfferShopCell _specialOfferCell = null;
        [SerializeField] UIMenu _switcher = null;
        [SerializeField] ScrollRect _scroll = null;
        [SerializeField] ShopSection _gachaSection = null;
        [SerializeField] ShopSection _itemsSection = null;
        [SerializeField] ShopSection _gemsSection = null;
        [SerializeField] ShopSection _coinsSection = null;
        [SerializeField] ControlInput _closeButtonControlInput = null;
        [SerializeField] Shop _shop = null;
        #endregion

        #region Properties

        public CocPanel ShopPanel => _shopPanel;
        public SpecialOfferShopCell SpecialOfferCell => _specialOfferCell;
        /// <summary>
        /// The button is fetched with GetComponent on every access.
        /// </summary>
        public CocButtonWithIcon CloseButton => _closeButtonControlInput.GetComponent<CocButtonWithIcon>();
        
        public ShopSection GachaSection => _gachaSection;
        public ShopSection ItemsSection => _itemsSection;
        public ShopSection GemsSection => _gemsSection;
        public ShopSection CoinsSection => _coinsSection;
        public ScrollRect Scroll => _scroll;

        public Shop Shop => _shop;
        #endregion

        public void Init(string sectionIdToFocus)
        {
            _shop.Init();

            _switcher.Hide(false);

            // A null or empty id falls back to the Gacha section.
            string sectionIdToShow = !string.IsNullOrEmpty(sectionIdToFocus) ? sectionIdToFocus : BuilderShopMainScreenController.GachaSectionId;
            _shop.SwitchTo(sectionIdToShow);
            FocusOnSection(sectionIdToShow);
        }

        public void FocusOnSection(string sectionId, float elasticity = 100f)
        {
            // Clearing the static request here means the next activation shows Gacha unless a
            // caller sets a new id.
            BuilderShopMainScreenController.SectionIdToFocusOnNextActivation = null;

            StartCoroutine(SlowUpdateWithFocus(sectionId, elasticity));
        }

        public void EnableGachaNotification(int index, bool enabled)
        {
            _switcher.EnableNotification(index, enabled);
        }

        public void EnableScroll()
        {
            _scroll.enabled = true;
        }

        public void DisableScroll()
        {
            _scroll.enabled = false;
        }

        public void EnableAllCanvas(bool enable)
        {
            Debug.LogWarning("Deep into BuilderShopMainScreenView.");
        }

        public void ShowSpecialOffer(bool enable)
        {
            _switcher.EnableThirdCell(enable);
        }

        internal void Refresh()
        {
            _shop.Refresh();
            _switcher.Refresh();
        }

        private IEnumerator SlowUpdateWithFocus(string sectionId, float elasticity = 100f)
        {
            // Waiting for the end of the frame lets the layout built this frame settle before
            // positions are read.
            yield return new WaitForEndOfFrame();

            FocusOn(sectionId, elasticity);
        }

        private void FocusOn(string sectionId, float elasticity)
        {
            // ForceUpdateCanvases brings rect positions up to date before the offset is measured.
            Canvas.ForceUpdateCanvases();
            ShopSection section = _shop.GetSectionWithId(sectionId);
            // The full offset moves the shop so the section lands where the shop currently sits.
            Vector3 direction = _shop.RectTransform.position - section.RectTransform.position;
            Vector3 newPosition = _shop.RectTransform.position + direction;
            // The x and z values are zeroed, so only the vertical offset is kept.
            newPosition = new Vector3(0.0f, newPosition.y, 0.0f);
            // The Lerp factor is fixedDeltaTime times elasticity, clamped to 0..1 by Vector3.Lerp;
            // with the default 100 and a fixed step of 0.02 the factor is 2, so the shop moves all
            // the way in one call.
            _shop.RectTransform.position = Vector3.Lerp(_shop.RectTransform.position, newPosition, Time.fixedDeltaTime * elasticity);
        }
    }
}
