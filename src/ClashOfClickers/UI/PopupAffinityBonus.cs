/*
 * Fills an affinity popup before showing it. customData carries an int that EconomyManager turns
 * into a list of hero affinities, and each affinity sets a hero sprite and a formatted line of
 * text in the matching slot. Entries with a modifier describe a skill bonus, and the others a
 * power-up bonus. The close button is wired alongside the background handler, and hiding passes
 * straight to CocPopup.
 */
using ClashOfClickers.Managers;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ClashOfClickers.UI
{
    public class PopupAffinityBonus : CocPopup
    {
        [Header("AFFINITY BONUS POPUP")]
        [SerializeField]
        private ControlInput _closeControlInput;
        [SerializeField]
        private List<UnityEngine.UI.Image> _heroAffinitiesList;
        [SerializeField]
        private List<UnityEngine.UI.Text> _heroAffinitiesString;
        [SerializeField]
        private GameObject _affinity3;


        List<ClashOfClickers.Documents.DocHeroesAffinity> _affinities;

        public override void Init()
        {
            base.Init();
        }

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            if (isEnable)
            {
                _closeControlInput.OnInputClickEvent -= OnCloseButtonClick;
                _closeControlInput.OnInputClickEvent += OnCloseButtonClick;
            }
            else
            {
                _closeControlInput.OnInputClickEvent -= OnCloseButtonClick;
            }
        }

        public override void Show(bool show = true, bool animate = true, object customData = null)
        {
            if(show)
            {
                // When showing, customData must be a boxed int. The image and text lists need at
                // least as many slots as there are returned affinities.
                _affinities = EconomyManager.Instance.GetHeroesAffinity((int)customData);

                for(int i=0;i<_affinities.Count;++i)
                {
                    _heroAffinitiesList[i].sprite = HeroAssetsManager.Instance.GetHeroSprite(_affinities[i].AffinityWith);
                    int modifierId = _affinities[i].ModifierId;
                    if(modifierId >= 0)
                    {
                        Debug.Log(EconomyManager.Instance.GetBehaviourModifiers(modifierId).Type);
                        string skilLName = TextsInGameData.Instance.GetHeroSkillName((int)BehaviourModifiersManager.Instance.GetIndexSkillByName(EconomyManager.Instance.GetBehaviourModifiers(modifierId).Type));

                        // Values[0] is scaled by 100 for display, so 0.25 becomes 25, then
                        // formatted together with the skill's name.
                        _heroAffinitiesString[i].text = string.Format(TextsInGameData.Instance.GetHeroAffinitySkill(), _affinities[i].Values[0]*100,skilLName);
                    }
                    else
                    {
                        float value=0;
                        int j = 0;
                        bool set = false;
                        // Takes the first nonzero entry of Values as the displayed amount, so {0,
                        // 0.1} gives 10. The loop expects at least one nonzero entry.
                        while(!set)
                        {
                            if (_affinities[i].Values[j]!=0)
                            {
                                value = _affinities[i].Values[j]*100;
                                set = true;
                            }
                            ++j; 
                        }
                        // PowerUpName must match a PowerupList member name exactly. The enum's int
                        // value then indexes the power-up text lookups.
                        int powerUpType = (int)System.Enum.Parse(typeof(PowerupManager.PowerupList), _affinities[i].PowerUpName);

                        _heroAffinitiesString[i].text = string.Format(TextsInGameData.Instance.GetHeroAffinityPowerUp(powerUpType), value, TextsInGameData.Instance.GetHeroPowerUpName(powerUpType));
                    }
                }

                // The third slot is shown only when exactly three affinities exist.
                if(_affinities.Count==3)
                {
                    _affinity3.SetActive(true);
                }
                else
                {
                    _affinity3.SetActive(false);
                }

                AudioManager.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
            }

            base.Show(show, animate);
        }

        private void OnCloseButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            // Plays the close sound, then hides through the same path as a background click.
            AudioManager.Instance.PlayAudio(Sounds.AudioUIPanelClose);
            Show(false, true);
        }
    }
}
