/*
 * Fighter state that, on entry, passes false to StopRigibody and SetIdleAnimationTo, and each
 * update moves toward the opponent only while one is aimed.
 */
using UnityEngine;

public class ApproachingState : FighterState {
    public override void EnterState(Fighter fighter) {
        fighter.StopRigibody(false);
        fighter.SetIdleAnimationTo(false);
    }

    public override void UpdateState(Fighter fighter) {
        if (fighter.HasAttackerAimed())
            fighter.ApproachOpponent();
    }
}
