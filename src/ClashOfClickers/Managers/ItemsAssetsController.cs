/*
 * A singleton that forwards item icon and background lookups to two ItemsAssetsView instances:
 * View for large icons and SmallView for small ones. Both are assigned from outside and must be
 * set before the matching calls. The item background colour exists only for the large view.
 */
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using UnityEngine;
using static ClashOfClickers.Documents.User;

namespace ClashOfClickers.Managers
{
    public class ItemsAssetsController : Singleton<ItemsAssetsController>
    {
        public ItemsAssetsView View
        {
            get;
            set;
        }

        public ItemsAssetsView SmallView
        {
            get;
            set;
        }

        #region Large Icons View
        public Color GetCollectibleBackgroundColor(ItemsAssetsView.BackgroundColor color)
        {
            return View.GetCollectibleBackgroundColor(color);
        }

        public Color GetItemBackgroundColor()
        {
            return View.GetItemBackgroundColor();
        }

        public Sprite GetItemSprite(UserInventory.Items item)
        {
            return View.GetItemSprite(item);
        }
        #endregion

        #region Small Icons View
        public Sprite GetItemSpriteSmall(UserInventory.Items item)
        {
            // This needs SmallView to be set even when View is already assigned.
            return SmallView.GetItemSprite(item);
        }

        public Color GetCollectibleBackgroundColorSmall(ItemsAssetsView.BackgroundColor color)
        {
            return SmallView.GetCollectibleBackgroundColor(color);
        }
        #endregion
    }
}
