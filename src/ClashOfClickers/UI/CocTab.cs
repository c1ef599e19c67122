/*
 * Runs one clickable tab in a tab strip. It recolours its Image and optional Text for the active,
 * inactive and locked states, and shows its content object when activated. CocTabManager must call
 * SetManagerAndIndex before any click arrives, because the click handler forwards the stored index
 * to that manager. Content is found the first time the tab is activated: it is created through the
 * PrefabInstantiator, or taken from an instance the instantiator already holds, and then cached.
 * Awake starts the tab unlocked and subscribes to the ControlInput click event, and OnDestroy
 * removes that subscription.
 */
using System.Collections.Generic;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    /// <summary>
    /// These attributes make Unity add an Image and a ControlInput, so the GetComponent calls in
    /// Awake always find both.
    /// </summary>
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(ControlInput))]
    public class CocTab : MonoBehaviour
    {
        [Header("Tab Content Instantiation")]
        [SerializeField] private PrefabInstantiator _instantiator;

        [Header("Style items")]
        [SerializeField] private Text _textItem;
        [Header("Active Style")] 
        [SerializeField] private Color _activeColor;
        [SerializeField] private Color _activeTextColor;
        [Header("Inactive Style")]
        [SerializeField] private Color _inactiveColor;
        [SerializeField] private Color _inactiveTextColor;
        
        private Image _image;

        private ControlInput _controlInput;
        /// <summary>
        /// _manager and _index stay unset until SetManagerAndIndex runs, so clicks depend on the
        /// manager's Init having run first.
        /// </summary>
        private CocTabManager _manager;
        private int _index;
        /// <summary>
        /// Cached content component. It stays null until Activate or Deactivate finds an instance.
        /// </summary>
        private CocTabContent _tabContent;
        
        [Header("Locked Style")] 
        [SerializeField] private Color _lockedColor;
        [SerializeField] private Color _lockedTextColor;
        [SerializeField] private List<GameObject> _lockObjects;
        
        private bool _locked;

        public CocTabContent TabContent { get { return _tabContent; } }
        
        public bool Locked { get { return _locked; } }

        public void SetManagerAndIndex(CocTabManager manager, int index)
        {
            _manager = manager;
            _index = index;
        }
        
        public void Activate()
        {
            _image.color = _activeColor;
            SetTextColor(_activeTextColor);

            // Content is looked up only when none is cached. An existing instance is reused, so
            // repeated activations never create extra copies.
            if (_tabContent == null)
            {
                if (_instantiator.PrefabInstance == null)
                {
                    // The created object must carry a CocTabContent component, or the SetActive
                    // call below has nothing to act on.
                    _tabContent = _instantiator.InstantiatePrefabAndAutoDestroy().GetComponent<CocTabContent>();
                }
                else
                {
                    _tabContent = _instantiator.PrefabInstance.GetComponent<CocTabContent>();
                }
            }
            _tabContent.gameObject.SetActive(true);
        }
        
        public void Deactivate()
        {
            _image.color = _inactiveColor;
            SetTextColor(_inactiveTextColor);

            if (_instantiator != null
                && _instantiator.gameObject != null
            )
            {
                _instantiator.gameObject.SetActive(false);
            }
            
            // Reads the content from the instantiator's instance, so content created before this
            // tab's first activation is hidden too.
            if (_instantiator.PrefabInstance != null)
            {
                _tabContent = _instantiator.PrefabInstance.GetComponent<CocTabContent>();
            }
            
            if (_tabContent != null)
            {
                _tabContent.gameObject.SetActive(false);
            }
        }

        public void Unlock()
        {
            _image.color = _inactiveColor;
            SetTextColor(_inactiveTextColor);
            
            foreach (GameObject obj in _lockObjects)
            {
                obj.SetActive(false);
            }

            _locked = false;
        }

        public void Lock()
        {
            // Content is deactivated only if it is visible. Locking a tab that was never opened
            // leaves its content untouched.
            if(_tabContent != null && _tabContent.gameObject.activeInHierarchy)
                Deactivate();
            _image.color = _lockedColor;
            SetTextColor(_lockedTextColor);
            
            foreach (GameObject obj in _lockObjects)
            {
                obj.SetActive(true);
            }

            _locked = true;
        }
        
        private void Awake()
        {
            _controlInput = GetComponent<ControlInput>();
            _image = GetComponent<Image>();
            // Unlock applies the inactive colours and hides the lock objects, so every tab starts
            // unlocked whatever state the prefab was saved in.
            Unlock();
            
            _controlInput.OnInputClickEvent += OnControlInputClick;
        }
        
        private void OnDestroy()
        {
            _controlInput.OnInputClickEvent -= OnControlInputClick;
        }
        
        private void OnControlInputClick(IControlInput controlInput, PointerEventData eventData)
        {
            // Clicks on a locked tab are dropped here, so the manager never sees them.
            if (!_locked)
            {
                _manager.ClickTab(_index);
            }
        }

        /// <summary>
        /// The text item is optional. Without it, only the Image colour changes.
        /// </summary>
        private void SetTextColor(Color color)
        {
            if (_textItem != null)
            {
                _textItem.color = color;
            }
        }
    }
}
