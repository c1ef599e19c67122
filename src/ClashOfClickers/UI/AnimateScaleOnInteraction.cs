/*
 * Gives a UI graphic a press-and-release bounce driven by its ControlInput. On pointer down, it
 * tweens the graphic from its resting scale to _pressingScale times that scale. On pointer up, it
 * jumps to _releaseInitialScale times the resting scale and tweens back with elastic easing. The
 * resting scale (_scaleFactor) is read from the transform on each enable or set through
 * ScaleFactor. Each handler stops any running scale curve before starting its own. OnDisable stops
 * the tween and restores the resting scale, so a disable in mid-animation does not leave the
 * graphic shrunk.
 */
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    [RequireComponent(typeof(ControlInput))]
    [RequireComponent(typeof(Graphic))]
    public class AnimateScaleOnInteraction : MonoBehaviour
    {
        [SerializeField]
        private Graphic _graphic;
        
        private ControlInput _controlInput;

        [SerializeField]
        private TweenManager.Easing _pressingEasing = TweenManager.Easing.EaseOutCubic;
        [SerializeField]
        private float _pressingScale = 0.9f;
        [SerializeField]
        private float _pressingDuration = 0.3f;

        [SerializeField]
        private TweenManager.Easing _releaseEasing = TweenManager.Easing.EaseOutElastic;
        [SerializeField]
        private float _releaseInitialScale = 1.2f;
        [SerializeField]
        private float _releaseDuration = 0.6f;

        /// <summary>
        /// Resting scale; this initial value is replaced in OnEnable.
        /// </summary>
        private Vector3 _scaleFactor = Vector2.one;

        /// <summary>
        /// Changes the resting scale used by the next press or release.
        /// </summary>
        public Vector3 ScaleFactor
        {
            set
            {
                _scaleFactor = value;
            }
        }

        private void Awake()
        {
            if (_graphic == null)
            {
                _graphic = this.gameObject.GetComponent<Graphic>();
            }

            _controlInput = this.gameObject.GetComponent<ControlInput>();
        }

        private void OnEnable()
        {
            _controlInput.OnInputDownEvent += OnInputDownEventHandler;
            _controlInput.OnInputUpEvent += OnInputUpEventHandler;
            
            // Read on every enable, so a scale changed while disabled becomes the new resting
            // scale.
            _scaleFactor = this.transform.localScale;
        }

        private void OnDisable()
        {
            // The stop-and-reset is skipped when there is no graphic or no TweenManager instance.
            if (_graphic != null && Singleton<TweenManager>.Instance != null)
            {
                Singleton<TweenManager>.Instance.TryStopScaleCurve(_graphic);
                _graphic.transform.localScale = _scaleFactor;
            }

            _controlInput.OnInputDownEvent -= OnInputDownEventHandler;
            _controlInput.OnInputUpEvent -= OnInputUpEventHandler;
        }

        private void OnInputDownEventHandler(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Stopping first keeps two curves from driving the same graphic.
            Singleton<TweenManager>.Instance.TryStopScaleCurve(_graphic);
            
            // With a resting scale of (1,1,1) and the defaults, this shrinks to (0.9,0.9,0.9) over
            // 0.3 seconds.
            Singleton<TweenManager>.Instance.NewScaleCurve(_graphic, _scaleFactor, new Vector3(_pressingScale * _scaleFactor.x, _pressingScale * _scaleFactor.y, _pressingScale * _scaleFactor.z), _pressingDuration, _pressingEasing);
        }

        private void OnInputUpEventHandler(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            Singleton<TweenManager>.Instance.TryStopScaleCurve(_graphic);

            // With the defaults, this starts at 1.2 times the rest and settles back to it over 0.6
            // seconds with EaseOutElastic.
            Singleton<TweenManager>.Instance.NewScaleCurve(_graphic, new Vector3(_releaseInitialScale * _scaleFactor.x, _releaseInitialScale * _scaleFactor.y, _releaseInitialScale * _scaleFactor.z), _scaleFactor, _releaseDuration, _releaseEasing);
        }
    }
}
