/*
 * Identifies a shop section by its serialized _id and exposes the cell size its contents use.
 * SetHeight changes only the height of the section's RectTransform and keeps its width.
 */
using UnityEngine;
using UnityEngine.UI;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using TaldeNor.UI;
using UnityEngine.EventSystems;
using TaldeNor.DesignPatterns;
using PluginsTemplate.Managers;

namespace ClashOfClickers.UI
{
    public class ShopSectionControl : MonoBehaviour
    {

        #region Section Configuration

        [SerializeField] private string _id;

        public string Id { get { return _id; } }

        [SerializeField] private Vector2 _cellSizeDelta = new Vector2(455.0f, 620.0f);

        public Vector2 CellSizeDelta { get { return _cellSizeDelta; } }

        public RectTransform Transform { get; private set; }

        #endregion Section Configuration

        #region Mono Behavior

        private void Awake()
        {
            // Transform is assigned here, so calling SetHeight before Awake has run would
            // dereference null.
            Transform = transform as RectTransform;
        }

        #endregion Mono Behavior

        #region Public Methods

        public void SetHeight(float newHeight)
        {
            Transform.sizeDelta = new Vector2(Transform.sizeDelta.x, newHeight);
        }

        #endregion Public Methods

    }
}
