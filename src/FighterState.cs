/*
 * Base for fighter states: an entry step and a per-update step, each given the fighter.
 */
using UnityEngine;

public abstract class FighterState {
    public abstract void EnterState(Fighter fighter);
    public abstract void UpdateState(Fighter fighter);
}
