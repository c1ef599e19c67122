/*
 * Fighter state whose entry and update steps both do nothing.
 */
using UnityEngine;

public class EndingAttackState : FighterState {
    public override void EnterState(Fighter fighter) {
    }

    public override void UpdateState(Fighter fighter) {
    }
}
