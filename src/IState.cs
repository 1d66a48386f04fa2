/*
 * State-machine state contract with enter, per-update and exit hooks.
 */
using UnityEngine;

public interface IState
{
    void Enter();
    void Update();
    void Exit();
}
