/*
 * A screen controller base whose back-button hook does nothing unless a subclass overrides it.
 */
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public abstract class StackedScreenController : ScreenController
    {
        public virtual void OnBackButtonClicked()
        {
        }
    }
}
