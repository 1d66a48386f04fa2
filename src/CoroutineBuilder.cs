/*
 * Collects steps through a fluent API and hands them to the shared CoroutineRunner, which runs
 * them in order as a single coroutine. An action step yields null, so a one-frame wait follows
 * each action. A delay step yields a WaitForSeconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineBuilder
{
    private List<Func<YieldInstruction>> m_yields = new List<Func<YieldInstruction>>();

    public CoroutineBuilder Add(Action pAction)
    {
        m_yields.Add(() =>
        {
            pAction.Invoke();
            return null;
        });
        return this;
    }

    public CoroutineBuilder AddDelay(float pDelay)
    {
        // The WaitForSeconds is created when this step is reached, not when it is added.
        m_yields.Add(() => new WaitForSeconds(pDelay));
        return this;
    }
    
    public Coroutine Run()
    {
        return CoroutineRunner.GetInstance().Run(m_yields);
    }

    public static CoroutineBuilder New()
    {
        return new CoroutineBuilder();
    }

    public static Coroutine Delay(Action pAction, float pDelay)
    {
        return CoroutineRunner.GetInstance().Delay(pAction, pDelay);
    }
}
