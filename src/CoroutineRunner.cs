/*
 * Runs coroutines on the singleton instance. Delay waits and then calls an action. Run steps
 * through a list of factories and yields whatever each one returns. The coroutines belong to this
 * component, so they stop if its GameObject is disabled or destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineRunner : Singleton<CoroutineRunner>
{
    public Coroutine Delay(Action pAction, float pDelay)
    {
        return StartCoroutine(DelayRoutine(pAction, pDelay));
    }
    private IEnumerator DelayRoutine(Action pAction, float pDelay)
    {
        // WaitForSeconds counts scaled time, so with a time scale of 0 the action is never
        // reached.
        yield return new WaitForSeconds(pDelay);
        pAction.Invoke();
    }

    public Coroutine Run(List<Func<YieldInstruction>> pInstructions)
    {
        return StartCoroutine(InstructionRoutine(pInstructions));
    }
    private IEnumerator InstructionRoutine(List<Func<YieldInstruction>> pInstructions)
    {
        foreach(var func in pInstructions)
        {
            // A null result resumes on the next frame. Any other YieldInstruction is waited on
            // before the next factory is called.
            yield return func.Invoke();
        }
    }
}
