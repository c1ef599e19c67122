/*
 * Shows one hero ascension requirement as a small widget. Configure stores the requisite,
 * activates the object, writes the owned and required counts in a colour that depends on whether
 * the requirement is met, and sets the collectible's icon and its rarity background colour.
 * Disable hides the widget. The inventory is read only when Configure runs.
 */
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public class CollectableAscendRequirementControl : MonoBehaviour
    {
        [SerializeField]
        private Image _icon;
        [SerializeField]
        private Image _background;
        [SerializeField]
        private Text _amount;
        [SerializeField]
        private Color _requirementMetColor;
        [SerializeField]
        private Color _requirementNotMetColor;

        private HeroesManager.AscendRequisite _ascendRequirement;

        /// <summary>
        /// The owned count comes first and the required count second, so 3 owned of 5 needed shows
        /// "3/5".
        /// </summary>
        private const string AmountFormat = "{0}/{1}";

        /// <summary>
        /// Configure this requirement display.
        /// </summary>
        /// <param name="ascendRequirement">Which requirement it is tracking.</param>
        public void Configure(HeroesManager.AscendRequisite ascendRequirement)
        {
            _ascendRequirement = ascendRequirement;

            gameObject.SetActive(true);

            int amountofAscendRequirement = UserManager.Instance.GetInventoryItemCount(_ascendRequirement.Collectable);
            _amount.text = string.Format(AmountFormat, amountofAscendRequirement, _ascendRequirement.Amount);
            // The colour comes from IsMet rather than from comparing the two numbers shown.
            _amount.color = ! _ascendRequirement.IsMet() ? _requirementNotMetColor : _requirementMetColor;

            _icon.sprite = ItemsAssetsController.Instance.GetItemSpriteSmall(_ascendRequirement.Collectable);
            DocCollectible docCollectible = EconomyManager.Instance.GetCollectible((int) _ascendRequirement.Collectable);
            // The rarity's BackgroundId is cast to the BackgroundColor enum on the next line.
            int backgroundColorIndex = EconomyManager.Instance.GetCollectibleRarity(docCollectible.Rarity).BackgroundId;
            _background.color = ItemsAssetsController.Instance.GetCollectibleBackgroundColorSmall((ItemsAssetsView.BackgroundColor) backgroundColorIndex);
        }

        public void Disable()
        {
            gameObject.SetActive(false);
        }
    }
}
