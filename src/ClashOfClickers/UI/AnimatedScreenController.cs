/*
 * Tracks whether an animated screen is open, closing or closed, and leaves the actual enter and
 * exit animations to subclasses through two abstract hooks. ShowScreenWithAnimation marks the
 * screen open before starting the enter animation. AnimateAndCloseScreen starts the exit only from
 * the open state, and the state stays Closing until ScreenClosed is called. Subclasses can also
 * toggle the builder screen's hidden panel elements.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public abstract class AnimatedScreenController : StackedScreenController
    {

        #region Attributes

        public enum State { Open, Closing, Closed } /* Usamos un enumerado en vez esp un boleano, asi si necesitamos mas estados en un futuro los podemos añadir*/
        private State _state = State.Closed;
        private bool _useRotationsInEnterAnimation = true;

        public bool UseRotationsInPlayInAnimation
        {
            get {return _useRotationsInEnterAnimation;}
            set { _useRotationsInEnterAnimation = value; }
        }

        public State AnimState
        {
            get { return _state; }
        }
        #endregion

        #region Methods
        public void ShowScreenWithAnimation(System.Action OnFinishedCallback )
        {
            _state = State.Open;
            PlayInAnimation(_useRotationsInEnterAnimation, OnFinishedCallback);
        }

        /// <summary>
        /// A request while Closing or Closed is ignored, so repeated close taps start the exit
        /// animation only once.
        /// </summary>
        public void AnimateAndCloseScreen(System.Action onFinishedCallback)
        {
            if (_state == State.Open) { _state = State.Closing; PlayOutAnimation(onFinishedCallback); }
        }

        public void ScreenClosed()
        {
            _state = State.Closed;
        }

        protected void DisableBuilderHiddenElements()
        {
            BuilderScreenController.ScreenController.EnablePanelHiddenElements(false);
        }

        protected void EnableBuilderHiddenElements()
        {
            BuilderScreenController.ScreenController.EnablePanelHiddenElements(true);
        }

        protected abstract void PlayInAnimation(bool useRotations, System.Action onFinishedCallback);
        
        protected abstract void PlayOutAnimation(System.Action onFinishedCallback);

        #endregion
    }
}
