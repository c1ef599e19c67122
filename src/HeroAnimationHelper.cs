/*
 * Forwards animation frame events from a child object to the Hero on its parent.
 */
using UnityEngine;

public class HeroAnimationHelper : MonoBehaviour
{
    private Hero _heroComponent;

	// Use this for initialization
	void Start ()
    {
        // The parent must hold a Hero component.
        _heroComponent = transform.parent.GetComponent<Hero>();
	}

    #region AnimationCallback
    public void OnMakeDamageFrameCallback()
    {
        _heroComponent.OnMakeDamageFrameCallback();
    }

    public void OnEndAttackAnimationFrameCallback()
    {
        _heroComponent.OnFinishAttackAnimationFrameCallback();
    }
    #endregion
}
