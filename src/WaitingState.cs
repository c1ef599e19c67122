using UnityEngine;

public class WaitingState : FighterState {
    public override void EnterState(Fighter fighter) {
        // Passes true, unlike searching and approaching, and turns the idle animation on.
        fighter.StopRigibody(true);
        fighter.SetIdleAnimationTo(true);
    }

    public override void UpdateState(Fighter fighter) {
    }
}
