/*
 * Base class for HUD widgets. Each subclass fills in four lifecycle hooks: screen load, control
 * activation, control deactivation and screen activation. Show scales the widget's Graphic in or
 * out, either at once or through a tween. Awake caches that Graphic for Show to use.
 */
using TaldeNor.UI;
using UnityEngine;

namespace ClashOfClickers.UI
{
    public abstract class CocWidget : MonoBehaviour
    {
        private UnityEngine.UI.Graphic _graphic;

        public abstract void OnScreenLoaded();
        public abstract void OnControlsActivate();
        public abstract void OnControlsDeactivate();
        public abstract void OnScreenActivate();

        private void Awake()
        {
            // Show relies on this cached Graphic. If the GameObject has no Graphic, Awake only
            // logs an error naming the object.
            _graphic = GetComponent<UnityEngine.UI.Graphic>();
            if (_graphic == null)
            {
                Debug.LogError("Añade un graphic al widget " + gameObject.name);
            }
        }

        public virtual void Show(bool activate, bool animate = false, float delay = 0)
        {
            float animationTime = 0.3f;
            Vector3 scaleFrom = activate ? Vector3.zero : Vector3.one;
            Vector3 scaleFinal = activate ? Vector3.one : Vector3.zero;
            // A scale tween still running on this graphic is stopped first, so an older show or
            // hide cannot keep playing over the new one.
            TweenManager.Instance.TryStopScaleCurve(_graphic);
            if (animate)
            {
                TweenManager.Instance.NewScaleCurve(_graphic, scaleFrom, scaleFinal, animationTime, TweenManager.Easing.EaseInOutQuart, delay, TweenManager.LoopMode.None, 100000);
            }
            else
            {
                // Without animation the scale jumps straight to its final value: one to show, zero
                // to hide.
                _graphic.rectTransform.localScale = scaleFinal;
            }
        }
    }
}
