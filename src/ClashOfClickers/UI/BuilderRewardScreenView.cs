/*
 * Exposes the reward screen's serialized background object as read-only; Init has an empty body.
 */
using UnityEngine;
using TaldeNor.UI;


namespace ClashOfClickers.UI
{
    public class BuilderRewardScreenView : ScreenView
    {
    	[SerializeField] private GameObject _backgroundOut;

    	
    	public GameObject BackgroundOut { get { return(_backgroundOut); }}

        public void Init()
        {

        }
    }
}
