using UnityEngine;

public class SearchingState : FighterState {
    public override void EnterState(Fighter fighter) {
        fighter.StopRigibody(false);
        fighter.SetIdleAnimationTo(false);
    }

    public override void UpdateState(Fighter fighter) {
        // Refreshes facing before each opponent search.
        fighter.SpriteControl.UpdateLookAt();
        fighter.SearchOpponent();
    }
}
