/*
 * Drives a reward display that has two faces: a static icon view and an animated card with
 * background, icon, name and amount. Awake and ConfigureFromOfferKind reset it to the static face
 * with every reveal object hidden. ConfigureForAnimation switches to the animated face and fills
 * it from a RewardInfo. RevealHiddenObjects then shows the extra objects and plays the mask
 * animation. Sprites, colors and names come from the ItemsAssetsController, EconomyManager,
 * TextsInGameData and HeroAssetsManager singletons.
 */
using TaldeNor.DesignPatterns;
using ClashOfClickers.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers
{
    public class FXRewardCustomControl : MonoBehaviour
    {
        [SerializeField]
        private GameObject _staticGameObject;
        [SerializeField]
        private Image _staticIcon;
        [SerializeField]
        private GameObject _animatedGameObject;
        [SerializeField]
        private Image _animBackground;
        [SerializeField]
        private Image _animIcon;
        [SerializeField]
        private Text _animName;
        [SerializeField]
        private Text _animAmount;

        /// <summary>
        /// Kept inactive by SetupInitialState and activated only by RevealHiddenObjects, so the
        /// array must hold no null entries.
        /// </summary>
        [SerializeField]
        private GameObject[] _objectsToReveal;
        [SerializeField]
        private UI.CocAnimator _maskAnimator;

        private void Awake()
        {
            SetupInitialState();
        }

        /// <summary>
        /// Only the Resource kind fills any content here. Any other offerKind leaves the static
        /// face showing whatever icon it already had.
        /// </summary>
        public void ConfigureFromOfferKind(int offerKind, int subType)
        {
            SetupInitialState();

            if (offerKind == (int) Documents.User.Offer.Kind.Resource)
            {
                Sprite itemIcon = ItemsAssetsController.Instance.GetItemSprite((Documents.User.UserInventory.Items)subType);
                SetStaticIcon(itemIcon);
                SetAnimIcon(itemIcon);

                // The rarity comes from the collectible document looked up by subType. Its
                // BackgroundId is cast to a BackgroundColor to pick the card tint, so rarity ids
                // and that enum must stay aligned.
                Documents.DocCollectible itemDoc = EconomyManager.Instance.GetCollectible(subType);
                int backgroundId = EconomyManager.Instance.GetCollectibleRarity(itemDoc.Rarity).BackgroundId;
                Color backgroundColor = ItemsAssetsController.Instance.GetCollectibleBackgroundColor((ItemsAssetsView.BackgroundColor)backgroundId);
                SetAnimBackgroundColor(backgroundColor);

                SetAnimName(TextsInGameData.Instance.GetInventoryItemName((Documents.User.UserInventory.Items)subType));
            }
        }

        /// <summary>
        /// Flips to the animated face before the null check, so a null rewardInfo still hides the
        /// static face and leaves the animated one as it was. Reveal objects are not hidden again
        /// here.
        /// </summary>
        public void ConfigureForAnimation(OfferingManager.RewardInfo rewardInfo)
        {
            _staticGameObject.SetActive(false);
            _animatedGameObject.SetActive(true);

            if (rewardInfo == null) return;

            // For collectibles the icon and name come from rewardInfo.Id, but the rarity comes
            // from DocOffering.Subtype, which is passed straight to GetCollectibleRarity.
            if (rewardInfo.DocOffering.OfferKind == (int) Documents.User.Offer.Kind.Collectible)
            {
                Sprite itemIcon = ItemsAssetsController.Instance.GetItemSprite((Documents.User.UserInventory.Items)rewardInfo.Id);
                SetAnimIcon(itemIcon);

                int backgroundId = EconomyManager.Instance.GetCollectibleRarity(rewardInfo.DocOffering.Subtype).BackgroundId;
                Color backgroundColor = ItemsAssetsController.Instance.GetCollectibleBackgroundColor((ItemsAssetsView.BackgroundColor)backgroundId);
                SetAnimBackgroundColor(backgroundColor);

                // The cast truncates: a Value of 3.7 shows "x3".
                SetAnimAmount("x" + (int)rewardInfo.Value);
                SetAnimName(TextsInGameData.Instance.GetInventoryItemName((Documents.User.UserInventory.Items)rewardInfo.Id));
            } else if (rewardInfo.DocOffering.OfferKind == (int)Documents.User.Offer.Kind.Resource)
            {
                // Resource rewards in this path set only the amount. Icon, name and background
                // keep what an earlier call set.
                SetAnimAmount("x" + (int)rewardInfo.Value);
            } else if (rewardInfo.DocOffering.OfferKind == (int)Documents.User.Offer.Kind.Hero)
            {
                // Hero rewards show the offering's FREE payment value with no "x" prefix.
                SetAnimAmount(rewardInfo.DocOffering.GetValue(Documents.User.OfferPaymentType.FREE).ToString());
                SetAnimName(TextsInGameData.Instance.GetHeroName(rewardInfo.Id));
                SetAnimIcon(HeroAssetsManager.Instance.GetHeroSprite(rewardInfo.Id));
            }
        }

        /// <summary>
        /// Playing the mask is optional; a missing animator only skips that step.
        /// </summary>
        public void RevealHiddenObjects()
        {
            foreach (var item in _objectsToReveal)
            {
                item.SetActive(true);
            }

            if (_maskAnimator != null)
            {
                _maskAnimator.Play();
            }
        }

        /// <summary>
        /// Shared by Awake and ConfigureFromOfferKind. It puts the control in the static state that
        /// RevealHiddenObjects later undoes.
        /// </summary>
        private void SetupInitialState()
        {
            _staticGameObject.SetActive(true);
            _animatedGameObject.SetActive(false);
            foreach (var item in _objectsToReveal)
            {
                item.SetActive(false);
            }
        }

        private void SetStaticIcon(Sprite sprite)
        {
            if (_staticIcon != null)
            {
                _staticIcon.sprite = sprite;
            }
        }

        private void SetAnimBackgroundSprite(Sprite sprite)
        {
            if (_animBackground != null)
            {
                _animBackground.sprite = sprite;
            }
        }

        private void SetAnimBackgroundColor(Color color)
        {
            if (_animBackground != null)
            {
                _animBackground.color = color;
            }
        }

        /// <summary>
        /// A null sprite is logged but still assigned, which clears the icon image.
        /// </summary>
        private void SetAnimIcon(Sprite sprite)
        {
            if (sprite == null)
            {
                Debug.LogError("Sprite nulo!");
            }
            if (_animIcon != null)
            {
                _animIcon.sprite = sprite;
            }
        }

        private void SetAnimName(string text)
        {
            if (_animName != null)
            {
                _animName.text = text;
            }
        }

        private void SetAnimAmount(string text)
        {
            if (_animAmount != null)
            {
                _animAmount.text = text;
            }
        }
    }
}
