/*
 * Displays one gacha reward entry. Init creates the hero card from a prefab and caches sprites and
 * components. Configure picks the hero or generic widget from the reward type and fills the icon,
 * background and "x{count}" amount. ConfigureAnimations sets the entry's resting position and the
 * delay and end points of its position animation. For a hero reward while the ExtraHeroCards
 * booster is active, a coroutine shows the boosted amount and plays a sound after the caller's
 * delay plus _boosterAnimDelay. Init must run before Configure, because Configure uses the hero
 * card and sprites that Init stores.
 */
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public class RewardSummaryInfo : MonoBehaviour
    {
        [Header("Hero")]
        [SerializeField] private GameObject _heroWidget;
        [SerializeField] private PrefabInstantiator _heroCardControlInstantiator;
        [SerializeField] private Text _heroAmount;

        [Header("Currency, Items and Collectible")]
        [SerializeField] private GameObject _genericWidget;
        [SerializeField] private Image _genericIcon;
        [SerializeField] public Image _genericBackground;
        [SerializeField] private Text _genericAmount;

        [Header("Booster")]
        [SerializeField] private GameObject _boosterGameObject;
        [SerializeField] private Renderer _boosterParticlesRenderer;
        [SerializeField] private Text _boosterAmount;
        [SerializeField] private float _boosterAnimDelay;

        private Sprite _hardCurrencySprite;
        private Sprite _soft2PointsSprite;
        private Sprite[] _itemSprite;
        private HeroCardControl _heroCardControl;
        private Graphic _graphic;
        private CocAnimation _cocAnimation;

        private const string RewardAmountFormat = "x{0}";

        public void Init(Sprite hardCurrencySprite, Sprite soft2PointsSprite, Sprite[] itemSprites)
        {
            _heroCardControl = _heroCardControlInstantiator.InstantiatePrefabAndAutoDestroy().GetComponent<HeroCardControl>();
            _hardCurrencySprite = hardCurrencySprite;
            _soft2PointsSprite = soft2PointsSprite;
            _itemSprite = itemSprites;
            _graphic = GetComponent<Graphic>();
            _cocAnimation = GetComponent<CocAnimation>();

            _boosterGameObject.SetActive(false);
            // The particle renderer's sorting order is set in code, so whatever the prefab holds
            // is replaced.
            _boosterParticlesRenderer.sortingOrder = 68;
        }

        public void Configure(DocGachaReward reward, float boosterDelay)
        {
			gameObject.SetActive(true);
			// Cancels a booster reveal still pending from an earlier Configure. Without this, it
			// could appear on this reward once its old delay ran out.
			StopAllCoroutines();
			_boosterGameObject.SetActive(false);
			ConfigureWidgets((GachaManager.GachaRewardType)reward.Type);

			if (reward.Type == (int)GachaManager.GachaRewardType.HERO)
			{
				if (BoosterManager.Instance.IsBoosterTypeActive(DocBooster.EnumType.ExtraHeroCards))
				{
					// The booster adds a fraction of the base count, and the cast drops the
					// remainder. A count of 10 with a 0.5 bonus gives 15, "x15"; a count of 3 with
					// 0.5 gives 4.5, shown as "x4".
					int bonusRewardValue = (int)(reward.Count.ToInt() * (1 + BoosterManager.Instance.GetBonusValue(DocBooster.EnumType.ExtraHeroCards)));
					_boosterAmount.text = string.Format(RewardAmountFormat, bonusRewardValue.ToString());
					// The booster amount is switched on here after the delay. It is hidden at the
					// start of Configure, so a reused entry set up for a non-boosted reward does
					// not show the earlier booster.
					StartCoroutine(ActivateBoosterAnim(boosterDelay));
				}

				_heroCardControl.ConfigureGenericHero(reward.SubType, reward.Rarity, reward.Level);
				// The hero widget keeps showing the base count; the boosted figure appears only on
				// the booster object.
				_heroAmount.text = string.Format(RewardAmountFormat, reward.Count.ToPrettyString(2));
			}
            else if (reward.Type == (int)GachaManager.GachaRewardType.INVENTORY_ITEM)
            {
				var collectible = EconomyManager.Instance.GetCollectible(reward.SubType);
				// For inventory items the background color comes from the collectible's rarity
				// entry, through its BackgroundId.
				var colorId     = EconomyManager.Instance.GetCollectibleRarity(collectible.Rarity).BackgroundId;
				_genericIcon.sprite       = ItemsAssetsController.Instance.GetItemSprite((ClashOfClickers.Documents.User.UserInventory.Items)reward.SubType);
				_genericBackground.color  = ItemsAssetsController.Instance.GetCollectibleBackgroundColor((ItemsAssetsView.BackgroundColor)colorId);
				_genericAmount.text = string.Format(RewardAmountFormat, reward.Count.ToPrettyString(2));
            }
            else
            {
                // A type matching none of these branches keeps the previous icon, but its
                // background and amount are still updated.
                if (reward.Type == (int)GachaManager.GachaRewardType.HARD_CURRENCY)
                {
                    _genericIcon.sprite = _hardCurrencySprite;
                }
                else if (reward.Type == (int)GachaManager.GachaRewardType.ITEM)
                {
                    // SubType indexes the array passed to Init, so it must lie within that array's
                    // length.
                    _genericIcon.sprite = _itemSprite[reward.SubType];
                }
                else if (reward.Type == (int)GachaManager.GachaRewardType.SOFT2)
                {
                    _genericIcon.sprite = _soft2PointsSprite;
                }

                _genericBackground.color = ItemsAssetsController.Instance.GetItemBackgroundColor();
                _genericAmount.text = string.Format(RewardAmountFormat, reward.Count.ToPrettyString(2));
            }
        }

        /// <summary>
        /// The duration is stored as the animation's start delay. PosStart takes only the new y and
        /// keeps its own x, while PosEnd is the new position, so the entry slides horizontally into
        /// place. For example, PosStart (-500, 0) and new position (120, 40) give a slide from
        /// (-500, 40) to (120, 40).
        /// </summary>
        public void ConfigureAnimations(float duration, Vector2 anchoredPosition)
        {
            _graphic.rectTransform.anchoredPosition = anchoredPosition;
            _cocAnimation.PosDelay = duration;
            _cocAnimation.PosStart.y = _graphic.rectTransform.anchoredPosition.y;
            _cocAnimation.PosEnd = _graphic.rectTransform.anchoredPosition;
        }

        /// <summary>
        /// Only HERO uses the hero widget. INVENTORY_ITEM and every other type show the generic
        /// widget.
        /// </summary>
        private void ConfigureWidgets(GachaManager.GachaRewardType rewardType)
        {
            switch (rewardType)
            {
                case GachaManager.GachaRewardType.HERO:
                    _heroWidget.SetActive(true);
                    _genericWidget.SetActive(false);
                    break;
                case GachaManager.GachaRewardType.INVENTORY_ITEM:
                    _heroWidget.SetActive(false);
                    _genericWidget.SetActive(true);
                    break;
                default:
                    _heroWidget.SetActive(false);
                    _genericWidget.SetActive(true);
                    break;
            }
        }

        private IEnumerator ActivateBoosterAnim(float delay)
        {
            // The two delays add up. For example, a boosterDelay of 1.0 s with a _boosterAnimDelay
            // of 0.5 s reveals the booster and plays its sound after 1.5 s.
            yield return new WaitForSeconds(delay + _boosterAnimDelay);
            _boosterGameObject.SetActive(true);
            Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioBoosterGachaFX);
        }
    }
}
