/*
 * Displays a hero skill icon. Configure takes background and icon sprites from
 * HeroSkillsAssetsController and tints the background by ColorState. Later calls control the
 * cooldown fill, a looping animation, a swap to a cancel sprite and the alpha of a black mask.
 * When a skill has no background sprite, the icon is moved into the background image and the
 * separate icon object is destroyed, so every later call treats _skillIconImage as absent.
 */
using UnityEngine;
using UnityEngine.UI;

using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;

namespace ClashOfClickers.UI
{
    public class SkillIconControl : MonoBehaviour
    {
        #region Enums

        public enum ColorState
        {
            NEUTRAL,
            AFECTTING_ALLY,
            AFFECTING_ENEMY,
            POWER_UP
        }
        
        #endregion Enums

        #region Skills management

        [Header("Skills")]
        [SerializeField] private Image      _skillBGImage;
        [SerializeField] private Image      _skillIconImage;

        [SerializeField] private Image      _skillCooldownOverlayImage;

        [SerializeField] private CocAnimator _skillAnimator;

        [SerializeField] private Sprite      _cancelSkillSprite;
        [SerializeField] private Graphic     _blackMaskGraphic;

        /// <summary>
        /// Saved by EnableCancel(true) and restored by EnableCancel(false). A false call with no
        /// earlier true call restores null.
        /// </summary>
        private Sprite                      _spriteBeforeCancel;

        #endregion Skills management

        #region Mono Behaviour

        private void Awake()
        {
            // The cooldown overlay starts empty; Configure empties it again on every call.
            SetCooldownFillAmount(0f);
        }

        #endregion Mono Behaviour

        #region Methods

        public void Configure(HeroesManager.SkillType skillType, int skillIndex, ColorState colorState = ColorState.NEUTRAL, bool simplifiedIcon = true)
        {
            var skillSprites = HeroSkillsAssetsController.Instance.GetSkillSprite(skillType, skillIndex, simplifiedIcon);

            _skillBGImage.sprite    = skillSprites.BG;

            if(_skillIconImage != null)
            {
                _skillIconImage.sprite  = skillSprites.Icon;
            }

            // With no background sprite, the icon is drawn untinted in the background image, and
            // colorState is not applied.
            if(_skillBGImage.sprite == null)
            {
                _skillBGImage.sprite    = skillSprites.Icon;
                _skillBGImage.color     = Color.white;
                if(_skillIconImage != null)
                {
                    Destroy(_skillIconImage.gameObject);
                }
            }
            else
            {
                SetColorState(colorState);
            }

            SetCooldownFillAmount(0f);
        }

        public void SetColorState(ColorState colorState)
        {
            _skillBGImage.color = HeroSkillsAssetsController.Instance.GetSkillStateColor(colorState);
        }

        public void SetCooldownFillAmount(float fillAmount)
        {
            _skillCooldownOverlayImage.fillAmount = fillAmount;
        }

        public void EnableAnimation(bool enable)
        {
            if(enable)
                _skillAnimator.PlayLooped();
            else
                _skillAnimator.StopAndReset();
        }

        public void EnableCancel(bool enable)
        {
            // Calls must alternate between true and false: a second true in a row would save
            // _cancelSkillSprite as the sprite to restore.
            if(enable)
            {
                _spriteBeforeCancel     = _skillBGImage.sprite;
                _skillBGImage.sprite    = _cancelSkillSprite;

                if(_skillIconImage != null)
                    _skillIconImage.enabled = false;
            }
            else
            {
                _skillBGImage.sprite    = _spriteBeforeCancel;

                if(_skillIconImage != null)
                    _skillIconImage.enabled = true;
            }
        }

        /// <summary>
        /// Only the alpha changes; the mask keeps its authored RGB.
        /// </summary>
        public void SetBlackMaskAlpha(float alpha)
        {
            var color   = _blackMaskGraphic.color;
                color.a = alpha;


            _blackMaskGraphic.color = color;
        }

        #endregion Methods

    }
}
