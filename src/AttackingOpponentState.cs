/*
 * Fighter state that starts the attack once on entry and does nothing per update.
 */
using UnityEngine;

public class AttackingOpponentState : FighterState {
    public override void EnterState(Fighter fighter) {
        fighter.BeginAttackingOpponent();
    }

    public override void UpdateState(Fighter fighter) {
    }
}
